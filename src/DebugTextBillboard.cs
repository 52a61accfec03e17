/*
 * Adds a child label that shows this object's Rigidbody velocity as red text each frame and keeps
 * the label turned relative to the object tagged Player.
 */
using UnityEngine;

public class DebugTextBillboard : MonoBehaviour 
{
	GameObject player;
	Transform label;
	TextMesh text;
	
	// Use this for initialization
	void Start () 
	{
		label = new GameObject().transform;
		label.parent = this.transform;
		label.localPosition = Vector3.zero;
		label.gameObject.name = "debugTextBillboard";
		
		player = GameObject.FindWithTag("Player");
		
		text = label.gameObject.AddComponent<TextMesh>();
		text.alignment = TextAlignment.Center;
		text.anchor = TextAnchor.MiddleCenter;
		text.GetComponent<Renderer>().material = TextManager.fonts[0].material;
		text.color = Color.red;
		text.fontSize = 60;
		text.characterSize = 0.02f;
		text.font = TextManager.fonts[0];
	}
	
	// Update is called once per frame
	void Update () 
	{
		text.text = this.gameObject.GetComponent<Rigidbody>().velocity.ToString();
		// The target is the player's position mirrored through the label, so the label's forward
		// axis points straight away from the player.
		label.transform.LookAt((2 * label.transform.position - player.transform.position));
	}
}

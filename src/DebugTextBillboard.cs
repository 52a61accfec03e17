using UnityEngine;

public class DebugTextBillboard : MonoBehaviour 
{
	GameObject player;
	Transform t;
	TextMesh text;
	
	// Use this for initialization
	void Start () 
	{
		// Child at zero local offset, so the label follows this object.
		t = new GameObject().transform;
		t.parent = this.transform;
		t.localPosition = Vector3.zero;
		t.gameObject.name = "debugTextBillboard";
		
		// Needs an object tagged "Player" and a Rigidbody on this object, both used every Update.
		player = GameObject.FindWithTag("Player");
		
		text = t.gameObject.AddComponent<TextMesh>();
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
		// Looks at the player position mirrored through the label, so the text reads correctly
		// from the player's side.
		t.transform.LookAt((2 * t.transform.position - player.transform.position));
	}
}

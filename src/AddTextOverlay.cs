using UnityEngine;

public class AddTextOverlay : MonoBehaviour {

	void Start () {
		// Makes sure only one overlay exists; the lookup is by this exact name.
		if(GameObject.Find("_TextOverlay") == null)
		{
			GameObject go = Instantiate(Resources.Load("Prefabs/Control/_TextOverlay") as GameObject);
			// The clone is renamed so the Find above matches it next time.
			go.name = "_TextOverlay";
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

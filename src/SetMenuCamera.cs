using UnityEngine;

public class SetMenuCamera : MonoBehaviour {

    public Component ComponentUsingMenuTexture;

	// Use this for initialization
	void Start () {
        // Only a Canvas is handled. Its world camera becomes the camera on the object named
        // "UICamera".
        if (ComponentUsingMenuTexture is Canvas)
        {
            (ComponentUsingMenuTexture as Canvas).worldCamera = GameObject.Find("UICamera").GetComponent<Camera>();
        }
	}
	
	// Update is called once per frame
	void Update () {

	}
}

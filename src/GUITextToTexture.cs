/*
 * Captures GUIText into a Texture2D: setting wow makes the next Update render gt once and store
 * the result in t. The GUIText overload moves the text onto the Text layer, and the Color overload
 * renders only that layer through a temporary camera into a screen-sized render texture, then
 * reads it back.
 */
using UnityEngine;

public class GUITextToTexture : MonoBehaviour {

	public Texture2D t;
	public GUIText gt;
	public Material mat;
	public bool wow;
	void Update () {
		
		if(wow){
			t = Render(gt);
			wow = false;
		}
	}
	
	void OnGUI(){
	}
	
	public static Texture2D Render(Color col){
		RenderTexture currentActiveRT = RenderTexture.active;
		
		RenderTexture RT =  new RenderTexture (Screen.width, Screen.height, 32, RenderTextureFormat.ARGB32);
		Camera cam = new GameObject("Camera", typeof(Camera)).GetComponent<Camera>();
		
		cam.gameObject.AddComponent<GUILayer>();
		
		cam.targetTexture = RT;
		cam.cullingMask = 1 << LayerMask.NameToLayer("Text");
		RenderTexture.active = cam.targetTexture;
		
		cam.clearFlags = CameraClearFlags.SolidColor;
		// Clearing to the text's color with zero alpha makes transparent pixels carry the text
		// color in their RGB channels.
		cam.backgroundColor = new Color(col.r, col.g, col.b, 0);
		cam.Render();
		
		cam.nearClipPlane = 0f;
		cam.farClipPlane = 0f;
		cam.clearFlags = CameraClearFlags.Nothing;
		cam.Render();
		
		Texture2D image = new Texture2D(cam.targetTexture.width, cam.targetTexture.height);
		image.ReadPixels(new Rect(0, 0, image.width, image.height), 0, 0);
		image.Apply();
		
		
		// The previously active render texture is restored before the temporary camera and texture
		// are released.
		RenderTexture.active = currentActiveRT;
		GameObject.Destroy(cam.gameObject);
		RT.Release();
		GameObject.Destroy(RT);
		return image;
	}
	public static Texture2D Render(GUIText text){
		text.gameObject.layer = LayerMask.NameToLayer("Text");
		return Render(text.color);
	}
}

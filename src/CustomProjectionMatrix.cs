/*
 * Each frame builds a perspective matrix from CustomFOV and the main camera's aspect and clip
 * planes, then publishes it as a global shader matrix; Start must run first to cache the OpenGL
 * check and property ID.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CustomProjectionMatrix : MonoBehaviour {

	public float CustomFOV = 20f;
	private Matrix4x4 customProjection;
	string graphicsDeviceString = string.Empty;
	bool isOpenGL;
	int _CustomProjectionMatrixID;
	
	void Start() {
		isOpenGL = SystemInfo.graphicsDeviceVersion.StartsWith( "OpenGL" );
		_CustomProjectionMatrixID = Shader.PropertyToID("_CustomProjectionMatrix");
	}
	
	void Update() {
		if(Camera.main == null) return;
		
		if(isOpenGL) {
			customProjection = Matrix4x4.Perspective(CustomFOV, Camera.main.aspect, Camera.main.nearClipPlane, Camera.main.farClipPlane);		
		}
		else {
			// Negating both FOV and aspect leaves the horizontal scale term positive but negates
			// the vertical one, flipping the image vertically.
			customProjection = Matrix4x4.Perspective(-CustomFOV, -Camera.main.aspect, Camera.main.nearClipPlane, Camera.main.farClipPlane);
		}
			
		Shader.SetGlobalMatrix(_CustomProjectionMatrixID, customProjection);
	}
}

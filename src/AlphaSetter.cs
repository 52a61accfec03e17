/*
 * Sets the renderer material's "_Alpha" float to TargetAlpha once at start.
 */
using UnityEngine;

public class AlphaSetter : MonoBehaviour {

	public float TargetAlpha = 1f;

	void Start ()
	{
		gameObject.GetComponent<Renderer> ().material.SetFloat ("_Alpha", TargetAlpha);
	}

	void Update () {
	}
}

/*
 * Writes animatedValue into one float property of this object's renderer material every frame.
 * AnimateMaterialValue chooses the property and sets the starting value.
 */
using UnityEngine;

public class AnimateMaterial : MonoBehaviour
{
	public float animatedValue;

	private int propertyId;

	private Material material;

	private void Start()
	{
		material = base.gameObject.GetComponent<Renderer>().material;
	}

	public void AnimateMaterialValue(float time, string propertyName, float from, float to)
	{
		animatedValue = from;
		// Turning the name into an integer id here keeps the per-frame SetFloat from hashing a
		// string.
		propertyId = Shader.PropertyToID(propertyName);
	}

	public void AnimateMaterialValue(string propertyName, float time1, float from1, float to1, float time2, float to2)
	{
		animatedValue = from1;
		propertyId = Shader.PropertyToID(propertyName);
	}

	private void Update()
	{
		// Until AnimateMaterialValue runs, propertyId holds its default of zero.
		material.SetFloat(propertyId, animatedValue);
	}
}

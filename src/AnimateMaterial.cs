using UnityEngine;

public class AnimateMaterial : MonoBehaviour
{
	public float animatedValue;

	private int field;

	private Material m;

	private void Start()
	{
		// Renderer.material returns a per-object instance, so only this renderer changes.
		m = base.gameObject.GetComponent<Renderer>().material;
	}

	public void AnimateMaterialValue(float time, string f, float from, float to)
	{
		animatedValue = from;
		field = Shader.PropertyToID(f);
	}

	public void AnimateMaterialValue(string f, float time1, float from1, float to1, float time2, float to2)
	{
		animatedValue = from1;
		field = Shader.PropertyToID(f);
	}

	private void Update()
	{
		// Until AnimateMaterialValue runs, field holds its default of zero.
		m.SetFloat(field, animatedValue);
	}
}

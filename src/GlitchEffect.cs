/*
 * Hit sets distortion to a random value between 0.1 and 0.2 and tweens it linearly to 0 over 0.2
 * s. Each Update writes the current value into _Distortion on the cached materials.
 */
using DG.Tweening;
using UnityEngine;

public class GlitchEffect : MonoBehaviour {

	Material[] materials;
	Tweener distortionTween;
	public float distortion;
	
	void Start ()
	{
		// `materials` ends up holding the materials of the last child that has a renderer.
		foreach (Transform child in transform)
		{
			if (child.gameObject.GetComponent<Renderer>() != null && child.gameObject.GetComponent<Renderer>().material != null)
			{
				materials = child.gameObject.GetComponent<Renderer> ().materials;
			}
		}
	}
	
	void Update () {
		if (distortionTween != null && materials != null)
		{
			for(int slot = 0; slot < materials.Length; slot++)
			{
				// distortionTween is never reset to null, so after the first Hit this runs every
				// frame and keeps writing 0 once the tween ends.
				materials[slot].SetFloat("_Distortion", distortion);
			}
		}
	}

	public void Hit()
	{
		if (distortionTween != null)
			distortionTween.Kill();

		distortion = Random.Range(0.1f, 0.2f);

		distortionTween = DOTween.To(
			() => { return distortion; },
			x => { distortion = x; },
			0, 0.2f).SetEase(Ease.Linear);
	}

}

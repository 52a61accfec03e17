using DG.Tweening;
using UnityEngine;

public class GlitchEffect : MonoBehaviour {

	Material[] m;
	Tweener t;
	public float distortion;
	
	void Start ()
	{
		// `m` ends up holding the materials of the last child that has a renderer.
		foreach (Transform child in transform)
		{
			if (child.gameObject.GetComponent<Renderer>() != null && child.gameObject.GetComponent<Renderer>().material != null)
			{
				m = child.gameObject.GetComponent<Renderer> ().materials;
			}
		}
	}
	
	void Update () {
		// Nothing is written until Hit has created a tween. After that, the current value is
		// written every frame.
		if (t != null && m != null)
		{
			for(int slot = 0; slot < m.Length; slot++)
			{
				m[slot].SetFloat("_Distortion", distortion);
			}
		}
	}

	public void Hit()
	{
		// The old tween is killed so two tweens never drive `distortion` at once.
		if (t != null)
			t.Kill();

		// Jumps to between 0.1 and 0.2, then eases linearly back to 0 over 0.2 s.
		distortion = Random.Range(0.1f, 0.2f);

		t = DOTween.To(
			() => { return distortion; },
			x => { distortion = x; },
			0, 0.2f).SetEase(Ease.Linear);
	}

}

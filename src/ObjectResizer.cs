/*
 * Tweens one value with DOTween and applies it every frame as a uniform local scale, so
 * ResizeTo(0, 1, 0.5) grows the object from nothing over half a second.
 */
using DG.Tweening;
using UnityEngine;

public class ObjectResizer : MonoBehaviour
{
	public void ResizeTo(float from, float to, float time)
	{
		this.animatedValue = from;
		DOTween.To(() => this.animatedValue, delegate(float x)
		{
			this.animatedValue = x;
		}, to, time);
	}

	private void Update()
	{
		base.transform.localScale = new Vector3(this.animatedValue, this.animatedValue, this.animatedValue);
	}

	public float animatedValue;
}

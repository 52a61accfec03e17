/*
 * Tweens the local position. MoveTo starts parallel DOTween tweens on the x, y and z fields, and
 * Update copies those fields into localPosition every frame.
 */
using DG.Tweening;
using UnityEngine;

public class ObjectMover : MonoBehaviour
{
	public void MoveTo(Vector3 from, Vector3 to, float time)
	{
		this.animatedValueX = from.x;
		this.animatedValueY = from.y;
		this.animatedValueZ = from.z;
		// Join runs the three tweens side by side in one Sequence, so all axes arrive together
		// after time seconds.
		Sequence s = DOTween.Sequence();
		s.Join(DOTween.To(() => this.animatedValueX, delegate(float x)
		{
			this.animatedValueX = x;
		}, to.x, time));
		s.Join(DOTween.To(() => this.animatedValueY, delegate(float y)
		{
			this.animatedValueY = y;
		}, to.y, time));
		s.Join(DOTween.To(() => this.animatedValueZ, delegate(float z)
		{
			this.animatedValueZ = z;
		}, to.z, time));
	}

	/// <summary>
	/// This runs even with no tween active, so localPosition stays pinned to these fields and other
	/// writes to it are overwritten.
	/// </summary>
	private void Update()
	{
		base.gameObject.transform.localPosition = new Vector3(this.animatedValueX, this.animatedValueY, this.animatedValueZ);
	}

	public float animatedValueX;

	public float animatedValueY;

	public float animatedValueZ;
}

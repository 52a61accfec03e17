/*
 * Pooled trail that copies its Parent's pose each frame and drives the spline's max length from an
 * animation curve, which OnPoolExit restarts. Once the curve stops, the trail returns itself to
 * the pool, or destroys itself when no pooler exists.
 */
using UnityEngine;

public class TrailController : MonoBehaviour, IPoolable
{
	public SplineTrailRenderer SplineTrailRenderer;
	public Transform Parent;
	public Utilities.AnimationCurveEx LengthAnimation = new Utilities.AnimationCurveEx();

	private void Update()
	{
		if (Parent != null)
		{
			transform.position = Parent.position;
			transform.rotation = Parent.rotation;
		}

		LengthAnimation.Update();
		// The curve's current value becomes the trail's maximum length, so the animation shapes
		// how the trail grows or fades.
		SplineTrailRenderer.maxLength = LengthAnimation.Value;

        if (LengthAnimation.State == Utilities.AnimationCurveExState.Stopped)
		{
			if (PoolerScript.Instance != null)
				PoolerScript.Instance.PoolObject(gameObject);
			else
				Destroy(gameObject);
		}
	}

	public void OnPoolEnter()
	{
		
	}

	public void OnPoolExit()
	{
		LengthAnimation.Play();
	}

	public bool IsReady()
	{
		return true;
	}
}

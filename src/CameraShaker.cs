/*
 * Shakes the transform it sits on through static calls, so those calls rely on Start having run.
 * Start records the rest position, stores the instance and builds a reusable katana sequence. Each
 * shake snaps the position or rotation away, then DOTween eases it back. T1 and T2 hold the
 * current position and rotation tweens, and a new shake kills them before starting its own.
 */
using DG.Tweening;
using UnityEngine;

public class CameraShaker : MonoBehaviour
{

	#region Static

	private static CameraShaker THIS;
	private static Vector3 initialCameraLocalPosition;

	public static Tweener T1;
	public static Tweener T2;

	#endregion
	private Transform cameras;

	#region Katana shake
	private static Sequence katanaShake;

	#endregion

	// Use this for initialization
	void Start () {
		cameras = transform;

		initialCameraLocalPosition = cameras.localPosition;

		THIS = this;

		var ksRotX = 1f;  //katana shake rotation X
		var ksRotY = 1f;//katana shake rotation Y

		katanaShake = DOTween.Sequence ();
		// Built once; auto-kill is off so a Restart after the sequence has finished can play it again.
		katanaShake.SetAutoKill (false);
		// Passing true runs the sequence on unscaled time, so slow motion or a paused timeScale
		// does not stall it.
		katanaShake.SetUpdate (true);
		katanaShake.Append (THIS.cameras.DOLocalRotateQuaternion (Quaternion.Euler (-4f * ksRotX, 7f * ksRotX, 0F), 0.3f).SetEase (Ease.InOutQuad)); //up left
		katanaShake.Append (THIS.cameras.DOLocalRotateQuaternion (Quaternion.Euler (5f * ksRotY, -9f * ksRotY, 0F), 0.2f).SetEase (Ease.InOutQuad)); // down right
		katanaShake.Append (THIS.cameras.DOLocalRotateQuaternion (Quaternion.identity, 1f).SetEase (Ease.Linear)); //back to normal
	}


	public static void Shake(float power = 1f)
	{
		// At 0 the Random.Range calls return 0, so the position snaps back to rest and only the
		// rotation is disturbed.
		var shakeDistance = 0f;
		THIS.cameras.localPosition = new Vector3 (initialCameraLocalPosition.x + Random.Range (-shakeDistance, shakeDistance),
		                                         initialCameraLocalPosition.y + Random.Range (-shakeDistance, shakeDistance),
		                                         initialCameraLocalPosition.z);

		// A power of 1 gives up to ±5 degrees on each axis; a power of 2 gives up to ±10.
		var shakeRotation = 5f * power;
		THIS.cameras.localRotation = Quaternion.Euler (Random.Range (-shakeRotation, shakeRotation),
		                                              Random.Range (-shakeRotation, shakeRotation),
		                                              Random.Range (-shakeRotation, shakeRotation));

		if (T1 != null)
		{
			T1.Kill();
		}
		T1 = THIS.cameras.DOLocalMove (initialCameraLocalPosition, 0.5f).SetEase (Ease.OutElastic).SetUpdate(true);

		if (T2 != null)
		{
			T2.Kill();
		}
		T2 = THIS.cameras.DOLocalRotateQuaternion (Quaternion.identity, 0.5f).SetEase (Ease.OutElastic).SetUpdate(true);
	}


	public static void ShakeDirectionalTimeDependent(Vector3 direction, float time = 1f, float power = 1f)
	{
		// Offset is direction × power; a tilt left by an earlier shake eases back to rest.
		THIS.cameras.localPosition = new Vector3 (initialCameraLocalPosition.x + direction.x * power,
		                                         initialCameraLocalPosition.y + direction.y * power,
		                                         initialCameraLocalPosition.z + direction.z * power);

		if (T1 != null)
		{
			T1.Kill();
		}
		// A normal update without the independent flag follows scaled time, unlike the tweens in
		// Shake.
		T1 = THIS.cameras.DOLocalMove (initialCameraLocalPosition, 1f).SetEase (Ease.OutBack).SetUpdate(UpdateType.Normal).SetAutoKill(true);

		if (T2 != null)
		{
			T2.Kill();
			T2 = THIS.cameras.DOLocalRotateQuaternion (Quaternion.identity, 1f).SetEase (Ease.OutBack).SetUpdate(UpdateType.Normal).SetAutoKill(true);
		}
	}

	public static void KatanaShake()
	{
		// Rewinds and replays from the first rotation, even if the previous run is still playing.
		katanaShake.Restart ();
	}
}

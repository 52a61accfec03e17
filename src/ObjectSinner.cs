/*
 * Oscillates the local position and Euler angles around the pose held at Start, following a sine
 * wave with the given period. Play switches the motion on if AnimateOnStart did not.
 * randomizeOnStart shifts the starting phase by up to 5 seconds so copies drift apart.
 */
using System;
using UnityEngine;

public class ObjectSinner : MonoBehaviour
{
	public void Play()
	{
		this.animate = true;
	}

	private void Start()
	{
		this.animate = this.AnimateOnStart;
		this.timeElapsed = 0f;
		this.startX = base.transform.localPosition.x;
		this.startY = base.transform.localPosition.y;
		this.startZ = base.transform.localPosition.z;
		this.startRotX = base.transform.localEulerAngles.x;
		this.startRotY = base.transform.localEulerAngles.y;
		this.startRotZ = base.transform.localEulerAngles.z;
		if (this.randomizeOnStart)
		{
			this.timeOffset = UnityEngine.Random.value * 5f;
			this.timeElapsed = this.timeOffset;
		}
	}

	private void Update()
	{
		if (this.animate)
		{
			// phase is the fraction of the current period, from 0 to 1, and period must not be
			// zero. With period 2 and 0.5 s elapsed, phase is 0.25 and wave is 1, so moveY 0.5
			// lifts the object 0.5 above its start.
			float phase = this.timeElapsed % this.period / this.period;
			float wave = Mathf.Sin(phase * 2f * Mathf.PI);
			// Time advances after wave is taken, so each frame shows the previous frame's time.
			this.timeElapsed += ((!this.unscaledTime) ? Time.deltaTime : Time.unscaledDeltaTime);
			base.transform.localPosition = new Vector3(this.startX + this.moveX * wave, this.startY + this.moveY * wave, this.startZ + this.moveZ * wave);
			// All Euler angles are rewritten, so any other rotation of this transform is replaced
			// each frame.
			base.transform.localEulerAngles = new Vector3(this.startRotX + this.rotateX * wave, this.startRotY + this.rotateY * wave, this.startRotZ + this.rotateZ * wave);
		}
	}

	public float rotateX;

	public float rotateY;

	public float rotateZ;

	public float moveX;

	public float moveY;

	public float moveZ;

	public bool AnimateOnStart;

	public bool unscaledTime;

	public bool randomizeOnStart;

	private float timeElapsed;

	public float period = 1f;

	private float startX;

	private float startY;

	private float startZ;

	private float startRotX;

	private float startRotY;

	private float startRotZ;

	private float progress;

	private bool animate;

	private float proportion;

	private Vector3 newRotation;

	private float timeOffset;
}

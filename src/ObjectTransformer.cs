/*
 * Plays a timed move and rotation over length seconds, forward or reversed, with optional looping
 * and start, motion and stop sounds. Play and PlayReversed set the direction and the clock, Update
 * adds each frame's share of the motion while time remains, and the audio block keys off the same
 * clock. Nothing moves until Play runs, directly or through AnimateOnStart.
 */
using UnityEngine;

public class ObjectTransformer : MonoBehaviour
{
	public void Play()
	{
		this.animateSpeed = 1f;
		this.timeElapsed = 0f;
		if (this.audioOnStart != null)
		{
			this.audioOnStart.Play();
		}
	}

	public void PlayReversed()
	{
		// Mirrors the clock so the reverse run lasts as long as the forward run did: length 5 with
		// 2 s elapsed becomes 3, leaving 2 s to undo.
		this.animateSpeed = -1f;
		if (this.timeElapsed > 0f)
		{
			this.timeElapsed = this.length - this.timeElapsed;
		}
		else
		{
			this.timeElapsed = 0f;
		}
	}

	private void Start()
	{
		this.animateSpeed = 0f;
		// The start pose is in world space and is used only to snap back when looping.
		if (this.OverrideStartPosition)
		{
			this.startPosition = this.StartPositionOverride;
			this.startRotation = Quaternion.Euler(this.StartRotationOverride);
		}
		else
		{
			this.startPosition = base.transform.position;
			this.startRotation = base.transform.rotation;
		}
		if (this.AnimateOnStart)
		{
			this.Play();
		}
	}

	private void Update()
	{
		// While halfTransformFirstTime holds, the limit is half of length, so the first pass makes
		// half the motion.
		if (this.animateSpeed != 0f && this.timeElapsed < ((!this.halfTransformFirstTime) ? this.length : (this.length * 0.5f)))
		{
			this.proportion = ((!this.unscaledTime) ? Time.deltaTime : Time.unscaledDeltaTime);
			// Each share is the frame delta over length, signed by direction, and the shares sum
			// to the full amounts: length 5, rotateY 90 and 0.02 s frames give 0.36 degrees a
			// frame. The last step is not clipped, so a run can overshoot by one frame's share.
			this.proportion /= this.length;
			this.timeElapsed += ((!this.unscaledTime) ? Time.deltaTime : Time.unscaledDeltaTime);
			this.proportion *= this.animateSpeed;
			base.transform.Rotate(base.transform.right, this.rotateX * this.proportion);
			base.transform.Rotate(base.transform.up, this.rotateY * this.proportion);
			base.transform.Rotate(base.transform.forward, this.rotateZ * this.proportion);
			base.transform.Translate(this.moveX * this.proportion, this.moveY * this.proportion, this.moveZ * this.proportion);
		}
		// A looping forward run clears the half-pass flag, restarts the clock and the start sound,
		// and snaps back to the start pose.
		if (this.timeElapsed >= ((!this.halfTransformFirstTime) ? this.length : (this.length * 0.5f)) && this.loop && this.animateSpeed > 0f)
		{
			this.halfTransformFirstTime = false;
			this.Play();
			base.transform.position = this.startPosition;
			base.transform.rotation = this.startRotation;
		}
		// Once a run ends the clock stops, so these checks keep firing each frame, which lets the
		// fade below finish.
		if (this.audioOnStop != null)
		{
			if (!this.ignoreAudioTransform)
			{
				// With length 5 and a 1.5 s stop clip, the motion sound plays from 0 to 3.5 s.
				if (this.timeElapsed > 0f && this.timeElapsed < this.length - this.audioOnStop.clip.length && !this.audioOnStop.isPlaying && this.audioTransform != null && !this.audioTransform.isPlaying)
				{
					this.audioTransform.Play();
				}
			}
			else if (this.timeElapsed > 0f && !this.audioOnStop.isPlaying && this.audioTransform != null && !this.audioTransform.isPlaying)
			{
				this.audioTransform.Play();
			}
			// From there until 0.1 s before the end, the start and motion sounds are cut and the
			// stop sound starts. hasPlayed is never cleared, so the stop sound plays once per
			// component.
			if (this.timeElapsed < this.length - 0.1f && this.timeElapsed > this.length - this.audioOnStop.clip.length && this.audioOnStop != null && !this.ignoreAudioTransform)
			{
				if (this.audioOnStart != null && this.audioOnStart.isPlaying)
				{
					this.audioOnStart.Stop();
				}
				if (this.audioTransform != null && this.audioTransform.isPlaying)
				{
					this.audioTransform.Stop();
				}
				if (!this.audioOnStop.isPlaying && !this.hasPlayed)
				{
					this.audioOnStop.Play();
					this.hasPlayed = true;
				}
			}
			if (this.audioStopOnStop && this.timeElapsed >= this.length - 0.1f && this.audioOnStop != null && this.audioOnStop.isPlaying)
			{
				this.audioOnStop.Stop();
			}
			// In this mode the motion sound loses 0.05 volume a frame, going from 1 to silent in
			// 20 frames.
			if (this.ignoreAudioTransform && this.timeElapsed >= this.length - 0.05f)
			{
				if (!this.audioOnStop.isPlaying && !this.hasPlayed)
				{
					this.audioOnStop.Play();
					this.hasPlayed = true;
				}
				if (this.audioTransform != null && this.audioTransform.isPlaying)
				{
					if (this.audioTransform.volume >= 0.05f)
					{
						this.audioTransform.volume -= 0.05f;
					}
					else
					{
						this.audioTransform.Stop();
					}
				}
			}
		}
	}

	public float length = 5f;

	public bool loop;

	public bool halfTransformFirstTime;

	public bool OverrideStartPosition;

	public float rotateX;

	public float rotateY;

	public float rotateZ;

	public float moveX;

	public float moveY;

	public float moveZ;

	public Vector3 StartPositionOverride = Vector3.zero;

	public Vector3 StartRotationOverride = Vector3.zero;

	private float timeElapsed;

	private float progress;

	private float animateSpeed;

	private float proportion;

	private Vector3 newRotation;

	public bool AnimateOnStart;

	public bool unscaledTime;

	public AudioSource audioOnStart;

	public AudioSource audioTransform;

	public AudioSource audioOnStop;

	public bool audioStopOnStop;

	public bool ignoreAudioTransform;

	private Vector3 startPosition = Vector3.zero;

	private Quaternion startRotation = Quaternion.identity;

	private bool hasPlayed;
}

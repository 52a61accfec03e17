/*
 * Spins a target, either this object or overridedTarget, about rotationAxis each frame, optionally
 * from random starting angles. It holds still while OmniVRSubScene.Pause is set.
 */
using System;
using UnityEngine;

public class ObjectRotator : MonoBehaviour
{
	/// <summary>
	/// The target is fixed here, so changing overridedTarget later has no effect.
	/// </summary>
	private void Start()
	{
		if (this.overridedTarget != null)
		{
			this.target = this.overridedTarget;
		}
		else
		{
			this.target = base.gameObject;
		}
		if (this.randomizeStartX)
		{
			this.target.transform.Rotate(Vector3.left, UnityEngine.Random.Range(0f, 360f), this.rotateSpace);
		}
		if (this.randomizeStartY)
		{
			this.target.transform.Rotate(Vector3.up, UnityEngine.Random.Range(0f, 360f), this.rotateSpace);
		}
		if (this.randomizeStartZ)
		{
			this.target.transform.Rotate(Vector3.right, UnityEngine.Random.Range(0f, 360f), this.rotateSpace);
		}
	}

	private void Update()
	{
		if (OmniVRSubScene.Pause)
		{
			return;
		}
		// In scaled mode the object turns rotationAmount times rotationSpeed degrees per second:
		// 90 and 1 at 0.02 s per frame is 1.8 degrees a frame. In unscaledTime mode the step is 1,
		// so the same settings turn 90 degrees every frame whatever the frame rate.
		float timeStep = (!this.unscaledTime) ? Time.deltaTime : 1f;
		this.target.transform.Rotate(this.rotationAxis, this.rotationAmount * this.rotationSpeed * timeStep, this.rotateSpace);
	}

	public Vector3 rotationAxis = Vector3.zero;

	public float rotationAmount = 1f;

	public float rotationSpeed = 1f;

	public bool randomizeStartX;

	public bool randomizeStartY;

	public bool randomizeStartZ;

	public Space rotateSpace = Space.Self;

	public GameObject overridedTarget;

	private GameObject target;

	public bool unscaledTime;
}

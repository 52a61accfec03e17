/*
 * Turns how far this transform moves each frame into a time modifier that is written to an
 * asymmetric time shifter created in Awake. Nothing happens until Activate stores the starting
 * position and sets IsActive. After that, Update compares the current position against the stored
 * one each frame. In continuous mode the shifter is driven by the distance moved. In tick mode a
 * simplified time shifter is requested each time the accumulated distance reaches a threshold.
 * Reset re-stores the starting pose without changing IsActive.
 */
using DG.Tweening;
using UnityEngine;

public class TimeshiftingTransform : MonoBehaviour
{
	public bool workInTicks;
	public float tickThreshold = 0.1f;
	public Vector2 movementTick = new Vector2(0.1f, 0.1f);
	public bool vibrateLeftHandHACK;
	public bool vibrateRightHandHACK;

	[Header("Movement")] public float MovementTimeshiftMultiplayer = 1.0f;
	[SerializeField] private float _minAmplitudeThreshold = 0.2f;
	public float movementTimeShiftAmount = 0.05f;
	private InstantTimeShifter movementTimeShifter;
	private Vector3 prevPosition = Vector3.zero;

	[Header("Rotation")] public float RotationTimeshiftMultiplayer = 1.0f;
	[SerializeField] private float _minRotationDeltaThreshold = 0.001f;

	[Header("Constat Timeshifter")] public bool workWithConstantTimeShifter = false;
	public bool isHead = false;

	private InstantTimeShifter rotationTimeShifter;
	private Vector3 prevRotation = Vector3.zero;
	public Vector3 MovementVector { get; private set; }
	public Vector3 RotationDiff { get; private set; }
	public bool IsActive { get; private set; }


	public void Awake()
	{
			movementTimeShifter = TimeControl.GetNewAsymmetricSmoothLinearInstantTimeShifter(10f, 10f);
			rotationTimeShifter = TimeControl.GetNewAsymmetricSmoothLinearInstantTimeShifter(10f, 10f);
	}

	public void Activate()
	{
		// Storing the current pose here means the first active frame measures movement from this
		// point, not from wherever the object was before.
		prevPosition = transform.position;
		prevRotation = transform.rotation.eulerAngles;
		IsActive = true;
	}

	public void Deactivate()
	{
		IsActive = false;
	}

	public void Update()
	{
		if (IsActive)
		{
			if (!workInTicks)
			{
				MovementVector = transform.position - prevPosition;
				float movementAmplitude = MovementVector.magnitude;

				// Distances under the threshold count as zero, so small jitter does not shift
				// time.
				if (movementAmplitude < _minAmplitudeThreshold)
				{
					movementAmplitude = 0;
					// A constant-mode shifter on a non-head object is set to either zero or
					// movementTimeShiftAmount and is not scaled by speed.
					if(workWithConstantTimeShifter && !isHead) movementTimeShifter.CurrentTimeModifier = 0.0f;
				}
				else
				{
					if (workWithConstantTimeShifter && !isHead) movementTimeShifter.CurrentTimeModifier = movementTimeShiftAmount;
				}

				// The frame-rate factor (1/dt)/60 is 1 at 60 fps. For example, 0.5 units moved
				// with multiplier 1 gives 0.5 at 60 fps, while at 30 fps the factor is 0.5, so the
				// result is 0.25.
				if(isHead || !workWithConstantTimeShifter) movementTimeShifter.CurrentTimeModifier = movementAmplitude * MovementTimeshiftMultiplayer * ((1.0f / Time.unscaledDeltaTime) / 60.0f);
				prevPosition = transform.position;
			}

			else
			{
				MovementVector = transform.position - prevPosition;
				float movementAmplitude = MovementVector.magnitude;

				// In tick mode prevPosition only moves when a tick fires, so slow motion adds up
				// across frames until it reaches tickThreshold.
				if (movementAmplitude >= tickThreshold)
				{
					TimeControl.GetNewSimplifiedTimeShifter(movementTick.x, movementTick.y);
					prevPosition = transform.position;
				}
			}
		}
	}

	public void Reset()
	{
		prevPosition = transform.position;
		prevRotation = transform.rotation.eulerAngles;
	}
}

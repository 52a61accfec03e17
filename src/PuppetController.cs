/*
 * Each frame, reads the InControl active device and integrates stick direction into speedX and
 * speedY. The jog button widens the range those speeds are clamped to, and the speeds drive
 * Animator parameters and direct transform motion. The left trigger ramps aimTime along
 * AimWeightCurve, whose value sets the "Aiming" layer weight and every aim IK solver weight;
 * shooting needs that weight above 0.5. Start hands this instance to two state machine behaviours,
 * so both must exist on the Animator.
 */
using UnityEngine;
using System.Collections.Generic;
using RootMotion.FinalIK;

public class PuppetController : MonoBehaviour
{
	public Animator Animator;

	public bool CanMove { get; set; }
	public AnimationCurve Speed = new AnimationCurve();
	public float SpeedValue = 1.0f;
	public AnimationCurve AimWeightCurve = new AnimationCurve();
	public AnimationCurve JogWeightCurve = new AnimationCurve();

	public List<IK> AimIKSolvers = new List<IK>();
	public GameObject Camera;

	/// <summary>
	/// Rebuilt from the jog weight every Update before they are used, so these starting values
	/// never reach the clamp.
	/// </summary>
	private float speedClampMin = -0.25f;
	private float speedClampMax = 0.25f;
	private float speedX;
	private float speedY;
	private float aimTime;
	private float jogTime;

	// Use this for initialization
	void Start ()
	{
		CanMove = true;
		Animator.GetBehaviour<BaseLayerBehaviour>().PuppetController = this;
		Animator.GetBehaviour<IdleStandBehaviour>().PuppetController = this;
	}
	
	// Update is called once per frame
	void Update ()
	{
		float xValue = InControl.InputManager.ActiveDevice.Direction.X;
		float yValue = InControl.InputManager.ActiveDevice.Direction.Y;
		
		// At full deflection, speed changes by SpeedValue per unscaled second; the ±0.01 band
		// ignores stick noise.
		if (xValue > 0.01f)
			speedX += Time.unscaledDeltaTime * SpeedValue * xValue;
		
		if (xValue < -0.01f)
			speedX += Time.unscaledDeltaTime * SpeedValue * xValue;
		
		if (yValue > 0.01f)
			speedY += Time.unscaledDeltaTime * SpeedValue * yValue;
		
		if (yValue < -0.01f)
			speedY += Time.unscaledDeltaTime * SpeedValue * yValue;


		// Ease back to ready
		if (Mathf.Abs(xValue) < 0.01f && Mathf.Abs(speedX) > 0.01f)
		{
			// Runs only while the stick is centred: it decays toward zero at SpeedValue per second
			// and snaps to zero instead of crossing it. With SpeedValue 1, dt 0.02 and speedX
			// 0.015, 0.015 - 0.02 < 0, so speedX becomes 0.
			if (Mathf.Abs(speedX)  - SpeedValue * Time.unscaledDeltaTime < 0)
				speedX = 0;
			else
			{
				speedX -= Mathf.Sign(speedX) * SpeedValue * Time.unscaledDeltaTime;
			}
		}

		if (Mathf.Abs(yValue) < 0.01f && Mathf.Abs(speedY) > 0.01f)
		{
			if (Mathf.Abs(speedY) - SpeedValue * Time.unscaledDeltaTime < 0)
				speedY = 0;
			else
			{
				speedY -= Mathf.Sign(speedY) * SpeedValue * Time.unscaledDeltaTime;
			}
		}

		if (InControl.InputManager.ActiveDevice.Action1.IsPressed)
		{
			jogTime += Time.unscaledDeltaTime;
		}
		else
		{
			jogTime -= Time.unscaledDeltaTime;
		}

		// Keeps jogTime between the curve's first and last key times, so releasing the button
		// ramps back down at once rather than from a value that kept growing.
		jogTime = ClampToCurve(jogTime, JogWeightCurve);

		// A jog weight of 0 gives a range of ±0.25 and a weight of 1 gives ±1.0; at 0.5 the range
		// is ±0.625.
		speedClampMin = -0.75f * JogWeightCurve.Evaluate(jogTime) - 0.25f;
		speedClampMax = 0.75f * JogWeightCurve.Evaluate(jogTime) + 0.25f;

		DebugText.WriteLine("speedClampMin: " + speedClampMin);
		DebugText.WriteLine("speedClampMax: " + speedClampMax);
				
		speedX = Mathf.Clamp(speedX, speedClampMin, speedClampMax);
		speedY = Mathf.Clamp(speedY, speedClampMin, speedClampMax);
		
		// Clears tiny residues so the Animator and the movement below see an exact zero.
		if (Mathf.Abs(speedX) < 0.01f )
			speedX = 0;

		if (Mathf.Abs(speedY) < 0.01f )
			speedY = 0;
		
		Animator.SetBool("Crouching", InControl.InputManager.ActiveDevice.RightTrigger.IsPressed);

		Animator.SetFloat("Right", speedX);
		Animator.SetFloat("Forward", speedY);
		Animator.SetFloat("Speed", (Mathf.Abs(speedY) + Mathf.Abs( speedX))/2);

		if (CanMove)
		{
			this.gameObject.transform.position += this.gameObject.transform.forward * Time.unscaledDeltaTime * Speed.Evaluate(Mathf.Abs(speedY)) * Mathf.Sign(speedY);

			this.gameObject.transform.position += this.gameObject.transform.right * Time.unscaledDeltaTime * Speed.Evaluate(Mathf.Abs(speedX)) * Mathf.Sign(speedX);
		}

		Animator.SetBool("Jump", InControl.InputManager.ActiveDevice.Action2.IsPressed);
		
		if (InControl.InputManager.ActiveDevice.LeftTrigger.IsPressed)
		{
			aimTime += Time.unscaledDeltaTime;
			Animator.SetBool("Aiming", true);
		}
		else
		{
			aimTime -= Time.unscaledDeltaTime;
			Animator.SetBool("Aiming", false);
			// The camera orbits only while not aiming, by 5 degrees per frame at full right-stick
			// deflection; the step is not scaled by time.
			if (Camera != null)
				Camera.transform.RotateAround(this.gameObject.transform.position, Vector3.up,InControl.InputManager.ActiveDevice.RightStickX.Value*5f);
		}


		aimTime = ClampToCurve(aimTime, AimWeightCurve);

		float curveWeight = AimWeightCurve.Evaluate(aimTime);
		
		Animator.SetLayerWeight(Animator.GetLayerIndex("Aiming"), curveWeight);
		
		foreach (IK ik in AimIKSolvers)
		{
			ik.GetIKSolver().IKPositionWeight = curveWeight;
		}

		// Shooting is allowed only once the aim blend passes halfway, whatever the bumper state.
		if (InControl.InputManager.ActiveDevice.RightBumper && curveWeight > 0.5f)
		{
			Animator.SetBool("Shooting", true);
		}
		else
		{
			Animator.SetBool("Shooting", false);
		}
	}

	/// <summary>
	/// Reads the time of the first and last keys, so the curve must have at least one key, or
	/// keys[0] throws.
	/// </summary>
	float ClampToCurve(float value, AnimationCurve curve)
	{
		var minTime = curve.keys[0].time;
		var maxTime = curve.keys[curve.length - 1].time;
		
		return Mathf.Clamp(value, minTime, maxTime);
	}
}

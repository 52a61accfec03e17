/*
 * Drives a FogOverrider vertex ripple from VR hands reaching into a sphere. Each frame, it
 * compares each hand's distance from the SphereCollider centre with the previous frame's distance
 * to detect entry and exit. Enter, stay and exit handlers then change ripplePower and
 * rippleRadius. The epicentre follows the hand that is inside, or the midpoint of both hands. Each
 * frame ends by writing these values into the FogOverrider.
 */
using UnityEngine;

public class ReactToHand : MonoBehaviour
{
	public float maxRipplePower = 5f;
	
	
	private Vector3 centralPoint;
	private float radius;
	
	private float leftHandDistanceOld;
	private float rightHandDistanceOld;
	
	
	private FogOverrider fogOv;
	
	private Vector3 handPosition;
	private float ripplePower;
	private float rippleRadius;
	
	public float minRipplePower;
	private float rippleRadiusRising = 1f;
	
	private bool leftHandInside;
	private bool rightHandInside;



	void Start ()
	{
		// Centre and radius are captured once in world terms, from the position plus the local
		// centre offset. Later movement, rotation or scale of the object is not reflected.
		centralPoint = transform.position + GetComponent<SphereCollider>().center;
		radius = GetComponent<SphereCollider>().radius;
		
		fogOv = GetComponent<FogOverrider>();
	}
	
	
	void Update ()
	{
		float leftHandDistance = Vector3.Distance(VrTrackingSystem.Avatar.LeftHand.position, centralPoint);
		float rightHandDistance = Vector3.Distance(VrTrackingSystem.Avatar.RightHand.position, centralPoint);
		
		
		if (leftHandDistance < radius)
		{
			// Entry is a crossing: inside this frame, and at or beyond the radius last frame. The
			// flag is set before the handler runs so its checks see the new state.
			if (leftHandDistanceOld >= radius)
			{
				leftHandInside = true;
				HandEntersObject();
			}
			
			// Runs on every frame the hand is inside, including the entry frame. With both hands
			// inside, it runs twice per frame, so its per-frame changes apply twice.
			HandStaysInsideObject();
		}
		else
		{
			if (leftHandDistanceOld <= radius)
			{
				leftHandInside = false;
				HandExitsObject();
			}
		}
		
		if (rightHandDistance < radius)
		{
			if (rightHandDistanceOld >= radius)
			{
				rightHandInside = true;
				HandEntersObject();
			}
			
			HandStaysInsideObject();
		}
		else 
		{
			if (rightHandDistanceOld <= radius)
			{
				rightHandInside = false;
				HandExitsObject();
			}
		}
		
		
		
		// Saved for the next frame's crossing test.
		leftHandDistanceOld = leftHandDistance;
		rightHandDistanceOld = rightHandDistance;
		
		
		
		// Decay applies only when neither hand is inside.
		if (rightHandInside == false && leftHandInside == false)
		{
			visualOnNoHandInsideObjectEnterFrame();
		}
		
		
		updateFogOverriderValues();
	}
	
	
	
	void HandEntersObject()
	{
		if (leftHandInside == true || rightHandInside == true)
		{
			visualOnFirstHandEntersObjectEvent();
		}
		else if (leftHandInside == true)
		{
			visualOnSecondHandEntersObjectEvent();
		}
		else if (rightHandInside == true)
		{
			visualOnSecondHandEntersObjectEvent();
		}
		
	}
	
	
	
	void HandStaysInsideObject()
	{
		if (leftHandInside == true && rightHandInside == true)
		{
			handPosition = (VrTrackingSystem.Avatar.LeftHand.position + VrTrackingSystem.Avatar.RightHand.position) / 2;
		}
		else if (leftHandInside == true)
		{
			handPosition = VrTrackingSystem.Avatar.LeftHand.position;
		}
		else if (rightHandInside == true)
		{
			handPosition = VrTrackingSystem.Avatar.RightHand.position;
		}
		
		visualOnHandStaysInsideObjectEnterFrame();
		
	}
	
	
	
	void HandExitsObject()
	{
		if (leftHandInside == false && rightHandInside == false)
		{
			visualOnAllHandsLeaveObjectEvent();
		}
		else if (leftHandInside == false)
		{
			visualOnOneHandLeaveObjectOneStaysEvent();
		}
		else if (rightHandInside == false)
		{
			visualOnOneHandLeaveObjectOneStaysEvent();
		}
		
	}
	
	
	
	
	
	void updateFogOverriderValues()
	{
		fogOv.overrideVertexRippleEpicentrumValue = handPosition;
		// Only the value written out is clamped; ripplePower itself may sit outside
		// minRipplePower..maxRipplePower.
		fogOv.overrideVertexRipplePowerValue = Mathf.Clamp(ripplePower, minRipplePower, maxRipplePower);
		fogOv.overrideVertexRippleRadiusValue = rippleRadius;
		fogOv.overrideVertexRipple = true;
	}
	
	void visualOnNoHandInsideObjectEnterFrame()
	{
		// Power falls 1.5 per second while the radius widens 1 per second. When power drops below
		// zero, both reset to zero, and power never exceeds 2 here.
		ripplePower -= 1.5f * Time.unscaledDeltaTime;
		rippleRadius += 1 * Time.unscaledDeltaTime;
		
		if (ripplePower < 0)
		{
			ripplePower = 0;
			rippleRadius = 0;
		}
		
		if (ripplePower > 2)
		{
			ripplePower = 2f;
		}
		
		
	}
	
	void visualOnHandStaysInsideObjectEnterFrame()
	{
		ripplePower -= 1.5f * Time.unscaledDeltaTime;
		// The radius grows 9 per second until it reaches 5, then rippleRadiusRising flips and it
		// shrinks at the same rate down to 0.1. From 0.1, reaching 5 takes about 0.54 s. Power is
		// held at 0.5 or more.
		rippleRadius += 9 * Time.unscaledDeltaTime * rippleRadiusRising;
		
		
		if (ripplePower < 0.5f)
		{
			ripplePower = 0.5f;
		}
		
		if (rippleRadius > 5)
		{
			rippleRadius = 5;
			rippleRadiusRising = -1;
		}
		
		if (rippleRadius < 0.1f)
		{
			rippleRadius = 0.1f;
		}
		
	}
	
	void visualOnAllHandsLeaveObjectEvent()
	{
		// A pulse of power that the no-hands decay then wears down.
		ripplePower += 1f;
	}
	
	void visualOnOneHandLeaveObjectOneStaysEvent()
	{
		
	}
	
	void visualOnFirstHandEntersObjectEvent()
	{	
		// Entry adds 2 to power and halves the radius, and it restarts the radius growth by
		// resetting rippleRadiusRising.
		ripplePower += 2f;
		rippleRadius *= 0.5f;
		rippleRadiusRising = 1;
	}
	
	void visualOnSecondHandEntersObjectEvent()
	{
		ripplePower += 1f;
		rippleRadius *= 0.5f;
	}
	
}

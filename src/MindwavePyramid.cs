/*
 * Each frame, copies one FogOverrider's vertex ripple override settings onto another, so the
 * Target follows the Source.
 */
using UnityEngine;

public class MindwavePyramid : MonoBehaviour {

	public FogOverrider Source;
	public FogOverrider Target;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		Target.overrideVertexRipple = Source.overrideVertexRipple;
		Target.isOverriderActive = Source.isOverriderActive;
		Target.overrideVertexRippleEpicentrumValue = Source.overrideVertexRippleEpicentrumValue;
		// Only the power is scaled down: a Source power of 10 gives the Target 2.
		Target.overrideVertexRipplePowerValue = Source.overrideVertexRipplePowerValue/5f;
		Target.overrideVertexRippleRadiusValue = Source.overrideVertexRippleRadiusValue;
	}
}

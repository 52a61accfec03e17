using UnityEngine;

/// <summary>
/// Holds no logic; TurretGun only turns this transform about the vertical axis.
/// </summary>
public class Turret : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

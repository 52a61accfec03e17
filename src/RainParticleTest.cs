using UnityEngine;

public class RainParticleTest : MonoBehaviour 
{
	ParticleSystemRenderer particle;

	[SerializeField]
	private float targetVelocityScale = 0.05f;
	// Use this for initialization
	void Awake () 
	{
		particle = GetComponent<ParticleSystemRenderer>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Eases 20% of the way toward timeScale times target each frame, e.g. from 0 at timeScale
		// 1: 0.01, then 0.018.
		particle.velocityScale += (Time.timeScale * targetVelocityScale - particle.velocityScale)*0.2f;

		float osf = TimeControl.MapRange(Time.timeScale, 0.005f, 0.65f, 0.1f, 0.015f);
	}
}

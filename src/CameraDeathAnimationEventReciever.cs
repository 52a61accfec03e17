/*
 * Relays the end of the camera death animation to PlayerActionsBase.OnCameraDeathComplete, which
 * Awake binds, so that singleton must exist by then.
 */
using UnityEngine;

public class CameraDeathAnimationEventReciever : MonoBehaviour
{
	public delegate void DeathComplete();

	public DeathComplete OnDeathEffectComplete;

	private void Awake()
	{
		OnDeathEffectComplete = new DeathComplete(MonoBehaviourSingleton<PlayerActionsBase>.Instance.OnCameraDeathComplete);
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void OnDeathAnimationComplete()
	{
		OnDeathEffectComplete();
	}
}

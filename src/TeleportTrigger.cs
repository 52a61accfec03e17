using Utilities.CameraEffects;
using UnityEngine;

public class TeleportTrigger : MonoBehaviour
{
	public Transform Target;

	public Transform LookTarget;

	public string Notification = string.Empty;

	private void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.CompareTag("Player"))
		{
			// Plays on every player entry, because this trigger is never destroyed.
			MonoBehaviourSingleton<CameraEffectsManager>.Instance["StaticPunch"].Play();
			// The rig is moved, as the level's own teleports do; the player's body follows the head.
			Transform rig = VrTrackingSystem.Avatar.transform;
			if (Target != null)
			{
				rig.position = Target.position;
			}
			if (LookTarget != null)
			{
				rig.LookAt(new Vector3(LookTarget.position.x, rig.position.y, LookTarget.position.z));
			}
			// An empty notification plays only the effect.
			if (Notification != string.Empty)
			{
				TextManager.DisplayQuick(Notification, 0.4f);
			}
		}
	}
}

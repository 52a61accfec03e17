/*
 * Plays hitSound through the AudioManager at this object's position when a collision's relative
 * speed exceeds minimumVelocity.
 */
using UnityEngine;

public class PlaySoundOnCollision : MonoBehaviour
{
	private void OnCollisionEnter(Collision col)
	{
		if (this.hitSound != null && col.relativeVelocity.magnitude > this.minimumVelocity)
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlaySound(this.hitSound, base.transform.position, 0f, 128, false);
		}
	}

	public GameObject hitSound;

	public float minimumVelocity;
}

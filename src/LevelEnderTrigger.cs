/*
 * When a Player-tagged collider enters, destroys this trigger's GameObject, but only if a
 * LevelFlowControl exists in the scene.
 */
using UnityEngine;

public class LevelEnderTrigger : MonoBehaviour
{
	private void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.CompareTag("Player"))
		{
			LevelFlowControl levelFlowControl = Object.FindObjectOfType<LevelFlowControl>();
			if (levelFlowControl != null)
			{
				Object.Destroy(base.gameObject);
			}
		}
	}
}

/*
 * Trigger component whose enter handler does nothing for any collider.
 */
using UnityEngine;

public class UniversalDeathTrigger : MonoBehaviour
{
	private void OnTriggerEnter(Collider col)
	{
	}
}

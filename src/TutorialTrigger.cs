/*
 * Asks the tutorial manager for a message the first time the player enters, passing the knowledge
 * key, timeout and delay through unchanged.
 */
using System;
using UnityEngine;

public class TutorialTrigger : MonoBehaviour
{
	public string RequiredPlayerKnowledge = string.Empty;

	public string Message = string.Empty;

	public float OptionalTimeOut = -1f;

	public float OptionalDelay = -1f;

	private bool counting = true;

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.CompareTag("Player"))
		{
			TutorialManager.CURRENT.RequestTutorialMessage(Message, RequiredPlayerKnowledge, OptionalTimeOut, OptionalDelay);
			// The object is destroyed so the request happens only once.
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}

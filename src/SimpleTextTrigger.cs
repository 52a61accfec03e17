/*
 * Shows a message once when the player walks in, unless a challenge is active.
 */
using System;
using UnityEngine;

public class SimpleTextTrigger : MonoBehaviour
{
	public string Text;

	public bool UseLocalizedText;

	public bool silent;

	public float delay = 0.5f;

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.CompareTag("Player") && base.isActiveAndEnabled && GameplayModifiers.CurrentChallenge == null)
		{
			string text = ((!UseLocalizedText) ? Text : Text.T());
			// A '|' separates messages, so "A|B" is shown as two.
			string[] texts = text.Split('|');
			TextManager.DisplayQuick(texts, silent, delay);
			// Removing the object makes it fire only once.
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}

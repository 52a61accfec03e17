using UnityEngine;

public class ResetPosition : MonoBehaviour
{
	private void Start()
	{
		// Needs a parent with EvneTiaBody, or LateUpdate throws.
		this.parentsBody = base.transform.parent.GetComponent<EvneTiaBody>();
	}

	/// <summary>
	/// LateUpdate overrides animation or physics offsets from this frame; only while being killed
	/// may the child drift.
	/// </summary>
	private void LateUpdate()
	{
		if (!this.parentsBody.beingKilled)
		{
			base.transform.localPosition = Vector3.zero;
		}
	}

	private EvneTiaBody parentsBody;
}

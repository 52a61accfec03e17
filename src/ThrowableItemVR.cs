/*
 * Throwable item variant whose shatter only sets the shattered flag and logs, and whose
 * reparenting into the pickups folder does nothing.
 */
using UnityEngine;

public class ThrowableItemVR : ThrowableItem
{

	public bool DisableRigidbody = false;

	public override void Awake()
	{
		base.Awake();
	}

	protected override void ShatterInternal(Vector3 origin)
	{
		shattered = true;
		Debug.Log("clear shatter internal");

	}

	protected override void SetParentToFolderPickups()
	{

	}
}

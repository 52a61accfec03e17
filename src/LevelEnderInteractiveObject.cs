/*
 * When used, this removes its own object if the scene has a LevelFlowControl, and it is marked
 * Used either way.
 */
using System;
using UnityEngine;

public class LevelEnderInteractiveObject : InteractiveObject
{
	public override void Activate()
	{
		LevelFlowControl levelFlowControl = UnityEngine.Object.FindObjectOfType<LevelFlowControl>();
		if (levelFlowControl != null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		this.Used = true;
	}
}

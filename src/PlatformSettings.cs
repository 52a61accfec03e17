/*
 * Holds per-platform VR settings: device type, starting offset and control scheme. The static
 * Default instance is built on first access with an unrecognized device, zero offset and trigger
 * pickup.
 */
using UnityEngine;
using System;

[Serializable]
public class PlatformSettings
{
	public VrDevice deviceType;
	public Vector3 startingOffset;
	public ControleScheme controleScheme = ControleScheme.TriggerPickup;

	private static PlatformSettings defaultSettings;
	/// <summary>
	/// The same cached instance is returned on every access, so a change made through it is seen by
	/// every caller.
	/// </summary>
	public static PlatformSettings Default
	{
		get
		{
			if (defaultSettings == null)
			{
				defaultSettings = new PlatformSettings();
				defaultSettings.controleScheme = ControleScheme.TriggerPickup;
				defaultSettings.deviceType = VrDevice.Unrecognized;
				defaultSettings.startingOffset = Vector3.zero;
			}
			return defaultSettings;
		}
	}
}

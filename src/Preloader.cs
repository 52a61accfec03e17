/*
 * Stores the device's unique identifier in a static field at Awake; the field reads empty before
 * then.
 */
using UnityEngine;

public class Preloader : MonoBehaviour
{
	private void Awake()
	{
		Preloader.deviceID = SystemInfo.deviceUniqueIdentifier;
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public static string deviceID = string.Empty;
}

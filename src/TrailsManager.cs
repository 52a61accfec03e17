/*
 * Global access point to the trail prefab list; whichever instance runs Awake last is stored.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrailsManager : MonoBehaviour
{
	public static TrailsManager Instance { get; private set; }
	public List<GameObject> TrailPrefabs = new List<GameObject>();

	private void Awake()
	{
		Instance = this;
	}
}

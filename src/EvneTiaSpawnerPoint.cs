using UnityEngine;

/// <summary>
/// A place where an EvneTiaSpawner above it may bring in an enemy, facing this transform's
/// forward. Only points active in the hierarchy are used.
/// </summary>
public class EvneTiaSpawnerPoint : MonoBehaviour {
}

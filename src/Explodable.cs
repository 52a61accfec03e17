using UnityEngine;
using Exploder.MeshCutter;
using Exploder;
using Exploder.Utils;

/// <summary>
/// Has no members.
/// </summary>
public class Explodable : MonoBehaviour {
}

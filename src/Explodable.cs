/*
 * Declares a MonoBehaviour component with no fields or methods.
 */
using UnityEngine;
using Exploder.MeshCutter;
using Exploder;

public class Explodable : MonoBehaviour {
}

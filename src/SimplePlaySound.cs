/*
 * Declares an empty MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;


public class SimplePlaySound : MonoBehaviour {
}

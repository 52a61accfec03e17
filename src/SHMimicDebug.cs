/*
 * Declares SHMimicDebug as a MonoBehaviour that has no fields or methods.
 */
using UnityEngine;
using SHReplays;

public class SHMimicDebug : MonoBehaviour {

}

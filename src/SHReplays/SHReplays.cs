/*
 * Declares the SHReplays MonoBehaviour inside the namespace of the same name, with no members.
 */
using UnityEngine;

namespace SHReplays {
    public class SHReplays : MonoBehaviour {
      
    }
}

/*
 * Declares SHMimicComponent in SHReplays as a MonoBehaviour with no members.
 */
using UnityEngine;

namespace SHReplays {
    public class SHMimicComponent : MonoBehaviour {

    }
}

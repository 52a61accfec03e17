/*
 * Base component whose Execute does nothing until a subclass overrides it.
 */
using UnityEngine;

public class GenericExecutable : MonoBehaviour {

    public virtual void Execute() { }
}

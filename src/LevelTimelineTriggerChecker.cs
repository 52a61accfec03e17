using UnityEngine;
using System.Collections.Generic;

public class LevelTimelineTriggerChecker : MonoBehaviour
{
    #region Public Fields

    public string WatchedTag = string.Empty;

    #endregion

    #region Private Fields

    private List<Collider> currentlyCollidingObjects = new List<Collider>();
    private bool triggered = false;

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets whether any watched object is currently inside this trigger
    /// </summary>
    public bool ObjectHasEntered
    {
        get
        {
            return currentlyCollidingObjects.Count > 0;
        }
    }

    #endregion

    #region Event Functions

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(WatchedTag))
        {
            // Each matching enter adds one entry, so a collider that enters twice without leaving
            // is listed twice until it exits.
            currentlyCollidingObjects.Add(other);
            triggered = true;
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (triggered)
            return;

        if (other.CompareTag(WatchedTag))
        {
            // Only runs before any enter has been seen, so a watched object already inside at
            // start sets the flag and is added to the list.
            currentlyCollidingObjects.Add(other);
            triggered = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag(WatchedTag))
        {
            currentlyCollidingObjects.RemoveAll(x => x == other);
        }
    }

    #endregion
}

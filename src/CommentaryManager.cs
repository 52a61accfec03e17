using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Takes note of the actions worth a comment as they happen, counting each kind.
/// </summary>
public static class CommentaryManager
{
    private static readonly Dictionary<CommentedAction, int> counts = new Dictionary<CommentedAction, int>();

    public static void RegisterAction(CommentedAction action)
    {
        int count;
        counts.TryGetValue(action, out count);
        counts[action] = ++count;
        Debug.Log("Commentary: " + action + " x" + count);
    }
}

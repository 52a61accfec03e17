/*
 * Finds the first GameObject named childName by depth-first search of a hierarchy, checking the
 * starting object itself before any of its children in transform order.
 */
using UnityEngine;

namespace Assets.Scripts.Other
{
    public static class GameObjectExetensions
    {
        public static GameObject GetFirstChildByNameRecursive(this GameObject gameObject, string childName) {
            if (gameObject.name == childName)
            {
                return gameObject;
            }

            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                GameObject go = gameObject.transform.GetChild(i).gameObject;
                // Each child's whole subtree is searched before the next sibling, and null from a
                // subtree means no match was found there.
                GameObject childResult = GetFirstChildByNameRecursive(go, childName);
                if (childResult != null)
                {
                    return childResult;
                }
            }

            return null;
        }
    }
}

/*
 * Collects Unity transforms and pairs each one with a freshly generated GUID string, for later
 * enumeration through GetTrackedObjects.
 */
namespace ObdaDex
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class Eltalin_TrackedObject
    {
        private List<TrackedObject> objectList;

        public Eltalin_TrackedObject()
        {
            objectList = new List<TrackedObject>();
        }

        public Eltalin_TrackedObject(Transform aTransform)
        {
            objectList = new List<TrackedObject>();
            Add(aTransform);
        }

        public Eltalin_TrackedObject(List<Transform> aTransformList)
        {
            objectList = new List<TrackedObject>();
            Add(aTransformList);
        }

        /// <summary>
        /// Each call makes a new GUID, so adding the same transform twice gives two entries with
        /// different IDs.
        /// </summary>
        public void Add(Transform aTransform)
        {
            var guid = System.Guid.NewGuid().ToString();
            objectList.Add(new TrackedObject(guid, aTransform));
        }

        public void Add(List<Transform> aTransformList)
        {
            foreach (var transform in aTransformList)
            {
                Add(transform);
            }
        }

        /// <summary>
        /// Returns the internal list itself. Later Add calls show through an enumerable obtained
        /// earlier, and adding while it is being enumerated makes the List enumerator throw.
        /// </summary>
        internal IEnumerable<TrackedObject> GetTrackedObjects()
        {
            return objectList;
        }

        internal struct TrackedObject
        {
            internal string SensorGUID;
            internal Transform SensorTransform;

            internal TrackedObject(string aGuid, Transform aSensorTransform)
            {
                SensorGUID = aGuid;
                SensorTransform = aSensorTransform;
            }
        }
    }
}

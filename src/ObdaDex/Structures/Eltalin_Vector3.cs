namespace ObdaDex.Structures
{
    using System;
    using UnityEngine;

    /// <summary>
    /// A 3D point stored with its coordinates rounded to the given number of decimals.
    /// </summary>
    [Serializable]
    internal class Eltalin_Vector3
    {
        [SerializeField]
        internal double x;

        [SerializeField]
        internal double y;

        [SerializeField]
        internal double z;

        internal Eltalin_Vector3(Vector3 aVector, int decimals)
        {
            x = Math.Round(aVector.x, decimals);
            y = Math.Round(aVector.y, decimals);
            z = Math.Round(aVector.z, decimals);
        }
    }
}

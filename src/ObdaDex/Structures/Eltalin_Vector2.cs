namespace ObdaDex.Structures
{
    using System;
    using UnityEngine;

    /// <summary>
    /// A 2D point stored with its coordinates rounded to the given number of decimals.
    /// </summary>
    [Serializable]
    internal class Eltalin_Vector2
    {
        [SerializeField]
        internal double x;

        [SerializeField]
        internal double y;

        internal Eltalin_Vector2(float x, float y, int decimals)
        {
            this.x = Math.Round(x, decimals);
            this.y = Math.Round(y, decimals);
        }
    }
}

/*
 * Static quaternion helpers for turning rotations around a fixed axis, changing space and picking
 * a vector's dominant axis, plus a Warning class that lets one message through and then stays
 * silent while its shared logged flag remains true.
 */
using UnityEngine;

namespace RootMotion
{
	/// <summary>
	/// Quaternion utilities.
	/// </summary>
	public static class QuaTools
	{

        /// <summary>
        /// Rotates a Quaternion 'fromDirection' around 'axis' to 'toDirection'
        /// </summary>
        public static Quaternion FromToAroundAxis(Vector3 fromDirection, Vector3 toDirection, Vector3 axis) {
            Quaternion f = Quaternion.FromToRotation(fromDirection, toDirection);
            float angle = 0;
            Vector3 ax = Vector3.zero;
            f.ToAngleAxis(out angle, out ax);
            float dot = Vector3.Dot(ax, axis);
            // ToAngleAxis reports the rotation about its own axis; the same turn about the
            // opposite axis has a negated angle, so the sign follows the dot product and only the
            // angle survives.
            if (dot < 0f) angle = -angle;

            return Quaternion.AngleAxis(angle, axis);
        }

        /// Convert Quaternion 'rotation' to local space
        public static Quaternion RotationToLocalSpace(Quaternion space, Quaternion rotation) {
            // Equals Inverse(rotation) * space; with space at identity this returns
            // Inverse(rotation).
            return Quaternion.Inverse(Quaternion.Inverse(space) * rotation);
        }

        /// <summary>
        /// Gets the Quaternion that rotates a Quaternion 'from' to a Quaternion 'to'.
        /// </summary>
        public static Quaternion FromToRotation(Quaternion from, Quaternion to) {
            // Unity's quaternion == is approximate, so nearly equal inputs return an exact
            // identity.
            if (to == from) return Quaternion.identity;

            return to * Quaternion.Inverse(from);
        }
		
		/// <summary>
		/// Gets the primary Axis of a Vector3 'v'.
		/// </summary>
		public static Vector3 GetAxis(Vector3 v) {
			// For example, v = (0.2, -0.9, 0.5): |y| = 0.9 beats |x| = 0.2 and |z| = 0.5, and y is
			// negative, so the result is -up. Ties keep the earlier axis, and a zero vector gives
			// right.
			Vector3 axis = Vector3.right;
			bool neg = false;
			float dot = Vector3.Dot(v, Vector3.right);
			float max = Mathf.Abs(dot);
			
			if (dot < 0f) neg = true;
			
			float dot2 = Vector3.Dot(v, Vector3.up);
			float an2 = Mathf.Abs(dot2);
			
			if (an2 > max)
			{
				max = an2;
				axis = Vector3.up;
				neg = dot2 < 0f;
			}

			float dot3 = Vector3.Dot(v, Vector3.forward);
			float an3 = Mathf.Abs(dot3);
			if (an3 > max)
			{
				axis = Vector3.forward;
				neg = dot3 < 0f;
			}
			
			if (neg) axis = -axis;
			
			return axis;
		}
		
	}

    public static class Warning {

        public delegate void Logger(string message);

        /// <summary>
        /// Once true, both Log overloads return early until something sets it back to false.
        /// </summary>
        public static bool logged;

        public static void Log(string message, Warning.Logger logger, bool logInEditMode = false) {
            // Outside play mode nothing is logged, and the flag stays unset, unless logInEditMode
            // is passed.
            if (!logInEditMode && !Application.isPlaying) return;
            if (logged) return;
            if (logger != null) logger(message);

            logged = true;
        }

        public static void Log(string message, Transform context, bool logInEditMode = false) {
            if (!logInEditMode && !Application.isPlaying) return;
            if (logged) return;

            Debug.LogWarning(message, context);
            logged = true;
        }

    }
}

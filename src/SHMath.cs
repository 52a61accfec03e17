/*
 * Holds angle and rotation helpers for vectors, working in degrees or radians.
 */
using UnityEngine;

internal static class SHMath
{
    public static float SignedAngle(Vector3 va, Vector3 vb)
    {
        va.Normalize();
        vb.Normalize();
        // The clamp keeps Acos defined when rounding pushes the dot product just past ±1. Example:
        // (1,0,0) and (0,0,1) give a dot of 0 and an angle of π/2. Their cross product is
        // (0,-1,0), so the result is -π/2.
        float angle = Mathf.Acos(Mathf.Clamp(Vector3.Dot(va, vb), -1f, 1f));
        Vector3 cross = Vector3.Cross(va, vb);
        if (Vector3.Dot(Vector3.up, cross) < 0)
            angle = -angle;
        return angle;
    }

    public static float SignedAngleDeg(Vector3 va, Vector3 vb)
    {
        return SignedAngle(va, vb)*Mathf.Rad2Deg;
    }

    public static Vector2 RotateVector2(Vector2 v, float radians)
    {
        float cos = Mathf.Cos(radians);
        float sin = Mathf.Sin(radians);
        // Builds a Vector3 that converts to Vector2, so z is dropped.
        return new Vector3(cos*v.x - sin*v.y, sin*v.x + cos*v.y);
    }

    public static Vector2 RotateVector2Deg(Vector3 v, float degrees)
    {
        return RotateVector2(v, degrees*Mathf.Deg2Rad);
    }

    public static Vector3 RotateVector3(Vector3 v, float radians)
    {
        float cos = Mathf.Cos(radians);
        float sin = Mathf.Sin(radians);
        // Rotates within the XZ plane, and the result's y is always 0.
        return new Vector3(cos * v.x - sin * v.z, 0 ,sin * v.x + cos * v.z);
    }

    public static Vector3 RotateVector3Deg(Vector3 v, float degrees)
    {
        return RotateVector3(v, degrees * Mathf.Deg2Rad);
    }

    public static Vector3 Min(Vector3 va, Vector3 vb)
    {
        // Returns the shorter vector; on equal lengths it returns vb.
        return va.magnitude >= vb.magnitude ? vb : va;
    }
}

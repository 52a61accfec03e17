/*
 * A serializable pair of linear and angular velocity vectors for a controller.
 */
using UnityEngine;

[System.Serializable]
public struct ControllerPhysics
{
    public Vector3 velocity;
    public Vector3 angularVelocity;
}

/*
 * Pairs a GameObject with an integer material ID number.
 */
using UnityEngine;

public struct ObjectMaterialIdNumPair
{
    public GameObject gameObject;

    public int materialIdNum;
}

/*
 * Four display styles: full frontal, random all around, world, and overlay.
 */
using UnityEngine;


public enum MindControlWordStyle
{
    FullFrontal,
    RandomAllAround,
    World,
    Overlay
}

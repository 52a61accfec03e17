/*
 * Four explosion states in declared order: preparing, ready, exploding, finished.
 */
using UnityEngine;

public enum CachedExplosionState
{
    Preparing,
    Ready,
    Exploding,
    Finished,
}

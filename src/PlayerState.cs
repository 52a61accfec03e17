/*
 * Player states: none, dying, dead, level won, and fading out.
 */
using UnityEngine;

public enum PlayerState
{
    None,
    Dying,
    Dead,
    LevelWin,
    FadeOut
}

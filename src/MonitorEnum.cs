/*
 * Four monitor positions: front left, front right, front middle, near window.
 */
using UnityEngine;


public enum MonitorEnum
{
    FrontLeft,
    FrontRight,
    NearWindow,
    FrontMiddle
}

/*
 * Holds four integer IDs for frame pivot and bounding-box size properties.
 */
using UnityEngine;

public struct FrameMaterialID
{
    public int _FramePivotXID;
    public int _FramePivotYID;
    public int _BoundingBoxDimensionWidthID;
    public int _BoundingBoxDimensionHeightID;
}

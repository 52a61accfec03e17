/*
 * Ways an image fits the screen: crop, fill, stretch, or custom rectangle.
 */
using UnityEngine;

public enum ImageScreenMode
{
    Crop,
    Fill,
    Stretch,
    CustomRect,
}

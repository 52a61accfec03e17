using System;
using UnityEngine;

/// <summary>
/// A monitor picture cut from a sprite sheet texture, framesHorizontally by framesVertically frames.
/// </summary>
[Serializable]
public class MonitorScreenSpriteSheetDistributor : MonitorScreenDistributor
{
    public Texture textureOnScreen;
    public int framesHorizontally = 1;
    public int framesVertically = 1;

    public override int FrameCount
    {
        get { return framesHorizontally * framesVertically; }
    }

    public override void Apply(SingleSlotSpritesheetMaterialController screen)
    {
        screen.setTexture(textureOnScreen);
        screen.setFrameSpecs(framesHorizontally, framesVertically);
    }
}

/*
 * At game start, swaps the sprite-sheet movie shown on monitor screens for the one authored for
 * the current VR device. Each sheet whose device matches is looked up by distributor name in the
 * scene's collector, and its texture and frame grid are copied onto that distributor. When the
 * collector is missing nothing changes, and a warning is logged in debug mode.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialMoviesSystem : GameSystem
{

    public List<TutorialMovieSheet> sheets = new List<TutorialMovieSheet>();

    public override void OnGameInitialize(VrPlayerAvatar avatar, PlatformSettings currentPlatformSettings)
    {
        if (MonitorScreenDistributorCollector.Instance != null)
        {
            for (int i = 0; i < sheets.Count; i++)
            {
                // When several matching sheets name the same distributor, the last one in the list
                // wins.
                if (sheets[i].device == currentPlatformSettings.deviceType)
                {
                    var distributorDefinition = (MonitorScreenSpriteSheetDistributor)MonitorScreenDistributorCollector.Instance.GetDistributorDefinition(sheets[i].distributorName);
                    if (distributorDefinition != null)
                    {
                        distributorDefinition.textureOnScreen = sheets[i].spritesheetTexture;
                        distributorDefinition.framesHorizontally = sheets[i].horizontalSpritesCount;
                        distributorDefinition.framesVertically = sheets[i].vertialSpritesCount;
                        if (debugMode)
                        {
                            Debug.Log("Corrected monitor: " + sheets[i].device + " Name: " + sheets[i].distributorName);
                        }

                    }
                }
            }
        }
        else
        {
            if (debugMode)
            {
                Debug.LogWarning("Monitor screen distributor collector (wtf?) not present in the scene! Could not switch tutorials!");
            }
        }
    }

}

/// <summary>
/// Serializable so sheets can be filled in from the inspector; the two counts give the number of
/// frames across and down the texture.
/// </summary>
[System.Serializable]
public class TutorialMovieSheet
{
    public string distributorName;
    public VrDevice device;
    public Texture spritesheetTexture;
    public int horizontalSpritesCount;
    public int vertialSpritesCount;
}

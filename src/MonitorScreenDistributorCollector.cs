using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene's catalogue of monitor pictures, looked up by name. Besides the sprite sheets set on
/// it, it offers "FullScreenText_&lt;id&gt;" for each of the mind controller's text cameras, showing
/// what that camera renders.
/// </summary>
public class MonitorScreenDistributorCollector : MonoBehaviour
{
    public static MonitorScreenDistributorCollector Instance;

    public List<MonitorScreenSpriteSheetDistributor> spriteSheetDistributors = new List<MonitorScreenSpriteSheetDistributor>();

    private readonly Dictionary<string, MonitorScreenDistributor> definitions = new Dictionary<string, MonitorScreenDistributor>();

    private void Awake()
    {
        Instance = this;
        for (int i = 0; i < spriteSheetDistributors.Count; i++)
        {
            definitions[spriteSheetDistributors[i].distributorName] = spriteSheetDistributors[i];
        }
        MindController mindController = MonoBehaviourSingleton<MindController>.Instance;
        if (mindController != null)
        {
            for (int i = 0; i < mindController.RenderToTextureCameras.Length; i++)
            {
                MonitorScreenSpriteSheetDistributor text = new MonitorScreenSpriteSheetDistributor();
                text.distributorName = "FullScreenText_" + i;
                text.textureOnScreen = mindController.RenderToTextureCameras[i].targetTexture;
                definitions[text.distributorName] = text;
            }
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Null for a name the collector does not hold.
    /// </summary>
    public MonitorScreenDistributor GetDistributorDefinition(string distributorName)
    {
        MonitorScreenDistributor definition;
        definitions.TryGetValue(distributorName, out definition);
        return definition;
    }
}

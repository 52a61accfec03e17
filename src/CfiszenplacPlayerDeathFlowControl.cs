/*
 * After a player death, waits for the sub-scene, then loads the Cfiszenplac items and shows Again,
 * with one Wait before each.
 */
using UnityEngine;

public class CfiszenplacPlayerDeathFlowControl : CfiszenplacFlowControl
{
    [Header("PlayerDeathFlow")]
    public GameObject Again;
    
    private void Start()
    {
        Init();
        
        WaitForSubSceneLoad();

        // Only when the level to load is TheBridge2VR, the sub-scene is started silently and
        // paused 0.3 real-time seconds later. WaitForSubSceneLoad then runs a second time.
        if (MonoBehaviourSingleton<OmniVRMainScene>.Instance.LevelToLoad == "TheBridge2VR")
        {
            Wait(2);
        
            ExecuteFunction(() => { MonoBehaviourSingleton<OmniVRSubScene>.Instance.StartSceneSilent(); });
            
            WaitRealtime(0.3f);
            
            ExecuteFunction(() => { MonoBehaviourSingleton<OmniVRSubScene>.Instance.PauseScene(); });
            
        }
        
        WaitForSubSceneLoad();
        Wait(1);
        LoadCfiszenplacItems();
        Wait(1);
        DisplayTextGroup(Again);
        
    }
}

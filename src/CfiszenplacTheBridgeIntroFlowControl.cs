/*
 * Once the sub-scene loads, starts it silently and pauses it after 0.3 real-time seconds. It then
 * loads the Cfiszenplac items and shows StartingText.
 */
using UnityEngine;

public class CfiszenplacTheBridgeIntroFlowControl : CfiszenplacFlowControl
{ 
    public GameObject StartingText;

    private void Start()
    {
        Init();
        
        WaitForSubSceneLoad();
        
        // The silent start and the pause are two separate steps 0.3 seconds apart, so the
        // sub-scene runs for that long before it is paused.
        ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<OmniVRSubScene>.Instance.StartSceneSilent();

        });
        
        WaitRealtime(0.3f);
        
        ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<OmniVRSubScene>.Instance.PauseScene();

        });
        
        LoadCfiszenplacItems();
        WaitRealtime(3f);
        DisplayTextGroup(StartingText);
    }
}

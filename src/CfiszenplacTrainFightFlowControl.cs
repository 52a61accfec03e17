/*
 * Once the sub-scene loads, loads the Cfiszenplac items and shows StartingText three real-time
 * seconds later.
 */
using UnityEngine;

public class CfiszenplacTrainFightFlowControl : CfiszenplacFlowControl
{
    public GameObject StartingText;

    private void Start()
    {
        Init();
        WaitForSubSceneLoad();
        LoadCfiszenplacItems();
        WaitRealtime(3f);
        DisplayTextGroup(StartingText);
    }
}

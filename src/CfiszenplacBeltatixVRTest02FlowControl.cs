/*
 * Waits for the sub-scene to finish loading, then loads the Cfiszenplac items.
 */
using UnityEngine;

public class CfiszenplacBeltatixVRTest02FlowControl : CfiszenplacFlowControl
{ 
    public GameObject StartingText;

    private void Start()
    {
        Init();
        WaitForSubSceneLoad();
        LoadCfiszenplacItems();
    }
}

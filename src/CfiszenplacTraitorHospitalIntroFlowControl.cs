/*
 * Once the sub-scene loads, loads the Cfiszenplac items and shows StartText three real-time
 * seconds later.
 */
using UnityEngine;

public class CfiszenplacTraitorHospitalIntroFlowControl : CfiszenplacFlowControl
{ 
    public GameObject StartText;

    private void Start()
    {
        Init();
        
        WaitForSubSceneLoad();
        
        LoadCfiszenplacItems();
        WaitRealtime(3f);
        DisplayTextGroup(StartText);

    }
}

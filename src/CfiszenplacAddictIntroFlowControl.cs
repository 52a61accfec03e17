/*
 * Once the sub-scene loads, shows StartText, loads the Cfiszenplac items, shows GrabTheGun, and
 * ends with Wait rather than WaitRealtime.
 */
using UnityEngine;

public class CfiszenplacAddictIntroFlowControl : CfiszenplacFlowControl
{
    [Header("AddictIntro")] public GameObject StartText, GrabTheGun;

    private void Start()
    {
        Init();
        WaitForSubSceneLoad();
        WaitRealtime(1.5f);
        DisplayTextGroup(StartText);
        WaitRealtime(6f);
        LoadCfiszenplacItems();
        WaitRealtime(2.5f); 
        DisplayTextGroup(GrabTheGun);
        Wait(3f);
    }
}

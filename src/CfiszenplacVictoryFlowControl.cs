/*
 * Shows three timed text groups and activates the pedestal. It then waits on PickupTrigger, shows
 * Aim4TheHead, waits on Gun, and finally quits the application.
 */
using UnityEngine;

public class CfiszenplacVictoryFlowControl : CfiszenplacFlowControl
{
    [Header("VictoryFlow")] 
    public GameObject StartText, SecondText, UseThis, Pedestal, Aim4TheHead;
    
    public PickupTrigger PickupTrigger;
    public SuicideGun Gun;
    public VRHeadset Headset;
    public MonitorScreenDistributorSwitcher MonitorScreenDistributorSwitcher;

    private void Start()
    {
        Init();
        
        WaitRealtime(1.5f);
        DisplayTextGroup(StartText);
        WaitRealtime(3);
        DisplayTextGroup(SecondText);
        WaitRealtime(6);
        DisplayTextGroup(UseThis);
        Activate(Pedestal);
        // The two CheckComponentStatus steps gate the flow in order: the pickup trigger first,
        // then the gun. Only after both does Application.Quit run.
        CheckComponentStatus(PickupTrigger);
        DisplayTextGroup(Aim4TheHead);
        CheckComponentStatus(Gun);

        ExecuteFunction(() =>
        {
            Application.Quit();
        });
    }


}

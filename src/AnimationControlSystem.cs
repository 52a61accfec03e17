/*
 * Drives each hand animator's "Flex" float from controller input. OnGameInitialize gathers the
 * HandAnimationComponents under both avatar controllers into one list. Update then walks that list
 * every frame, and UpdateState reads the trigger or the grip, clamps it and writes it to the
 * animator. Until OnGameInitialize runs, the list is empty and nothing animates.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationControlSystem : GameSystem
{
    public static float minGripFlex = 0.11f;
	static AnimationControlSystem instance = null;
    PlatformSettings currentPlatformSettings;

    public List<HandAnimationComponent> handAnimationComponentsList = new List<HandAnimationComponent>();

   
	public override void OnGameInitialize(VrPlayerAvatar avatar, PlatformSettings currentPlatformSettings)
    {
        this.currentPlatformSettings = currentPlatformSettings;

        // Passing true also collects components on inactive objects. Each call appends to the
        // list, so initializing twice would list every hand twice.
        HandAnimationComponent[] leftHandC = avatar.LeftController.CurrentController.GetComponentsInChildren<HandAnimationComponent>(true);
        for (int i = 0; i < leftHandC.Length; i++)
        {
            handAnimationComponentsList.Add(leftHandC[i]);
        }

        HandAnimationComponent[] rightHandC = avatar.RightController.CurrentController.GetComponentsInChildren<HandAnimationComponent>(true);
        for (int i = 0; i < rightHandC.Length; i++)
        {
            handAnimationComponentsList.Add(rightHandC[i]);
        }
    }

    void Update()
    {
        for (int i = 0; i < handAnimationComponentsList.Count; i++)
        {
            UpdateState(handAnimationComponentsList[i]);
        } 
    }

    void UpdateState(HandAnimationComponent handAnimation)
    {
        if (handAnimation.gameObject.activeSelf && handAnimation.animator.isInitialized)
        {
            // Hands without a controller are skipped, and so are overused controllers unless
            // MindDeathWaveSystem.DoesntApplyOveruse is set. A skipped hand keeps the last Flex it
            // was given.
            if ((handAnimation.controller == null) || ((handAnimation.controller != null) && (handAnimation.controller.isOverused) && (!MindDeathWaveSystem.DoesntApplyOveruse)))
            {
                return;
            }

            float flex = 0.0f;

            // Only a Vive using the trigger-pickup scheme reads the trigger; every other
            // combination reads the grip.
            if (VrGame.VrSetup == VrDevice.HtcVive && currentPlatformSettings.controleScheme == ControleScheme.TriggerPickup)
            {
                flex = VrInputSystem.GetTrigger(handAnimation.controller.Controller);
            }
            else
            {
                flex = VrInputSystem.GetGrip(handAnimation.controller.Controller);
            }
    
            // Example: a raw 0.05 is written as 0.11 (minGripFlex), while 0.6 passes through
            // unchanged.
            flex = Mathf.Clamp(flex, minGripFlex, 1.0f);
            handAnimation.animator.SetFloat("Flex", flex);
        }
    }
}

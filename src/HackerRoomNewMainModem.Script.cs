/*
 * A modem lights controller that starts its inherited sprite sheet player, calls setModemError,
 * and advances the player every frame.
 */
using System;
using NodeCanvas;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Random = UnityEngine.Random;

    public class HackerRoomNewMainModem : ModemLightsController
    {
        public DumbSpriteSheetPlayer additionalScreen;

        void Start()
        {
            startDumbSpriteSheetPlayer();
            setModemError();
        }

        void Update()
        {
            updateDumbSpriteSheetPlayer();
        }
    }

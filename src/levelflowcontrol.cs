/*
 * Exposes level-flow actions and checks that return NodeCanvas Status values. These cover
 * spawning, time scale, overlay text and audio. Awake stores the last awakened instance for static
 * access. Update runs the real-time and game-time timers only when no LevelSetupVR instance
 * exists.
 */
using System;
using Assets.Scripts.Utilities;
using NodeCanvas;
using NodeCanvas.Framework;
using UnityEngine;

public class LevelFlowControl : MonoBehaviour
{

    static LevelFlowControl _instance;
    private float realTimer;
    private float gameTimer;
    private bool timersStopped;

    public static LevelFlowControl Instance
    {
        get { return _instance; }
    }

    // Use this for initialization
    void Awake()
    {
        _instance = this;
    }

    private int delayTickCounter = 3;
    private int counter = 8;

    // Update is called once per frame
    void Update()
    {
        // With a LevelSetupVR singleton present, nothing below runs, so both timers stay
        // unchanged.
        if (MonoBehaviourSingleton<LevelSetupVR>.Instance != null) return;

        if(!timersStopped)
        {
            realTimer += Time.unscaledDeltaTime;
            gameTimer += Time.deltaTime;
            
        }

        if (delayTickCounter > 0)
        {
            delayTickCounter--;
            return;
        }
    }

    public Status IsLevelLoaded()
    {
        // A frame that takes more than 0.1 seconds of unscaled time keeps the check Running and
        // does not count. The counter never resets, so only eight calls on faster frames in total
        // lead to Success.
        if (Time.unscaledDeltaTime > 0.1f) return Status.Running;

        counter--;

        // Example: the eighth fast call takes counter from 1 to 0 and returns Success, and every
        // later call returns Success too.
        return counter > 0 ? Status.Running : Status.Success;
    }


    public Status IsSubSceneLoaded()
    {
        if (MonoBehaviourSingleton<OmniVRMainScene>.Instance.IsSubSceneLoaded)
            return Status.Success;

        return Status.Running;
    }

    public void SpawnEnemy(GameObject enemyObjectOrFolder)
    {


        // Collects the factories on the object and on all its children, so either one enemy or a
        // whole folder can be passed in.
        EvneTiaFactory[] componentsInChildren = enemyObjectOrFolder.GetComponentsInChildren<EvneTiaFactory>();

        foreach (EvneTiaFactory factory in componentsInChildren)
        {
            factory.Spawn();
        }
    }

    public void PlayAnimationOnObject(GameObject gameObject)
    {
        if (gameObject != null && gameObject.GetComponent<Animation>() != null)
        {
            gameObject.GetComponent<Animation>().Play();
        }
    }

    public void Timeshift(float duration, float amount, bool withFadeIn = false)
    {
        TimeControl.GetNewSimplifiedTimeShifter(duration, amount);
    }

    public void SetMaxTimescale(float value)
    {
        MonoBehaviourSingleton<TimeControl>.Instance.maxTimescale = value;
    }
    public void SetMinTimescale(float value)
    {
        MonoBehaviourSingleton<TimeControl>.Instance.minTimescale = value;
    }

    public void SetTimescale(float value)
    {
        TimeControl.forcedTimeScale = value;
    }

    public void DisplayOverlayText(string Text, float delay, bool silent = false)
    {

        if (!MonoBehaviourSingleton<PlayerActionsBase>.Instance.IsDead())
        {
            // Each '|' or newline starts a separate entry. For example, "GO|NOW" is shown as "GO"
            // and "NOW". Nothing is shown while the player is dead.
            string[] textarr = Text.Split(new char[] { '|', '\n' });
            TextManager.DisplayQuick(textarr, silent, delay);
        }
    }

    public int GetCurrentEnemyCountWithSpawners()
    {
        return EvneTiaManager.CURRENT.GetEnemyCountWithSpawners();
    }

    public void GallaRixVREnding()
    {

        VRHeadset vr = FindObjectOfType<VRHeadset>();
        if (vr != null)
        {
            vr.OnLevelFinished();
        }
    }

    public bool IsPlayerReallyDead()
    {
        return MonoBehaviourSingleton<PlayerActionsBase>.Instance.IsReallyDead();
    }

    public AudioSource PlayDisconnectingSound(int thisdissound)
    {

        AudioClip thisClip = null;

        // Values 1 to 5 select a clip; any other value plays the same clip as 1.
        switch (thisdissound)

        {
            case 1:
				thisClip =  AudioManager.AudioClips["DISCONNECTING_1"];
                break;

            case 2:
				thisClip =  AudioManager.AudioClips["DISCONNECTING_2"];
                break;

            case 3:
				thisClip =  AudioManager.AudioClips["DISCONNECTING_SHORT"];
                break;

            case 4:
				thisClip =  AudioManager.AudioClips["DISCONNECTING_4"];
                break;

            case 5:
				thisClip =  AudioManager.AudioClips["DISCONNECTING_HACKER"];
                break;

            default:
				thisClip =  AudioManager.AudioClips["DISCONNECTING_1"];
                break;
        }

        return MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(thisClip, null, .5f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 1, true, false, true, true);

    }

    public void AudioFadeOutSubmasterChannel(float fadeTime = 0.5f)
    {
        // The fade time is written to the shared AudioManager before the fade is triggered, so the
        // fade uses the new value.
        MonoBehaviourSingleton<AudioManager>.Instance.fadeOutTime = fadeTime;
        MonoBehaviourSingleton<AudioManager>.Instance.AudioFadeOutSubmasterChannel();
    }

    public void AudioFadeInSubmasterChannel(float fadeTime = 0.5f)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.fadeInTime = fadeTime;
        MonoBehaviourSingleton<AudioManager>.Instance.AudioFadeInSubmasterChannel();
    }
}

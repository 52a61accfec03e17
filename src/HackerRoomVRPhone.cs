/*
 * A pickup phone that rings until the player's ear reaches it, then plays a conversation clip, a
 * modem clip and a looping modem clip in turn. PhoneState drives Update, which also animates the
 * red light while ringing. CheckStatus reports Success once the modem clips have started.
 */
using UnityEngine;
using static LevelTimeline;
using NodeCanvas;
using Utilities;

[AddComponentMenu("Hacker/VR Phone")]
public class HackerRoomVRPhone : Pickup, ILevelTimelineCheckable
{
    public bool IsRinging { get; private set; }

    [Header("Phone")]
    public Light RedLight;
    public HackerRoomVRPhonePlayerEar PlayerEar;
    public AudioSource RingingSound;
    public AudioSource Speaker;
    public PhoneStateEnum PhoneState;

    public AnimationCurveEx RedLightAnimation = new AnimationCurveEx();
    public AudioClip ConversationSound;
    public AudioClip ModemSound;
    public AudioClip ModemLoopSound;

    public void StartRinging()
    {
        RedLightAnimation.Play();
        IsRinging = true;

        RingingSound.Play();
        PhoneState = PhoneStateEnum.Ringing;
        // The ear object follows the player's head, so its trigger contact with the phone is what
        // ends the ringing.
        PlayerEar.AttachToPlayer();
    }

    public void StopRinging()
    {
        RedLightAnimation.Stop();
        IsRinging = false;

        RingingSound.Stop();
        PhoneState = PhoneStateEnum.None;
        // Stopping the ring always moves straight on to the conversation.
        StartConversation();
    }

    public void StartConversation()
    {
        Speaker.clip = ConversationSound;
        Speaker.Play();

        PhoneState = PhoneStateEnum.Conversation;
    }

    public void StopModemLoop()
    {
        if (Speaker.isPlaying)
        {
            Speaker.Stop();
        }

        // State None makes CheckStatus return Failure again.
        PhoneState = PhoneStateEnum.None;
    }

    public void Update()
    {
        // The intensity is reset each frame, so the light is lit only in the Ringing state.
        RedLight.intensity = 0f;
        switch (PhoneState)
        {
            case PhoneStateEnum.Ringing:
                RedLightAnimation.Update();
                RedLight.intensity = RedLightAnimation.Value;
                break;

            case PhoneStateEnum.Conversation:
                // Each stage advances once the speaker stops playing, swapping in the next clip;
                // only the last clip is set to loop.
                if (!Speaker.isPlaying)
                {
                    PhoneState = PhoneStateEnum.ModemStart;
                    Speaker.Stop();
                    Speaker.clip = ModemSound;
                    Speaker.Play();
                }
                break;

            case PhoneStateEnum.ModemStart:
                if (!Speaker.isPlaying)
                {
                    PhoneState = PhoneStateEnum.ModemLoop;
                    Speaker.Stop();
                    Speaker.clip = ModemLoopSound;
                    Speaker.loop = true;
                    Speaker.Play();
                }
                break;
        }
    }

    public Status CheckStatus()
    {
        return (PhoneState == PhoneStateEnum.ModemLoop || PhoneState == PhoneStateEnum.ModemStart) ? Status.Success : Status.Failure;
    }

    public void OnTriggerEnter(Collider collider)
    {
        if (PlayerEar != null && collider.GetComponent<HackerRoomVRPhonePlayerEar>() == PlayerEar)
        {
            // The ear is destroyed and the reference cleared, so the phone reacts to it only once.
            StopRinging();
            Destroy(PlayerEar.gameObject);
            PlayerEar = null;
        }
    }

    public enum PhoneStateEnum
    {
        None,
        Ringing,
        Conversation,
        ModemStart,
        ModemLoop
    }
}

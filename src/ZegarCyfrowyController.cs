/*
 * Drives four spritesheet digits as an HH:MM clock. Start seeds the clock with the system time,
 * unless the base time is locked, and configures each digit. Update combines the base time with
 * elapsed local time to get the hour and minute, sets each digit's frame, and then advances local
 * time by unscaled delta time multiplied by timescale.
 */
using System;
using UnityEngine;

public class ZegarCyfrowyController : MonoBehaviour
{
    public SingleSlotSpritesheetMaterialController[] digitArray;

    public int framesHorizontal = 1;
    public int framesVertical = 1;

    public Texture texture;

    public float timescale = 1f;
    protected int baseMinutes, baseHours;
    protected float localTime = 0f;

    private int[] digitVector = new int[4];

    /// <summary>
    /// Once this is true, later SetTime calls are ignored, including the one in Start.
    /// </summary>
    private bool lockBasetime = false;

    public void SetTime(int inHours, int inMinutes, bool localLockBasetime = false)
    {
        if (!lockBasetime)
        {
            this.baseHours = inHours;
            this.baseMinutes = inMinutes;
            localTime = 0f;

            lockBasetime = localLockBasetime;
        }
    }

    private void setLocalTimescale(float inTimescale)
    {
        timescale = inTimescale;
    }

    // Use this for initialization
    void Start()
    {
        SetTime(DateTime.Now.Hour, DateTime.Now.Minute);
        // Expects at least four entries in digitArray: hour tens, hour ones, minute tens and
        // minute ones.
        for (int i = 0; i < 4; ++i)
        {
            digitArray[i].setFrameSpecs(framesHorizontal, framesVertical);
            digitArray[i].setTexture(texture);
        }
    }

    private int[] generateDigits(int hours, int minutes, int[] outputVector)
    {
        // hours
        outputVector[0] = hours / 10;
        outputVector[1] = hours % 10;

        // minutes
        outputVector[2] = minutes / 10;
        outputVector[3] = minutes % 10;

        return outputVector;
    }

    // Update is called once per frame
    void Update()
    {
        // Example: base 23:59 plus 90 seconds gives 86430 seconds, which is 1440 minutes, hour 24
        // % 24 = 0 and minute 0, shown as 00:00.
        int inSecond = (int)localTime + (baseHours * 60 * 60) + (baseMinutes * 60);
        int inMinute = inSecond / 60;
        int inHour = (inMinute / 60) % 24; // just to be sure, clock resets after 24 hours
        int minuteOfHour = inMinute % 60;

        digitVector = generateDigits(inHour, minuteOfHour, digitVector);
        // The frame index is the digit plus one, so digit 0 uses frame 1.
        digitArray[0].setFrame(digitVector[0] + 1);
        digitArray[1].setFrame(digitVector[1] + 1);
        digitArray[2].setFrame(digitVector[2] + 1);
        digitArray[3].setFrame(digitVector[3] + 1);

        // Time advances after drawing and uses unscaled time, so game time-scaling doesn't affect
        // the clock; a timescale of 0 freezes it.
        localTime += Time.unscaledDeltaTime * timescale;
    }
}

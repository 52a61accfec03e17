/*
 * Saves screenshots on key presses. J writes a normal-size capture to Screenshots, and ] writes
 * one at three times resolution to Screenshots/fullsize, each named with the time and a random
 * number.
 */
using UnityEngine;
using System;

public class ScreenShot : MonoBehaviour {

    private void Update()
    {
        // takingBurstPictures is a local set to false, so only the J key triggers the first
        // capture.
        bool takingBurstPictures = false;
        if (Input.GetKeyDown("j") || takingBurstPictures)
        {
            int i = UnityEngine.Random.Range(0, 10000);
            string si = i.ToString();
            Application.CaptureScreenshot("Screenshots/SUPERSHOT-" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + "-(" + si + ")" + ".png", 1);
            Debug.Log("Normal size screenshot saved!");
        }

        if (Input.GetKeyDown("]"))
        {
            int i = UnityEngine.Random.Range(0, 10000);
            string si = i.ToString();
            Application.CaptureScreenshot("Screenshots/fullsize/SUPERSHOT-" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + "-(" + si + ")" + ".png", 3);
            Debug.Log("Supersampled screenshot saved!");
        }
    }
}

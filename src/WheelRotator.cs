/*
 * Spins wheel objects by how far the car moved in each frame plus a simulated speed, adding the
 * result to a running angle about the local X axis. Animation event handlers play the start and
 * stop sounds. They also start a brake sound that follows the car and fade it out when the main
 * animation ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class WheelRotator : MonoBehaviour {


    public List<GameObject> wheels = new List<GameObject>();
    /// <summary>
    /// Degrees of wheel rotation per unit of distance. With 100, moving 0.05 units in a frame turns
    /// the wheels 5 degrees.
    /// </summary>
    public float speedModifier = 100f;
    public AudioSource carSound;
    public AudioSource carSecondSound;
    public AudioSource carStoppedSound;

    private Vector3 lastPos;
    private Vector3 curPos;
    private float distance;


    private float rotateX = 0f;
    private float rotateY = 0f;
    private float rotateZ = 0f;
    private float rotationBase = 1f;
    private float rotationAcc = 0f;
    private AudioSource TirBrake;

    private float simulatedSpeed = 0.0f;

    // Use this for initialization
    void Start () {
        lastPos = Vector3.zero;
        curPos = Vector3.zero;
    }
	
	// Update is called once per frame
	void Update () {
        lastPos = curPos;
        curPos = gameObject.transform.position;
        distance = Vector3.Distance(lastPos, curPos);
        distance += simulatedSpeed * Time.deltaTime;
        // Skips the first frame, when lastPos still holds the zero from Start; a frame whose
        // previous position is exactly the world origin is skipped too.
        if (lastPos != Vector3.zero)
        {
            rotateX = rotationBase*distance*speedModifier;
            rotationAcc += rotateX;
            for (int i = 0; i < wheels.Count; ++i)
            {
                GameObject wheel = wheels[i];
                if (wheel != null)
                {
                    // Only the X angle is set from the running total, so any Y or Z rotation on
                    // the wheel is overwritten.
                    wheel.transform.localEulerAngles = new Vector3(rotationAcc, 0F, 0F);
                }
            }
        }
    }

    public void OnMainAnimationStart()
    {
        Debug.Log("car started");
        carSound.Play();
        if (carSecondSound != null)
        {
            carSecondSound.Play();
        }
    }

    public void OnMainAnimationEnd()
    {
        Debug.Log("car stopped");
        carStoppedSound.Play();

        // TirBrake is set only by OnTruckStart, and its sound object fades out over 0.2 seconds.
        if (TirBrake != null)
            MonoBehaviourSingleton<AudioManager>.Instance.FadeoutAndDestroy(TirBrake.gameObject, 0.2f);
    }

    public void OnTruckStart()
    {
        TirBrake = MonoBehaviourSingleton<AudioManager>.Instance.PlaySound(AudioManager.AudioClipsGameObjects["CEZARYTIRALLEY_BRAKE"], gameObject.transform.position, 0f, 128, false);
        TirBrake.transform.parent = gameObject.transform;
    }

    public void OnTruckEnd()
    {
    }

    public void setSimulatedSpeed(float speed)
    {
        simulatedSpeed = speed;
    }
}

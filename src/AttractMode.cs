/*
 * Watches the object named "_Player" and loads the "AttractPC" scene once its position and
 * rotation have stayed unchanged for longer than IdleTimeToAttractMode seconds, measured in real
 * time so that a changed time scale does not alter the wait.
 */
using UnityEngine;

public class AttractMode : MonoBehaviour
{
    GameObject Player;

    Vector3 _lastPosition;
    Quaternion _lastRotation;

    float _lastTimePlayerMoved;

    float IdleTimeToAttractMode = 99999.0f;

    void Start()
    {
        Player = GameObject.Find("_Player");
        _lastPosition = Player.transform.position;
        _lastRotation = Player.transform.rotation;
        _lastTimePlayerMoved = Time.realtimeSinceStartup;
    }

    void Update()
    {
        if (_lastPosition != Player.transform.position || _lastRotation != Player.transform.rotation)
        {
            _lastTimePlayerMoved = Time.realtimeSinceStartup;
        }
        // The pose is stored every frame, so the next frame compares against the latest pose, and
        // any change restarts the idle timer.
        _lastPosition = Player.transform.position;
        _lastRotation = Player.transform.rotation;

        if (Time.realtimeSinceStartup - _lastTimePlayerMoved > IdleTimeToAttractMode)
        {
            Application.LoadLevel("AttractPC");
        }
    }
}

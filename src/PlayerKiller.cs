/*
 * Kills the player at this object's position when a Player-tagged collider enters the trigger.
 */
using UnityEngine;

public class PlayerKiller : MonoBehaviour
{
    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.CompareTag("Player"))
        {
            col.gameObject.GetComponent<PlayerActionsVR>().Kill(transform.position, false, false, false);
        }
    }
}

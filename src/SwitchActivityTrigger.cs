/*
 * Flips ObjectToChange between active and inactive each time a collider tagged Player enters this
 * trigger.
 */
using UnityEngine;

public class SwitchActivityTrigger : MonoBehaviour
{	
    public GameObject ObjectToChange;
    public void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.CompareTag("Player") && ObjectToChange != null)
        {
            ObjectToChange.SetActive(!ObjectToChange.activeSelf);
        }
    }
}

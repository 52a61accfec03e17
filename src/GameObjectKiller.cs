/*
 * Destroys any object entering this trigger except those tagged Player.
 */
using UnityEngine;

public class GameObjectKiller : MonoBehaviour {

    void OnTriggerEnter(Collider col)
    {
        if (!col.gameObject.CompareTag("Player"))
        {
            Destroy(col.gameObject);
        }
    }
}

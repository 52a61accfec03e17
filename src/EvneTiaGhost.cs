/*
 * Short-lived marker that stays registered with the manager until DestroyTime runs out, then
 * unregisters and destroys itself.
 */
using UnityEngine;

public class EvneTiaGhost : MonoBehaviour {
	public float DestroyTime = 0.2f;

	private void Start () {
		EvneTiaManager.CURRENT.RegisterGhost(this);
	}

    void Update () {
        DestroyTime -= Time.deltaTime;

        if (DestroyTime < 0f) {
			EvneTiaManager.CURRENT.UnregisterGhost(this);
            Destroy(gameObject);
        }
	}
}

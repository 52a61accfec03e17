/*
 * Calls Launch on the first Update only; the wasLaunched flag that Launch sets stops later frames
 * from calling it again.
 */
using UnityEngine;

public class TutorialEnemyCatapult : MonoBehaviour {

    private bool wasLaunched = false;
    [SerializeField]
    private float forwardMultiplier;
    [SerializeField]
    private float upMultiplier;

    // Update is called once per frame
    void Update () 
    {
        if( !wasLaunched )
            Launch();
    }

    void Launch()
    {
        wasLaunched = true;
    }
}

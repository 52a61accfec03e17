/*
 * Base component whose shatter hook does nothing; FishContainer overrides it to release physics.
 */
using UnityEngine;

public class GlassShatterEventReceiver : MonoBehaviour
{
    public virtual void receiveGlassShatterEvent(){
		
	}

    void Start()
    {
    }

    void Update()
    {
    }
}

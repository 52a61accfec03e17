/*
 * A static hub that lets one part of the program reach another through events. Callers invoke the
 * static methods, which forward to whatever handlers are subscribed and do nothing when there are
 * none.
 */
using UnityEngine;

public class EventController : MonoBehaviour {
	public delegate GameObject getGameObject();
	public static event getGameObject OnGetGameObject;
	public static GameObject GetGameObject()
	{
		// Returns null when there is no subscriber; with several subscribers, the multicast
		// delegate returns only the last handler's result.
		return OnGetGameObject == null ? null : OnGetGameObject();
	}

	public delegate void setAnimator(AnimatorOverrideController newOverrideController);
	public static event setAnimator OnSetAnimator;
	public static void SetAnimator(AnimatorOverrideController newOverideController)
	{
		if (OnSetAnimator != null)
			OnSetAnimator(newOverideController);
	}

    public delegate void overrideAnimator(float value);
	public static event overrideAnimator OnPlayOverrideAnimator;
	public static void OverrideAnimation(float value)
	{
		if (OnPlayOverrideAnimator != null)
			OnPlayOverrideAnimator(value);
	}


	public delegate void executeVoid();
	public static event executeVoid OnRestartTrail;
    public static void RestartTrail()
    {
        if ( OnRestartTrail != null)
            OnRestartTrail();
    }

}

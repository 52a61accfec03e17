/*
 * Base for timed overlay effects. Setup sets the duration; Update accumulates unscaled time and,
 * once it passes the duration, calls OnFinish and removes this component.
 */
using System;
using UnityEngine;

public class OverlayCallback : MonoBehaviour
{
    [NonSerialized]
    public float duration;
    
    [NonSerialized]
    public float timer;

    public virtual void Update()
    {
        timer += Time.unscaledDeltaTime;
        if (duration < timer)
        {
            OnFinish();
            Clean();
        }
    }

    public virtual void Setup(float duration)
    {
        this.duration = duration;
    }

    public virtual void OnStart()
    {
    }

    public virtual void OnFinish()
    {
    }

    private void Clean()
    {
        Destroy(this);
    }
}

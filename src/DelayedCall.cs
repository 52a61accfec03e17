/*
 * Schedules one callback at a time with a DOTween tween that animates a shared dummy counter to 1
 * over the given time. Starting a new call kills the pending one, so only the latest callback
 * fires.
 */
using DG.Tweening;
using UnityEngine;

public class DelayedCall
{
    public static DelayedCall CURRENT;
    public float counter;
    static Tweener lastTween;

    DelayedCall()
    {

    }

    static void Init()
    {
        if (CURRENT == null)
        {
            CURRENT = new DelayedCall();
        }
    }

    public static void Invoke(TweenCallback func, float time)
    {
        Init();
        CancelLast();
        // UpdateType.Normal follows scaled time, whereas InvokeTimeScaleIndependent passes true to
        // run on unscaled time.
        lastTween = DOTween.To(() => CURRENT.counter, x => CURRENT.counter = x, 1f, time).SetUpdate(UpdateType.Normal).OnComplete(func);
    }

    public static void CancelLast()
    {
        if (lastTween != null)
        {
            TweenExtensions.Kill(lastTween);
        }
    }

    public static void InvokeTimeScaleIndependent(TweenCallback func, float time)
    {
        Init();
        CancelLast();
        lastTween = DOTween.To(() => CURRENT.counter, x => CURRENT.counter = x, 1f, time).SetUpdate(true).OnComplete(func);
    }
}

using System;
using UnityEngine;

/// <summary>
/// Flashes a light once each time it is enabled: the intensity follows the curve over duration
/// (game time), then the light is switched off and OnAnimEnd is called.
/// </summary>
public class SimpleXulmAnimateLight : MonoBehaviour
{
    public Light target;
    public AnimationCurve intensityCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
    public float intensity = 1f;
    public float duration = 0.1f;

    public Action OnAnimEnd;

    private float time;

    private void OnEnable()
    {
        time = 0f;
        target.enabled = true;
        target.intensity = intensity * intensityCurve.Evaluate(0f);
    }

    private void Update()
    {
        if (!target.enabled)
        {
            return;
        }
        time += Time.deltaTime;
        target.intensity = intensity * intensityCurve.Evaluate(Mathf.Clamp01(time / duration));
        if (time >= duration)
        {
            target.enabled = false;
            if (OnAnimEnd != null)
            {
                OnAnimEnd();
            }
        }
    }
}

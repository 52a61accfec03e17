/*
 * Every frame, publishes a random value between 0 and 1, unscaled time, scaled time and time scale
 * as global shader floats.
 */
using UnityEngine;

public class GlobalShaderTimeControl : MonoBehaviour
{
    void Start()
    {
    }
	
	void Update()
    {
        Shader.SetGlobalFloat("_Random", Random.Range(0, 1f));
        Shader.SetGlobalFloat("_GlobalUnscaledTime", Time.unscaledTime);
        Shader.SetGlobalFloat("_GlobalScaledTime", Time.time);
        Shader.SetGlobalFloat("_GlobalTimeScale", Time.timeScale);
    }
}

/*
 * Once OnAllSecretsFound runs, it enables the light container and pulses its Light intensity
 * between 1 and 7 using unscaled time, so the pulse continues while time scale is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class AllSecretsClockEffect : MonoBehaviour
{

    public GameObject lightContainer;

    private bool allSecretsFound;

    // Update is called once per frame
    void Update()
    {
        if (allSecretsFound)
        {
            lightContainer.GetComponent<Light>().intensity = 4 + Mathf.Sin(Time.unscaledTime) * 3;
        }
    }

    public void OnAllSecretsFound()
    {
        allSecretsFound = true;
        lightContainer.SetActive(true);
    }
}

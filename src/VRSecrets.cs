/*
 * Once the saved gameFinished flag is true, counts the true save entries whose keys contain
 * secretFound_. The count is shown against SecretsCount on a frozen digital clock. Reaching the
 * total fires the all-secrets effect, if that component is present.
 */
using UnityEngine;

public class VRSecrets : MonoBehaviour
{
    public static int SecretsCount = 14;

    void Start()
    {
        if (!(bool)VRSaveManager.Instance.GetValue("gameFinished", false))
        {
            // escape - only if game is finished
            return;
        }

        int foundSecrets = 0;
        foreach (var save in VRSaveManager.Instance.SaveData)
        {
            if (save.Key.Contains("secretFound_") && (bool)save.Value)
            {
                foundSecrets++;
            }
        }

        var clockController = GetComponent<ZegarCyfrowyController>();
        if (clockController == null)
        {
            // escape - no digital clock
            return;
        }

        clockController.timescale = 0;
        // The lock makes the clock ignore its own Start call to SetTime. With 5 secrets found, the
        // clock shows 05:14.
        clockController.SetTime(foundSecrets, SecretsCount, true);

        if (foundSecrets >= SecretsCount)
        {
            var effect = GetComponent<AllSecretsClockEffect>();
            if (effect != null)
            {
                effect.OnAllSecretsFound();
            }
        }
    }
}

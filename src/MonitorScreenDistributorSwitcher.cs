using UnityEngine;

/// <summary>
/// Sits on a monitor and switches the picture its screen shows. textcanvasID names the mind
/// controller text camera whose picture is this monitor's "FullScreenText_&lt;id&gt;".
/// </summary>
public class MonitorScreenDistributorSwitcher : MonoBehaviour
{
    public int textcanvasID;

    private MonitorScreenDistributor current;

    /// <summary>
    /// Starts a run of the named picture startTime seconds in and returns it, or null when the
    /// collector has no such picture. Asking for the picture already showing keeps it running,
    /// unless force restarts it.
    /// </summary>
    public MonitorScreenDistributor SwitchDistributor(string distributorName, float startTime = 0f, bool force = false)
    {
        if (!force && current != null && current.distributorName == distributorName)
        {
            return current;
        }
        MonitorScreenDistributor definition = MonitorScreenDistributorCollector.Instance.GetDistributorDefinition(distributorName);
        if (definition == null)
        {
            Debug.LogWarning("No monitor screen distributor named " + distributorName);
            return null;
        }
        current = definition.Clone();
        GetComponentInChildren<MonitorScreenController>().Play(current, startTime);
        return current;
    }
}

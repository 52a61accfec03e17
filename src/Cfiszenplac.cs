/// <summary>
/// The intermission space of the main scene. It holds one timeline per intermission under it, runs
/// the one that ActivateTimeline names, and holds it while the player is elsewhere.
/// </summary>
public class Cfiszenplac : MonoBehaviourSingleton<Cfiszenplac>
{
    private CfiszenplacFlowControl current;

    public bool IsPaused { get; private set; }

    public override void Init()
    {
        IsPaused = true;
    }

    public void Play()
    {
        IsPaused = false;
    }

    public void Stop()
    {
        IsPaused = true;
        if (current != null)
        {
            current.Stop();
            current = null;
        }
    }

    /// <summary>
    /// The timeline is the child object with that name; its items stay hidden until it loads them.
    /// </summary>
    public void ActivateTimeline(string timeline)
    {
        foreach (var flow in GetComponentsInChildren<CfiszenplacFlowControl>(true))
        {
            if (flow.name == timeline)
            {
                current = flow;
                SetItemsActive(false);
                flow.Restart();
            }
        }
    }

    public void LoadItems()
    {
        SetItemsActive(true);
    }

    private void SetItemsActive(bool active)
    {
        foreach (var item in current.GetComponentsInChildren<GunPickup>(true))
        {
            item.gameObject.SetActive(active);
        }
    }
}

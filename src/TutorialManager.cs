using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps what the player has shown to know (e.g. "gunpickup", "shooting", "takedown",
/// "weaponthrow") and shows tutorial messages until the player knows what they teach. It is made
/// on first use and kept across levels.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    private class TutorialRequest
    {
        public string message;
        public string requiredKnowledge;
        public float timeout;
        public float delay;
        public float time;
        public float nextShow;
    }

    private static TutorialManager current;

    public float repeatInterval = 5f;

    private readonly HashSet<string> knowledge = new HashSet<string>();
    private readonly List<TutorialRequest> requests = new List<TutorialRequest>();

    public static TutorialManager CURRENT
    {
        get
        {
            if (current == null)
            {
                current = new GameObject("_TutorialManager").AddComponent<TutorialManager>();
                DontDestroyOnLoad(current.gameObject);
            }
            return current;
        }
    }

    public void SetPlayerKnowledge(string knowledgeName, bool value)
    {
        if (value)
        {
            knowledge.Add(knowledgeName);
        }
        else
        {
            knowledge.Remove(knowledgeName);
        }
    }

    private bool HasPlayerKnowledge(string knowledgeName)
    {
        return knowledge.Contains(knowledgeName);
    }

    /// <summary>
    /// Shows message after delay seconds and again every repeatInterval until the player has
    /// requiredKnowledge (an empty one is shown once) or, with a timeout above zero, until timeout
    /// seconds have passed. A negative delay shows it at once.
    /// </summary>
    public void RequestTutorialMessage(string message, string requiredKnowledge, float timeout, float delay)
    {
        requests.Add(new TutorialRequest { message = message, requiredKnowledge = requiredKnowledge, timeout = timeout, delay = Mathf.Max(delay, 0f) });
    }

    private void Update()
    {
        for (int i = requests.Count - 1; i >= 0; i--)
        {
            TutorialRequest request = requests[i];
            request.time += Time.unscaledDeltaTime;
            bool known = request.requiredKnowledge != string.Empty && HasPlayerKnowledge(request.requiredKnowledge);
            bool timedOut = request.timeout > 0f && request.time >= request.delay + request.timeout;
            if (known || timedOut)
            {
                requests.RemoveAt(i);
            }
            else if (request.time >= request.delay + request.nextShow)
            {
                TextManager.DisplayQuick(request.message, 0f);
                request.nextShow += repeatInterval;
                if (request.requiredKnowledge == string.Empty)
                {
                    requests.RemoveAt(i);
                }
            }
        }
    }
}

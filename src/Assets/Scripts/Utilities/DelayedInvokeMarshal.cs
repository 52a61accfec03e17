using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Utilities
{
    /// <summary>
    /// Runs queued actions after a delay, in game time or, when realtime is set, in unscaled time, so
    /// that they run while the time scale is zero. It outlives scene loads.
    /// </summary>
    public class DelayedInvokeMarshal : MonoBehaviourSingleton<DelayedInvokeMarshal>
    {
        private class DelayedAction
        {
            public Action action;
            public float timeLeft;
            public bool realtime;
        }

        private readonly List<DelayedAction> queue = new List<DelayedAction>();

        public override void Init()
        {
            DontDestroyOnLoad(gameObject);
        }

        public void Enqueue(Action action, float delay, bool realtime = false)
        {
            queue.Add(new DelayedAction { action = action, timeLeft = delay, realtime = realtime });
        }

        public void CancelAll()
        {
            queue.Clear();
        }

        private void Update()
        {
            // Actions run in the order they were queued; one that cancels the queue stops the rest.
            var due = new List<DelayedAction>();
            foreach (var item in queue)
            {
                item.timeLeft -= item.realtime ? Time.unscaledDeltaTime : Time.deltaTime;
                if (item.timeLeft <= 0f)
                {
                    due.Add(item);
                }
            }
            foreach (var item in due)
            {
                if (queue.Remove(item))
                {
                    item.action();
                }
            }
        }
    }
}

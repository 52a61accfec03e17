/*
 * Scripts the level as timeline steps: an optional intro text, then a three-second pause and the
 * ending once no enemies remain.
 */
using UnityEngine;

    public class BeltatixDarkAlley_PVRFlowControl : LevelTimeline
    {
        private void Start()
        {
            Init();
            {
                // Checked once while Start runs, so the intro is queued only when no level has
                // been loaded before this one.
                if (MonoBehaviourSingleton<OmniVRMainScene>.Instance.LoadedLevelsCounter == 0)
                    {
                        WaitRealtime(0.5f);
                        DisplayText("BeltatixAddictIntro.01.TIME_MOVES_ONLY_WHEN_YOU_MOVE".T(), 5f);
            }
                    }

        EnemyCountBelow(1);
        WaitRealtime(3.0f);
        ExecuteFunction(flow.GallaRixVREnding);
    }
    }

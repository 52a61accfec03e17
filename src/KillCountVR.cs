/*
 * Moves killCount at most one step per frame toward LevelSetupVR.CurrentGameKills and shows each
 * new number. A jump from 0 to 3 shows 1, 2 and 3 on three frames.
 */
using UnityEngine;

public class KillCountVR : MonoBehaviour
{
    int killCount;
    void Update()
    {
        if (killCount != LevelSetupVR.CurrentGameKills)
        {
            killCount++;

            MonoBehaviourSingleton<MindController>.Instance.MainSequence()
             .AddWord(killCount.ToString(), 1)
             .SetDurationMultiplier(.75f)
             .SetStyle(MindControlWordStyle.FullFrontal)
             .SetScale(1.3f);
           
        }
    }
}

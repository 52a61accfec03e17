/*
 * Runs a test level: it waits for an empty scene, shows StartText, spawns a wave, shows TimeMoves
 * seven seconds later, then shows GALLARIX once the wave is cleared. Ten seconds after that it
 * ends into CfiszenplacVictoryFlowControl.
 */
using UnityEngine;

public class Beltatix_VRTest01FlowControl : LevelTimeline
{
    public GameObject EnemiesToSpawn, StartText, TimeMoves, GALLARIX;

    private void Start()
    {
        Init();

        EnemyCountBelow(1);
        WaitRealtime(1);
        ExecuteFunction(() =>
        {
            RunTextGroup(StartText);

        });
        SpawnEnemy(EnemiesToSpawn);
        WaitRealtime(7);

        ExecuteFunction(() =>
        {
            RunTextGroup(TimeMoves);

        });

        EnemyCountBelow(1);
        WaitRealtime(1);

        ExecuteFunction(() =>
        {
            RunTextGroup(GALLARIX);

        });

        WaitRealtime(10);

        ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<OmniVRMainScene>.Instance.SuperHotSubLevelEnding("CfiszenplacVictoryFlowControl");

        });
    }
}

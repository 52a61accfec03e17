/*
 * Runs a short test chain: it spawns the first group, waits on EnemyCountBelow(2) and one
 * real-time second, spawns the second group, then calls JumpToCfiszenplac with TraitorHospital.
 */
using DG.Tweening;
using UnityEngine;

public class BeltatixVR_Test02FlowControl : LevelTimeline {
    //--Variables---------------------------------------------------------------

    public GameObject FirstEnemies;
    public GameObject SecondEnemies;




    //-----------------------------------------

    //--Methods-----------------------------------------------------------------

    void Start() {
        Init();

        

        SpawnEnemy(FirstEnemies);
        EnemyCountBelow(2);
        WaitRealtime(1);

        SpawnEnemy(SecondEnemies);

        JumpToCfiszenplac("TraitorHospital");
    }
}

/*
 * Test chain: after the first group is spawned it waits on EnemyCountBelow(2) and a real-time
 * second, then it spawns the second group and calls JumpToCfiszenplac with TraitorHospital.
 */
using DG.Tweening;
using UnityEngine;

public class BeltatixVR_Test03FlowControl : LevelTimeline {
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

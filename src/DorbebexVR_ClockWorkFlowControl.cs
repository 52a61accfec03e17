/*
 * Scripts the clockwork level as a queue of timeline steps. Start runs once and only registers
 * waits, spawns and callbacks, which the LevelTimeline base plays in order later. For that reason,
 * anything that must happen mid-level sits inside ExecuteFunction. After the intermission pickup
 * the player clears one wave, then the ClockWork animator runs through three more groups and is
 * stopped once the last is cleared.
 */
using UnityEngine;

public class DorbebexVR_ClockWorkFlowControl : LevelTimeline
{
 [Header("WORLD ITEMS")]
 public GunPickup Item;
 public GameObject ZwischenObjects;

 [Header("Positions")]
 public GameObject TeleportTo1;
 public GameObject TeleportTo2;
 public GameObject TeleportTo3;
 public GameObject TeleportTo4;

 [Header("Teleports (Glances)")]
 public GameObject LookAtTeleport1;
 public GameObject LookAtTeleport2;
 public GameObject LookAtTeleport3;
 public GameObject LookAtTeleport4;

 [Header("Enemies")]

 public GameObject FirstEnemies;
 public GameObject SecondEnemies;
 public GameObject ThirdEnemies;
 public GameObject FourthEnemies;
 public GameObject FifthEnemies;
 public GameObject SixthEnemies;
 public GameObject SeventhEnemies;
 public GameObject EightEnemies;

 [Header("TXTSequences")]
 public GameObject SuperText1;
 public GameObject SuperText2;
 public GameObject SuperText3;
 public GameObject SuperText4;
 public GameObject SuperText5;
 public GameObject SuperText6;

 public GameObject Floor1;

 public Animator ClockWork;
 

    private void Start()
    {
        Init();

        PrepareZwischenplatzAndWaitForActivation(ZwischenObjects, Item, "Pick It Up");
        SpawnEnemy(FirstEnemies);
        Wait(0.15f);
        ExecuteFunction(() =>
        {
            MonoBehaviourSingleton<MindController>.Instance.Sequence()
                .AddWord("H>Clock;S>Work", 0.5f)
                .SetDurationMultiplier(1f)
                .SetScale(1)
                .SetPointAndNormal(SuperText1.transform.position, Vector3.zero);
        });

        EnemyCountBelow(1);

        // The clock animation spans from the first wave's clearance to the final clearance, and
        // both ends toggle the same Animator bool.
        ExecuteFunction(delegate { ClockWork.SetBool("animate-clock1", true); });

        Wait(0.35f);
        SpawnEnemy(SecondEnemies);
        Wait(0.35f);
        SpawnEnemy(ThirdEnemies);
        // The threshold is 2, not 1, so the fourth group comes in while one enemy from the
        // previous groups may still be standing.
        EnemyCountBelow(2);
        Wait(0.35f);
        SpawnEnemy(FourthEnemies);

        EnemyCountBelow(1);
        ExecuteFunction(delegate { ClockWork.SetBool("animate-clock1", false); });
    }


}

/*
 * Runs the bridge level as a fixed chain of enemy spawns, each gated on the enemy count, then
 * shows the GALLARIX text group and jumps to TraitorHospital.
 */
using UnityEngine;
using DG.Tweening;

public class TheBridge2VRFlowControl : LevelTimeline {

	public GameObject Enemy1;
	public GameObject Enemy2;
	public GameObject Wave1;
	public GameObject Wave2;
	public GameObject Kamper;
	public GameObject GALLARIX;

	private void Start() {
		Init();
		WaitRealtime(0.5f);
		Wait( 0.15f);

		SpawnEnemy(Enemy1);

		// Enemy2 follows once the count drops below 3, while part of Enemy1 may still be alive.
		EnemyCountBelow( 3);

		SpawnEnemy(Enemy2);

		Wait( 0.15f);

		SpawnEnemy(Kamper);


		EnemyCountBelow( 1);

		SpawnEnemy(Wave1);
		SpawnEnemy(Wave2);

		EnemyCountBelow( 1);

		WaitRealtime(1.5f);
		DisplayTextGroup(GALLARIX);
		WaitRealtime(7f);
		
		JumpToCfiszenplac("TraitorHospital");

	}

}

/*
 * Central registry for spawned enemies, distractions, spawners and ghosts, reached through the
 * static CURRENT set in Awake. Factories enqueue themselves, and Update releases them one per
 * delayBetweenSpawns of unscaled time while also sampling the player's position for the camping
 * test. Other code queries the registered lists for the nearest enemy or ghost, nearby
 * distractions and enemy counts, and calls the kill, stun and cleanup helpers. RegisterController
 * and UnregisterController keep AIEnvironment in step with the controllers list and count kills.
 */
using Assets.Scripts.Other;
using NodeCanvas.BehaviourTrees;
using System;
using System.Collections.Generic;
using UnityEngine;

public class EvneTiaManager : MonoBehaviour {
    /// <summary>
    /// Holds the most recently awakened manager.
    /// </summary>
    public static EvneTiaManager CURRENT;
    public float delayBetweenSpawns = 0.25f;
    public string TextOnEnemyKill = string.Empty;
    public int MaxNumberOfHighQualityAI = 2;

    public List<EvneTiaController> controllers;
    public List<EvneTiaDistraction> distractions;
    public List<GameObject > deadBodies;
    public List<EvneTiaSpawner> spawners;
    public List<EvneTiaGhost> ghosts;
    public List<ArmorPreset> ArmorPresets = new List<ArmorPreset>();
    private float spawnDelay = 0f;
    public List<EvneTiaFactory> spawnQueue;
    private Transform player;
    public Material EnemyMaterial;
    public Material WeaponMaterial;
    /// <summary>
    /// Exponential moving average of the player's position, starting from the origin;
    /// IsPlayerCamping compares it with the copy kept in playerAveragePositionLastSample.
    /// </summary>
    private Vector3 playerAveragePosition;
    private Vector3 playerAveragePositionLastSample;
    private float playerPosionSampleTime;
    private float campingTestTime = 5f;
    private bool lastTestResult;

    private void Awake() {
        CURRENT = this;
        controllers = new List<EvneTiaController>();
        distractions = new List<EvneTiaDistraction>();
        spawners = new List<EvneTiaSpawner>();
        ghosts = new List<EvneTiaGhost>();
        deadBodies = new List<GameObject >();
        // Requires an object tagged Player to exist when the manager awakes.
        player = GameObject.FindWithTag("Player").transform;
        spawnQueue = new List<EvneTiaFactory>();
    }

    private void Update() {
        // Unscaled time keeps the spawn queue moving when the time scale is slowed or zero. The
        // delay is reset only after a spawn, so after an idle spell the next queued factory spawns
        // on the next frame, in the order factories were added.
        spawnDelay -= Time.unscaledDeltaTime;
        if(spawnDelay < 0) {

            if(spawnQueue.Count > 0) {
                EvneTiaFactory f = spawnQueue[0];
                f.SpawnForReal();

                spawnQueue.RemoveAt(0);
                spawnDelay = delayBetweenSpawns;
            }
        }

        // Run every frame so the camping average keeps being sampled.
        IsPlayerCamping();
    }

    public bool AreAllSpawned() {
        // True only when no factory is waiting; spawners that have not yet queued a factory are
        // not considered.
        return spawnQueue.Count == 0;
    }

    /// <summary>
    /// Stops and removes enemies in two passes. The first pass stops the registered controllers'
    /// behaviour trees and destroys their controller components. The second pass destroys the whole
    /// GameObject of every EvneTiaController still in the scene. Unity defers Destroy to the end of
    /// the frame, so this second pass also catches the controllers from the first.
    /// </summary>
    public void CleanupAllEnemies() {
        for (int i = 0; i < controllers.Count; i++) {
            BehaviourTreeOwner o = controllers[i].gameObject.GetComponent<BehaviourTreeOwner>();
            if(o != null) {
                o.StopBehaviour();
                o.StopAllCoroutines();
            }
            Destroy(controllers[i]);
        }

        for (int i = 0; i < deadBodies.Count; i++) {
            Destroy(deadBodies[i]);
        }

        for (int i = 0; i < spawners.Count; i++) {
            spawners[i].enabled = false;
        }

        // The lists are replaced, not cleared, so code holding an old list keeps its old contents.
        deadBodies = new List<GameObject >();
        controllers = new List<EvneTiaController>();
        foreach ( EvneTiaController n in FindObjectsOfType<EvneTiaController>()) {
            BehaviourTreeOwner o = n.gameObject.GetComponent<BehaviourTreeOwner>();
            if (o != null) {
                o.StopBehaviour();
                o.StopAllCoroutines();
            }
            Destroy(n.gameObject);
        }

        foreach (EvneTiaAnimator n in FindObjectsOfType<EvneTiaAnimator>()) {
            Destroy(n.gameObject);
        }

        if(Folders.AI != null)
            for (int i = 0; i < Folders.AI.childCount; i++) {
                Destroy(Folders.AI.GetChild(i).gameObject);
            }

        AIEnvironment.Instance.CleanupAI();
    }
    public void AddFactoryToSpawnQueue(EvneTiaFactory enemyFactory) {
        spawnQueue.Add(enemyFactory);
    }

    /// <summary>
    /// Drops every enemy to low LOD, then raises the 12 nearest to the player to high;
    /// FindClosestEnemies sorts controllers as it goes.
    /// </summary>
    private void UpdateEnemiesLODs() {
        for (int i = 0; i < controllers.Count; i++) {
            var controller = controllers[i];
            controller._animator.GetComponent<EvneTiaAnimator>().CurrentLOD = EvneTiaAnimator.LODLevel.Low;
        }

        for (int i = 0; i < FindClosestEnemies(player.position, 12).Count; i++) {
            EvneTiaController controller = FindClosestEnemies(player.position, 12)[i];
            controller._animator.GetComponent<EvneTiaAnimator>().CurrentLOD = EvneTiaAnimator.LODLevel.High;
        }
    }

    public List<EvneTiaController> FindClosestEnemies(Vector3 position, int enemyCount) {
        // The manager's own list is sorted, so this reorders controllers for every other caller.
        // sort into closest -> farthest order:
        controllers.Sort((EvneTiaController p1, EvneTiaController p2) =>
            Vector3.Distance(position, p1.transform.position).CompareTo(Vector3.Distance(position, p2.transform.position)));

        // take the first enemyCount from the sorted list:
        return controllers.GetRange(0, Mathf.Min(enemyCount, controllers.Count));
    }

    public EvneTiaController GetClosestEnemy(Vector3 position) {
        // Enemies 1999 or more units away are never returned; with none nearer, or none
        // registered, the result is null.
        float closest = 1999;
        EvneTiaController closestController = null;
        for (int i = 0; i < controllers.Count; i++) {
            float dis = Vector3.Distance(position, controllers[i].transform.position);
            if (dis < closest) {
                closest = dis;
                closestController = controllers[i];
            }
        }
        return closestController;
    }

    public EvneTiaGhost GetClosestGhost(Vector3 position) {
        float closest = 1999;
        EvneTiaGhost closestGhost = null;
        for (int i = 0; i < ghosts.Count; i++) {
            float dis = Vector3.Distance(position, ghosts[i].transform.position);
            if (dis < closest) {
                closest = dis;
                closestGhost = ghosts[i];
            }
        }
        return closestGhost;
    }

    public void RegisterDistraction(EvneTiaDistraction d) {
        distractions.Add(d);
    }
    public void UnregisterDistraction(EvneTiaDistraction d) {
        distractions.Remove(d);
    }

    public void RegisterSpawner(EvneTiaSpawner d) {
        spawners.Add(d);
    }
    public void UnregisterSpawner(EvneTiaSpawner d) {
        spawners.Remove(d);
    }

    public void RegisterGhost(EvneTiaGhost g) {
        ghosts.Add(g);
    }
    public void UnregisterGhost(EvneTiaGhost g) {
        ghosts.Remove(g);
    }

    public void ClearSpawnersList() {
        // Iterates a copy because spawners is modified inside the loop; only spawners whose
        // GameObject is inactive in the hierarchy are dropped.
        List<EvneTiaSpawner> spawnersCopy = new List<EvneTiaSpawner>(spawners);
        for (int i = 0; i < spawnersCopy.Count; i++) {
            EvneTiaSpawner s = spawnersCopy[i];
            if (!s.gameObject.activeInHierarchy) {
                spawners.Remove(s);
            }
        }
    }

    public List<EvneTiaDistraction> GetDistractionsInRadius(Vector3 position, float radius) {
        List<EvneTiaDistraction> distractionsInRadius = new List<EvneTiaDistraction>();
        for (int i = 0; i < distractions.Count; i++) {
            // Destroyed distractions still in the list compare equal to null in Unity and are
            // skipped.
            if (distractions[i] == null) continue;
            if (Vector3.Distance(position, distractions[i].transform.position) < radius) {
                distractionsInRadius.Add(distractions[i]);
            }
        }

        return distractionsInRadius;
    }

    public bool IsNearEnemy(Vector3 position, float distance) {
        for (int i = 0; i < controllers.Count; i++) {
            // Distance is measured from one unit above each enemy's position, and the test is
            // strict, so an enemy exactly at distance does not count.
            if (Vector3.Distance(controllers[i].transform.position + Vector3.up, position) < distance) {
                return true;
            }
        }

        return false;
    }

    private void CleanUpDistractions() {
        distractions.RemoveAll(d => d.transform == null);
    }

    public void RegisterController(EvneTiaController c) {
        controllers.Add(c);
        AIEnvironment.Instance.RegisterAI(c);
    }
    public void UnregisterController(EvneTiaController c) {
        controllers.Remove(c);
        AIEnvironment.Instance.RemoveAI(c);
        LevelSetupVR.CurrentGameKills++;
        if(TextOnEnemyKill != string.Empty) {
            TextManager.DisplayQuick(TextOnEnemyKill, 0.4f);
        }
        // In endless mode, each unregistered enemy raises two save counters by one; the second
        // counter is keyed from the current level's scene file name.
        if (LevelSetupVR.IsEndless == true) {
            VRSaveManager.Instance.SaveData[string.Empty] = (int)VRSaveManager.Instance.GetValue(string.Empty, 0) + 1;
            VRSaveManager.Instance.SaveData[LevelSetupVR.CurrentLevelInfo.SceneFileName + string.Empty] = (int)VRSaveManager.Instance.GetValue(LevelSetupVR.CurrentLevelInfo.SceneFileName + string.Empty, 0) + 1;
        }
    }

    public void AlertInRadius(Vector3 point, float radius, float lookAtDistractionDelay = 0f, float lookAtDistractionRadius = 0f) {
        for (int i = 0; i < controllers.Count; i++) {
            var enemy = controllers[i];
            // Distance is taken from 1.6 units above the enemy. A look-at needs both a positive
            // delay and a distance inside lookAtDistractionRadius: with radius 10 and look-at
            // radius 4, an enemy 6 units away becomes aware but does not look.
            var distance = Vector3.Distance(enemy.transform.position + new Vector3(0, 1.6f, 0), point);
            if(distance < radius) {
                enemy.IsAware = true;
                if(lookAtDistractionDelay > 0f && distance < lookAtDistractionRadius) {
                    enemy._animator.LookAtIK.PushLookAtTarget(point, lookAtDistractionDelay);
                }
            }
        }
    }

    public int GetCurrentEnemyCount() {
        int count = 0;
        for (int i = 0; i < controllers.Count; i++) {
            var controller = controllers[i];
            if(!controller.IsCivilian() && !controller.DeathInevitable)
                count++;
        }

        // Every queued factory counts as one enemy, whatever it will spawn, and enemies whose
        // death is inevitable are left out.
        return count + spawnQueue.Count;
    }

    public int GetCurrentCivilianCount() {
        // Queued factories are added here too, so the same queued factory counts in both this
        // method and GetCurrentEnemyCount.
        return controllers.FindAll(controller => controller.IsCivilian()).Count + spawnQueue.Count;
    }

    public int GetEnemyCountWithSpawners() {
        int count = 0;
        for (int i = 0; i < controllers.Count; i++) {
            var controller = controllers[i];
            if(!controller.IsCivilian() && !controller.DeathInevitable)
                count++;
        }

        int enemiesLeft = count;
        // Only active spawners add their EnemiesLeft, but any Endless spawner, active or not,
        // makes the result int.MaxValue. With 2 live enemies, an active spawner with 3 left, an
        // inactive one with 5 and 1 queued factory, the result is 6.
        for (int i = 0; i < spawners.Count; i++) {
            if (spawners[i].gameObject.activeInHierarchy) {
                enemiesLeft += spawners[i].EnemiesLeft;
            }
            if(spawners[i].Endless == true) {
                return int.MaxValue;
            }
        }

        return enemiesLeft + spawnQueue.Count;
    }

    /// <summary>
    /// About every 0.16 seconds the player's position is blended into the average with weight 0.03.
    /// Every 0.6 seconds the result becomes true if the average moved less than 0.8 units since the
    /// last test, and the first test comes after 5 seconds. A player 10 units from the average
    /// pulls it about 0.3 per sample, so three or four samples move it roughly 0.9 to 1.1, giving
    /// false.
    /// </summary>
    public bool IsPlayerCamping() {
        if(playerPosionSampleTime < 0f) {
            playerPosionSampleTime = 0.16f;
            playerAveragePosition *= 0.97f;
            playerAveragePosition += player.transform.position * 0.03f;
        }

        if(campingTestTime < 0f) {
            if(Vector3.Magnitude(playerAveragePosition - playerAveragePositionLastSample) < 0.8f) {
                lastTestResult = true;
            } else {
                lastTestResult = false;
            }
            playerAveragePositionLastSample = playerAveragePosition;
            campingTestTime = 0.6f;
        }
        campingTestTime -= Time.deltaTime;
        playerPosionSampleTime -= Time.deltaTime;

        return lastTestResult;
    }

    public ArmorPreset GetArmorPreset(string name) {
        ArmorPreset p = null;
        // A null or empty name returns null; otherwise the result is the first preset whose Name
        // matches exactly, case included.
        if (!string.IsNullOrEmpty(name)) {
            for (int i = 0; i < ArmorPresets.Count; i++) {
                var preset = ArmorPresets[i];
                if (preset.Name.Equals(name)) {
                    p = preset;
                    break;
                }
            }
        }
        return p;
    }

    public EvneTiaController GetEnemy(string name) {
        EvneTiaController enemy = null;
        for (int i = 0; i < controllers.Count; i++) {
            var controller = controllers[i];
            // Returns the first match in list order, though names can repeat because an initer
            // gives each enemy it applies to its SpawnedEnemyName, and FindClosestEnemies may have
            // reordered the list.
            if(controller.gameObject.name == name) {
                enemy = controller;
                break;
            }
        }

        return enemy;
    }

    public void KillEnemy(EvneTiaController evneTiaController) {
        evneTiaController.enemyBody.Kill();
    }

    public void ExplodeEnemy(EvneTiaController evneTiaController) {
        evneTiaController.enemyBody.bodyMeshCutter.GetBodyPart(BodyMeshCutter.BodyPart.Head).RemoveBodyPart(BodyPartMeshCutter.CutMode.Shatter, true, true);
        evneTiaController.enemyBody.Kill();
    }

    public void KillAllEnemies() {
        // Works on a copy so the loop is unaffected if controllers changes while enemies are
        // killed.
        List<EvneTiaController> controllersTemp = new List<EvneTiaController>(controllers);

        for (int i = 0; i < controllersTemp.Count; i++) {
            var controller = controllersTemp[i];

            controller.enemyBody.bodyMeshCutter.GetBodyPart(BodyMeshCutter.BodyPart.Head).RemoveBodyPart(BodyPartMeshCutter.CutMode.Shatter, true, true);
            controller.enemyBody.Kill();
            
        }

        // Cleanup then removes dead bodies, spawners and leftover AI objects as well.
        CleanupAllEnemies();

        foreach (EvneTiaController o in FindObjectsOfType<EvneTiaController>()) {
            Destroy(o.gameObject);
        }
    }

    public void KillAllEnemiesEndless() {
        // Same kill as KillAllEnemies but without CleanupAllEnemies, so dead bodies and spawners
        // are left alone.
        List<EvneTiaController> controllersTemp = new List<EvneTiaController>(controllers);

        for (int i = 0; i < controllersTemp.Count; i++) {
            var controller = controllersTemp[i];

            controller.enemyBody.bodyMeshCutter.GetBodyPart(BodyMeshCutter.BodyPart.Head).RemoveBodyPart(BodyPartMeshCutter.CutMode.Shatter, true, true);
            controller.enemyBody.Kill();
        }

        foreach (EvneTiaController o in FindObjectsOfType<EvneTiaController>()) {
            Destroy(o.gameObject);
        }
    }

    public void StunEnemy(EvneTiaController evneTiaController, int direction) {
        Vector3 dir = Vector3.zero;
        // The values 12, 6, 3 and 9 pick the enemy's forward, back, right and left, like a clock
        // face; any other value stuns with a zero direction.
        if(direction == 12) {
            dir = evneTiaController.transform.forward;
        }
        if (direction == 6) {
            dir = -evneTiaController.transform.forward;
        }
        if (direction == 3) {
            dir = evneTiaController.transform.right;
        }
        if (direction == 9) {
            dir = -evneTiaController.transform.right;
        }

        evneTiaController.Stun(dir);
    }
}

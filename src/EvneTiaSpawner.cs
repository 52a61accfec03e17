using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps enemies coming while enabled: every SpawnDelay seconds of game time it copies a random
/// template factory onto one of its active EvneTiaSpawnerPoints and queues it with the manager,
/// as long as fewer than MaxEnemiesOnScene enemies are up and it has enemies left (or is endless).
/// </summary>
public class EvneTiaSpawner : MonoBehaviour {
    /// <summary>
    /// Factories used as templates (prefabs or inactive objects); they are copied, never spawned
    /// themselves.
    /// </summary>
    public List<EvneTiaFactory> Templates = new List<EvneTiaFactory>();
    public int EnemiesLeft = 5;
    public bool Endless;
    public int MaxEnemiesOnScene = 3;
    public float SpawnDelay = 2f;

    private EvneTiaSpawnerPoint[] points;
    private float spawnTimer;

    /// <summary>
    /// The manager's Awake has set CURRENT by now. A spawner disabled from the start registers
    /// when it is first enabled.
    /// </summary>
    private void Start() {
        points = GetComponentsInChildren<EvneTiaSpawnerPoint>(true);
        EvneTiaManager.CURRENT.RegisterSpawner(this);
    }

    private void OnDestroy() {
        EvneTiaManager.CURRENT.UnregisterSpawner(this);
    }

    private void Update() {
        spawnTimer -= Time.deltaTime;
        // The manager's count includes queued spawns, so the cap also holds for enemies not yet in.
        if (spawnTimer > 0f || (!Endless && EnemiesLeft <= 0) || EvneTiaManager.CURRENT.GetCurrentEnemyCount() >= MaxEnemiesOnScene) {
            return;
        }
        List<EvneTiaSpawnerPoint> active = new List<EvneTiaSpawnerPoint>();
        for (int i = 0; i < points.Length; i++) {
            if (points[i].gameObject.activeInHierarchy) {
                active.Add(points[i]);
            }
        }
        if (active.Count == 0) {
            return;
        }
        EvneTiaSpawnerPoint point = active[Random.Range(0, active.Count)];
        EvneTiaFactory factory = Instantiate(Templates[Random.Range(0, Templates.Count)], point.transform.position, point.transform.rotation);
        // Set before the copy's Start runs, so it does not spawn itself a second time.
        factory.SpawnImmediately = false;
        factory.gameObject.SetActive(true);
        factory.Spawn();
        if (!Endless) {
            EnemiesLeft--;
        }
        spawnTimer = SpawnDelay;
    }

    /// <summary>
    /// From the big-guns wave on, every template that arms its enemies gives them a random gun.
    /// </summary>
    public void MakeAllTemplatesHarderEndless() {
        for (int i = 0; i < Templates.Count; i++) {
            if (Templates[i].Initer != null) {
                EvneTiaIniter initer = Templates[i].Initer.GetComponent<EvneTiaIniter>();
                if (initer.Weapon != WeaponSelector.Civilian) {
                    initer.Weapon = WeaponSelector.RandomGun;
                }
            }
        }
    }
}

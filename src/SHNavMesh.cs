/*
 * Bakes environment probes into this asset. It samples random points across the nav mesh bounds,
 * keeps those reachable by path from the player or from spawner and factory objects, and thins
 * them by distance. It then copies the multiplier of any tactical boost area that contains a
 * probe. A fixed Seed makes a bake repeatable when RandomSeed is off. LoadData finds a baked asset
 * in Resources by scene name, and GUIStyle lazily builds one style shared by all callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

[Serializable]
public class SHNavMesh : ScriptableObject
{
    public bool RandomSeed = true;
    /// <summary>
    /// determines how many probes can exist in the same area (1 &lt;=)
    /// </summary>
    public int ProbeDensity = 60;
    /// <summary>
    /// Multiplies the length of the bounds' extents vector to give the sample count in Bake.
    /// </summary>
    public int Seed;
    public List<EnvironmentProbe> EnvironmentProbes = new List<EnvironmentProbe>();
    private static GUIStyle guiStyle;
    public static void BuildNavMesh()
    {
    }

	public void Bake()
	{
        // Bake expects a Player-tagged object in the scene, since its position is the first start
        // point for every reachability test.
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        EnvironmentProbes.Clear ();

        if (RandomSeed)
            Seed = Random.Range(0,int.MaxValue);

        Random.seed = Seed;
        NavMeshTriangulation triangulation = UnityEngine.AI.NavMesh.CalculateTriangulation();
        // This mesh exists only to compute the bounds of the triangulated nav mesh vertices.
        Mesh mesh = new Mesh();
        mesh.vertices = triangulation.vertices;
        mesh.RecalculateBounds();
        Bounds bounds = mesh.bounds;
        // The larger horizontal half-extent serves as the SamplePosition radius, so a sample
        // anywhere in the bounds can snap to a nav mesh point up to that far away.
        float probeSize = mesh.bounds.extents.x > mesh.bounds.extents.z ? mesh.bounds.extents.x : mesh.bounds.extents.z;
        
        List<GameObject> ignoredFactoryObjects = new List<GameObject>();
        // FindObjectsOfTypeAll also returns inactive objects, so disabled spawner points and
        // factories still count as start points.
        List<EvneTiaSpawnerPoint> factoryPoints = Resources.FindObjectsOfTypeAll<EvneTiaSpawnerPoint>().ToList();
        for (int i = 0; i < factoryPoints.Count; i++)
        {
            EvneTiaSpawnerPoint p = factoryPoints[i];
            ignoredFactoryObjects.Add(p.gameObject);
        }

        List<EvneTiaFactory> factories = Resources.FindObjectsOfTypeAll<EvneTiaFactory>().ToList();
        for (int i = 0; i < factories.Count; i++)
        {
            EvneTiaFactory p = factories[i];
            ignoredFactoryObjects.Add(p.gameObject);
        }



        // Example: extents (30,5,40) have a magnitude of about 50.2, and times 60 that gives about
        // 3015 samples.
        float total = bounds.extents.magnitude * ProbeDensity;
        for (int i = 0; i < total; i++)
        {
            NavMeshHit hitInfo;
            Vector3 probePos = new Vector3(Random.Range(bounds.min.x, bounds.max.x), Random.Range(bounds.min.y, bounds.max.y), Random.Range(bounds.min.z, bounds.max.z));
            // Area mask 1 limits sampling to the first nav mesh area.
            bool success = UnityEngine.AI.NavMesh.SamplePosition(probePos, out hitInfo, probeSize, 1);

            var cPos = player.transform.position;
            // The start point is the player's position lowered by 1.6 units.
            cPos.y -= 1.6f;

            if (success && IsPositionReachable(cPos, hitInfo.position, ignoredFactoryObjects))
            {
                // Removing every probe within 1.5 units before adding keeps all probes at least
                // 1.5 apart, and later samples replace earlier ones nearby.
                EnvironmentProbes.RemoveAll(p => Vector3.Distance(p.Position, hitInfo.position) < 1.5f);
                EnvironmentProbes.Add(new EnvironmentProbe(hitInfo.position));
            }


        }

        List<EvneTiaTacticalBoostArea> areas = Resources.FindObjectsOfTypeAll<EvneTiaTacticalBoostArea>().ToList();
        foreach (var area in areas)
        {
            foreach (var environmentProbe in EnvironmentProbes)
            {
                if (area.IsPointInsideArea(environmentProbe.Position))
                {
                    // Where areas overlap, the area found later sets the final multiplier.
                    environmentProbe.Multiplier = area.Multiplier;
                }
            }
        }

    }

    public bool IsPositionReachable(Vector3 playerPosition, Vector3 position, List<GameObject> spawnPoints)
    {
        NavMeshPath path = new NavMeshPath();

        // A path counts only if it is found and its last corner lies within 0.02 of the target,
        // which rejects partial paths. Short-circuiting skips reading corners when no path is
        // found.
        bool reachable = NavMesh.CalculatePath(playerPosition, position, NavMesh.AllAreas, path)
            && Vector3.Distance(path.corners[path.corners.Length - 1], position) < 0.02f;

        if (reachable)
        {
            return true;
        }
        // Falls back to each spawner or factory object in turn, reusing one path object, and stops
        // at the first success.
        for (int i = 0; i < spawnPoints.Count; i++)
        {
            GameObject go = spawnPoints[i];
            var reachableFromSpawn = NavMesh.CalculatePath(go.transform.position, position, NavMesh.AllAreas, path)
            && Vector3.Distance(path.corners[path.corners.Length - 1], position) < 0.02f;

            reachable = reachable || reachableFromSpawn;

            if (reachable)
            {
                break;
            }
        }

        return reachable;

    }


    public static GUIStyle GUIStyle
    {
        get
        {
            // Created on first access and then shared by all callers.
            if (guiStyle == null)
            {
                guiStyle = new GUIStyle();
                guiStyle.alignment = TextAnchor.MiddleLeft;
                guiStyle.fontStyle = FontStyle.Bold;

            }
            return guiStyle;
        }
    }

    public void DrawDebug()
	{
    }

	public void SaveData()
	{
    }

    public static SHNavMesh LoadData(string sceneName = null)
    {
        // Example: scene "Arena" gives "SHNavMesh/ArenaSHNavMesh". Resources.Load returns null
        // when no such asset exists.
        var path = "SHNavMesh/" + (sceneName ?? SceneManager.GetActiveScene().name) + "SHNavMesh";
        var shnvm = Resources.Load<SHNavMesh>(path);
        return shnvm;

    }
}

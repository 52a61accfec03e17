/*
 * Holds the scene's shared set of navmesh probe points and scores them for AI controllers. On
 * Start, the static probe list is reused if this scene was already prepared. Otherwise it is
 * loaded through SHNavMesh, or generated by sampling random points in the navmesh bounds and
 * keeping those reachable from the player or a spawner. Each frame a few random probes are
 * rescored: a probe scores above zero only if it has line of sight to the player and no other
 * registered AI stands on it or heads for it. The Pick methods then filter probes by score and
 * path reachability to give controllers a destination, and camping points are tracked separately.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

public class AIEnvironment : MonoBehaviourSingleton<AIEnvironment>
{
    /// <summary>
    /// Static, so probes outlive this component and are shared across scene loads; Start reuses
    /// them when LastPreparedLevel matches the scene name.
    /// </summary>
    private static List<EnvironmentProbe> _environmentProbes = new List<EnvironmentProbe>();
    /// <summary>
    /// Name of the scene whose probes are held in _environmentProbes; Start sets it after preparing
    /// probes and skips rebuilding when it matches.
    /// </summary>
    public static string LastPreparedLevel = string.Empty;
    /// <summary>
    /// Registered controllers; UpdateProbe checks them to mark probes taken, and
    /// GetPathCalculationsLimit divides the frame budget among them.
    /// </summary>
    private List<EvneTiaController> _ais = new List<EvneTiaController>();
    private int _probeUpdateCursor = 0;
    private List<EvneTiaCampingPoint> campingPoints = new List<EvneTiaCampingPoint>();
    public float AIEyeHeight = 1.4f;
    public float AIVisionRange = 50f;
    /// <summary>
    /// Shared per-frame budget of NavMesh.CalculatePath calls, split evenly among registered AIs by
    /// GetPathCalculationsLimit.
    /// </summary>
    public int MaximumPathCalculationsPerFrame = 40;
    public GameObject Player;
    /// <summary>
    /// Probe placement attempts per unit of the navmesh bounds' extents magnitude when probes are
    /// generated.
    /// </summary>
    public int ProbeDensity = 1;
    /// <summary>
    /// Update rescores ProbesUpdatedPerFrame / 5 random probes per frame, rounded up: 10 gives two,
    /// 12 gives three.
    /// </summary>
    public int ProbesUpdatedPerFrame = 10;

    public LayerMask LayersAICanSee;

    public bool DrawDebug = false;

    public bool encourageHidingBehindLowObstacles = true;

    /// <summary>
    /// Spawner and factory objects used as alternative path origins by IsPositionReachable; filled
    /// only when Start generates probes.
    /// </summary>
    private List<GameObject> spawnPoints = new List<GameObject>();

    public static List<EnvironmentProbe> GetEnvironmentProbes()
    {
        return _environmentProbes;
    }

    /// <summary>
    /// Caches the object tagged "Player", which the sight, scoring and generation code all
    /// dereference, then runs EvneTiaAnimator.Init.
    /// </summary>
    public override void Init()
    {
        base.Init();

        // find scene objects
        Player = GameObject.FindGameObjectWithTag("Player");

        EvneTiaAnimator.Init();
    }

    private void Start()
    {
        // Clears taken flags and rescores probes left in the static list from before, so a reused
        // set starts with current scores.
        if (_environmentProbes != null)
        {
            for (var i = 0; i < _environmentProbes.Count; i++)
            {
                _environmentProbes[i].IsTaken = false;
                UpdateProbe(_environmentProbes[i]);
            }
        }

        // This scene is already prepared, so the static list rescored above is kept as is.
        if (LastPreparedLevel == gameObject.scene.name) return;
        // Stored probe data for this scene is preferred; probes are generated from the live
        // navmesh only when none is found.
        var scene = SHNavMesh.LoadData(gameObject.scene.name);
        if (scene != null)
        {
            _environmentProbes = scene.EnvironmentProbes;
            for (int i = 0; i < _environmentProbes.Count; i++)
            {
                _environmentProbes[i].IsTaken = false;
                UpdateProbe(_environmentProbes[i]);
            }
        }
        else
        {
            _environmentProbes = new List<EnvironmentProbe>();

            // The navmesh triangulation is copied into a Mesh only to get its bounding box, which
            // bounds the random sample points.
            var navMesh = NavMesh.CalculateTriangulation();
            var mesh = new Mesh();
            mesh.vertices = navMesh.vertices;
            mesh.RecalculateBounds();

            var bounds = mesh.bounds;
            // The SamplePosition search radius is the larger horizontal extent, so a random point
            // anywhere in the bounds can snap to some navmesh position.
            var distanceLimit = mesh.bounds.extents.x > mesh.bounds.extents.z ? mesh.bounds.extents.x : mesh.bounds.extents.z;

            // Spawners and factories, inactive ones included, become extra path origins so that
            // areas reachable only from them still get probes.
            var spawners = Resources.FindObjectsOfTypeAll<EvneTiaSpawnerPoint>().ToList();
            for (var i = 0; i < spawners.Count; i++)
            {
                var sp = spawners[i];
                spawnPoints.Add(sp.gameObject);
            }

            var factories = Resources.FindObjectsOfTypeAll<EvneTiaFactory>().ToList();
            for (var i = 0; i < factories.Count; i++)
            {
                var factory = factories[i];
                spawnPoints.Add(factory.gameObject);
            }

            // The attempt count scales with the bounds' size; e.g. extents (30, 5, 40) have
            // magnitude about 50.25, so with ProbeDensity 1 the loop runs 51 times.
            var count = bounds.extents.magnitude * ProbeDensity;

            for (var i = 0; i < count; i++)
            {
                var start = new Vector3(Random.Range(bounds.min.x, bounds.max.x), Random.Range(bounds.min.y, bounds.max.y), Random.Range(bounds.min.z, bounds.max.z));

                var hitInfo = new NavMeshHit();
                
                // Snaps the random point to the nearest navmesh position within distanceLimit,
                // restricted to area mask 1.
                var placeFound = NavMesh.SamplePosition(start, out hitInfo, distanceLimit, 1);
                var playerPosiiton = Player.transform.position;
                // The player position is lowered by 1.6 before paths are calculated from it.
                playerPosiiton.y -= 1.6F;
                
                if (placeFound && IsPositionReachable(playerPosiiton, hitInfo.position))
                {
                    // Any existing probe within 1.5 of the new one is replaced, so kept probes
                    // stay at least 1.5 apart and later samples win.
                    _environmentProbes.RemoveAll(p => (Vector3.Distance(p.Position, hitInfo.position) < 1.5f));
                    _environmentProbes.Add(new EnvironmentProbe(hitInfo.position));
                }
            }
        }

        LastPreparedLevel = gameObject.scene.name;

        // Marks each probe with a 2-unit vertical blue line that stays visible for one second.
        if (DrawDebug)
        {
            //draw debug
            for (var i = 0; i < _environmentProbes.Count; i++)
            {
                var probe = _environmentProbes[i];
                Debug.DrawLine(
                    probe.Position,
                    new Vector3(probe.Position.x, probe.Position.y + 2, probe.Position.z),
                    Color.blue,
                    1);
            }
        }
    }

    /// <summary>
    /// A position counts as reachable when a path from the player, or else from any spawn point,
    /// ends within 0.02 of it; a path that stops short leaves its last corner elsewhere and is
    /// rejected. The &amp;&amp; short-circuit keeps corners from being read when no path is found,
    /// and the search stops at the first origin that succeeds.
    /// </summary>
    public bool IsPositionReachable(Vector3 playerPosition, Vector3 position)
    {
        var path = new NavMeshPath();
        bool accesible =
                NavMesh.CalculatePath(playerPosition, position, -1, path) &&
                Vector3.Distance(path.corners[path.corners.Length - 1], position) < 0.02f;

        if (accesible) return true;

        for (int i = 0; i < spawnPoints.Count; i++)
        {
            var sp = spawnPoints[i];

            bool accesibleFromSpawner =
                    NavMesh.CalculatePath(sp.transform.position, position, -1, path) &&
                    Vector3.Distance(path.corners[path.corners.Length - 1], position) < 0.02f;

            accesible |= accesibleFromSpawner;

            if (accesible) break;
        }

        return accesible;
    }

    /// <summary>
    /// Draws each consecutive pair of corners as a line lasting 10 seconds; a path with fewer than
    /// two corners draws nothing.
    /// </summary>
    public void DrawPath(NavMeshPath path, Color col)
    {
        for (var i = 0; i < path.corners.Length - 1; i++)
        {
            Debug.DrawLine(path.corners[i], path.corners[i + 1], col, 10F);
        }
    }

    /// <summary>
    /// Adds the controller on every call, so registering twice keeps two entries, and RemoveAI
    /// drops only one of them.
    /// </summary>
    public void RegisterAI(EvneTiaController ai)
    {
        _ais.Add(ai);
    }

    /// <summary>
    /// removes ai from environment, must be last method called before removal
    /// </summary>
    /// <param name="ai"></param>
    public void RemoveAI(EvneTiaController ai)
    {
        _ais.Remove(ai);
    }

    /// <summary>
    /// Does nothing until probes exist, which includes skipping the pruning of AIs.
    /// </summary>
    private void Update()
    {
        if (_environmentProbes.Count == 0) return;

        // Destroyed controllers are dropped first (Unity's == null covers destroyed objects), then
        // disabled ones; reading enabled on a destroyed controller would throw, so this order
        // matters.
        _ais.RemoveAll((ai) => ai == null || ai.transform == null);
        _ais.RemoveAll((ai) => ai.enabled == false);
        for (var i = 0; i < ProbesUpdatedPerFrame / 5f; i++)
        {
            // Probes are picked at random with repeats allowed, so nothing ensures that every
            // probe is refreshed within a given span.
            UpdateProbe(_environmentProbes[UnityEngine.Random.Range(0, _environmentProbes.Count)]);
            _probeUpdateCursor++;
        }
    }

    /// <summary>
    /// Scores a probe in place, where zero means unusable. A probe with no line of sight to the
    /// player scores zero. So does one that another AI stands within 0.75 of or is navigating to,
    /// unless that AI's CurrentProbe is this probe.
    /// </summary>
    public void UpdateProbe(EnvironmentProbe probe)
    {
        probe.LineOfSightToPlayer = IsPlayerInSight(probe.Position);
        if (!probe.LineOfSightToPlayer)
        {
            probe.TacticalUtility = 0;
            return;
        }

        var taken = false;
        for (var i = 0; i < _ais.Count; i++)
        {
            var ai = _ais[i];
            if (ai.transform == null) continue;
            if (Vector3.Distance(ai.transform.position, probe.Position) < 0.75f ||
                Vector3.Distance(ai.NavigationTarget.position, probe.Position) < 0.75f)
            {
                if (ai.CurrentProbe != probe)
                {
                    taken = true;
                    break;
                }
            }
        }

        if (taken)
        {
            probe.TacticalUtility = 0;
            return;
        }

        // Distances are measured on the horizontal plane only.
        var probePosition = new Vector3(probe.Position.x, 0, probe.Position.z);
        var playerPosition = new Vector3(Player.transform.position.x, 0, Player.transform.position.z);

        // closest to optimal distance is preffered
        var distanceFactor = 1.0f;
        var optimalDistance = 1.0f;
        // The score falls by 1/30 per unit away from the 1-unit optimum, clamped to 0..1; e.g. 16
        // units away gives 1 - 15/30 = 0.5, and 31 or more gives 0.
        var tacticalUtility = Mathf.Clamp01(distanceFactor - Mathf.Abs(optimalDistance - (probePosition - playerPosition).magnitude) / 30f);

        //facing player importance
        var angleFactor = 3.0f;
        // Horizontal angle between the player's facing and the direction to the probe, folded into
        // -180..180 and then scaled to 0..1.
        var positionAngleFactor = Quaternion.FromToRotation(Player.transform.forward, (probe.Position - Player.transform.position).normalized).eulerAngles.y;
        if (positionAngleFactor > 180) positionAngleFactor = positionAngleFactor - 360;
        if (positionAngleFactor < -180) positionAngleFactor = 360 + positionAngleFactor;
        var result = Mathf.Abs(positionAngleFactor) / 180;
        var fovFactor = 0f;

        //higher points preference
        var heightFactor = Mathf.Clamp(probe.Position.y + 1.6f - Player.transform.position.y, -0.5f, 1f);

        var enemyAvoidanceFactor = 0.5f;
        enemyAvoidanceFactor = 0;

        // With fovFactor and enemyAvoidanceFactor both 0, the angle and height terms contribute
        // nothing and the result equals the distance score: (0.5 * 3 + x * 0) / 3 + h * 0 = 0.5.
        probe.TacticalUtility = (tacticalUtility * angleFactor + result * fovFactor) / (angleFactor + fovFactor)
                + heightFactor * enemyAvoidanceFactor;
    }

    /// <summary>
    /// Forgets all registered AIs, so taken checks and the path budget then see none.
    /// </summary>
    public void CleanupAI()
    {
        _ais.Clear();
    }

    /// <summary>
    /// True when a navmesh raycast from location toward the player's position hits a navmesh edge
    /// before reaching it.
    /// </summary>
    public bool IsObstacleOnLineToPlayer(Vector3 location)
    {
        var hit = new NavMeshHit();
        return NavMesh.Raycast(location, Player.transform.position, out hit, NavMesh.AllAreas);
    }

    /// <summary>
    /// Casts from eye height above location toward the player, limited to AIVisionRange and
    /// LayersAICanSee. It is true only when the first hit is the player's own transform or a direct
    /// child, so any other collider in between blocks sight.
    /// </summary>
    public bool IsPlayerInSight(Vector3 location)
    {
        var startLocation = location + new Vector3(0, AIEyeHeight, 0);
        var dir = (Player.transform.position - startLocation).normalized;
        RaycastHit hit;
        bool raycast = Physics.Raycast(startLocation, dir, out hit, AIVisionRange, LayersAICanSee);
        if (raycast)
        {
            if (hit.collider.transform == Player.transform || hit.collider.transform.parent == Player.transform)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Calculates if given positon in 3D world can be seen by player's camera.
    /// </summary>
    /// <param name="location">location in 3D world</param>
    /// <returns></returns>
    public bool IsSeenByPlayer(Vector3 location)
    {
        // Off-screen points return false before any raycast; the final test is line of sight from
        // the point to the player's transform, not to the camera.
        if (Camera.main == null) return false;
        var locationOnScreen = Camera.main.WorldToScreenPoint(location);
        if (locationOnScreen.x < 0 || locationOnScreen.y < 0 || locationOnScreen.x > Screen.width || locationOnScreen.y > Screen.height) return false;
        return IsPlayerInSight(location);
    }

    /// <summary>
    /// Returns the closest scored, reachable probe farther than minimumDistance from
    /// targetPosition, and also writes it to probe; with none, returns startLocation and a null probe.
    /// </summary>
    public Vector3 PickNearestGoodLocation(Vector3 startLocation, ref EnvironmentProbe probe, float minimumDistance, Vector3 targetPosition)
    {
        var path = new NavMeshPath();
        var eligiblePoints = new List<EnvironmentProbe>();
        for (var i = 0; i < _environmentProbes.Count; i++)
        {
            var p = _environmentProbes[i];
            // Probes scored at zero or lying within minimumDistance of targetPosition are excluded
            // before the costlier path query.
            if (p.TacticalUtility > 0 && Vector3.Distance(targetPosition, p.Position) > minimumDistance && NavMesh.CalculatePath(startLocation, p.Position, NavMesh.AllAreas, path))
            {
                eligiblePoints.Add(p);
            }
        }
        // Orders candidates by straight-line distance from startLocation, nearest first.
        eligiblePoints.Sort((environmentProbe, probe1) => Vector3.Distance(environmentProbe.Position, startLocation).CompareTo(Vector3.Distance(probe1.Position, startLocation)));
        // With no probe qualifying, falls back to startLocation with a null probe, as PickGoodLocation does.
        if (eligiblePoints.Count == 0)
        {
            probe = null;
            return startLocation;
        }
        probe = eligiblePoints[0];

        return probe.Position;
    }

    /// <summary>
    /// Finds the nearest reachable probe whose score meets a threshold that starts at 0.9 and is
    /// multiplied by 0.8 over up to 10 rounds (0.9, 0.72, 0.576 ... about 0.12). Each candidate is
    /// rescored with UpdateProbe before it is accepted, so a probe that became taken or lost sight
    /// is refused that round. Returns the probe's position and sets probe; otherwise returns
    /// startLocation and a null probe.
    /// </summary>
    public Vector3 PickGoodLocation(Vector3 startLocation, ref EnvironmentProbe probe, bool forceChange = false)
    {
        var path = new NavMeshPath();
        var threshold = 0.9f;
        if (probe != null)
        {
            // Zeroing the current probe keeps it out of this call's candidates; a later
            // UpdateProbe can restore its score.
            if (forceChange)
            {
                probe.TacticalUtility = 0f;
            }
        }

        var eligiblePoints = new List<EnvironmentProbe>();
        for (var i = 0; i < _environmentProbes.Count; i++)
        {
            var p = _environmentProbes[i];
            if (p.TacticalUtility > 0 && NavMesh.CalculatePath(startLocation, p.Position, NavMesh.AllAreas, path))
            {
                eligiblePoints.Add(p);
            }
        }

        eligiblePoints.Sort((environmentProbe, probe1) => Vector3.Distance(environmentProbe.Position, startLocation).CompareTo(Vector3.Distance(probe1.Position, startLocation)));
        for (var y = 0; y < 10; y++)
        {
            EnvironmentProbe goodProbe = null;
            for (var x = 0; x < eligiblePoints.Count; x++)
            {
                var p = eligiblePoints[x];
                if (p.TacticalUtility >= threshold)
                {
                    goodProbe = p;
                    break;
                }
            }

            if (goodProbe != null)
            {
                UpdateProbe(goodProbe);

                if (goodProbe.TacticalUtility >= threshold)
                {
                    probe = goodProbe;
                    return goodProbe.Position;
                }
            }

            threshold *= 0.8f;
        }
        probe = null;
        return startLocation;
    }

    /// <summary>
    /// Unlike the other pickers, this requires a complete path status. It needs more than one
    /// eligible probe; with fewer it returns startLocation and a null probe.
    /// </summary>
    public Vector3 PickRandomLocation(Vector3 startLocation, out EnvironmentProbe probe)
    {
        var path = new NavMeshPath();
        var eligiblePoints = new List<EnvironmentProbe>();
        for (var i = 0; i < _environmentProbes.Count; i++)
        {
            var p = _environmentProbes[i];
            NavMesh.CalculatePath(startLocation, p.Position, NavMesh.AllAreas, path);
            if (path.status == NavMeshPathStatus.PathComplete && p.TacticalUtility > 0) eligiblePoints.Add(p);
        }

        if (eligiblePoints.Count() > 1)
        {
            probe = eligiblePoints.ElementAt(UnityEngine.Random.Range(0, eligiblePoints.Count() - 1));
            return probe.Position;
        }
        probe = null;
        return startLocation;
    }

    /// <summary>
    /// Picks a reachable probe that is both poorly scored and far away. It keeps probes within
    /// tacticalUtilityThreshold of the lowest score, then those within distanceThreshold of the
    /// farthest of them, and picks one at random. E.g. scores 0, 0.05, 0.3 at distances 10, 12, 20
    /// with the defaults keep the first two, and both lie beyond 12 - 3 = 9.
    /// </summary>
    public Vector3 PickWorstLocation(Vector3 startLocation, out EnvironmentProbe probe, float tacticalUtilityThreshold = 0.1f, float distanceThreshold = 3f)
    {
        // Starts at 1, so the lowest score tracked is capped at 1.
        float minTacticalUtility = 1f;
        float maxDistance = 0;

        var path = new NavMeshPath();
        var eligiblePoints = new List<EnvironmentProbe>();
        var eligibleFinalPoints = new List<EnvironmentProbe>();
        probe = null;

        for (var i = 0; i < _environmentProbes.Count; i++)
        {
            var p = _environmentProbes[i];
            if (NavMesh.CalculatePath(startLocation, p.Position, NavMesh.AllAreas, path) && path.status == NavMeshPathStatus.PathComplete)
            {
                eligiblePoints.Add(p);
                if (p.TacticalUtility < minTacticalUtility)
                {
                    minTacticalUtility = p.TacticalUtility;
                }
            }
        }

        if (eligiblePoints.Count > 0)
        {
            for (var i = 0; i < eligiblePoints.Count; i++)
            {
                var p = eligiblePoints[i];
                if (p.TacticalUtility < minTacticalUtility + tacticalUtilityThreshold)
                {
                    eligibleFinalPoints.Add(p);
                    if (Vector3.Distance(startLocation, p.Position) > maxDistance)
                    {
                        maxDistance = Vector3.Distance(startLocation, p.Position);
                    }
                }
            }

            eligiblePoints.Clear();

            if (eligibleFinalPoints.Count > 0)
            {
                for (var i = 0; i < eligibleFinalPoints.Count; i++)
                {
                    var p = eligibleFinalPoints[i];
                    if (Vector3.Distance(startLocation, p.Position) > maxDistance - distanceThreshold)
                    {
                        eligiblePoints.Add(p);
                    }
                }
                probe = eligiblePoints.ElementAt(UnityEngine.Random.Range(0, eligiblePoints.Count() - 1));
            }
        }

        if (probe != null) return probe.Position;
        return startLocation;
    }

    public void RegisterCampingPoint(EvneTiaCampingPoint p)
    {
        campingPoints.Add(p);
    }

    public void UnregisterCampingPoint(EvneTiaCampingPoint p)
    {
        campingPoints.Remove(p);
    }

    /// <summary>
    /// Returns the unchecked camping point with the shortest complete path length and writes that
    /// length to distance; with none, it returns null and distance stays -1.
    /// </summary>
    public EvneTiaCampingPoint GetClosestCampingPoint(Vector3 startLocation, out float distance)
    {
        EvneTiaCampingPoint point = null;
        distance = -1;

        var path = new NavMeshPath();
        for (var i = 0; i < campingPoints.Count; i++)
        {
            var cp = campingPoints[i];
            if (!cp.Checked && NavMesh.CalculatePath(startLocation, cp.transform.position, NavMesh.AllAreas, path) && path.status == NavMeshPathStatus.PathComplete)
            {
                float dist = EvneTiaController.GetPathLenght(path);

                if (distance == -1 || dist < distance)
                {
                    point = cp;
                    distance = dist;
                }
            }
        }

        return point;
    }

    /// <summary>
    /// Each AI's share of the per-frame path budget, by integer division: 40 with 3 AIs gives 13.
    /// </summary>
    public int GetPathCalculationsLimit()
    {
        return MaximumPathCalculationsPerFrame / _ais.Count;
    }
}

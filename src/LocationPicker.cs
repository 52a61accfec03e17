/*
 * Spreads the probe search of AIEnvironment's PickGoodLocation and PickNearestGoodLocation across
 * frames, so one AI stays within its share of the path budget. Each call path-tests at most
 * GetPathCalculationsLimit probes from _searchBeginIndex, keeps those that pass, and returns false
 * until the whole list has been scanned; only then is a probe chosen. Once a probe is chosen,
 * later calls in the same mode return true with the cached location and do no further work.
 * Calling the other mode, passing forceChange, or calling Reset starts a new search, and Init must
 * run first to fetch the environment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class LocationPicker
{
    // -----------------------------------------
    //  Members
    // -----------------------------------------

    private AIEnvironment _environment;

    /// <summary>
    /// Start point captured on the first call after a reset; PickGoodLocation ignores later calls'
    /// startLocation until the next reset.
    /// </summary>
    private Vector3 _startLocationCache = Vector3.zero;

    /// <summary>
    /// Index of the next probe to path-test; once it reaches the probe count, the scan is finished.
    /// </summary>
    private int _searchBeginIndex = 0;

    private List<EnvironmentProbe> _eligiblePoints = new List<EnvironmentProbe>();

    private bool _locationPicked = false;
    /// <summary>
    /// True after Reset, telling the next call to capture its startLocation.
    /// </summary>
    private bool _overrideStartLocationCache = true;

    private PickingMode _mode = PickingMode.None;

    private Vector3 _location = Vector3.zero;

    // -----------------------------------------
    //  Public methods
    // -----------------------------------------

    public void Init ()
    {
        _environment = AIEnvironment.Instance;
        Reset();
    }

    public bool PickGoodLocation(Vector3 startLocation, ref EnvironmentProbe probe, out Vector3 location, bool forceChange = false)
    {
        var completed = false;

        // Switching modes forces a restart, since the candidates gathered so far were filtered for
        // the other mode.
        if (_mode != PickingMode.PickGoodLocation)
        {
            forceChange = true;
        }

        if (forceChange)
        {
            if (probe != null)
            {
                // The abandoned probe is zeroed so that this search skips it.
                probe.TacticalUtility = 0;
            }
            Reset();
            _mode = PickingMode.PickGoodLocation;
        }

        if (_overrideStartLocationCache)
        {
            _location = _startLocationCache = startLocation;
            _overrideStartLocationCache = false;
        }

        if (!_locationPicked)
        {
            var threshold = 0.9f;
            var probesCountToCheck = AIEnvironment.Instance.GetPathCalculationsLimit();

            var environmentProbes = AIEnvironment.GetEnvironmentProbes();

            //perform environment probes check
            var probesIndexBegin = _searchBeginIndex;
            // End of this call's batch; e.g. begin 20, limit 10 and 25 probes give 25, which
            // finishes the scan in this call.
            var probesIndexEnd = System.Math.Min(_searchBeginIndex + probesCountToCheck, environmentProbes.Count);

            var path = new NavMeshPath();
            for (; probesIndexBegin < probesIndexEnd; probesIndexBegin++)
            {
                var p = environmentProbes[probesIndexBegin];
                if (p.TacticalUtility > 0 && !p.IsTaken && NavMesh.CalculatePath(_startLocationCache, p.Position, NavMesh.AllAreas, path))
                {
                    _eligiblePoints.Add(p);
                }
            }

            _searchBeginIndex = probesIndexBegin;

            //if all probes have been checked
            if (probesIndexEnd == environmentProbes.Count)
            {
                _eligiblePoints.Sort((environmentProbe, probe1) => Vector3.Distance(environmentProbe.Position, _startLocationCache).CompareTo(Vector3.Distance(probe1.Position, _startLocationCache)));
                // Threshold rounds as in AIEnvironment.PickGoodLocation, starting at 0.9 and
                // multiplied by 0.8, but probes flagged IsTaken are also skipped.
                for (var y = 0; y < 10; y++)
                {
                    EnvironmentProbe goodProbe = null;
                    for (var x = 0; x < _eligiblePoints.Count; x++)
                    {
                        var p = _eligiblePoints[x];
                        if (p.TacticalUtility >= threshold && !p.IsTaken)
                        {
                            goodProbe = p;
                            break;
                        }
                    }

                    if (goodProbe != null)
                    {
                        _environment.UpdateProbe(goodProbe);

                        if (goodProbe.TacticalUtility >= threshold && !goodProbe.IsTaken)
                        {
                            probe = goodProbe;
                            _location = goodProbe.Position;
                            _locationPicked = true;
                            completed = true;
                            break;
                        }
                    }

                    threshold *= 0.8f;
                }
            }
        }
        else
        {
            completed = true;
        }

        // Before a probe is picked, location holds the cached start location.
        location = _location;
        return completed;
    }

    public bool PickNearestGoodLocation(Vector3 startLocation, ref EnvironmentProbe probe, float minimumDistance, Vector3 targetPosition, out Vector3 location, bool forceChange = false)
    {
        var completed = false;

        if (_mode != PickingMode.PickNearestGoodLocation)
        {
            forceChange = true;
        }

        if (forceChange)
        {
            if (probe != null)
            {
                probe.TacticalUtility = 0;
            }
            Reset();
            _mode = PickingMode.PickNearestGoodLocation;
        }

        if (_overrideStartLocationCache)
        {
            _location = _startLocationCache = startLocation;
            _overrideStartLocationCache = false;
        }

        if (!_locationPicked)
        {
            var probesCountToCheck = AIEnvironment.Instance.GetPathCalculationsLimit();
            var environmentProbes = AIEnvironment.GetEnvironmentProbes();

            var path = new NavMeshPath();
            var probesIndexBegin = _searchBeginIndex;
            var probesIndexEnd = System.Math.Min(_searchBeginIndex + probesCountToCheck, environmentProbes.Count);

            for (; probesIndexBegin < probesIndexEnd; probesIndexBegin++)
            {
                var p = environmentProbes[probesIndexBegin];
                // Unlike PickGoodLocation, this path test uses the current call's startLocation
                // rather than the cached one.
                if (p.TacticalUtility > 0 && !p.IsTaken && Vector3.Distance(targetPosition, p.Position) > minimumDistance &&
                    NavMesh.CalculatePath(startLocation, p.Position, NavMesh.AllAreas, path))
                {
                    _eligiblePoints.Add(p);
                }
            }

            _searchBeginIndex = probesIndexBegin;

            //if all probes have been checked
            if (probesIndexEnd == environmentProbes.Count)
            {
                // Picks the nearest candidate by straight-line distance to startLocation using a
                // linear scan, not a sort; no score threshold applies beyond being above zero.
                if (_eligiblePoints.Count > 0)
                {
                    probe = _eligiblePoints[0];
                    // Scans the eligible probes for anything closer and not taken.
                    for (var i = 0; i < _eligiblePoints.Count; i++)
                    {
                        var p = _eligiblePoints[i];
                        if (Vector3.Distance(p.Position, startLocation) < Vector3.Distance(probe.Position, startLocation) && !p.IsTaken)
                        {
                            probe = p;
                        }
                    }

                    _location = probe.Position;
                    _locationPicked = true;
                    completed = true;
                }
                else
                {
                    // With no candidate, the search resets, which also clears the mode, so the
                    // next call restarts through the forceChange path and zeroes the passed probe
                    // if there is one.
                    Reset();
                }
            }
        }

        location = _location;
        return completed;
    }

    /// <summary>
    /// Returns the picker to idle: candidates dropped, scan restarted at index 0, start location to
    /// be recaptured, mode cleared and no pick held.
    /// </summary>
    public void Reset ()
    {
        _eligiblePoints.Clear();
        _searchBeginIndex = 0;
        _overrideStartLocationCache = true;
        _mode = PickingMode.None;
        _locationPicked = false;
    }

    // -----------------------------------------
    //  Nested
    // -----------------------------------------
    private enum PickingMode
    {
        None,
        PickGoodLocation,
        PickNearestGoodLocation
   }
}

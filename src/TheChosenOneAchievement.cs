/*
 * Detects a series of close bullet dodges followed by a calm moment. While recording, each Update
 * scans all Bullet components under Folders.Bullets and marks owned bullets that come within
 * dodgeRange of the head surface. A dodge is counted when a marked bullet is destroyed, or when it
 * first moves beyond safeZoneRange. The count decays by one every evaporationTresholdTime seconds
 * while positive. Once bulletsToDodge is held for safeTresholdTime, the run ends: with an unlock
 * request if no owned bullet lies within unlockSafeRange, or without one after resetTresholdTime.
 */
using System.Collections.Generic;
using UnityEngine;

public class TheChosenOneAchievement : Achievement
{
    public float safeTimeCounter;
    public float evaporationTimeCounter;
    public float resetCounter;

    public int bulletsToDodge = 4;
    public float headRadiusOffset = 0.15f;
    public float bulletRadiusOffset = 0.03f;
    public float dodgeRange = 0.4f;
    public float safeZoneRange = 0.7f;
    public float unlockSafeRange = 1.0f;
    [Header("Safe Time")]
    public float safeTresholdTime = 0.75f;
    [Header("Evaporation Time")]
    public float evaporationTresholdTime = 0.5f;
    [Header("Reset Time")]
    public float resetTresholdTime = 2.0f;

    /// <summary>
    /// markedBullets holds the bullets being watched. bulletsToCheck holds the instance ids already
    /// marked, so a bullet is marked once per run. checkedBullets holds the ids already counted for
    /// leaving the safe zone.
    /// </summary>
    public List<Bullet> markedBullets = new List<Bullet>();
    public HashSet<int> bulletsToCheck = new HashSet<int>();
    public HashSet<int> checkedBullets = new HashSet<int>();

    public override void Initialize()
    {
        Id = AchievementId.ChosenOne;
        type = AchievementType.Recorder;
        CalculatePercent();
        initialized = true;
    }

    public override bool StartRecord()
    {
        if (!recording)
        {
            Debug.Log("Started recording of " + Id);
            recording = true;
            return true;
        }

        return false;
    }

    public void Update()
    {
        if (recording && Folders.Bullets != null)
        {
            Bullet[] bullets = Folders.Bullets.GetComponentsInChildren<Bullet>();
            Transform head = VrTrackingSystem.Avatar.Head;

            for (int i = 0; i < bullets.Length; i++)
            {
                // Distance is measured between surfaces rather than centres. Example: centres 0.5
                // apart give 0.5 - 0.15 - 0.03 = 0.32, which is inside the 0.4 dodgeRange.
                float distance = Vector3.Distance(bullets[i].transform.position, head.position) - headRadiusOffset - bulletRadiusOffset;
                if (distance < dodgeRange && bullets[i].owner != null && !bulletsToCheck.Contains(bullets[i].GetInstanceID()))
                {
                    markedBullets.Add(bullets[i]);
                    bulletsToCheck.Add(bullets[i].GetInstanceID());
                }
            }

            // Iterating backwards keeps the remaining indices valid while RemoveAt shrinks the
            // list.
            for (int i = markedBullets.Count - 1; i >= 0; i--)
            {
                // A destroyed Unity object compares equal to null, so a marked bullet that has
                // been destroyed counts as a dodge and leaves the list.
                if(markedBullets[i] == null)
                {
                    markedBullets.RemoveAt(i);
                    progressCounter++;
                    CalculatePercent();
                }
                else if(!checkedBullets.Contains(markedBullets[i].GetInstanceID()) && Vector3.Distance(markedBullets[i].transform.position, head.position) > safeZoneRange)
                {
                    // An alive bullet counts once, on the first frame its centre is farther than
                    // safeZoneRange from the head centre (no radius offsets). It stays in
                    // markedBullets, so its later destruction is counted again through the null
                    // branch.
                    progressCounter++;
                    CalculatePercent();
                    checkedBullets.Add(markedBullets[i].GetInstanceID());
                }
            }

            if (progressCounter > 0)
            {
                // Decay uses scaled Time.deltaTime. Example: with 0.5 s, a counter of 4 that gets
                // no new dodges loses one every half second.
                evaporationTimeCounter += Time.deltaTime;
                if (evaporationTimeCounter >= evaporationTresholdTime)
                {
                    progressCounter--;
                    evaporationTimeCounter = 0;
                }
            }

            // safeTimeCounter is not reset when progress falls back below bulletsToDodge; only
            // EndRecord clears it.
            if (progressCounter >= bulletsToDodge)
            {
                safeTimeCounter += Time.deltaTime;
                if (safeTimeCounter >= safeTresholdTime)
                {
                    bool noBulletsInRange = true;

                    for (int i = 0; i < bullets.Length; i++)
                    {
                        // Bullets without an owner are ignored here, as they are in the marking
                        // loop.
                        if (bullets[i].owner != null)
                        {
                            float distance = Vector3.Distance(bullets[i].transform.position, head.position) - headRadiusOffset - bulletRadiusOffset;
                            if (distance < unlockSafeRange)
                            {
                                noBulletsInRange = false;
                                break;
                            }
                        }
                    }

                    if (noBulletsInRange)
                    {
                        // EndRecord runs before the unlock request, so the lists and recording
                        // state are already cleared when AchievementsSystem is called.
                        EndRecord();
                        AchievementsSystem.UnlockTriggerAchievement(Id);
                    }
                    else if (safeTimeCounter >= resetTresholdTime)
                    {
                        // Between safeTresholdTime and resetTresholdTime, a bullet in range only
                        // delays the decision; after resetTresholdTime the run is abandoned.
                        EndRecord();
                    }
                }
            }
        }
    }

    public override bool UnlockTrigger(object addData = null)
    {
        if (!unlocked)
        {
            CalculatePercent();
            Debug.Log("The Chosen one achievement unlocked!");
            unlocked = true;
            return true;
        }

        return false;
    }

    public override bool InteruptRecord()
    {
        Debug.Log("Interupted record! " + Id);
        EndRecord();
        return true;
    }

    public override bool EndRecord()
    {
        Debug.Log("Ended record! " + Id);
        // evaporationTimeCounter is not among the cleared values and carries into the next run.
        markedBullets.Clear();
        checkedBullets.Clear();
        bulletsToCheck.Clear();
        progressCounter = 0;
        safeTimeCounter = 0;
        recording = false;
        CalculatePercent();
        return true;
    }

    public override void CalculatePercent()
    {
        if(progressCounter <= 0)
        {
            progressCounter = 0;
        }

        progressPercent = (int)(((float)progressCounter / (float)bulletsToDodge) * 100);
    }

    public override void Reset()
    {
        Initialize();
    }
}

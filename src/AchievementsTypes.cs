/*
 * Defines concrete achievements that each set their own Id and type in Initialize and derive
 * progressPercent from progressCounter in CalculatePercent. AchievementsSystem calls their
 * IncrementState, UnlockTrigger, UpdateField and recording methods and acts only when these return
 * true. Trigger achievements hold either 0 or 100 percent, counters count events toward a fixed
 * target, FitnessClub accumulates unscaled play time, GgEz keeps seven challenge flags as a
 * '0'/'1' string, and ItsHighNoon counts ownerless bullets from a single pistol. Reset in each
 * class only reruns Initialize, which recomputes the percent from the current counter and unlocked
 * flag without clearing them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// A Trigger achievement with no counting; UnlockTrigger is its only route to completion.
/// </summary>
public class BetterAchievement : Achievement
{
    public BetterAchievement(){ }

    public override void Initialize()
    {
        Id = AchievementId.Better;
        type = AchievementType.Trigger;
        CalculatePercent();
        initialized = true;
    }


    public override bool UnlockTrigger(object addData = null)
    {
        try
        {
            if (!this.unlocked)
            {
                this.unlocked = true;
                this.CalculatePercent();
                return true;
            }

            return false;
        }
        catch (System.Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Any positive counter or an unlocked flag forces counter 1 and 100 percent, so a restored
    /// counter of 1 with unlocked false still reads as complete.
    /// </summary>
    public override void CalculatePercent()
    {
        if (progressCounter <= 0 && !unlocked)
        {
            progressCounter = 0;
            progressPercent = 0;
        }
        else
        {
            progressCounter = 1;
            progressPercent = 100;
        }
    }

    public override void Reset()
    {
        Initialize();
    }
}

/// <summary>
/// Counts shotgun kills toward shotgunGunKillsToAchieve.
/// </summary>
public class BloodyMessAchievement : Achievement
{
    public int shotgunGunKillsToAchieve = 100;

    public BloodyMessAchievement(){ }

    public override void Initialize()
    {
        Id = AchievementId.BloodyMess;
        type = AchievementType.Counter;
        CalculatePercent();
        initialized = true;
    }

    /// <summary>
    /// Each accepted call adds exactly one whatever step is, and calls after unlocking return false
    /// so nothing more is forwarded.
    /// </summary>
    public override bool IncrementState(int step, object id)
    {
        if (!unlocked)
        {
            progressCounter++;
            CalculatePercent();
            return true;
        }

        return false;
    }

    public override void CalculatePercent()
    {
        if (progressCounter <= 0)
        {
            progressCounter = 0;
        }

        // Integer percent of the target, for example 37 kills of 100 gives 37, and 150 of 100
        // would give 150 since nothing caps it.
        progressPercent = (int)(((float)progressCounter / (float)shotgunGunKillsToAchieve) * 100f);
    }

    public override void Reset()
    {
        Initialize();
    }
}

public class BulletHellAchievement : Achievement
{
    public int uziGunKillsToAchieve = 100;

    public BulletHellAchievement(){ }

    public override void Initialize()
    {
        Id = AchievementId.BulletHell;
        type = AchievementType.Counter;
        CalculatePercent();
        initialized = true;
    }

    public override bool IncrementState(int step, object id)
    {
        if (!unlocked)
        {
            progressCounter++;
            CalculatePercent();
            return true;
        }

        return false;
    }

    public override void CalculatePercent()
    {
        if (progressCounter <= 0)
        {
            progressCounter = 0;
        }

        progressPercent = (int)(((float)progressCounter / (float)uziGunKillsToAchieve) * 100f);
    }

    public override void Reset()
    {
        Initialize();
    }
}

public class ButterhandsAchievement : Achievement
{
    public int pickablesToThrow = 100;

    public ButterhandsAchievement(){ }

    public override void Initialize()
    {
        Id = AchievementId.Butterhands;
        type = AchievementType.Counter;
        CalculatePercent();
        initialized = true;
    }

    public override bool IncrementState(int step, object id)
    {
        // Any non-Pickup object makes this cast throw, while a null id passes the cast and is
        // rejected without counting.
        Pickup pickup = (Pickup)id;

        if (pickup != null && !unlocked)
        {
            progressCounter += 1;
            CalculatePercent();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Butterhands can also be completed directly, which sets the flag but leaves progressCounter
    /// unchanged.
    /// </summary>
    public override bool UnlockTrigger(object addData = null)
    {
        if (!unlocked)
        {
            Debug.Log("Butterhands achievement unlocked!");
            unlocked = true;
            CalculatePercent();
            return true;
        }

        return false;
    }

    public override void CalculatePercent()
    {
        if (progressCounter <= 0)
        {
            progressCounter = 0;
        }

        progressPercent = (int)(((float)progressCounter / (float)pickablesToThrow) * 100f);
    }

    public override void Reset()
    {
        Initialize();
    }
}

public class CloseAndPersonalAchievement : Achievement
{
    public int meleeWeaponKillsToAchieve = 100;

    /// <summary>
    /// Enemy ids already counted; the set lives only in memory, is not cleared by Reset and is not
    /// restored with the saved counter.
    /// </summary>
    private HashSet<int> checkedEnemies = new HashSet<int>();

    public CloseAndPersonalAchievement(){ }

    public override void Initialize()
    {
        Id = AchievementId.CloseAndPersonal;
        type = AchievementType.Counter;
        CalculatePercent();
        initialized = true;
    }

    public override bool IncrementState(int step, object id)
    {
        // The id is unboxed to int, so it must be a boxed int; each enemy adds at most one kill.
        if (!unlocked && !checkedEnemies.Contains((int)id))
        {
            progressCounter++;
            CalculatePercent();
            checkedEnemies.Add((int)id);
            return true;
        }

        return false;
    }

    public override void CalculatePercent()
    {
        if (progressCounter <= 0)
        {
            progressCounter = 0;
        }

        progressPercent = (int)(((float)progressCounter / (float)meleeWeaponKillsToAchieve) * 100f);
    }

    public override void Reset()
    {
        Initialize();
    }
}

public class FasterAchievement : Achievement
{
    public FasterAchievement(){ }

    public override void Initialize()
    {
        Id = AchievementId.Faster;
        type = AchievementType.Trigger;
        CalculatePercent();
        initialized = true;
    }

    

    public override bool UnlockTrigger(object addData = null)
    {
        try
        {
            if (!this.unlocked)
            {
                this.unlocked = true;
                this.CalculatePercent();
                return true;
            }

            return false;
        }
        catch (System.Exception)
        {
            return false;
        }
    }

    public override void CalculatePercent()
    {
        if (progressCounter <= 0 && !unlocked)
        {
            progressCounter = 0;
            progressPercent = 0;
        }
        else
        {
            progressCounter = 1;
            progressPercent = 100;
        }
    }

    public override void Reset()
    {
        Initialize();
    }
}

/// <summary>
/// A Recorder achievement: time passes only while a recording is open, and each closed or finished
/// session is credited through AchievementsSystem.IncrementAchievementProgress.
/// </summary>
public class FitnessClubAchievement : Achievement
{
    /// <summary>
    /// Target in seconds, since sessions accumulate Time.unscaledDeltaTime; 18000 is five hours.
    /// </summary>
    public int timeToPlay = 18000;

    public float currentSessionTime = 0f;

    public bool useTotalCurrentProgress = false;

    public FitnessClubAchievement(){ }

    public override void Initialize()
    {
        Id = AchievementId.FitnessClub;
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

    /// <summary>
    /// Unity calls this each frame; unscaled time keeps counting when the time scale is slowed or
    /// paused.
    /// </summary>
    public void Update()
    {
        if (recording && !unlocked)
        {
            currentSessionTime += Time.unscaledDeltaTime;

            // Completes inside a session rather than waiting for EndRecord: stored 17990 plus a
            // session of 10.4 s truncates to 17990 + 10 = 18000 and finishes the recording.
            if (progressCounter + (int)currentSessionTime >= timeToPlay)
            {
                recording = false;
                // currentSessionTime is cleared only after this call because IncrementState reads
                // it instead of using the step value.
                AchievementsSystem.IncrementAchievementProgress(Id, (int)currentSessionTime);
                currentSessionTime = 0f;
            }
        }
    }

    public override bool UnlockTrigger(object addData = null)
    {
        if (!unlocked)
        {
            Debug.Log("Fitness Club achievement unlocked!");
            unlocked = true;
            CalculatePercent();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds the whole seconds of the current session, for example 10 for 10.9 s, and ignores step.
    /// </summary>
    public override bool IncrementState(int step, object id)
    {
        if (!unlocked)
        {
            progressCounter += (int)currentSessionTime;
            CalculatePercent();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Stops the session without crediting it and leaves currentSessionTime unchanged.
    /// </summary>
    public override bool InteruptRecord()
    {
        Debug.Log("Interupted record! " + Id);
        recording = false;
        CalculatePercent();
        return true;

    }

    /// <summary>
    /// Credits the open session, and returns true only when that brings a still-locked achievement
    /// to the target, which lets EndRecording unlock it; with no open recording it just clears the
    /// session time.
    /// </summary>
    public override bool EndRecord()
    {
        Debug.Log("Ended record! " + Id);
        if (recording)
        {
            recording = false;
            AchievementsSystem.IncrementAchievementProgress(Id, (int)currentSessionTime);
            if (!unlocked && progressCounter >= timeToPlay)
            {
                currentSessionTime = 0f;
                return true;
            }
        }

        currentSessionTime = 0f;
        return false;
    }

    public override void CalculatePercent()
    {
        if (progressCounter <= 0)
        {
            progressCounter = 0;
        }

        progressPercent = (int)(((float)progressCounter / (float)timeToPlay) * 100);
    }

    public override void Reset()
    {
        Initialize();
    }
}

public class GgEzAchievement : Achievement
{
    /// <summary>
    /// One challenge flag; the marker's position in challengesCompleted is its character position
    /// in the fields string.
    /// </summary>
    [System.Serializable]
    class VrChallengeMarker
    {
        public bool complete;
        public string id;

        public VrChallengeMarker(string id, bool completed = false)
        {
            this.id = id;
            this.complete = completed;
        }
    }

    /// <summary>
    /// The order is fixed: FailsafeCheck maps positions 0 to 6 onto these ids, and a saved field
    /// string relies on the same order.
    /// </summary>
    [SerializeField]
    List<VrChallengeMarker> challengesCompleted = new List<VrChallengeMarker>()
    {
        new VrChallengeMarker("10MinChallange"),
        new VrChallengeMarker("NoGunsAllowed"),
        new VrChallengeMarker("SpeedrunRT"),
        new VrChallengeMarker("SpeedrunGT"),
        new VrChallengeMarker("NoDeath"),
        new VrChallengeMarker("SniperChallenge"),
        new VrChallengeMarker("Hardcore"),

    };

    /// <summary>
    /// Saved form of the flags, one '0' or '1' per challenge in list order, for example "1010000".
    /// </summary>
    public string fields = string.Empty;
    public GgEzAchievement(){ }

    public override void Initialize()
    {
        Id = AchievementId.GgEz;
        type = AchievementType.FieldList;
        CalculatePercent();
        initialized = true;
    }

    /// <summary>
    /// Matches ids case-insensitively and returns null for an unknown one.
    /// </summary>
    private VrChallengeMarker GetMarker(string id)
    {
        for (int i = 0; i < challengesCompleted.Count; i++)
        {
            if (challengesCompleted[i].id.Equals(id, System.StringComparison.OrdinalIgnoreCase))
            {
                return challengesCompleted[i];
            }
        }

        return null;
    }

    /// <summary>
    /// field must be a string challenge id; an unknown id or an unlocked achievement returns false,
    /// so nothing is sent. The id parameter is not used.
    /// </summary>
    public override bool UpdateField(object field, string id) {
        if (!unlocked)
        {
            VrChallengeMarker marker = GetMarker((string)field);
            if (marker != null)
            {
                marker.complete = true;
                UpdateFields();
                return true;
            }
        }
        return false;
    }

    void UpdateFields()
    {
        // This result is always replaced, because DeserializeFields recomputes progressPercent.
        progressPercent /= challengesCompleted.Count;

        // Rebuilds the flag string from the markers and passes it through DeserializeFields, so
        // the counter and percent come from the same string that is sent.
        StringBuilder s = new StringBuilder();
        for (int i = 0; i < challengesCompleted.Count; i++)
        {
            s.Append(challengesCompleted[i].complete ? "1" : "0");
        }
        fields = s.ToString();

        DeserializeFields(fields);
    }

    /// <summary>
    /// The counter is reset and then counts the '1' characters. A string longer than the list
    /// throws on indexing, a shorter one updates only the leading markers, and a null or empty one
    /// sets fields to all zeros without changing the markers.
    /// </summary>
    public override void DeserializeFields(string fields)
    {
        progressCounter = 0;
        if (!string.IsNullOrEmpty(fields))
        {
            this.fields = fields;

            for (int i = 0; i < fields.Length; i++)
            {
                challengesCompleted[i].complete = fields[i] == '1';
                // progressCounter holds the number of completed entries, from which
                // CalculatePercent then derives progressPercent.
                progressCounter += challengesCompleted[i].complete ? 1 : 0;
            }
        }
        else
        {
            this.fields = new string('0', challengesCompleted.Count);
            
        }

        CalculatePercent();
    }

    public override string Fields {
        get {
            return this.fields;
        }
    }

    public override void CalculatePercent()
    {
        if (progressCounter <= 0)
        {
            progressCounter = 0;
        }

        // With seven challenges, two complete gives 2 / 7 * 100 = 28.57, truncated to 28.
        progressPercent = (int)(((float)progressCounter / (float)challengesCompleted.Count) * 100f);
    }

    public override void Reset()
    {
        Initialize();
    }

    /// <summary>
    /// Passes the challenge count as the width for Achievement.IntToBytes.
    /// </summary>
    public override string IntToFields(int value) {
        return Achievement.IntToBytes(value, challengesCompleted.Count);
    }

    /// <summary>
    /// This checks if user completed an achievement that is not added to gg ez yet
    /// </summary>
    public override void FailsafeCheck() {

        // Runs only when exactly seven flags are stored; otherwise it just logs.
        if (fields != null && fields.Length == 7)
        {
            // Each clear position whose standalone achievement is already unlocked is set through
            // the system, which rewrites fields before the next position is read.
            if (Fields[0] != '1' && AchievementsSystem.IsUnlocked(AchievementId.Faster))
            {
                Debug.Log("Faster unlocked - adjusting");
                AchievementsSystem.UpdateAchievementFieldList(AchievementId.GgEz, "10MinChallange");
            }
            if (Fields[1] != '1' && AchievementsSystem.IsUnlocked(AchievementId.WhoNeedsGuns))
            {
                Debug.Log("Who need guns unlocked - adjusting");
                AchievementsSystem.UpdateAchievementFieldList(AchievementId.GgEz, "NoGunsAllowed");
            }
            if (Fields[2] != '1' && AchievementsSystem.IsUnlocked(AchievementId.NoSweat))
            {
                Debug.Log("No sweat unlocked - adjusting");
                AchievementsSystem.UpdateAchievementFieldList(AchievementId.GgEz, "SpeedrunRT");
            }
            if (Fields[3] != '1' && AchievementsSystem.IsUnlocked(AchievementId.TakeYourTime))
            {
                Debug.Log("Take your time unlocked - adjusting");
                AchievementsSystem.UpdateAchievementFieldList(AchievementId.GgEz, "SpeedrunGT");
            }
            if (Fields[4] != '1' && AchievementsSystem.IsUnlocked(AchievementId.Rougelike))
            {
                Debug.Log("Rougelike unlocked - adjusting");
                AchievementsSystem.UpdateAchievementFieldList(AchievementId.GgEz, "NoDeath");
            }
            if (Fields[5] != '1' && AchievementsSystem.IsUnlocked(AchievementId.Better))
            {
                Debug.Log("Better unlocked - adjusting");
                AchievementsSystem.UpdateAchievementFieldList(AchievementId.GgEz, "SniperChallenge");
            }
            if (Fields[6] != '1' && AchievementsSystem.IsUnlocked(AchievementId.Harder))
            {
                Debug.Log("Harder unlocked - adjusting");
                AchievementsSystem.UpdateAchievementFieldList(AchievementId.GgEz, "Hardcore");
            }
        }
        else {
            Debug.Log("No fields to test against!");
        }
    }
}

/// <summary>
/// Another Trigger achievement that works the same way as Better, with its own Id.
/// </summary>
public class HarderAchievement : Achievement
{
    public HarderAchievement(){ }

    public override void Initialize()
    {
        Id = AchievementId.Harder;
        type = AchievementType.Trigger;
        CalculatePercent();
        initialized = true;
    }

    


    public override bool UnlockTrigger(object addData = null)
    {
        try
        {
            if (!this.unlocked)
            {
                this.unlocked = true;
                this.CalculatePercent();
                return true;
            }

            return false;
        }
        catch (System.Exception)
        {
            return false;
        }
    }

    public override void CalculatePercent()
    {
        if (progressCounter <= 0 && !unlocked)
        {
            progressCounter = 0;
            progressPercent = 0;
        }
        else
        {
            progressCounter = 1;
            progressPercent = 100;
        }
    }

    public override void Reset()
    {
        Initialize();
    }
}

/// <summary>
/// Counts the bullets fired from one pistol instance, and unlocks once the count reaches that
/// pistol's startingAmmo.
/// </summary>
public class ItsHighNoonAchievement : Achievement
{
    public int pistolId;
    public Gun pistol;
    /// <summary>
    /// Instance ids of bullets already counted, so no bullet is counted twice; it is not cleared
    /// when the tracked pistol changes.
    /// </summary>
    HashSet<int> bulletsMarked = new HashSet<int>(); 
    public ItsHighNoonAchievement(){ }

    public override void Initialize()
    {
        Id = AchievementId.ItsHighNoon;
        type = AchievementType.Trigger;
        CalculatePercent();
        initialized = true;
    }

    /// <summary>
    /// id must be a Bullet; only bullets with no owner count, and always returning false keeps the
    /// system from forwarding a counter update, so the unlock goes through
    /// UnlockTriggerAchievement.
    /// </summary>
    public override bool IncrementState(int step, object id)
    {
        Bullet b = (Bullet)id;
        if (b.owner == null)
        {
            // A bullet from a different pistol restarts tracking on that pistol, and this first
            // bullet counts as 1.
            if (pistolId != b.Weapon.GetInstanceID())
            {
                pistolId = b.Weapon.GetInstanceID();
                pistol = b.Weapon;
                progressCounter = 0;
                CalculatePercent();
                bulletsMarked.Add(b.GetInstanceID());
                progressCounter++;
            }
            else if(!bulletsMarked.Contains(b.GetInstanceID())) {
                bulletsMarked.Add(b.GetInstanceID());
                progressCounter++;
                // For example, with startingAmmo 6 the sixth distinct bullet unlocks the
                // achievement; pistol is cleared first so CalculatePercent then zeroes the
                // counter.
                if (pistol != null && progressCounter >= pistol.startingAmmo)
                {
                    pistol = null;
                    CalculatePercent();
                    AchievementsSystem.UnlockTriggerAchievement(this.Id);
                }
            }
        }

        return false;
    }

    public override bool UnlockTrigger(object addData = null)
    {
        if (!unlocked)
        {
            Debug.Log(this.Id + " achievement unlocked!");
            unlocked = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Without a tracked pistol or with a non-positive counter, only the counter is zeroed and
    /// progressPercent keeps its value; otherwise the percent is the count over pistol.ammoCount,
    /// so 3 of 6 gives 50.
    /// </summary>
    public override void CalculatePercent()
    {
        if (progressCounter <= 0 || pistol == null)
        {
            progressCounter = 0;
        }
        else{
            progressPercent = (int)(((float)progressCounter / (float)pistol.ammoCount) * 100f);
        }
    }

    public override void Reset()
    {
        Initialize();
    }
}

/// <summary>
/// Another Trigger achievement that works the same way as Better, with its own Id.
/// </summary>
public class MindBlownAchievement : Achievement
{
    public MindBlownAchievement(){ }

    public override void Initialize()
    {
        Id = AchievementId.MindBlown;
        type = AchievementType.Trigger;
        CalculatePercent();
        initialized = true;
    }


    public override bool UnlockTrigger(object addData = null){
        try
        {
            if(!this.unlocked)
            {
                this.unlocked = true;
                this.CalculatePercent();
                return true;
            }

            return false;
        }
        catch (System.Exception)
        {
            return false;
        }
    }

    public override void CalculatePercent()
    {
        if (progressCounter <= 0 && !unlocked)
        {
            progressCounter = 0;
            progressPercent = 0;
        }
        else
        {
            progressCounter = 1;
            progressPercent = 100;
        }
    }

    public override void Reset()
    {
        Initialize();
    }
}

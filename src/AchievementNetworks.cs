/*
 * Keeps a single persistent AchievementsSystem that loads every Achievement component under it,
 * routes gameplay events (counter steps, triggers, field lists, recordings) to the matching
 * achievement, and then either forwards the change to a network backend or, in debug mode, unlocks
 * locally once progress reaches 100. Every static entry point goes through the private static
 * instance and does nothing until Initialized is true, so Awake must set the instance and Start
 * must run Initialize first. Unlocks fan out to a floating note, a title sequence or both, and
 * then refresh the badges on the board of the currently active room. BitStringConverter turns an
 * int into a string of '0'/'1' characters and back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class AchievementsSystem : MonoBehaviour {
    /// <summary>
    /// True only once a system instance exists and its Initialize run reported success; the static
    /// API below checks this and returns without effect until then.
    /// </summary>
    public static bool Initialized {
        get {
            if (instance == null)
            {
                return false;
            }

            if (!instance.isInitialized)
            {
                return false;
            }

            return true;
        }
    }

    public static bool DebugInitialization {
        get {
            return instance.debugInitialization;
        }
    }

    /// <summary>
    /// Gives false when no system exists yet, so callers can read it before Awake without a null
    /// check.
    /// </summary>
    public static bool ClearAchievementsOnStart
    {
        get {
            
            if (instance == null)
                return false;

            return instance.clearAchievementsOnStart;
        }
    }

    public bool debugMode;
    public bool debugInitialization;
    public bool clearAchievementsOnStart;

    /// <summary>
    /// Serialized so its state shows in the Unity inspector; it is set only at the end of
    /// Initialize.
    /// </summary>
    [SerializeField]
    private bool isInitialized;
    public AchievementNotificationMode notificationMode = 0;
    public AchievementUnlockNote AchievementNotification;
    private static AchievementsSystem instance;
    private AchievementsNetwork achievementsNetwork;
    /// <summary>
    /// Key into boards for the room whose board UpdateAchievementsBoard refreshes; FindAndAddBoard
    /// sets it.
    /// </summary>
    private int currentActiveBoard = 0;
    /// <summary>
    /// Filled once in Initialize from the child Achievement components; every id-based call looks
    /// up here and logs an error for an unknown id.
    /// </summary>
    private Dictionary<AchievementId, Achievement> achievements = new Dictionary<AchievementId, Achievement>();
    public List<AchievementUnlockNote> activeNotes = new List<AchievementUnlockNote>();
    /// <summary>
    /// Room container ID to the board found under that room; a value may be null if the room had no
    /// board on first registration.
    /// </summary>
    Dictionary<int, AchievementsBoard> boards = new Dictionary<int, AchievementsBoard>();


    /// <summary>
    /// The first registration of a room stores whatever GetComponentInChildren returns, null
    /// included, while a later one replaces the entry only with a non-null board. Either way the
    /// room becomes the active board, so call it when the player enters a room.
    /// </summary>
    public static void FindAndAddBoard(HackerRoomContainer container)
    {
        if (!instance.boards.ContainsKey(container.ID))
        {
            instance.boards.Add(container.ID, container.DynamicObjects.GetComponentInChildren<AchievementsBoard>());
        }
        else
        {
            AchievementsBoard board = container.DynamicObjects.GetComponentInChildren<AchievementsBoard>();
            if (board != null)
            {
                instance.boards[container.ID] = board;
            }
        }

        instance.currentActiveBoard = container.ID;
    }

    /// <summary>
    /// Makes the first AchievementsSystem the persistent singleton; a later copy destroys every
    /// AchievementsSystem object except the registered instance, its own included, and then returns
    /// before touching any fields.
    /// </summary>
    void Awake()
    {
        if (instance != null)
        {
            var others = FindObjectsOfType<AchievementsSystem>();
            for (int i = 0; i < others.Length; i++)
            {
                if (others[i].GetInstanceID() != instance.GetInstanceID())
                {
                    DestroyImmediate(others[i].gameObject);
                }
            }
            return;
        }

        // Only the surviving instance gets a network backend, so Update and Initialize on it
        // always have one.
        achievementsNetwork = new ViveAchievementNetwork();

        instance = this;
        DontDestroyOnLoad(gameObject);
    }


    void Start()
    {
        Initialize();
    }

    public static Dictionary<AchievementId, Achievement> AchievementsList
    {
        get {
            return instance.achievements;
        }
    }

    /// <summary>
    /// Runs at most once per successful start. It keys each child Achievement by the Id it holds at
    /// this point, then either asks the network to initialize (passing clearAchievementsOnStart)
    /// or, in debug mode, reports success without any network.
    /// </summary>
    public void Initialize()
    {
        if (instance != null && !isInitialized)
        {
            Achievement[] childAchievements = instance.GetComponentsInChildren<Achievement>();
            for (int i = 0; i < childAchievements.Length; i++)
            {
                // Dictionary.Add throws if two child achievements share an Id.
                achievements.Add(childAchievements[i].Id, childAchievements[i]);
            }
            bool success = false;
            if (!debugMode)
            {
                success = achievementsNetwork.InitializeNetwork(clearAchievementsOnStart);
            }
            else
            {
                success = true;
                // Picks the InitializeAchievement overload by type: Counter with progress 0,
                // Trigger and Recorder with the bool form, FieldList with an empty field string.
                foreach (var data in achievements)
                {
                    if (data.Value.type == AchievementType.Counter)
                    {
                        InitializeAchievement(data.Key, false, 0);
                    }
                    else if (data.Value.type == AchievementType.Trigger || data.Value.type == AchievementType.Recorder)
                    {
                        InitializeAchievement(data.Value.Id, false);
                    }
                    else if (data.Value.type == AchievementType.FieldList)
                    {
                        InitializeAchievement(data.Key, false, string.Empty);
                    }
                }
            }
            isInitialized = instance == null ? false : success;

            if (isInitialized)
            {
                Debug.Log("Achievements system initialized!");
            }
            else
            {
                Debug.Log("Achievements system could not initialize!");
            }
        }
    }

    /// <summary>
    /// Runs FailsafeCheck on each loaded achievement; GgEz uses it to mark challenges whose
    /// standalone achievements are already unlocked, so it needs loaded state.
    /// </summary>
    public static void OnAchievementsInitialized()
    {
        foreach (var data in instance.achievements)
        {
            data.Value.FailsafeCheck();
        }
    }

    /// <summary>
    /// Unknown ids count as locked rather than logging an error.
    /// </summary>
    public static bool IsUnlocked(AchievementId id){
        Achievement achiv = null;
        if (instance.achievements.TryGetValue(id, out achiv))
        {
            return achiv.unlocked;
        }
        return false;
    }



    #region BASICS

    /// <summary>
    /// Restores a counter from stored values; progress and the unlocked flag are set before
    /// achiv.Initialize so that its CalculatePercent works from the restored numbers.
    /// </summary>
    public static void InitializeAchievement(AchievementId id, bool wasUnlocked, int progress) {
        if (!Initialized)
            return;

        Achievement achiv = null;
        if (instance.achievements.TryGetValue(id, out achiv))
        {
            achiv.progressCounter = progress;
            achiv.unlocked = wasUnlocked;
            achiv.Initialize();
        }
        else {
            Debug.LogError("There is no achievement in the database of Id: " + id + " but u try to initialize it!");
        }
    }

    /// <summary>
    /// For achievements with no stored count, the counter is derived from the flag: unlocked gives
    /// 1, locked gives 0.
    /// </summary>
    public static void InitializeAchievement(AchievementId id, bool wasUnlocked)
    {
        if (!Initialized)
            return;

        Achievement achiv = null;
        if (instance.achievements.TryGetValue(id, out achiv))
        {
            achiv.progressCounter = wasUnlocked ? 1 : 0;
            achiv.unlocked = wasUnlocked;
            achiv.Initialize();
        }
        else
        {
            Debug.LogError("There is no achievement in the database of Id: " + id + " but u try to initialize it!");
        }
    }

    /// <summary>
    /// The field string is applied first, which also recomputes progressCounter from it, and then
    /// the unlocked flag is set before Initialize recalculates the percent.
    /// </summary>
    public static void InitializeAchievement(AchievementId id, bool wasUnlocked, string bytes)
    {
        if (!Initialized)
            return;

        Achievement achiv = null;
        if (instance.achievements.TryGetValue(id, out achiv))
        {
            achiv.DeserializeFields(bytes);
            achiv.unlocked = wasUnlocked;
            achiv.Initialize();
        }
        else
        {
            Debug.LogError("There is no achievement in the database of Id: " + id + " but u try to initialize it!");
        }
    }

    /// <summary>
    /// The achievement's UpdateField decides whether anything changed; only a true result leads to
    /// a debug unlock check or a network update.
    /// </summary>
    public static void UpdateAchievementFieldList(AchievementId id, object fieldId, string contextId = null)
    {
        if (!Initialized)
            return;

        Achievement achiv = null;
        if (instance.achievements.TryGetValue(id, out achiv))
        {
            if (achiv.UpdateField(fieldId, contextId))
            {
                // In debug mode progress stays local and the unlock happens here once
                // progressPercent reaches 100; the network is never called.
                if (instance.debugMode)
                {
                    if (achiv.progressPercent >= 100)
                    {
                        UnlockAchievement(id);
                    }
                    return;
                }

                // The whole current field string is sent, not just the one changed field.
                instance.achievementsNetwork.UpdateAchievementField(id, achiv.Fields);
            }
        }
        else
        {
            Debug.LogError("There is no achievement in the database of Id: " + id + " but the update for it is called!");
        }
    }

    /// <summary>
    /// Only the step is forwarded to the network, not the new total; the achievement's
    /// IncrementState decides whether the event counts.
    /// </summary>
    public static void IncrementAchievementProgress(AchievementId id, int step, object contextId = null) {
        if (!Initialized)
            return;

        Achievement achiv = null;
        if (instance.achievements.TryGetValue(id, out achiv))
        {
            if (achiv.IncrementState(step, contextId))
            {
                if (instance.debugMode)
                {
                    if (achiv.progressPercent >= 100)
                    {
                        UnlockAchievement(id);
                    }
                    return;
                }

                instance.achievementsNetwork.UpdateAchievementCounter(id, step);
            }
        }
        else
        {
            Debug.LogError("There is no achievement in the database of Id: " + id + " but the update for it is called!");
        }
    }

    /// <summary>
    /// A true result from the achievement's UnlockTrigger means it has just switched to unlocked;
    /// debug mode then shows the unlock locally instead of notifying the network.
    /// </summary>
    public static void UnlockTriggerAchievement(AchievementId id, object addData = null) {
        if (!Initialized)
            return;

        Achievement achiv = null;
        if (instance.achievements.TryGetValue(id, out achiv))
        {
            if (achiv.UnlockTrigger(addData))
            {
                if (instance.debugMode)
                {
                    UnlockAchievement(id);
                    return;
                }

                instance.achievementsNetwork.UpdateAchievementTrigger(id);
            }
        }
        else
        {
            Debug.LogError("There is no achievement in the database of Id: " + id + " but the update for it is called!");
        }
    }

    /// <summary>
    /// Recording is started only if it is not already running, so repeated calls do not restart it.
    /// </summary>
    public static void StartRecording(AchievementId id, string contextId = null)
    {
        if (!Initialized)
            return;

        Achievement achiv = null;
        if (instance.achievements.TryGetValue(id, out achiv))
        {
            if (!achiv.IsRecording)
            {
                achiv.StartRecord();
            }
        }
        else
        {
            Debug.LogError("There is no achievement in the database of Id: " + id + " but the update for it is called!");
        }
    }

    public static void EndRecording(AchievementId id, string contextId = null)
    {
        if (!Initialized)
            return;

        Achievement achiv = null;
        if (instance.achievements.TryGetValue(id, out achiv))
        {
            // The order matters: EndRecord always runs and closes the session, and UnlockTrigger
            // is reached only if that session completed the goal on a still-locked achievement.
            if (achiv.EndRecord() && !achiv.unlocked && achiv.UnlockTrigger())
            {
                if (instance.debugMode)
                {
                    UnlockAchievement(id);
                    return;
                }

                instance.achievementsNetwork.UpdateAchievementTrigger(id);
            }
        }
        else
        {
            Debug.LogError("There is no achievement in the database of Id: " + id + " but the update for it is called!");
        }
    }

    /// <summary>
    /// Stops a recording without crediting it, and does nothing once the achievement is unlocked.
    /// </summary>
    public static void BreakRecording(AchievementId id, string contextId = null)
    {
        if (!Initialized)
            return;

        Achievement achiv = null;
        if (instance.achievements.TryGetValue(id, out achiv))
        {
            if (!achiv.unlocked)
            {
                achiv.InteruptRecord();
            }
        }
        else
        {
            Debug.LogError("There is no achievement in the database of Id: " + id + " but the update for it is called!");
        }
    }

    /// <summary>
    /// Marks the achievement unlocked and shows the notification and board update locally; nothing
    /// is sent to the network from here.
    /// </summary>
    public static void UnlockAchievement(AchievementId id)
    {
        if (!Initialized)
            return;

        Achievement achiv = null;
        if (instance.achievements.TryGetValue(id, out achiv))
        {
            achiv.unlocked = true;
            AchievementsSystem.ShowAchievementUnlocked(id);
        }
        else
        {
            Debug.LogError("There is no achievement in the database of Id: " + id + " but the update for it is called!");
        }
    }

    /// <summary>
    /// Polls the network backend once per frame, but only after initialization succeeded.
    /// </summary>
    public void Update()
    {
        if (achievementsNetwork != null && Initialized)
        {
            achievementsNetwork.UpdateStatus();
        }
    }

    #endregion

    #region NOTIFICATION SYSTEM
    /// <summary>
    /// The notification prefab must carry a GunPickup component and any achievementIcon must be a
    /// Texture2D, since both are used without checks.
    /// </summary>
    public static void ShowAchievementUnlockNote(AchievementId id)
    {
        if (!Initialized)
            return;

        AchievementUnlockNote note = Instantiate(instance.AchievementNotification);
        note.GetComponent<GunPickup>().Layer = "NoCollision";
        note.id = id;
        if (AchievementsList[id].achievementIcon != null)
        {
            note.SetNotificationTexture((Texture2D)AchievementsList[id].achievementIcon);
        }
        instance.activeNotes.Add(note);
    }

    /// <summary>
    /// Removes the note from activeNotes right away, while the GameObject goes after delay seconds.
    /// </summary>
    public static void DisposeNote(AchievementUnlockNote note, float delay = 0)
    {
        instance.activeNotes.Remove(note);
        Destroy(note.gameObject, delay);
    }

    public static void DisposeAllNotes()
    {
        // Walks backwards because DisposeNote removes entries from the list being walked.
        for (int i = instance.activeNotes.Count-1; i >= 0; i--)
        {
            DisposeNote(instance.activeNotes[i]);
        }
    }

    public static void ShowAchievementUnlockTitle(AchievementId id)
    {
        if (!Initialized)
            return;

        // The enum name is split into words, for example ItsHighNoon becomes "Its High Noon".
        string achievName = AchievementsSystem.AddSpacesToSentence(id.ToString());

        MonoBehaviourSingleton<MindController>.Instance.MainSequence()
        .AddWord("S>Achievement", 0.4f).SetDurationMultiplier(0.4f).SetStyle(MindControlWordStyle.FullFrontal).SetScale(0.6f).SetAppearAudio("AchivPart1", false).SetShotOffset(0.3f).
        AddWord("S>Unlocked", 0.45f).SetDurationMultiplier(0.4f).SetStyle(MindControlWordStyle.FullFrontal).SetScale(0.75f).SetAppearAudio("AchivPart2", false).SetShotOffset(0.3f).
        AddWord("H>" + achievName, 0.6f).SetDurationMultiplier(1.0f).SetStyle(MindControlWordStyle.FullFrontal).SetScale(0.9f).SetAppearAudio("AchivEnd", false).SetShotOffset(0.5f);
    }

    /// <summary>
    /// A notificationMode that matches none of the three branches shows nothing, yet the board is
    /// still refreshed.
    /// </summary>
    public static void ShowAchievementUnlocked(AchievementId id)
    {
        if (!Initialized)
            return;

        if (instance.notificationMode == AchievementNotificationMode.NoteAndTitle)
        {
            ShowAchievementUnlockNote(id);
            ShowAchievementUnlockTitle(id);
        }
        else if (instance.notificationMode == AchievementNotificationMode.Note)
        {
            ShowAchievementUnlockNote(id);
        }
        else if (instance.notificationMode == AchievementNotificationMode.Title)
        {
            ShowAchievementUnlockTitle(id);
        }

        UpdateAchievementsBoard();
    }
    #endregion

    #region ACHIEVEMENTS BOARD SYSTEM
    public static void UpdateAchievementsBoard()
    {
        if(!Initialized)
        {
            Debug.LogError("Update board called but achievements system not initialized!");
            return;
        }
        AchievementsBoard baord = null;
        // A missing or null board for the active room means nothing is refreshed and no error is
        // logged.
        if (instance.boards.TryGetValue(instance.currentActiveBoard, out baord) && baord != null)
        {
            AchievementBoardNote[] archivList = baord.achievementsBadges;

            if (archivList == null)
                return;

            for(int z = 0; z < archivList.Length; z++)
            {
                Achievement data;
                // Badges whose id is not among the loaded achievements keep their current display.
                if (instance.achievements.TryGetValue(archivList[z].id, out data))
                {
                    archivList[z].SetupNote(data);
                }
            }
            if(instance.debugMode)
            {
                Debug.Log(instance.currentActiveBoard + " boards update success!");
            }
        }
    }
    #endregion

    /// <summary>
    /// Puts a space before an uppercase letter that follows a non-space lowercase character. With
    /// preserveAcronyms it also splits a run of capitals before its last letter when a lowercase
    /// letter follows, so "ABCDef" gives "ABC Def", while "GgEz" gives "Gg Ez".
    /// </summary>
    public static string AddSpacesToSentence(string text, bool preserveAcronyms = true)
    {
        if (string.IsNullOrEmpty(text))
            return string.Empty;
        StringBuilder newText = new StringBuilder(text.Length * 2);
        newText.Append(text[0]);
        for (int i = 1; i < text.Length; i++)
        {
            if (char.IsUpper(text[i]))
                if ((text[i - 1] != ' ' && !char.IsUpper(text[i - 1])) ||
                    (preserveAcronyms && char.IsUpper(text[i - 1]) &&
                     i < text.Length - 1 && !char.IsUpper(text[i + 1])))
                    newText.Append(' ');
            newText.Append(text[i]);
        }
        return newText.ToString();
    }
}

/// <summary>
/// Converts between an int and a text of '0'/'1' characters, most significant bit first unless
/// reverse is set; IntToString(5, 3) gives "101" and StringToInt("101") gives 5.
/// </summary>
public static class BitStringConverter {
    /// <summary>
    /// numberOfBytes is used as the count of low bits written; anything above 32 runs past the
    /// BitArray and throws.
    /// </summary>
    public static string IntToString(int value, int numberOfBytes, bool reverse = false)
    {
        StringBuilder sb = new StringBuilder(string.Empty);
        // On little-endian platforms BitArray index i is bit i of value, so value 5 with 4 places
        // gives "0101", or "1010" when reversed.
        System.Collections.BitArray bArr = new System.Collections.BitArray(BitConverter.GetBytes(value));
        if (!reverse)
        {
            for (int i = numberOfBytes - 1; i >= 0; i--)
            {
                sb.Append(bArr[i] == false ? '0' : '1');
            }
        }
        else
        {
            for (int i = 0; i < numberOfBytes; i++)
            {
                sb.Append(bArr[i] == false ? '0' : '1');
            }
        }
        
        return sb.ToString();
    }

    /// <summary>
    /// Shorter strings are padded to 32 characters with zeros: on the left normally, so the last
    /// character is bit 0, or on the right when reversed, so the first character is bit 0.
    /// </summary>
    public static int StringToInt(string bits, bool reverse = false)
    {
        int value = 0;

        string s = bits;
        if (bits.Length < sizeof(int) * 8)
        {
            StringBuilder padded = new StringBuilder(bits);
            if (reverse)
            {
                while (padded.Length < sizeof(int) * 8)
                {

                    padded.Append('0');
                }
            }
            else
            {
                while (padded.Length < sizeof(int) * 8)
                {

                    padded.Insert(0, '0');
                }
            }
            s = padded.ToString();
        }

        if (!reverse)
        {
            for (int i = s.Length - 1; i >= 0; i--)
            {
                if (s[i] == '1')
                {
                    // Character i of the 32-character string sets bit 31 - i, so in "...0101"
                    // index 29 sets bit 2 and index 31 sets bit 0, giving 5.
                    value |= 1 << ((sizeof(int) * 8) - (i + 1));
                }
            }
        }
        else
        {
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '1')
                {
                    // In reverse order character i sets bit i directly, so "101" sets bits 0 and
                    // 2, which is also 5.
                    value |= 1 << (i);
                }
            }
        }

        return value;
    }
}

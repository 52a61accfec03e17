/// <summary>
/// Achievement identifiers numbered 0 to 25, plus how an unlock is announced (note, title or both)
/// and how an achievement is tracked (trigger, counter, field list or recorder).
/// </summary>
public enum AchievementId
{
    /// <summary>
    /// Explicit numbers keep each member's integer value fixed regardless of its position.
    /// </summary>
    YouAreNowFree = 0,
    YouArePrepared = 1,
    MindBlown = 2,
    ChosenOne = 3,
    SliceAndDice = 4,
    BulletHell = 5,
    TriggerHappy = 6,
    BloodyMess = 7,
    CloseAndPersonal = 8,
    WhatsWrongWithYou = 9,
    Butterhands = 10,
    TooCoolToLook = 11,
    NiceCombo = 12,
    ItsHighNoon = 13,
    FitnessClub = 14,
    Savage = 15,
    NoSweat = 16,
    WhoNeedsGuns = 17,
    Harder = 18,
    Better = 19,
    Faster = 20,
    TakeYourTime = 21,
    Rougelike = 22,
    GgEz = 23,
    NewPerspective = 24,
    TreasureHunter = 25,
}

public enum AchievementNotificationMode
{
    Note,
    Title,
    NoteAndTitle
}

// Types of achievements
public enum AchievementType
{
    Trigger,
    Counter,
    FieldList,
    Recorder
}

/*
 * Holds the gameplay modifiers as public bool fields and reads, writes and lists them by
 * reflection, using each field's name as its key. Init fills them either from the current
 * challenge or from the save data. The other methods read the flags back from the singleton
 * Instance.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Utilities;
using UnityEngine;

/// <summary>
/// Refers to a modifier by its field. Init matches a challenge's mod entries to bool fields through
/// the Name of Mod.
/// </summary>
public class ModInfo
{
    public System.Reflection.FieldInfo Mod;
    public int ID = -1;
}

public class ChallengeProgressInfo
{
    public string HighestFinishedLevelName = "nope";
    public bool EndingDisplayed;

    public ChallengeProgressInfo()
    {
    }

    public ChallengeProgressInfo(string highestLevel, bool endingDisplayed)
    {
        this.HighestFinishedLevelName = highestLevel;
        this.EndingDisplayed = endingDisplayed;
    }
}

public class GameplayModifiers : MonoBehaviourSingleton<GameplayModifiers>
{
    /// <summary>
    /// Static, so challenge selection and progress outlive any single instance; ResetChallenge
    /// clears only CurrentChallenge.
    /// </summary>
    public static List<ChallengeInfo> AllChallenges = new List<ChallengeInfo>();
    public static ChallengeInfo CurrentChallenge = null;

    public static List<ModInfo> AllMods = new List<ModInfo>();
    public static Dictionary<int, ChallengeProgressInfo> ChallengeProgressData = new Dictionary<int, ChallengeProgressInfo>();

    /// <summary>
    /// Every public bool declared here is treated as a modifier by the reflection in Init and in
    /// the listing methods, so a new modifier needs only a new field. The field name also serves as
    /// its save key, so renaming a field drops its saved value.
    /// </summary>
    public bool FasterEnemyBullets;
    public bool SlowerEnemies;
    public bool FasterEnemies;
    public bool NoTakedowns;
    public bool NoWeaponPickup;
    public bool NoGunPickup;
    public bool OnlyGunPickup;
    public bool MinimalTimeScaleZero;
    public bool MinimalTimeScaleHighr;
    public bool FreeLookaround;
    public bool BulletsOnlyStun;
    public bool EnemiesVisibleOnlyOnMove;
    public bool DoubleStunDoesntKill;
    public bool KillingTakedown;
    public bool KillingThrows;
    public bool NoShooting;
    public bool MoreBullets;
    public bool OnlyOneBullet;
    public bool FasterMovement;
    public bool EightisVision;
    public bool RedVision;
    public bool HotlineVision;
    public bool PrototypeVision;
    public bool LongEnemyStun;
    public bool ShortEnemyStun;
    public bool PlayablePause;
    public bool KatanaOnly;
    public bool WeaponsDontBreakThrow;
    public bool Doge;
    public bool BigHead;
    public bool Chibi;
    public bool Pumpkins;
    public bool POWER;
    public bool Hotswitch;
    public bool RealTimeTimers;
    public bool displayTimers;
    public bool noSlomoJump;
    public bool noRestarts;
  

    public override void Init()
    {
        // In the editor the save is loaded here, so that the reads below find values.
        if (Application.isEditor)
        {
            VRSaveManager.Instance.Load();

        }
        // Read mods from save
        System.Reflection.FieldInfo[] memberInfos = typeof(GameplayModifiers).GetFields();
        var listMemberInfos = memberInfos.ToList();
        var memberInfosBool = listMemberInfos.Where(m => m.FieldType == typeof(bool));

        // An active challenge replaces the saved choices entirely: every flag is cleared, then
        // only the challenge's mods are set, and the early return skips the save.
        if (CurrentChallenge != null)
        {
            var boolFields = memberInfosBool as System.Collections.Generic.IList<System.Reflection.FieldInfo> ?? memberInfosBool.ToList();
            for (var i = 0; i < boolFields.Count; i++)
            {
                var fieldInfo = boolFields[i];
                fieldInfo.SetValue(this, false);
            }

            for (var index = 0; index < CurrentChallenge.ModFields.Count; index++)
            {
                var mod = CurrentChallenge.ModFields[index];
                // First throws if no bool field has the mod's name, so a challenge's mod names
                // must match field names exactly.
                boolFields.First(field => field.Name == mod.Mod.Name).SetValue(this, true);
            }
            return;
        }

        for (var i = 0; i < memberInfos.Length; i++)
        {
            if (memberInfos[i].FieldType == typeof(bool))
            {
                // Any modifier missing from the save reads as false.
                memberInfos[i].SetValue(this, (bool)VRSaveManager.Instance.GetValue(memberInfos[i].Name, false));
            }
        }
    }

    public void ShowActiveMods(bool withInteraction = false)
    {
        var activeMods = GetActiveModifiersString();
        if (activeMods != string.Empty)
        {
            TextManager.SetUptitle(("modifiers active: " + activeMods + (withInteraction ? ".\nPress F1 to for modifier console" : string.Empty)).ToLower(), true, !withInteraction, true);

            // The title set above is cleared again by a queued call with a delay of 3.
            MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.Enqueue(() =>
            {
                TextManager.SetUptitle(string.Empty, true, false, true);
            }, 3, true);
        }
    }

    private string GetActiveModifiersString()
    {
       
        var memberInfos = typeof(GameplayModifiers).GetFields();
        var activeMods = string.Empty;
        var count = 0;
        for (var i = 0; i < memberInfos.Length; i++)
        {
            if (memberInfos[i].FieldType == typeof(bool))
            {
                var isOn = (bool)memberInfos[i].GetValue(Instance);

                if (isOn)
                {
                    if (activeMods != string.Empty) activeMods += ", ";
                    // Splits camel case into words by placing a space before inner capitals, so
                    // FasterEnemyBullets becomes Faster Enemy Bullets. POWER stays whole, because
                    // none of its capitals follows or precedes a lowercase letter.
                    activeMods += System.Text.RegularExpressions.Regex.Replace(memberInfos[i].Name, "((?<=\\p{Ll})\\p{Lu})|((?!\\A)\\p{Lu}(?>\\p{Ll}))", " $0");
                }

                count++;
            }
        }

        return activeMods;
    }

    public bool AnyActiveModifires(bool includeHotswitch)
    {
       
        var memberInfos = typeof(GameplayModifiers).GetFields();
        for (var i = 0; i < memberInfos.Length; i++)
        {
            if (memberInfos[i].FieldType == typeof(bool))
            {
                var isOn = (bool)memberInfos[i].GetValue(Instance);
                var isHotswitch = memberInfos[i].Name == "Hotswitch";
                if (isOn)
                {
                    // Hotswitch counts only when includeHotswitch is true. If Hotswitch is the
                    // only flag on, the method returns false for includeHotswitch false.
                    if (includeHotswitch && isHotswitch)
                        return true;

                    if (!includeHotswitch && isHotswitch)
                        continue;

                    return true;
                }
            }
        }

        return false;
    }

    public bool UntutorialableModsActive()
    {
        // Returns true if any of these six modifiers is on.
        if (this.KatanaOnly || this.NoTakedowns || this.NoGunPickup || this.DoubleStunDoesntKill || this.NoShooting || this.PlayablePause)
            return true;

        return false;
    }

    public float GetEnemyBulletSpeedModifier()
    {
        // Enemy bullet speeds are multiplied by this value: 1.75 with the modifier on, 1 without
        // it.
        if (FasterEnemyBullets)
            return 1.75f;

        return 1;
    }

    public static void ResetChallenge()
    {
        CurrentChallenge = null;
    }
}

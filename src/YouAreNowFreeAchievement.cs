/*
 * Tracks completion of each listed level as a string of '0' and '1' characters, one per level in
 * list order. UpdateField receives a VrLevelId and marks its level the first time it is reported.
 * UpdateFields then rewrites fields from the markers and hands the string to DeserializeFields,
 * which reapplies it to the markers and recounts progress. DeserializeFields is also the entry
 * point for loading saved state, and IntToFields supplies the level count to the base IntToBytes
 * helper. No unlock is requested here.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class YouAreNowFreeAchievement : Achievement
{
    public string fields = string.Empty;

    /// <summary>
    /// List order fixes each level's character position in fields, so reordering or inserting
    /// entries shifts what saved strings mean.
    /// </summary>
    [SerializeField]
    private List<VrLevelMarker> levelCompleteQueue = new List<VrLevelMarker>
    {
            new VrLevelMarker(VrLevelId.ReverseFall, false),
            new VrLevelMarker (VrLevelId.CageFight, false),
            new VrLevelMarker (VrLevelId.Corridor, false),
            new VrLevelMarker (VrLevelId.Dojo, false),
            new VrLevelMarker (VrLevelId.AirportControl, false),
            new VrLevelMarker (VrLevelId.Test, false),
            new VrLevelMarker (VrLevelId.TheBridge2, false),
            new VrLevelMarker (VrLevelId.Helipad, false),
            new VrLevelMarker (VrLevelId.NewDarkAlley, false),
            new VrLevelMarker (VrLevelId.Graveyard, false),
            new VrLevelMarker (VrLevelId.Shmup, false),
            new VrLevelMarker (VrLevelId.MindwaveTutorial, false),
            new VrLevelMarker (VrLevelId.Staircase, false),
            new VrLevelMarker (VrLevelId.BreakIn, false),
            new VrLevelMarker (VrLevelId.Airplane, false),
            new VrLevelMarker (VrLevelId.DesperadosBar, false),
            new VrLevelMarker (VrLevelId.OilTank2, false),
            new VrLevelMarker (VrLevelId.TheRestaurant, false),
            new VrLevelMarker (VrLevelId.TowerTop, false)
        };

    public override void Initialize()
    {
        Id = AchievementId.YouAreNowFree;
        type = AchievementType.FieldList;
        CalculatePercent();
        initialized = true;
    }

    private VrLevelMarker GetLevelMarker(VrLevelId levelId)
    {
        for (int i = 0; i < levelCompleteQueue.Count; i++)
        {
            if (levelCompleteQueue[i].levelId == levelId)
            {
                return levelCompleteQueue[i];
            }
        }
        return null;
    }

    public override bool UpdateField(object field, string id)
    {
        // A null field makes this unboxing cast throw.
        VrLevelMarker levelMarker = GetLevelMarker((VrLevelId)field);

        // A level reported again, or one not in the list, returns false and leaves fields
        // unchanged.
        if (levelMarker != null && !levelMarker.complete)
        {
            levelMarker.complete = true;
            progressCounter++;

            UpdateFields();
            return true;
        }
        return false;
    }

    private void UpdateFields()
    {
        progressPercent /= levelCompleteQueue.Count;

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < levelCompleteQueue.Count; i++)
        {
            // Example: with only the first two levels done, the string is "11" followed by
            // seventeen '0' characters.
            sb.Append(!levelCompleteQueue[i].complete ? "0" : "1");
        }
        fields = sb.ToString();

        DeserializeFields(fields);
    }

    public override void DeserializeFields(string fields)
    {
        // Counting restarts from zero and is rebuilt from the given string rather than kept from
        // UpdateField.
        progressCounter = 0;
        if (!string.IsNullOrEmpty(fields))
        {
            this.fields = fields;
            // Each index must exist in levelCompleteQueue: a string longer than 19 characters
            // throws, and a shorter one leaves the later markers as they were.
            for (int i = 0; i < fields.Length; i++)
            {
                levelCompleteQueue[i].complete = fields[i] == '1';
                progressCounter += !levelCompleteQueue[i].complete ? 0 : 1;
            }
        }
        else
        {
            // For null or empty input the string becomes nineteen '0' characters, while the marker
            // flags are left untouched.
            this.fields = new string('0', levelCompleteQueue.Count);
        }
        
        CalculatePercent();
    }

    public override string Fields
    {
        get
        {
            return fields;
        }
    }

    public override void CalculatePercent()
    {
        if (progressCounter <= 0)
        {
            progressCounter = 0;
        }

        // Example: 10 of 19 levels gives 52 percent (52.6 truncated).
        progressPercent = (int)(((float)progressCounter / (float)levelCompleteQueue.Count) * 100);
    }

    public override void Reset()
    {
        Initialize();
    }

    public override string IntToFields(int value)
    {
        // Passes 19, the number of listed levels, as the field count.
        return IntToBytes(value, levelCompleteQueue.Count);
    }
}

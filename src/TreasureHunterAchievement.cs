/*
 * Tracks which level secrets have been found, with one VrLevelMarker per level in a fixed order.
 * UpdateField takes a level name string, converts it through VrLevelMarker.StringToId, and marks
 * that level the first time it is reported. The markers are then serialized into fields, one '0'
 * or '1' character per level in list order. DeserializeFields reloads the markers and recounts
 * progress from that string, and it also restores saved state.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class TreasureHunterAchievement : Achievement
{
    public string fields = string.Empty;

    /// <summary>
    /// The order of this list fixes each level's position in the fields string, so reordering or
    /// inserting entries shifts what saved strings mean.
    /// </summary>
    [SerializeField]
    private List<VrLevelMarker> secretsFound = new List<VrLevelMarker>
    {
            new VrLevelMarker(VrLevelId.AirportControl, false),
            new VrLevelMarker (VrLevelId.Test, false),
            new VrLevelMarker (VrLevelId.TheBridge2, false),
            new VrLevelMarker (VrLevelId.Helipad, false),
            new VrLevelMarker (VrLevelId.NewDarkAlley, false),
            new VrLevelMarker (VrLevelId.Graveyard, false),
            new VrLevelMarker (VrLevelId.Shmup, false),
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
        Id = AchievementId.TreasureHunter;
        type = AchievementType.FieldList;
        CalculatePercent();
        initialized = true;
    }

    private VrLevelMarker GetLevelMarker(VrLevelId levelId)
    {
        for (int i = 0; i < secretsFound.Count; i++)
        {
            if (secretsFound[i].levelId == levelId)
            {
                return secretsFound[i];
            }
        }
        return null;
    }

    public override bool UpdateField(object field, string id)
    {
        // A field that is not a string makes this cast throw.
        VrLevelMarker levelMarker = GetLevelMarker(VrLevelMarker.StringToId((string)field));

        // A repeated or unknown level returns false without changing any state.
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
        progressPercent /= secretsFound.Count;

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < secretsFound.Count; i++)
        {
            // Example: with the first and third of fourteen secrets found, the string is
            // "10100000000000".
            sb.Append(!secretsFound[i].complete ? "0" : "1");
        }
        fields = sb.ToString();

        DeserializeFields(fields);
    }

    public override void DeserializeFields(string fields)
    {
        // progressCounter is rebuilt from the string, so the string decides the count, not the
        // increment in UpdateField.
        progressCounter = 0;
        if (!string.IsNullOrEmpty(fields))
        {
            this.fields = fields;
            // The loop follows the string length: a string longer than the list throws on the list
            // index, and a shorter one leaves the remaining markers unchanged.
            for (int i = 0; i < fields.Length; i++)
            {
                secretsFound[i].complete = fields[i] == '1';
                progressCounter += !secretsFound[i].complete ? 0 : 1;
            }
        }
        else
        {
            // Null or empty input resets the string to all '0' but leaves the existing marker
            // flags as they were.
            this.fields = new string('0', secretsFound.Count);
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

        // Example: 7 of 14 secrets gives 50 percent.
        progressPercent = (int)(((float)progressCounter / (float)secretsFound.Count) * 100);
    }

    public override void Reset()
    {
        Initialize();
    }

    public override string IntToFields(int value)
    {
        // The field count passed is the number of tracked levels, 14 here.
        return IntToBytes(value, secretsFound.Count);
    }
}

/*
 * A serializable record that pairs a level id with a completion flag. StringToId maps known scene
 * names to level ids and falls back to ReverseFall for any name it does not know.
 */
using System;

[Serializable]
public class VrLevelMarker{
	public bool complete;
	public VrLevelId levelId;

	/// <summary>
	/// New markers start incomplete unless completed is passed.
	/// </summary>
	public VrLevelMarker(VrLevelId id, bool completed = false){
		levelId = id;
		complete = completed;
	}

	/// <summary>
	/// Matches scene names case-insensitively, so "beltatixvr_dojo" maps to Dojo.
	/// </summary>
	public static VrLevelId StringToId(string levelName)
	{
		// Names are checked in order, each with an ordinal case-insensitive match. A null
		// levelName throws, because Equals is called on it.
		if(levelName.Equals("BeltatixVR_ReverseFall", StringComparison.OrdinalIgnoreCase))
			return VrLevelId.ReverseFall;
		if (levelName.Equals("CageFight_VR", StringComparison.OrdinalIgnoreCase))
			return VrLevelId.CageFight;
		if (levelName.Equals("BeltatixVR_Corridor", StringComparison.OrdinalIgnoreCase))
			return VrLevelId.Corridor;
		if (levelName.Equals("BeltatixVR_Dojo", StringComparison.OrdinalIgnoreCase))
			return VrLevelId.Dojo;
		if (levelName.Equals("BeltatixVR_AirportControl", StringComparison.OrdinalIgnoreCase))
			return VrLevelId.AirportControl;
		if (levelName.Equals("JalvazoVR_Test", StringComparison.OrdinalIgnoreCase))
			return VrLevelId.Test;
		if (levelName.Equals("DorbebexVR_TheBridge2", StringComparison.OrdinalIgnoreCase))
			return VrLevelId.TheBridge2;
		if (levelName.Equals("DorbebexVR_Helipad", StringComparison.OrdinalIgnoreCase))
			return VrLevelId.Helipad;
		if (levelName.Equals("BeltatixVR_NewDarkAlley", StringComparison.OrdinalIgnoreCase))
			return VrLevelId.NewDarkAlley;
		if (levelName.Equals("DorbebexVR_Graveyard", StringComparison.OrdinalIgnoreCase))
			return VrLevelId.Graveyard;
		if (levelName.Equals("BeltatixVR_SHMUP", StringComparison.OrdinalIgnoreCase))
			return VrLevelId.Shmup;
		// Some ids do not follow the scene name. For example, "BeltatixVR_TheyAreYourTools" maps
		// to MindwaveTutorial, and "JalvazoVR_BeltatixDesperadosBar" maps to DesperadosBar.
		if (levelName.Equals("BeltatixVR_TheyAreYourTools", StringComparison.OrdinalIgnoreCase))
			return VrLevelId.MindwaveTutorial;
		if (levelName.Equals("JalvazoVR_Staircase", StringComparison.OrdinalIgnoreCase))
			return VrLevelId.Staircase;
		if (levelName.Equals("BeltatixVR_BreakIn", StringComparison.OrdinalIgnoreCase))
			return VrLevelId.BreakIn;
		if (levelName.Equals("BeltatixVR_Airplane", StringComparison.OrdinalIgnoreCase))
			return VrLevelId.Airplane;
		if (levelName.Equals("JalvazoVR_BeltatixDesperadosBar", StringComparison.OrdinalIgnoreCase))
			return VrLevelId.DesperadosBar;
		if (levelName.Equals("DorbebexVR_OilTank2", StringComparison.OrdinalIgnoreCase))
			return VrLevelId.OilTank2;
		if (levelName.Equals("DorbebexVR_TheRestaurant", StringComparison.OrdinalIgnoreCase))
			return VrLevelId.TheRestaurant;
		if(levelName.Equals("BeltatixVR_TowerTop", StringComparison.OrdinalIgnoreCase))
			return VrLevelId.TowerTop;
		// Any unmatched name, such as a misspelled scene, also returns ReverseFall, so callers
		// cannot tell it apart from the real ReverseFall scene.
		return VrLevelId.ReverseFall;
	}
}

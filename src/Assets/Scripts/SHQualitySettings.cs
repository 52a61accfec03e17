/*
 * Builds the game's list of quality presets and tracks which one is current. Init fills a fixed
 * set of predefined presets. It then keeps only those whose QualitySettingsName matches an entry
 * in Unity's QualitySettings.names, records each match's position in that list as Index, and picks
 * the preset whose Index equals Unity's active quality level. Lookups by ID or Index, and
 * SetQualityLevel, search only AvailableQualityLevels, so a preset with no matching Unity level
 * cannot be found or selected. Init and its steps are virtual, so a subclass can change the
 * presets or how the current one is chosen.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Assets.Scripts
{
	public class SHQualitySettings
	{

		/// <summary>
		/// Undefined is the default ID of a QualityLevel built with the parameterless constructor,
		/// and Settings uses it as the initial value of its saved choice.
		/// </summary>
		public enum QualityLevelID
		{
			Low,
			High,
			XboxOne, 
			Undefined,
		}

		/// <summary>
		/// Null until Init runs, and stays null when Unity's active level matches no available
		/// preset.
		/// </summary>
		protected QualityLevel current = null;

		/// <summary>
		/// Filled by InitAvailableQualitySettings in the order of Unity's quality names, not in the
		/// predefined order.
		/// </summary>
		public List<QualityLevel> AvailableQualityLevels = new List<QualityLevel>();
		protected List<QualityLevel> PredefinedQualityLevels = new List<QualityLevel>();

		public class QualityLevel
		{
			public QualityLevelID ID = QualityLevelID.Undefined;

			/// <summary>
			/// Position of the matching name in QualitySettings.names; stays -1 for a preset Unity
			/// does not define.
			/// </summary>
			public int Index = -1;

			public string Name = "Undefined";
			public string QualitySettingsName = "Undefined";

			public MenuRTQuality MenuRTQuality;

			public string[] ShaderKeywords;

			public LightShadows MuzzleFlashShadows;
			public LightShadows SpawnerEffectShadows;

			public DirectionalLightsQuality DirectionalLights;

			public bool Antialiasing;
			public QualityLevel()
			{
			}
			public QualityLevel( QualityLevelID id, string name, string qualitysettingsName, MenuRTQuality menuRTQuality, string[] shaderKeywords, LightShadows muzzleFlashShadows, LightShadows spawnerEffectShadows, DirectionalLightsQuality directionalLights, bool antialiasing )
			{
				ID = id;
				Name = name;
				QualitySettingsName = qualitysettingsName;

				MenuRTQuality = menuRTQuality;

				ShaderKeywords = shaderKeywords;

				MuzzleFlashShadows = muzzleFlashShadows;
				SpawnerEffectShadows = spawnerEffectShadows;

				DirectionalLights = directionalLights;

				Antialiasing = antialiasing;
			}
		}

		public class MenuRTQuality
		{
			public int Width = -1;
			public int Height = -1;

			public MenuRTQuality( int width, int height )
			{
				Width = width;
				Height = height;
			}

			/// <summary>
			/// Ratio of the 1080-pixel reference height to this height: 540 gives 2, 720 gives 1.5
			/// and 1080 gives 1.
			/// </summary>
			public float ScaleFactor { get { return 1080f / Height; } }
		}

		public class DirectionalLightsQuality
		{
			public bool Enabled = false;

			public float ShadowDistanceFactor = -1;
			public DirectionalLightsQuality( bool enabled, float shadowDistanceFactor )
			{
				Enabled = enabled;
				ShadowDistanceFactor = shadowDistanceFactor;
			}
		}

		public SHQualitySettings()
		{

		}

		/// <summary>
		/// Linear search that returns the first available preset with this ID, or null when none
		/// matches.
		/// </summary>
		public QualityLevel GetQualityLevel( QualityLevelID id )
		{
            QualityLevel ql = null;
            for (int i = 0; i < AvailableQualityLevels.Count; ++i)
            {
                QualityLevel iQualityLevel = AvailableQualityLevels[i];
                if (iQualityLevel.ID == id)
                {
                    ql = iQualityLevel;
                    break;
                }
            }

            return ql;
		}
		/// <summary>
		/// Same search keyed on Index, which equals Unity's quality level number; returns null when
		/// no available preset sits at that position.
		/// </summary>
		public QualityLevel GetQualityLevel( int index )
		{
            QualityLevel ql = null;
            for (int i = 0; i < AvailableQualityLevels.Count; ++i)
            {
                QualityLevel iQualityLevel = AvailableQualityLevels[i];
                if (iQualityLevel.Index == index)
                {
                    ql = iQualityLevel;
                    break;
                }
            }

            return ql;
		}

		public QualityLevel Current
		{
			get
			{
				return current;
			}
		}

		/// <summary>
		/// Order matters: available presets are matched from the predefined list, and the current
		/// one is then chosen from the available list.
		/// </summary>
		public virtual void Init()
		{
			InitPredefinedQualitySettings();
			InitAvailableQualitySettings();

			current = GetCurrentQualityLevel();
		}

		/// <summary>
		/// Returns false and leaves current unchanged when the ID is not available. Only current is
		/// reassigned; Unity's own active quality level is not changed by this method.
		/// </summary>
		public virtual bool SetQualityLevel( QualityLevelID qualityLevel )
		{
			bool res = false;

			for ( int i = 0; i < AvailableQualityLevels.Count; ++i )
			{
				QualityLevel iQualityLevel = AvailableQualityLevels[i];
				if ( iQualityLevel.ID == qualityLevel )
				{
					current = iQualityLevel;
					res = true;
					break;
				}
			}

			return res;
		}

		protected virtual void InitAvailableQualitySettings()
		{
			// The outer loop walks Unity's names so each hit gets that name's position, and the
			// inner break stops at the first preset with that name. Example: with names LowEnd,
			// Medium, HighEnd, Low gets Index 0, High gets Index 2, and XboxOne is not added.
			string[] qualitysettingsQualityNames = QualitySettings.names;

			for ( int i = 0; i < qualitysettingsQualityNames.Length; ++i )
			{
				for ( int j = 0; j < PredefinedQualityLevels.Count; ++j )
				{
					QualityLevel iQualityLevel = PredefinedQualityLevels[j];
					if ( qualitysettingsQualityNames[i].Equals( iQualityLevel.QualitySettingsName ) )
					{
						iQualityLevel.Index = i;
						AvailableQualityLevels.Add( iQualityLevel );
						break;
					}
				}
			}
		}

		protected virtual void InitPredefinedQualitySettings()
		{
			// A preset becomes available only if its QualitySettingsName equals one of Unity's
			// quality names exactly, including case.
			PredefinedQualityLevels.Add( new QualityLevel( QualityLevelID.Low, "Fast", "LowEnd", new MenuRTQuality( 960, 540 ), new string[] { }, LightShadows.None, LightShadows.None, new DirectionalLightsQuality( false, 0.75f ), false ) );
			PredefinedQualityLevels.Add( new QualityLevel( QualityLevelID.High, "Best", "HighEnd", new MenuRTQuality( 1920, 1080 ), new string[] { "FANCY_SHADING" }, LightShadows.Hard, LightShadows.Hard, new DirectionalLightsQuality( true, 1.0f ), true ) );
			PredefinedQualityLevels.Add( new QualityLevel( QualityLevelID.XboxOne, "XboxOne", "XboxOne", new MenuRTQuality( 1280, 720 ), new string[] { "FANCY_SHADING" }, LightShadows.None, LightShadows.None, new DirectionalLightsQuality( true, 1.0f ), true ) );
		}

		protected virtual QualityLevel GetCurrentQualityLevel()
		{
			QualityLevel ql = null;

			// Unity's active quality level is a position in QualitySettings.names, which is what
			// Index stores.
			int actualID = QualitySettings.GetQualityLevel();
			for ( int i = 0; i < AvailableQualityLevels.Count; ++i )
			{
				QualityLevel iQualityLevel = AvailableQualityLevels[i];
				if ( iQualityLevel.Index == actualID )
				{
					ql = iQualityLevel;
					break;
				}
			}

			return ql;
		}
	}
}

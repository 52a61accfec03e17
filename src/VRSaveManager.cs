/*
 * Keeps game progress in a string-keyed dictionary held by a lazily created singleton and stores
 * it in one file under the persistent data path. Save splits the values by type into a wrapper,
 * turns it into JSON and writes that string inside a small fixed binary frame. Load skips the
 * frame header, reads the string back and rebuilds the dictionary. Callers read and write entries
 * through GetValue and SetValue between those calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

public class VRSaveManager
{
	/// <summary>
	/// Typed buckets let the JSON keep each value's type, which a plain object dictionary would
	/// lose on the round trip.
	/// </summary>
	protected class DictionaryTypesWrapper
	{
		public Dictionary<string, bool> booleanDictionary = new Dictionary<string, bool>();

		public Dictionary<string, int> intDictionary = new Dictionary<string, int>();

		public Dictionary<string, float> floatDictionary = new Dictionary<string, float>();

		public Dictionary<string, string> stringDictionary = new Dictionary<string, string>();

		public Dictionary<string, LevelInfo> levelInfoDictionary = new Dictionary<string, LevelInfo>();

		public DictionaryTypesWrapper()
		{
		}

		/// <summary>
		/// Only bool, int, float, string and LevelInfo values are kept and anything else is
		/// dropped, so {"a": true, "b": 2.5} saves only "a", because 2.5 is a double.
		/// </summary>
		public DictionaryTypesWrapper(Dictionary<string, object> source)
		{
			foreach (KeyValuePair<string, object> item in source)
			{
				object value = source[item.Key];
				if (value is bool)
				{
					booleanDictionary.Add(item.Key, (bool)value);
				}
				else if (value is int)
				{
					intDictionary.Add(item.Key, (int)value);
				}
				else if (value is float)
				{
					floatDictionary.Add(item.Key, (float)value);
				}
				else if (value != null && value is string)
				{
					stringDictionary.Add(item.Key, (string)value);
				}
				else if (value != null && value is LevelInfo)
				{
					levelInfoDictionary.Add(item.Key, (LevelInfo)value);
				}
			}
		}

		public void ToObjectDictionary(Dictionary<string, object> dest)
		{
			// Clearing first makes a load replace the current data rather than merge into it.
			dest.Clear();
			foreach (KeyValuePair<string, bool> item in booleanDictionary)
			{
				dest.Add(item.Key, booleanDictionary[item.Key]);
			}
			foreach (KeyValuePair<string, int> item2 in intDictionary)
			{
				dest.Add(item2.Key, intDictionary[item2.Key]);
			}
			foreach (KeyValuePair<string, float> item3 in floatDictionary)
			{
				dest.Add(item3.Key, floatDictionary[item3.Key]);
			}
			foreach (KeyValuePair<string, string> item4 in stringDictionary)
			{
				dest.Add(item4.Key, stringDictionary[item4.Key]);
			}
			foreach (KeyValuePair<string, LevelInfo> item5 in levelInfoDictionary)
			{
				dest.Add(item5.Key, levelInfoDictionary[item5.Key]);
			}
		}
	}

	public delegate void OnLoadAsyncDelegate();

	public const string HighestFinishedLevel = "highestfinishedLevel";

	public const string FinishedInHackerRoom = "finishedInHacker";

	public const string GameFinished = "gameFinished";

	public const string SecretFound = "secretFound_";

	public const string Challenge = "challenge_";

	public const string OneOfUs = "onOfUs";

	public const string ProgressRestart = "progressRestart";

	public const string RepeatingGame = "repeatingGame";

	public const string FirstLaunch = "firstLaunch";

	public const string StoryModeFinished = "";

	public const string TotalKills = "";

	public const string LevelKills = "";

	public const string LevelTime = "";

	public const string EndlessKillCount = "";

	public const string Settings = "";

	/// <summary>
	/// The leading slash is needed because the name is appended directly to persistentDataPath.
	/// </summary>
	public const string saveFileName = "/VRsuper.hot";

	protected OnLoadAsyncDelegate OnLoadAsync;

	private static VRSaveManager _saveManager;

	public Dictionary<string, object> SaveData = new Dictionary<string, object>();

	public static VRSaveManager Instance
	{
		get
		{
			// Created on first access and shared afterwards.
			if (_saveManager == null)
			{
				_saveManager = new VRSaveManager();
			}
			return _saveManager;
		}
	}

	public virtual void Save(Action onEnd = null)
	{
		try
		{
			// Values of unsupported types disappear here without any error.
			string value = JsonConvert.SerializeObject(new DictionaryTypesWrapper(SaveData));
			using (FileStream serializationStream = File.Create(Application.persistentDataPath + saveFileName))
			using (BinaryWriter writer = new BinaryWriter(serializationStream, new UTF8Encoding(false)))
			{
				// stream header record: type, root id, header id, major and minor version
				writer.Write((byte)0);
				writer.Write(1);
				writer.Write(-1);
				writer.Write(1);
				writer.Write(0);
				// single string record followed by the message end record
				writer.Write((byte)6);
				writer.Write(1);
				// BinaryWriter prefixes the string with its length as a 7-bit encoded integer,
				// which ReadString in Load relies on.
				writer.Write(value);
				writer.Write((byte)11);
			}
			// The callback runs only when writing succeeded; any failure is logged and swallowed.
			if (onEnd != null)
			{
				onEnd();
			}
		}
		catch (Exception ex)
		{
			UnityEngine.Debug.Log("no i cześć, save się wysypał. powiedz Oli P. albo R. " + ex);
		}
	}

	public virtual void Load()
	{
		// When there is no file, SaveData is left as it is.
		if (File.Exists(Application.persistentDataPath + saveFileName))
		{
			using (FileStream serializationStream = File.Open(Application.persistentDataPath + saveFileName, FileMode.Open))
			using (BinaryReader reader = new BinaryReader(serializationStream, new UTF8Encoding(false)))
			{
				// The header is one byte plus four 4-byte integers, 17 bytes in all.
				reader.ReadBytes(17);
				if (reader.ReadByte() != 6)
				{
					throw new InvalidDataException("Unexpected save file content.");
				}
				// Skips the record id written after the type byte.
				reader.ReadInt32();
				string value = reader.ReadString();
				DictionaryTypesWrapper dictionaryTypesWrapper = JsonConvert.DeserializeObject<DictionaryTypesWrapper>(value);
				dictionaryTypesWrapper.ToObjectDictionary(SaveData);
			}
		}
	}

	public virtual void LoadAsync(Action onLoadAsync)
	{
		// Runs synchronously; if Load throws, the callback is not called.
		Load();
		onLoadAsync();
	}

	public void SetValue(string key, object value)
	{
		SaveData[key] = value;
	}

	public object GetValue(string key, object defaultValue = null)
	{
		// A missing key yields defaultValue, while a key stored with null still returns null.
		return SaveData.ContainsKey(key) ? SaveData[key] : defaultValue;
	}
}

/*
 * Defines the base component that every achievement extends, keeping its identity, type, unlocked
 * flag, recording state and progress values for the UI. Default hooks do nothing and return false,
 * so a subclass that overrides none of them reports no change from triggers, field updates,
 * increments or recording calls.
 */
using UnityEngine;
using System;

public abstract class Achievement : MonoBehaviour
{
	public AchievementId Id;
	public AchievementType type;
	public bool unlocked = false;
	protected bool recording = false;
	public bool IsRecording { get {return recording;}}
	public bool initialized = false;

	/// <summary>
	/// Subclasses without saved field data keep this null.
	/// </summary>
	public virtual string Fields {
		get {
				return null;
		}
	}

	//Progress to UI
	public int progressCounter = -1;
	/// <summary>
	/// Both progress values start at -1 and are left there by this class.
	/// </summary>
	public int progressPercent = -1;

	public Texture achievementIcon;

	/*LIFECYCLE*/

	public abstract void Initialize();

	/*DYNAMIC UPDATE*/
	public virtual bool UnlockTrigger( object addData = null )
	{
		return false;
	}

	public virtual bool UpdateField(object field, string id)
	{
		return false;
	}

	public virtual void DeserializeFields(string fields)
	{
	}

	public virtual bool IncrementState(int step, object id)
	{
		return false;
	}

	/*RECORDING*/
	public virtual bool StartRecord()
	{
		return false;
	}

	public virtual bool InteruptRecord()
	{
		return false;
	}

	public virtual bool EndRecord()
	{
		return false;
	}

	public abstract void CalculatePercent();

	public abstract void Reset();

	public virtual void FailsafeCheck()
	{
	}

	public static string IntToBytes(int value, int numberOfBytes = 0)
	{
		return BitStringConverter.IntToString(value, numberOfBytes, true);
	}

	/// <summary>
	/// Passes 0 bytes, so the width is left to BitStringConverter.
	/// </summary>
	public virtual string IntToFields(int value)
	{
		return IntToBytes(value);
	}
}

/*
 * Base component for day-time behaviour whose virtual methods are all empty hooks for subclasses
 * to override; Unity's Awake forwards once to FirstFrame and each Update forwards to EnterFrame,
 * so subclasses override those hooks instead.
 */
using UnityEngine;

public class DaytimeController : MonoBehaviour
{
	public enum DaytimeType
	{
		Normal,
		Red,
		Green
	}

	public virtual void FewMinutesPassed()
	{
	}

	public virtual void FewHoursPassed()
	{
	}

	public virtual void SetDaytimeType(DaytimeType t)
	{

	}

	public virtual void SetHacker1()
	{
	}
	public virtual void SetHacker2()
	{
	}
	public virtual void SetHacker3()
	{
	}
	public virtual void SetHacker4()
	{
	}
	public virtual void SetHacker5()
	{
	}
	public virtual void SetHacker6()
	{
	}
	public virtual void SetHacker7()
	{
	}

	protected virtual void FirstFrame()
	{
	}

	protected virtual void EnterFrame()
	{
	}

	public void Awake()
	{
		FirstFrame();
	}

	public void Update()
	{
		EnterFrame();
	}
}

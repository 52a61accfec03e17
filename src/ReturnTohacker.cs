/*
 * Serves two roles. With Pyramid set, Start initializes that level selector and adds a second copy
 * of this component to SelectedPyramide, sharing the item but with no Pyramid. That copy's Update
 * waits until the player picks the item up, then loads its level. In a challenge with TenMinRun
 * on, it fails the current challenge instead. Pickup messages shatter the GunPickup.
 */
using UnityEngine;
using InControl;

public class ReturnTohacker : MonoBehaviour {

	public ThrowableItem SelectedPyramide;
	public LevelSelect Pyramid;

	void Start ()
	{
		if(Pyramid==null)
			return;

		Pyramid.Initialize();

		ReturnTohacker returnToHacker = SelectedPyramide.gameObject.AddComponent<ReturnTohacker>();
		returnToHacker.SelectedPyramide = SelectedPyramide;
	}	
	
	void OnPickupMessage()
	{
		GetComponent<GunPickup>().Shatter(false);
	}
	
	void Update()
	{
		// Only the copy with no Pyramid does the per-frame level check.
		if (Pyramid != null)
			return;

		if (SelectedPyramide != null && SelectedPyramide.PickedByPlayer)
		{			
			SelectedPyramide.OnDestroy = null;
			string LevelName = SelectedPyramide.LevelName;
			LevelSelect.LevelLoaded = true;

			if (ChallengeManager.InChallenge && VRModifiers.Instance.TenMinRun)
			{
				ChallengeManager.Instance.GetCurrent().Fail();
				return;
			}

			if (VRModifiers.Instance.Endless)
			{
				EndlessVRFlowControl.lastKillCount = 0;				
			}

			VRSaveManager.Instance.SetValue("progressRestart", false);
			MonoBehaviourSingleton<LevelSetupVR>.Instance.LoadLevelInternal(LevelName, true, true, true);
		}
		
	}

}

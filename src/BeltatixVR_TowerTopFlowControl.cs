/*
 * Plays the tower-top level as an ordered run of steps on the inherited LevelTimeline. Enemy waves
 * alternate with teleport pyramids the player must look at to move on, and the two directional
 * lights swap after each teleport. Each wave is gated on the enemy count before its pyramid
 * appears. Three achievements start recording at the outset and are settled only on the story
 * ending. After the last wave the speedrun challenge stops and the flow branches into the story
 * ending or the challenge ending, and both end by loading HackerRoomVR.
 */
using DG.Tweening;
using UnityEngine;
using Utilities.CameraEffects;

public class BeltatixVR_TowerTopFlowControl : LevelTimeline
{
    /// <summary>
    /// The wave names do not follow spawn order. FifthEnemies is spawned before FourthEnemies, and
    /// FourthEnemies is brought in with Activate rather than SpawnEnemy.
    /// </summary>
    public GameObject FirstEnemies, SecondEnemies,ThirdEnemies, FourthEnemies, FifthEnemies, FinalPyramidEnemy;
    /// <summary>
    /// TeleportPyramidN pairs with TeleportToN in WaitUntilPlayerLooksAtObjectAndTeleport: the
    /// player looks at the pyramid and is sent to the matching target.
    /// </summary>
    public GameObject TeleportPyramid1, TeleportPyramid2, TeleportPyramid3, TeleportPyramid4;
    public GameObject TeleportTo1, TeleportTo2, TeleportTo3, TeleportTo4;

    public GunPickup Item;
    public GameObject ZwischenObjects;

    public GameObject  FinalPyramid;

    /// <summary>
    /// Only the positions of these anchors are read, to place the floating words. SuperText4 is
    /// used for both the LAST and FINAL words.
    /// </summary>
    public GameObject SuperText1, SuperText2, SuperText4, SuperText5;
    public GameObject MindwavePyramid, FinalTutorial, DirectionalLight1, DirectionalLight2, BlackCube;
    public GameObject MindwavePyramidReverbZone;

    /// <summary>
    /// Assigned inside one ExecuteFunction step and stopped in a later one, so it stays null until
    /// the first of those steps runs.
    /// </summary>
    private AudioSource PyramidDigitalHeartSound;

    private void Start()
    {
        Init();
        // Pyramids 1 to 3 start at zero scale ahead of their Activate steps. TeleportPyramid4
        // keeps its scene scale.
        TeleportPyramid1.transform.localScale = Vector3.zero;
        TeleportPyramid2.transform.localScale = Vector3.zero;
        TeleportPyramid3.transform.localScale = Vector3.zero;

        PrepareZwischenplatzAndWaitForActivation(ZwischenObjects,Item);
        // The lights alternate from here on. DirectionalLight1 is off now, DirectionalLight1 is on
        // after the first teleport, DirectionalLight2 is on after the second, and so on.
        // DirectionalLight2's starting state comes from the scene.
        Deactivate(DirectionalLight1);
        TurnMindWaveOn();
        
        SpawnEnemy(FirstEnemies);
        // Recording starts for NewPerspective, FitnessClub and ChosenOne. Only the story branch
        // ends or breaks these recordings; the challenge branch leaves them untouched.
        ExecuteFunction(() =>
        {
            AchievementsSystem.StartRecording(AchievementId.NewPerspective);
            AchievementsSystem.StartRecording(AchievementId.FitnessClub);
            AchievementsSystem.StartRecording(AchievementId.ChosenOne);
        });

        ExecuteFunction(() =>
        {
            var sequence = MonoBehaviourSingleton<MindController>.Instance.Sequence();
            sequence.AddWord("S >ALMOST; H >THERE", 0.5f).SetDurationMultiplier(1f).SetScale(1f).SetPointAndNormal(SuperText1.transform.position, Vector3.zero);
        });
        
        // A short real-time pause comes before the gate. EnemyCountBelow(1) passes only when no
        // enemies are left.
        WaitRealtime(0.5f);
        EnemyCountBelow(1);


        Activate(TeleportPyramid1);
        // The first three teleports pass true as the last argument and the final one passes false.
        WaitUntilPlayerLooksAtObjectAndTeleport(TeleportPyramid1, TeleportTo1, null, true);
        
        Deactivate(DirectionalLight2);
        Activate(DirectionalLight1);
        
        SpawnEnemy(SecondEnemies);
        
        ExecuteFunction(() =>
        {
            var sequence = MonoBehaviourSingleton<MindController>.Instance.Sequence();
            sequence.AddWord("S >A LITTLE; H >MORE", 0.5f).SetDurationMultiplier(1f).SetScale(0.8f).SetPointAndNormal(SuperText2.transform.position, Vector3.zero);
        });
        
        WaitRealtime(0.5f);
        EnemyCountBelow(1);
        
        Activate(TeleportPyramid2);
        WaitUntilPlayerLooksAtObjectAndTeleport(TeleportPyramid2, TeleportTo2, null, true);

        
        Deactivate(DirectionalLight1);
        Activate(DirectionalLight2);
        
        SpawnEnemy(ThirdEnemies);
        
        WaitRealtime(0.5f);
        EnemyCountBelow(1);
        
        Activate(TeleportPyramid3);
        WaitUntilPlayerLooksAtObjectAndTeleport(TeleportPyramid3, TeleportTo3, null, true);
        
        Activate(DirectionalLight1);
        Deactivate(DirectionalLight2);
        
        // This wave is gated at fewer than two enemies. With one or none left, FourthEnemies is
        // activated, and the later gate then waits for zero.
        SpawnEnemy(FifthEnemies);
        
        EnemyCountBelow(2);

        Activate(FourthEnemies);

        ExecuteFunction(() =>
        {
            var sequence = MonoBehaviourSingleton<MindController>.Instance.Sequence();
            sequence.AddWord("S >LAST; H >BASTION", 0.5f).SetDurationMultiplier(1f).SetScale(1f).SetPointAndNormal(SuperText4.transform.position, Vector3.zero);
        });

        WaitRealtime(0.5f);
        EnemyCountBelow(1);
        
        // Called once, before the branch, so both endings follow it.
        StopSpeedrunChallenge();
        
        // Outside a challenge the story ending plays; inside one the short GALLARIX ending plays
        // and the level loads at once.
        if (!ChallengeManager.InChallenge)
        {
            ExecuteFunction(() =>
            {
                var sequence = MonoBehaviourSingleton<MindController>.Instance.Sequence();
                sequence.AddWord("S >FINAL; H >ORDER", 0.5f).SetDurationMultiplier(1f).SetScale(1f).SetPointAndNormal(SuperText4.transform.position, Vector3.zero);
            });

            // Three real-time seconds pass between the FINAL ORDER word and the last teleport
            // pyramid appearing.
            WaitRealtime(3f);

            Activate(TeleportPyramid4);
            WaitUntilPlayerLooksAtObjectAndTeleport(TeleportPyramid4, TeleportTo4, null, false);
            
            Deactivate(DirectionalLight1);
            Activate(DirectionalLight2);
            
            // The final pyramid enemy is what the EnemyCountBelow(1) gate further down waits on,
            // together with any enemies still alive.
            Activate(FinalPyramidEnemy);
            Activate(MindwavePyramid);

            ExecuteFunction(() =>
            {
                MindDeathWaveSystem.SetDeathWaveInterval(3);
                MonoBehaviourSingleton<AudioManager>.Instance.AudioFadeOutBGFader();
                // Both clips play at the MindwavePyramid position on the unscaled environment
                // mixer, right after the background fader is faded out.
                MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("PyramidTP_Initial", MindwavePyramid.transform.position,1, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxUnscaledEnvironment, 128, false, false, true, true);
                MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("SpoilersEnd", MindwavePyramid.transform.position,1, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxUnscaledEnvironment, 128, false, false, true, true);
                
            });
            
        	
        Activate(FinalTutorial);

	        ExecuteFunction(() =>
	        {
	        	var sequence = MonoBehaviourSingleton<MindController>.Instance.Sequence();
	            sequence.AddWord("H >DESTROY; S >THE PYRAMID", 0.5f).SetDurationMultiplier(2f).SetScale(1f).SetPointAndNormal(SuperText5.transform.position, Vector3.zero);
	            // This is the one PlayClip here with true as its sixth argument. It keeps the
	            // returned AudioSource so the shatter step can stop it.
	            PyramidDigitalHeartSound = MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("PyramidDigitalHeart", MindwavePyramid.transform.position,1, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxUnscaledEnvironment, 128, false,true, true, true);
	        });

	        WaitRealtime(0.1f);
	        EnemyCountBelow(1);
	        
	        ExecuteFunction(() =>
	        {
	        	// The TowerTop level is added to two achievement field lists. ChosenOne is broken
	        	// rather than ended, while FitnessClub and NewPerspective are ended.
	        	AchievementsSystem.UpdateAchievementFieldList(AchievementId.YouAreNowFree, VrLevelId.TowerTop);
	        	AchievementsSystem.UpdateAchievementFieldList(AchievementId.WhatsWrongWithYou, VrLevelId.TowerTop);
	        	AchievementsSystem.BreakRecording(AchievementId.ChosenOne);
	        	AchievementsSystem.EndRecording(AchievementId.FitnessClub);
	        	AchievementsSystem.EndRecording(AchievementId.NewPerspective);
	        });
            Activate(MindwavePyramidReverbZone);  
	        ExecuteFunction(() =>
	        {
	        	// Must stay after the heart-sound step, since it calls Stop on the AudioSource
	        	// that step assigns.
	        	MindwavePyramid.GetComponent<ThrowableItem>().Shatter();
				PyramidDigitalHeartSound.Stop();
                MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("Sounds/Source/explosion", MindwavePyramid.transform.position,1, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxUnscaledEnvironment, 128, false, false, true, true);
                MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("PyramidDestructedInStart", MindwavePyramid.transform.position,1, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxUnscaledEnvironment, 128, false, false, true, true);
		    });
	        
	        Deactivate(FinalTutorial);
	        
            WaitRealtime(2.2f);

	        ExecuteFunction(() =>
		        {
			       
		        });
		        	
		    Activate(BlackCube);
	        ExecuteFunction(() =>
	        {
	        	// The effect is started and then run at TimeScale 5. Its epicentre is set to the
	        	// player's current head position.
	        	MonoBehaviourSingleton<CameraEffectsManager>.Instance["EnterZwischenplatz"].Play();
		        MonoBehaviourSingleton<CameraEffectsManager>.Instance["EnterZwischenplatz"].TimeScale = 5;
		        GlobalVRShaderValueControl.Instance.GlobalVRLoadingEpicentrum = VrTrackingSystem.Avatar.Head.position;
	        });
            WaitRealtime(0.3f);
            ExecuteFunction(() =>
            {
	            // Loading progress is reset to zero in three places: the controller field, the
	            // externally updated value, and the global shader float itself.
	            GlobalVRShaderValueControl.Instance.GlobalVRLoadingProgress = 0f;
		        GlobalVRShaderValueControl.Instance.LoadingProgressUpdatedExternally = 0f;
		        Shader.SetGlobalFloat("_GlobalVRLoadingProgress", 0);
            });
            WaitRealtime(0.1f);
            ExecuteFunction(() =>
            {
	            // This ending loads HackerRoomVR through LevelSetupVR directly with three false
	            // flags, unlike the challenge ending's LoadLevelVR.
	            MonoBehaviourSingleton<LevelSetupVR>.Instance.LoadLevelInternal("HackerRoomVR", false, false,false);
            });

        }
        else
        {

            ExecuteFunction(() =>
            {
                // flow is an inherited member; the submaster channel fades out over 0.5.
                flow.AudioFadeOutSubmasterChannel(0.5f);


                // Queues 200 words on the main sequence, alternating SUPER and HOT 100 times, each
                // with FullFrontal style, its own appear audio and scale 1.3.
                for (int i = 0; i < 100; i++)
            {
                MonoBehaviourSingleton<MindController>.Instance.MainSequence()
                .AddWord("S>SUPER", 1.5f).SetDurationMultiplier(0.75f).SetStyle(MindControlWordStyle.FullFrontal).SetAppearAudio("SUPER").SetScale(1.3f)
                .AddWord("H>HOT", 1.5f).SetDurationMultiplier(0.75f).SetStyle(MindControlWordStyle.FullFrontal).SetAppearAudio("HOT").SetScale(1.3f);
            }



            });

            WaitRealtime(2f);

	        Activate(FinalPyramid);

		    ExecuteFunction(() =>
		        {
			        // The pyramid is activated first, then set to zero scale and tweened to 1 over
			        // 0.5 with Ease.OutBack. SetUpdate(true) makes the tween ignore
			        // Time.timeScale, and the appear clip plays when the tween starts.
			        FinalPyramid.transform.localScale = Vector3.zero;
			        FinalPyramid.transform.DOScale(1, 0.5f).SetEase(Ease.OutBack).SetUpdate(true).OnStart(() =>
			        {
				        MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["PyramidAppear"], FinalPyramid.transform.position, 1, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, false, false, true, true);
			        });
		        });
		        	
            Deactivate(ZwischenObjects);
            // The challenge ending hands the final pyramid's GunPickup to LoadLevelVR along with
            // the target level.
            LoadLevelVR("HackerRoomVR", FinalPyramid.GetComponent<GunPickup>());
        
			        
        }

    }

}

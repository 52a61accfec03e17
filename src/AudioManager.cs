/*
 * Owns the game's audio mixer and the sounds requested through it. It loads a fixed table of clips
 * and sound prefabs from Resources into static name-keyed dictionaries. For each request it spawns
 * a GameObject with an AudioSource and routes it to a mixer group. Init must run before anything
 * else: it resolves mixer groups and snapshots, preloads the clips and, on the first run only,
 * records fader defaults and applies saved volume settings. Each frame Update eases soundScale
 * toward the game's time scale, writes pitch, reverb and fader values derived from it into the
 * mixer, and destroys tracked one-shot sources once they stop. Looped sources are kept in Loops
 * instead and live until a Stop method removes them.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using System.Collections;
using Assets.Scripts.Utilities;
using System;
using System.Linq;

/// <summary>
/// Reached by other code as MonoBehaviourSingleton&lt;AudioManager&gt;.Instance, which is also how
/// ScaleMapping and Init read its state; Init is an override of a base member.
/// </summary>
public class AudioManager : MonoBehaviourSingleton<AudioManager> {
	
	/// <summary>
	/// Assigned in Init from the object tagged "Player" when one exists; otherwise it keeps
	/// whatever value it had.
	/// </summary>
	public AudioReverbFilter reverbFilter;
	
	/// <summary>
	/// Loaded from Resources in Init; every group field and snapshot below is looked up in it by
	/// name, and UpdateMixers writes its exposed parameters every frame.
	/// </summary>
	public AudioMixer mixer;
	
	//mixuje master song
	public AudioMixerGroup mixerMaster;
	
	// dźwięki wpływające na akcje rozgrywki, na przykład u kaktusa/dzwonu
	public AudioMixerGroup mixerSubmaster;
	
	/// <summary>
	/// Resolved in Init from the group named "Scaler".
	/// </summary>
	public AudioMixerGroup mixerScaler;
	
	//	mixuje strzały i ich powiązane efekty;
	public AudioMixerGroup mixerGunshots;
	
	//	mixuje zdarzenia z podstawowej gry - kolizje itn.
	public AudioMixerGroup mixerSfxEnvironment;
	
	//	mixuje zdarzenia z podstawowej gry, zwiększa swój pitch gdy głośność spowolnienia maleje
	public AudioMixerGroup mixerSfxUnscaledEnvironment;
	
	//	mixuje silnik gry, efekty i głosy w tle z levela (generator, dystrybutor, alarm itn.) 
	public AudioMixerGroup mixerAmbience;
	
	//#mixer do muzyki, skazany na płytkie filtrowanie i pitchowanie
	public AudioMixerGroup mixerMusic;
	
	//	mixuje ambient MainMenu i interface SFX;
	public AudioMixerGroup mixerInterfaceSFX;
	
	//menu i tło
	public AudioMixerGroup mixerInterfaceAmbience;
	
	//	mixuje glosy w interfejsie;
	public AudioMixerGroup mixerInterfaceVoice;
	
	//	mixuje wyłącznie odgłosy interfejsu ładowania;
	public AudioMixerGroup mixerInterfaceLoading;

	//------------------- faders
	public AudioMixerGroup mixerEnvironmentFader;
	/// <summary>
	/// Together with mixerEnvironmentFader, these groups are registered through AddMixerToSettings
	/// on the first Init, which is what lets ChangeMixerVolume reach their "&lt;group&gt;Fader"
	/// parameters.
	/// </summary>
	public AudioMixerGroup mixerBGGroupFader;
	public AudioMixerGroup mixerInterfaceFader;
	
	//------------------- snaps
	public AudioMixerSnapshot Standard;
	/// <summary>
	/// Looked up by name in Init alongside Standard.
	/// </summary>
	public AudioMixerSnapshot Low;
	public AudioMixerSnapshot High;
	public AudioMixerSnapshot bigRoomRev;
	public AudioMixerSnapshot smallRoomRev;

	/// <summary>
	/// Filled by PlayLoopedClip and PlayLoopedTerminalClip; these sources never enter
	/// AudioSourcePlaying, so Update's cleanup ignores them and they only go away through
	/// StopLoopedClip or StopAllLoopedClips.
	/// </summary>
	public List<AudioSource> Loops = new List<AudioSource>();
	
	/// <summary>
	/// 1 means normal speed and about 0 means time nearly stopped; Update recomputes it every frame
	/// and ScaleMapping interpolates mixer values from it.
	/// </summary>
	public float soundScale = 1;
	
	// Used to avoid audio duplication
	//Dictionary of already played clips and its timestamp
	public Dictionary<UnityEngine.Object,float> lastPlayTime = new Dictionary<UnityEngine.Object, float>();
	/// <summary>
	/// Measured in real seconds (Time.realtimeSinceStartup), so slowed game time does not stretch
	/// it.
	/// </summary>
	public float 										minimumDelay = 0.05f;

	/// <summary>
	/// Static, so it survives a new instance of the manager; once true, Init skips building
	/// AudioMixerSettings and reapplying saved volumes.
	/// </summary>
	public static bool 									inited = false;
	/// <summary>
	/// Once true, PrecacheAudioClips returns at once; ReloadMissingAudioClips clears it to force
	/// the whole table to load again.
	/// </summary>
	public static bool 									AreAudioClipsPrecached = false;
	public static bool 									DebugAudioManager = false;

	/// <summary>
	/// Static and shared across scenes; keys are lookup names, not always the resource path they
	/// load, and several keys map to the same resource.
	/// </summary>
	public static Dictionary<string, AudioClip> 		AudioClips = new Dictionary<string, AudioClip>();
	/// <summary>
	/// Prefabs expected to carry an AudioSource with a clip; PrecacheAudioClips preloads that clip.
	/// </summary>
	public static Dictionary<string, GameObject> 		AudioClipsGameObjects = new Dictionary<string, GameObject>();
	public static float LoadingSoundVolume 				= 0.4f;
	
	/// <summary>
	/// Submaster volume in dB, kept within -80..0; starting at -80 makes gameplay sound fade in
	/// over the first frames, about 80 / (60 / 0.5) ≈ 0.67 s with the default fadeInTime.
	/// </summary>
	private float ambienceFader= -80;
	private float bgFader 		= -80;
	/// <summary>
	/// Derived from ambienceFader in UpdateMixers: 1000 at -80 dB rising linearly to 22000 at 0 dB.
	/// </summary>
	private float envAudioLowPassFilter = 22000;
	/// <summary>
	/// Derived from ambienceFader in UpdateMixers: 0.85 at -80 dB falling linearly to 0 at 0 dB.
	/// </summary>
	private float envAudioDistortion = 0;
	/// <summary>
	/// Starts at 0 dB, unlike the other two faders, so interface background sound is audible from
	/// the first frame.
	/// </summary>
	private float interfaceBGFader = 0;
	public bool mixSubmasterFadeOut 		= false;
	public bool mixBGFaderFadeOut 		= false;
	public bool mixIntefaceBGFadeOut 		= false;

	private float prevSoundScale;
	
	// Used to control the sounds playing limit
	private const int 			AudioSourceCap = 120;
	private const int 			AudioPriorityTreshold = 50;
	
	/// <summary>
	/// Sources registered by ShouldPlay; Update destroys their GameObjects once they stop playing
	/// and drops entries whose objects are already gone.
	/// </summary>
	private List<AudioSource> AudioSourcePlaying;
	/// <summary>
	/// Scratch list rebuilt every Update, so entries can be removed from AudioSourcePlaying after
	/// the loop rather than while iterating it.
	/// </summary>
	private List<AudioSource> AudioSourceDisposed;
	/// <summary>
	/// Found in Init with FindObjectOfType, so it is the first AudioListener present at that
	/// moment, or null if there is none.
	/// </summary>
	private AudioListener 				Listener;
	/// <summary>
	/// Any value above -0.5 replaces the time-scale-driven soundScale directly; the default -1
	/// leaves the automatic behaviour on.
	/// </summary>
	public 	 float 					CustomAudioTimescale = -1.0f;

	/// <summary>
	/// Used as the fader rate 60 / fadeOutTime dB per second, so a full 80 dB ramp takes
	/// fadeOutTime * 80 / 60 seconds, e.g. 0.5 → about 0.67 s.
	/// </summary>
	public float fadeOutTime = 0.5f;
	public float fadeInTime = 0.5f;

	/// <summary>
	/// Pairs an exposed mixer parameter name with the value it held at registration, so
	/// ChangeMixerVolume can restore that value when asked for a negative volume.
	/// </summary>
	public struct AudioMixerVolume
	{
		public string MixerName;
		public float DefaultVolume;
	}
	
	/// <summary>
	/// Built once, on the first Init, from the five groups registered there.
	/// </summary>
	public static List<AudioMixerVolume> AudioMixerSettings;
	
	
	/// <summary>
	/// Fills both dictionaries with Resources.Load, then calls LoadAudioData on every loaded clip
	/// so the first play does not wait for decoding. A missing resource, or one of the wrong type,
	/// is stored as null through the "as" cast rather than throwing. Re-running the method
	/// overwrites the same keys.
	/// </summary>
	public void PrecacheAudioClips()
	{
		// Makes repeated calls cheap; only ReloadMissingAudioClips resets the flag.
		if (AreAudioClipsPrecached) {
			return;
		}
		
		AudioClips["SUPER"] 									= Resources.Load("Sounds/Source/super2") as AudioClip;
		AudioClips["HOT"] 										= Resources.Load("Sounds/Source/hot2") as AudioClip;
		AudioClips["Sounds/shatterable_shatter"] 				= Resources.Load("Sounds/Source/shatterable_shatter") as AudioClip;
		AudioClips["Sounds/Source/glass_break"] 				= Resources.Load("Sounds/Source/glass_break") as AudioClip;
		AudioClips["Sounds/Source/R_Bullet_evil_2"] 			= Resources.Load("Sounds/Source/R_Bullet_evil_2") as AudioClip;
		AudioClips["Sounds/Source/hot"] 						= Resources.Load("Sounds/Source/hot") as AudioClip;
		AudioClips["Sounds/Source/particle1"] 					= Resources.Load("Sounds/Sounds/particle1") as AudioClip;
		AudioClips["Sounds/Source/player_death"] 				= Resources.Load("Sounds/Source/player_death") as AudioClip;
		AudioClips["Sounds/Source/R_Teleport_1"] 				= Resources.Load("Sounds/Source/R_Teleport_1") as AudioClip;
		AudioClips["Sounds/bullet_hit_wall"] 					= Resources.Load("Sounds/Source/bullet_hit_wall") as AudioClip;
		AudioClips["Sounds/Source/bullet_hit_wall"] 			= Resources.Load("Sounds/Source/bullet_hit_wall") as AudioClip;
		AudioClips["Sounds/Source/R_katana_whoosh"] 			= Resources.Load("Sounds/Source/R_katana_whoosh") as AudioClip;
		AudioClips["Sounds/Source/katana_hit"] 					= Resources.Load("Sounds/Source/katana_hit") as AudioClip;
		AudioClips["Sounds/Source/R_Migawka"] 					= Resources.Load("Sounds/Source/R_Migawka") as AudioClip;
		AudioClips["Sounds/Source/R_Migawka_L"] 				= Resources.Load("Sounds/Source/R_Migawka_L") as AudioClip;
		AudioClips["Sounds/Source/R_Glitch_0"] 					= Resources.Load("Sounds/Source/R_Glitch_0") as AudioClip;
		AudioClips["DISCONNECTING_1"] 								= Resources.Load("Sounds/Source/R_Disconnecting_1") as AudioClip;
		AudioClips["DISCONNECTING_2"] 								= Resources.Load("Sounds/Source/R_Disconnecting_2") as AudioClip;
		AudioClips["DISCONNECTING_SHORT"] 					= Resources.Load("Sounds/Source/R_Disconnecting_short") as AudioClip;
		AudioClips["DISCONNECTING_4"] 								= Resources.Load("Sounds/Source/R_Disconnecting_4") as AudioClip;
		AudioClips["DISCONNECTING_HACKER"] 									= Resources.Load("Sounds/Source/R_Disconnecting_5") as AudioClip;
		AudioClips["Sounds/Source/neckcrack2"] 					= Resources.Load("Sounds/Source/neckcrack2") as AudioClip;
		AudioClips["GOING_IN_TUNNEL"] 							= Resources.Load("Sounds/Source/R_Tunnel_4S") as AudioClip;
		AudioClips["GOING_IN_TUNNEL_LONG"] 							= Resources.Load("Sounds/Source/R_Tunnel_4") as AudioClip;
		AudioClips["GOING_OUT_TUNNEL"] 								= Resources.Load("Sounds/Source/R_Tunnel_5") as AudioClip;
		AudioClips["GOING_OUT_TUNNEL_LONG"] 							= Resources.Load("Sounds/Source/R_Tunnel_6") as AudioClip;
		AudioClips["Sounds/Source/R_Camera_Weird"] 				= Resources.Load("Sounds/Source/R_Camera_Weird") as AudioClip;
		AudioClips["Sounds/Source/ReplayStart"] 				= Resources.Load("Sounds/Source/ReplayStart") as AudioClip;
		AudioClips["NextLevelClick"] 									= Resources.Load("Sounds/Source/NextLevelClick") as AudioClip;
		AudioClips["DisconnectLooping"] = Resources.Load("Sounds/Source/DisconnectLooping") as AudioClip;
		AudioClips["EndReplay"] 								= Resources.Load("Sounds/Source/EndReplay") as AudioClip;
		AudioClips["Morph"] 									= Resources.Load("Sounds/Source/Morph") as AudioClip;
		AudioClips["MorphStart"] 								= Resources.Load("Sounds/Source/MorphStart") as AudioClip;
		AudioClips["MorphEnd"] 									= Resources.Load("Sounds/Source/MorphEnd") as AudioClip;
		AudioClips["TunnelsEnd"] 								= Resources.Load("Sounds/Source/MorphStart") as AudioClip;
		AudioClips["TunnelsOutStart"] 							= Resources.Load("Sounds/Source/TunnelsOutStart") as AudioClip;
		AudioClips["MenuSlowIn"] 								= Resources.Load("Sounds/Source/MenuSlowIn") as AudioClip;
		AudioClips["ShowHackerScreenshots"] 					= Resources.Load("Sounds/Source/ShowHackerScreenshots") as AudioClip;
		AudioClips["ShowHackerScreenshotsEnd"] 				= Resources.Load("Sounds/Source/UltraKillFlightEnd") as AudioClip;
		AudioClips["ShowNextScreenshotManual"] 					= Resources.Load("Sounds/Source/R_Teleport_1") as AudioClip;
		AudioClips["WishToGoBackPunch"] 						= Resources.Load("Sounds/Source/WishToGoBackPunch") as AudioClip;
		AudioClips["WishToGoBackPunchFinal"] 					= Resources.Load("Sounds/Source/WishToGoBackPunchFinal") as AudioClip;
		AudioClips["CyberAutoWalkEnd"] 							= Resources.Load("Sounds/Source/CyberAutoWalkEnd") as AudioClip;
		AudioClips["CyberTunnelsIn"] 							= Resources.Load("Sounds/Source/CyberTunnelsIn") as AudioClip;
		AudioClips["CyberPrompter"] 							= Resources.Load("Sounds/Source/R_Terminal_redping") as AudioClip;
		AudioClips["CyberCageClose"] 							= Resources.Load("Sounds/Source/CyberCageClose") as AudioClip;
		AudioClips["CyberShaping"] 								= Resources.Load("Sounds/Source/CyberShaping") as AudioClip;
		AudioClips["CyberShapingEnd"] 							= Resources.Load("Sounds/Source/CyberShapingEnd") as AudioClip;
		AudioClips["CyberClickToSuperHotWrong"] 						= Resources.Load("Sounds/Source/R_Glitch_0") as AudioClip;
		AudioClips["CyberClickToSuperHotBackground"] 						= Resources.Load("Sounds/Source/R_Roar") as AudioClip;
		AudioClips["ApproachingBackground"] 								= Resources.Load("Sounds/Source/R_Roar") as AudioClip;
		AudioClips["ApproachingPunch"] 										= Resources.Load("Sounds/Source/R_ParticleDisappear_3") as AudioClip;
		AudioClips["HOTSWITCH_ACTIVE"] 											= Resources.Load("Sounds/Source/Hotswitch_Active") as AudioClip;
		AudioClips["HOTSWITCH_READY"] 									= Resources.Load("Sounds/Source/Hotswitch_Ready") as AudioClip;
		AudioClips["HOTSWITCH_USED_START"] 									= Resources.Load("Sounds/Source/Hotswitch_Used_Start") as AudioClip;
		AudioClips["HOTSWITCH_USED_END"] 									= Resources.Load("Sounds/Source/Hotswitch_Used_End") as AudioClip;
		AudioClips["HOTSWITCH_ACTIVE_PYRAMID"] 											= Resources.Load("Sounds/Source/Hotswitch_Active_Pyramid") as AudioClip;
		AudioClips["HOTSWITCH_USED_START_PYRAMID"] 									= Resources.Load("Sounds/Source/Hotswitch_Used_Start_Pyramid") as AudioClip;
		AudioClips["PyramidTunnelsInStart"] 									= Resources.Load("Sounds/Source/R_Tunnel_4") as AudioClip;
		AudioClips["PyramidTunnelsOutStart"] 									= Resources.Load("Sounds/Source/R_Tunnel_5") as AudioClip;
		AudioClips["BrainCopyProgress"] 										= Resources.Load("Sounds/Source/BrainCopyProgress") as AudioClip;
		AudioClips["BrainCopyAccessDenied"] 									= Resources.Load("Sounds/Source/BrainCopyProgressInterrupted") as AudioClip;
		AudioClips["BrainCopyShowBrain"] 										= Resources.Load("Sounds/Source/BrainCopyShowBrain") as AudioClip;
		AudioClips["BrainCopySuccess"] 										= Resources.Load("Sounds/Source/BrainCopySuccess") as AudioClip;
		AudioClips["BrainCopyUltraLoading"] 										= Resources.Load("Sounds/Source/BrainCopyUltraLoading") as AudioClip;
		AudioClips["UltraKillFlightStart"] 										= Resources.Load("Sounds/Source/UltraKillFlightStart") as AudioClip;
		AudioClips["UltraKill"] 										= Resources.Load("Sounds/Source/UltraKill") as AudioClip;
		AudioClips["UltraKillFlightReturn"] 										= Resources.Load("Sounds/Source/UltraKillFlightReturn") as AudioClip;
		AudioClips["UltraKillFlightEnd"] 										= Resources.Load("Sounds/Source/UltraKillFlightEnd") as AudioClip;
		AudioClips["UltraKillEnd"] 										= Resources.Load("Sounds/Source/UltraKillEnd") as AudioClip;
		AudioClips["CyberCageOpenDoor"] 										= Resources.Load("Sounds/Source/CyberCageOpenDoor") as AudioClip;
		AudioClips["CyberCagePlayerAppear"] 										= Resources.Load("Sounds/Source/CyberCagePlayerAppear") as AudioClip;
		AudioClips["CyberCageBackgroundLoop"] 										= Resources.Load("Sounds/Source/R_Wind_low_ominous_loop") as AudioClip;
		AudioClips["Sounds/Source/R_Terminal_LoadingC"] 						= Resources.Load("Sounds/Source/R_Terminal_LoadingC") as AudioClip;
		AudioClips["INTERscramble_FINISHED"] 					= Resources.Load("Sounds/Source/R_Terminal_LoadingE") as AudioClip;
		AudioClips["Sounds/Source/R_terminal_loop"] 			= Resources.Load("Sounds/Source/R_terminal_loop") as AudioClip;
		AudioClips["Sounds/Source/R_Terminal_IncomingMessage"] 	= Resources.Load("Sounds/Source/R_Terminal_IncomingMessage") as AudioClip;
		AudioClips["Sounds/Source/R_Terminal_ping"] 			= Resources.Load("Sounds/Source/R_Terminal_ping") as AudioClip;
		AudioClips["Sounds/Source/R_Terminal_pong"] 			= Resources.Load("Sounds/Source/R_Terminal_pong") as AudioClip;
		AudioClips["Sounds/Source/R_Terminal_redping"] 			= Resources.Load("Sounds/Source/R_Terminal_redping") as AudioClip;
		AudioClips["Sounds/Source/R_Terminal_redpong"] 			= Resources.Load("Sounds/Source/dummy-sound") as AudioClip;
		AudioClips["Sounds/Source/R_Terminal_messageswap"] 		= Resources.Load("Sounds/Source/R_Terminal_messageswap") as AudioClip;
		AudioClips["Sounds/Source/terminal_cursor"] 			= Resources.Load("Sounds/Source/terminal_cursor") as AudioClip;
		AudioClips["TERMINAL_ENTER"] 			= Resources.Load("Sounds/Source/R_terminal_cursor_Enter") as AudioClip;
		AudioClips["TERMINAL_SPACE"] 			= Resources.Load("Sounds/Source/R_terminal_cursor_Space") as AudioClip;
		AudioClips["TERMINAL_KEY_V1"] 			= Resources.Load("Sounds/Source/R_terminal_cursor_1") as AudioClip;
		AudioClips["TERMINAL_KEY_V2"] 			= Resources.Load("Sounds/Source/R_terminal_cursor_2") as AudioClip;
		AudioClips["TERMINAL_KEY_V3"] 			= Resources.Load("Sounds/Source/R_terminal_cursor_3") as AudioClip;
		AudioClips["Sounds/Source/R_terminal_newline_1"] 		= Resources.Load("Sounds/Source/R_terminal_newline_1") as AudioClip;
		AudioClips["Sounds/Source/R_terminal_newline_2"] 		= Resources.Load("Sounds/Source/R_terminal_newline_2") as AudioClip;
		AudioClips["Sounds/Source/R_terminal_newline_3"] 		= Resources.Load("Sounds/Source/R_terminal_newline_3") as AudioClip;
		AudioClips["Sounds/Source/R_Terminal_redtick"] 			= Resources.Load("Sounds/Source/R_Terminal_redtick") as AudioClip;
		AudioClips["TerminalDownloaded"] 			= Resources.Load("Sounds/Source/R_Terminal_downloaded") as AudioClip;
		AudioClips["Sounds/Source/R_Terminal_downloading"] 		= Resources.Load("Sounds/Source/R_Terminal_downloading") as AudioClip;
		AudioClips["Sounds/Source/R_Terminal_Error"] 			= Resources.Load("Sounds/Source/R_Terminal_Error") as AudioClip;
		AudioClips["Sounds/Source/R_Terminal_FinalScramble"] 	= Resources.Load("Sounds/Source/R_Terminal_FinalScramble") as AudioClip;
		AudioClips["Sounds/Source/R_terminal_startup"] 			= Resources.Load("Sounds/Source/R_terminal_startup") as AudioClip;
		AudioClips["SUPERGOT.EXE"] 								= Resources.Load("Sounds/Source/R_Terminal_downloaded") as AudioClip;
		AudioClips["R_Shaping"] 								= Resources.Load("Sounds/Source/R_Shaping") as AudioClip;
		AudioClipsGameObjects["CEZARYTIRALLEY_BRAKE"] 							= Resources.Load("Sounds/tir_braking") as GameObject;
		AudioClips["Sounds/Source/explosion"] 					= Resources.Load("Sounds/Source/explosion") as AudioClip;
		AudioClips["Sounds/Source/FailChallenge"] 				= Resources.Load("Sounds/Source/FailChallenge") as AudioClip;
		AudioClips["CyberDevil"] 				= Resources.Load("Sounds/Source/CyberDevil") as AudioClip;
		AudioClips["HackerEndingCyberDevil"] 				= Resources.Load("Sounds/Source/HackerEndingCyberDevil") as AudioClip;
		AudioClips["Sounds/Source/R_Weird_Digital_Noise"] 		= Resources.Load("Sounds/Source/R_Weird_Digital_Noise") as AudioClip;
		AudioClips["ESTABLISHING_LOCATION"] 						= Resources.Load("Sounds/Source/terminal_cursor_error") as AudioClip;
		AudioClips["WishToGoBackPunchFirst"] 						= Resources.Load("Sounds/Source/WishToGoBackPunchFirst") as AudioClip;
		AudioClips["BrainCopyProgressGrain"] 						= Resources.Load("Sounds/Source/BrainCopyProgressGrain") as AudioClip;
		AudioClips["BrainCopyShift"] 						= Resources.Load("Sounds/Source/BrainCopyShift") as AudioClip;
		AudioClips["BrainCopyAccessDeniedLast"] 						= Resources.Load("Sounds/Source/BrainCopyProgressInterruptedLast") as AudioClip;
		AudioClips["SpeakLabFilling"] 						= Resources.Load("Sounds/Source/SpeakLabFilling") as AudioClip;
		AudioClips["ApproachingRedTick"] 						= Resources.Load("Sounds/Source/terminal_cursor") as AudioClip;
		AudioClips["ApproachingBrainScan"] 						= Resources.Load("Sounds/Source/terminal_cursor") as AudioClip;
		AudioClips["HackerDigitalBrainDisappear"] 						= Resources.Load("Sounds/Source/HackerDigitalBrainDisappear") as AudioClip;
		// audio game objects
		AudioClipsGameObjects["Sounds/crystal_crush"] 			= Resources.Load("Sounds/crystal_crush") as GameObject;
		AudioClipsGameObjects["Sounds/glass_bziu"] 				= Resources.Load("Sounds/glass_bziu") as GameObject;
		AudioClipsGameObjects["Sounds/glass_piece"] 			= Resources.Load("Sounds/glass_piece") as GameObject;
		AudioClipsGameObjects["Sounds/particle_disappear"] 		= Resources.Load("Sounds/particle_disappear") as GameObject;
		AudioClipsGameObjects["Sounds/enemy_breaks_like_glass"]	= Resources.Load("Sounds/enemy_breaks_like_glass") as GameObject;
		AudioClipsGameObjects["Sounds/enemy_glass_hit_stun"]	= Resources.Load("Sounds/enemy_glass_hit_stun") as GameObject;
		AudioClipsGameObjects["Sounds/bullet_hit_wall"]			= Resources.Load("Sounds/bullet_hit_wall") as GameObject;
		AudioClipsGameObjects["Sounds/swordsliceAudio"] 		= Resources.Load("Sounds/swordsliceAudio") as GameObject;
		AudioClipsGameObjects["Sounds/shatterable_shatter"] 	= Resources.Load("Sounds/shatterable_shatter") as GameObject;
		AudioClipsGameObjects["Sounds/gun_bounce_off_wall"] 	= Resources.Load("Sounds/gun_bounce_off_wall") as GameObject;
		AudioClipsGameObjects["Sounds/katana_wall_hit"]			= Resources.Load("Sounds/katana_wall_hit") as GameObject;
		AudioClipsGameObjects["Sounds/katana_bounce_1"] = Resources.Load("Sounds/katana_bounce_1") as GameObject;
		AudioClipsGameObjects["Sounds/katana_bounce_2"] = Resources.Load("Sounds/katana_bounce_2") as GameObject;
		AudioClipsGameObjects["Sounds/katana_bounce_3"] = Resources.Load("Sounds/katana_bounce_3") as GameObject;
		AudioClipsGameObjects["Sounds/katana_bounce_last"] = Resources.Load("Sounds/katana_bounce_last") as GameObject;
		AudioClipsGameObjects["Sounds/bullet_hit_gun"] 			= Resources.Load("Sounds/bullet_hit_gun") as GameObject;
		AudioClipsGameObjects["Sounds/ripple_sound"]			= Resources.Load("Sounds/dummy_sound") as GameObject;
		AudioClips["SHATERABLE_COLLISION_SOUND"] = Resources.Load("Sounds/Source/dummy-sound") as AudioClip;
		AudioClips["HackerEndingLoop"] = Resources.Load("Sounds/Source/R_Hacker_pulse") as AudioClip;
		AudioClips["HackerBrainDisappear"] = Resources.Load("Sounds/Source/HackerBrainDisappear") as AudioClip;
		AudioClips["HackerAfterKillApp"] = Resources.Load("Sounds/Source/HackerAfterKillApp") as AudioClip;
		AudioClips["HackerMonitorSwitchOff"] = Resources.Load("Sounds/Source/HackerMonitorSwitchOff") as AudioClip;
		AudioClips["LandingPunch"] = Resources.Load("Sounds/Source/LandingPunch") as AudioClip;
		AudioClips["JumpingPunch"] = Resources.Load("Sounds/Source/JumpingPunch") as AudioClip;
		AudioClips["ReplayAmbientForward"] = Resources.Load("Sounds/Source/ReplayAmbientForward") as AudioClip;
		AudioClips["ReplayAmbientRewind"] = Resources.Load("Sounds/Source/ReplayAmbientRewind") as AudioClip;
		AudioClips["piOSLaunch"] = Resources.Load("Sounds/Source/piOSLaunch") as AudioClip;
		AudioClips["piOSShowLogo"] = Resources.Load("Sounds/Source/piOSShowLogo") as AudioClip;
		AudioClips["piOSLaunchBroken"] = Resources.Load("Sounds/Source/piOSLaunchBroken") as AudioClip;
		AudioClips["piOSShowLogoBroken"] = Resources.Load("Sounds/Source/piOSShowLogoBroken") as AudioClip;
		AudioClips["piOSShowCommanderView"] = Resources.Load("Sounds/Source/piOSLaunch") as AudioClip;
		AudioClips["MenuDownloadStart"] = Resources.Load("Sounds/Source/MenuDownloadStart") as AudioClip;
		AudioClips["MenuDownloadStop"] = Resources.Load("Sounds/Source/MenuDownloadStop") as AudioClip;
		AudioClips["MenuNewMessagePopup"] = Resources.Load("Sounds/Source/MenuNewMessagePopup") as AudioClip;
		AudioClips["ChatOverrideRed"] = Resources.Load("Sounds/Source/ChatOverrideRed") as AudioClip;
		AudioClips["SpoilersStart"] = Resources.Load("Sounds/Source/SpoilersStart") as AudioClip;
		AudioClips["SpoilersEnd"] = Resources.Load("Sounds/Source/SpoilersEnd") as AudioClip;
		AudioClips["MindBzzz"] = Resources.Load("Sounds/Source/MindBzzz") as AudioClip;
		AudioClips["MindChck"] = Resources.Load("Sounds/Source/MindChck") as AudioClip;
		AudioClips["MindOutflow"] = Resources.Load("Sounds/Source/MindOutflow") as AudioClip;
		AudioClips["MindTurningRed"] = Resources.Load("Sounds/Source/MindTurningRed") as AudioClip;
		AudioClips["MindTurningRedEnd"] = Resources.Load("Sounds/Source/MindTurningRedEnd") as AudioClip;
		AudioClips["JumpingLoop"] = Resources.Load("Sounds/Source/bullet bziu") as AudioClip;
		AudioClips["PyramidAppear"] = Resources.Load("Sounds/Source/PyramidAppear") as AudioClip;
		AudioClips["ZwischenplatzExit"] = Resources.Load("Sounds/Source/ZwischenplatzExit") as AudioClip;
		AudioClips["TextFrontalAppear"] = Resources.Load("Sounds/Source/R_Terminal_downloading") as AudioClip;
		AudioClips["TextFrontalDisappear"] = Resources.Load("Sounds/Source/NextLevelClick") as AudioClip;
		AudioClips["TextFrontalFly"] = Resources.Load("Sounds/Source/NextLevelClick") as AudioClip;
		AudioClips["ZwischenplatzObjectsAppear"] = Resources.Load("Sounds/Source/ZwischenObjectAppear") as AudioClip;
		AudioClips["HackerWeaponGrab"] = Resources.Load("Sounds/Source/CyberCagePlayerAppear") as AudioClip;
		AudioClips["HackerCrescendo"] = Resources.Load("Sounds/Source/BrainCopyProgress") as AudioClip;
		AudioClips["HackerCrescendoEnd"] = Resources.Load("Sounds/Source/CyberCageClose") as AudioClip;
		AudioClips["GrabThrowable"] = Resources.Load("Sounds/Source/gun_bounce_off_wall") as AudioClip;
		AudioClips["GrabWeapon"] = Resources.Load("Sounds/Source/gun_bounce_off_wall") as AudioClip;
		AudioClips["GrabGun"] = Resources.Load("Sounds/Sounds/wpn_pistol_pickup") as AudioClip;
		AudioClips["PlayerDeathByMelee"] = Resources.Load("Sounds/Source/crystal_death") as AudioClip;
		AudioClips["PlayerDeathByBullet"] = Resources.Load("Sounds/Source/UltraKill") as AudioClip;
		AudioClips["PlayerDeath"] = Resources.Load("Sounds/Source/SecretActivated") as AudioClip;
		AudioClips["Beep"] = Resources.Load("Sounds/Source/beep") as AudioClip;
		AudioClips["FloppyRotation"] = Resources.Load("Sounds/Source/HackerBrainDisappear") as AudioClip;
		AudioClips["FloppyGoingIntoDrive"] = Resources.Load("Sounds/Source/FloppyIntoDrive") as AudioClip;
		AudioClips["FloppyGoingOutFromDrive"] = Resources.Load("Sounds/Source/enemy_spawn") as AudioClip;
		AudioClips["FloppyLoading"] = Resources.Load("Sounds/Source/FloppyLoading") as AudioClip;
		AudioClips["FloppyGoingIntoDriveConcrete"] = Resources.Load("Sounds/Source/FloppyIntoDriveConcrete") as AudioClip;
		AudioClips["FloppyLoadingConcrete"] = Resources.Load("Sounds/Source/FloppyLoadingConcrete") as AudioClip;
		AudioClips["HackerRoomOnScreenMessage"] = Resources.Load("Sounds/Source/HackerRoomOnScreenMessage") as AudioClip;
		AudioClips["HeadsetActivated"] = Resources.Load("Sounds/Source/MindTurningRed") as AudioClip;
		AudioClips["HeadsetPutOnFace"] = Resources.Load("Sounds/Source/CyberCagePlayerAppear") as AudioClip;
		AudioClips["HeadsetPopOut"] = Resources.Load("Sounds/Source/BrainCopyProgressInterruptedLast") as AudioClip;
		AudioClips["ZwischenplatzAmbient"] = Resources.Load("Sounds/Source/R_Atm_Zwischen") as AudioClip;
		AudioClips["MonitorSmash"] = Resources.Load("Sounds/Source/MonitorSmash") as AudioClip;
		AudioClips["GustyWind"] = Resources.Load("Sounds/Source/R_Wind_gusty_loop") as AudioClip;
		AudioClips["PistolShot"] = Resources.Load("Sounds/Source/wpn_pistol_fire") as AudioClip;
		AudioClips["MindWaveMiddle"] = Resources.Load("Sounds/Source/beep") as AudioClip;
		AudioClips["MindWaveEnd"] = Resources.Load("Sounds/Source/MonitorSmash") as AudioClip;

		AudioClips["VoiceDestroyThePyramid"] = Resources.Load("Sounds/Source/Voice/DestroyThePyramid_thrashed") as AudioClip;
		AudioClips["VoiceObey"] = Resources.Load("Sounds/Source/Voice/Obey_thrashed") as AudioClip;
		AudioClips["VoiceProveYourWorth"] = Resources.Load("Sounds/Source/Voice/ProveYourWorth_thrashed") as AudioClip;
		AudioClips["VoiceReachThePyramid"] = Resources.Load("Sounds/Source/Voice/ReachThePyramid_thrashed") as AudioClip;
		AudioClips["VoiceTakeTheDisc"] = Resources.Load("Sounds/Source/Voice/TakeTheDisc_thrashed") as AudioClip;
		AudioClips["VoiceYouWillBeRewarded"] = Resources.Load("Sounds/Source/Voice/YouWillBeRewarded_thrashed") as AudioClip;
		
		AudioClips["PyramidDigitalHeart"] = Resources.Load("Sounds/Source/PyramidDigitalHeart") as AudioClip;
		AudioClips["PyramidDestructedInStart"] = Resources.Load("Sounds/Source/PiramidTunnelsInStart") as AudioClip;
		AudioClips["PyramidTP_Initial"] = Resources.Load("Sounds/Source/PyramidTP_Initial") as AudioClip;
		
		AudioClips["AchivPart1"] = Resources.Load("Sounds/Source/shotgun_reload_part1") as AudioClip;
		AudioClips["AchivPart2"] = Resources.Load("Sounds/Source/shotgun_reload_part2") as AudioClip;
		AudioClips["AchivEnd"] = Resources.Load("Sounds/Source/shotgun_shot") as AudioClip;
		AudioClips["SecretFloppy"] = Resources.Load("Sounds/Source/SecretFloppy") as AudioClip;

		// Null entries from failed loads are skipped here; ReloadMissingAudioClips logs them by
		// key.
		foreach (var audio in AudioClips) {
			if(audio.Value != null) {
				audio.Value.LoadAudioData();
			}
		}

		// Prefabs without an AudioSource are skipped; for the others, the clip on their
		// AudioSource is preloaded.
		foreach (var audio in AudioClipsGameObjects) {
			if(audio.Value != null && audio.Value.GetComponent<AudioSource>() != null) {
				audio.Value.GetComponent<AudioSource>().clip.LoadAudioData();
			}
		}
		// Set only after both dictionaries are filled and preloaded, so an exception above leaves
		// the table eligible for another full attempt.
		AreAudioClipsPrecached = true;
	}

	/// <summary>
	/// Reuses the component of that type already on the source's GameObject or adds one, sets its
	/// Gain to 20, and then passes the source by reference to SetParameters. Callers use it only
	/// for sources with spatialize on that are not routed to mixerInterfaceSFX.
	/// </summary>
	private void TryAddONSP(AudioSource source) {
		var onsp = source.gameObject.GetComponent<ONSPAudioSource>();
		if (!onsp) {
			onsp = source.gameObject.AddComponent<ONSPAudioSource>();
		}
		onsp.Gain = 20.0f;
		onsp.SetParameters(ref source);
	}
	
	/// <summary>
	/// The mixer must load before the group and snapshot lookups, and both tracking lists must
	/// exist before Update or any Play method runs, so Init has to be called before the manager is
	/// used.
	/// </summary>
	public override void Init () {
		// Without an object tagged "Player", reverbFilter keeps its earlier value.
		var player = GameObject.FindWithTag("Player");
		if(player != null) { reverbFilter = player.GetComponent<AudioReverbFilter>(); }
		mixer = Resources.Load("Sounds/SHMixer") as AudioMixer;
		
		// Each lookup takes the first group whose path matches the name; if no group matches,
		// indexing [0] into the empty array throws, so every one of these names must exist in
		// SHMixer.
		mixerMaster 		= mixer.FindMatchingGroups("Master")[0];
		mixerSubmaster 		= mixer.FindMatchingGroups("Submaster")[0];
		mixerScaler 		= mixer.FindMatchingGroups("Scaler")[0];
		mixerGunshots 		= mixer.FindMatchingGroups("Gunshots")[0];
		mixerSfxEnvironment = mixer.FindMatchingGroups("Env SFX")[0];
		mixerSfxUnscaledEnvironment = mixer.FindMatchingGroups("Unscaled SFX")[0];
		mixerAmbience 		= mixer.FindMatchingGroups("Background")[0];
		mixerMusic 			= mixer.FindMatchingGroups("Music")[0];
		mixerInterfaceSFX 	= mixer.FindMatchingGroups("Interface SFX")[0];
		mixerInterfaceAmbience 	= mixer.FindMatchingGroups("Interface BG")[0];
		mixerInterfaceVoice	= mixer.FindMatchingGroups("Interface voice")[0];
		mixerInterfaceLoading = mixer.FindMatchingGroups("Interface load")[0];
		mixerEnvironmentFader = mixer.FindMatchingGroups("EnvironmentSFX")[0];
		mixerBGGroupFader = mixer.FindMatchingGroups("BGGroupSFX")[0];
		mixerInterfaceFader = mixer.FindMatchingGroups("InterfaceSFX")[0];
		// Recreated on every Init, so sources tracked before a later Init are no longer cleaned up
		// by Update.
		AudioSourcePlaying 	= new List<AudioSource>();
		AudioSourceDisposed = new List<AudioSource>();
		Listener = FindObjectOfType<AudioListener>();

		// PrecacheAudioClips fills the table; ReloadMissingAudioClips then logs any null clip and,
		// if one is found, clears the flag so the full table is loaded a second time.
		PrecacheAudioClips();
		ReloadMissingAudioClips();

		// Snapshots are looked up by their names in SHMixer.
		Standard = mixer.FindSnapshot("standard");
		Low = mixer.FindSnapshot("low volume");
		High = mixer.FindSnapshot("high volume");
		bigRoomRev = mixer.FindSnapshot("bigRoomRev");
		smallRoomRev = mixer.FindSnapshot("smallRoomRev");

		//run once - this adds current mixers to the settings system and sets current settings for the mixers
		if(!inited) {
			AudioMixerSettings = new List<AudioMixerVolume>();
			// Registration reads each fader's current mixer value as its default, so it has to
			// happen here, before the ChangeMixerVolume calls below change those values.
			AddMixerToSettings(mixerMaster);
			AddMixerToSettings(mixerMusic);
			AddMixerToSettings(mixerEnvironmentFader);
			AddMixerToSettings(mixerBGGroupFader);
			AddMixerToSettings(mixerInterfaceFader);
			
			// ChangeMixerVolume writes each saved value into the mixer and returns what Settings
			// should keep. A negative saved value resets to the fader default and comes back
			// converted to 0–1. "SFX" is matched as a substring, so it sets EnvironmentSFXFader,
			// BGGroupSFXFader and InterfaceSFXFader together.
			Settings.Instance.MasterVolume = MonoBehaviourSingleton<AudioManager>.Instance.ChangeMixerVolume("Master",  Settings.Instance.MasterVolume);
			Settings.Instance.AmbientVolume = MonoBehaviourSingleton<AudioManager>.Instance.ChangeMixerVolume("Music", Settings.Instance.AmbientVolume);
			Settings.Instance.SFXVolume = MonoBehaviourSingleton<AudioManager>.Instance.ChangeMixerVolume("SFX", Settings.Instance.SFXVolume);
			// Later Init calls skip this block and keep the volumes already applied.
			inited = true;
		}
	}

	/// <summary>
	/// Checks only AudioClips, not AudioClipsGameObjects. When it finds a null clip, the following
	/// PrecacheAudioClips reloads every entry, and a resource that is still missing simply stays
	/// null.
	/// </summary>
	void ReloadMissingAudioClips()
	{
		foreach (var audio in AudioClips) {
			if (audio.Value == null) {
				Debug.Log("Uwaga! wynullowany klip o nazwie: " + audio.Key);
				AreAudioClipsPrecached = false;
			}
		}
		PrecacheAudioClips();
	}

	private IEnumerator CheckAudioWithoutSpatializer() {
		yield return null;
	}

	/// <summary>
	/// The parameter name is the group name plus "Fader", e.g. group "Music" → "MusicFader", so the
	/// mixer must expose a parameter with that exact name. Its value at the time of this call
	/// becomes the default kept in AudioMixerSettings.
	/// </summary>
	public void AddMixerToSettings(AudioMixerGroup mixerGroup)
	{
		AudioMixerVolume mixerVolume = new AudioMixerVolume();
		mixerVolume.MixerName = mixerGroup.name + "Fader";
		mixerGroup.audioMixer.GetFloat(mixerVolume.MixerName, out mixerVolume.DefaultVolume);
		
		AudioMixerSettings.Add(mixerVolume);
	}
	
//	volume range 0-1
	/// <summary>
	/// Returns converted volume representation. If mixer was -1 it is set to his default state.
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="volume">Volume.</param>
	public float ChangeMixerVolume(string name, float volume)
	{
		// Stays 0 unless volume is negative; if several entries match a negative volume, the last
		// match's default is the one converted below.
		float currentDefVolume = 0f; //for converting to return 0

		foreach(AudioMixerVolume mixerVolume in AudioMixerSettings)
		{
			// Substring match, so one call can drive several faders, e.g. "SFX" matches all three
			// *SFXFader entries, and "Master" matches only MasterFader.
			if(mixerVolume.MixerName.Contains(name))
			{
				// A negative volume means "restore the registered default" rather than a level.
				if(volume < 0f)
				{
					mixer.SetFloat(mixerVolume.MixerName, mixerVolume.DefaultVolume);
					currentDefVolume = mixerVolume.DefaultVolume;
				}
				else
				{
					// Linear in dB: volume 1 → 0, 0.75 → -20, 0 → -80. The value is not clamped,
					// so 1.25 would give +20.
					float val = (1f-volume) * -80f; //for some reason audio mixer works as (-80, 0) and not (0, 1)
					mixer.SetFloat(mixerVolume.MixerName, val);
				}
			}
		}

		if(volume < 0) 
		{
			// Converts the default dB back to 0–1, e.g. a default of -20 gives (80 - 20) / 80 =
			// 0.75. If no name matched, currentDefVolume stays 0 and the result is 1.
			return (80+currentDefVolume)/80f;
		}
		// A non-negative volume is returned unchanged, whether or not any fader matched the name.
		return volume;
	}
	
	void Update() {
	    // CustomAudioTimescale defaults to -1, so this override is off unless another caller sets
	    // it to 0 or above.
	    if (CustomAudioTimescale > -0.5f) {
	        soundScale = CustomAudioTimescale;
	    } else {
	        // The target is the aggregate timescale divided by 0.65 and clamped to 0..1, so any
	        // timescale of 0.65 or more counts as full speed, and 0.325 gives 0.5. Each frame
	        // closes 10% of the remaining gap, so the easing speed depends on frame rate.
	        soundScale = Mathf.Lerp(soundScale,Mathf.Clamp01(TimeControl.GetAggregateTargetTimescale()/0.65f), 0.1f);
	    }
        // Lerp only approaches its target, so values near 1 are snapped to exactly 1; this lets
        // ScaleMapping reach its out_max ends at normal speed.
        if(soundScale > 0.99f) {
            soundScale = 1;
        }
		
		UpdateMixers();
		
		// A two-pass cleanup. The first pass destroys the GameObjects of stopped sources and
		// collects entries that are already destroyed; the second pass removes those entries. A
		// source destroyed in this Update is removed on a later one, once Unity reports it as
		// null.
		AudioSourceDisposed.Clear();
		for (int i = 0; i < AudioSourcePlaying.Count; i++) {
            // The null check comes first, so .gameObject is never read on a destroyed source.
            if (
                AudioSourcePlaying[i] == null || 
                AudioSourcePlaying[i].gameObject == null) {
                AudioSourceDisposed.Add(AudioSourcePlaying[i]);
                continue;
            }

		    // Paused sources also report isPlaying as false, so a paused source tracked here is
		    // destroyed as well.
		    if (AudioSourcePlaying[i].isPlaying == false) {			
				Destroy(AudioSourcePlaying[i].gameObject);
			}
		}
		
		for (int sourceID = 0; sourceID < AudioSourceDisposed.Count; sourceID++) {
            AudioSourcePlaying.Remove(AudioSourceDisposed[sourceID]);
		}
	}
	
	/// <summary>
	/// Runs every Update before the source cleanup. All fader ramps use unscaled time, so they keep
	/// moving while game time is slowed or paused.
	/// </summary>
	private void UpdateMixers() {
		// When a frame takes more than 0.2 s, such as a loading hitch, nothing is written that
		// frame, so one long frame cannot move a fader in a big step; at fadeOutTime 0.5 a 0.2 s
		// frame would otherwise shift it by 24 dB.
		if (Time.unscaledDeltaTime > 0.2f) {
			return;
		}

        // To podno uciszane i slyszalne w spowolnieniu pitchuje slabo.
		mixer.SetFloat("Pitch", ScaleMapping(.3f, 1f));

		//Important - it changes enviroment sounds when player is in gunshot collapsed mode
		mixer.SetFloat("ReverbDryLevel", ScaleMapping(-800, 0));
		// At soundScale 1 the four reverb values reach their normal-speed ends: dry 0, level
		// -10000, decay 0, HF 0. As soundScale falls they move toward -800, -400, 2 and -2000.
		mixer.SetFloat("ReverbLevel", ScaleMapping(-400, -10000));  
		mixer.SetFloat("ReverbDecayTime", ScaleMapping(2, 0));
		mixer.SetFloat("ReverbHF", ScaleMapping(-2000, 0));

		// The submaster fades out while no PlayerActionsBase instance exists, while the player is
		// dying, or while mixSubmasterFadeOut is set; otherwise it fades back in.
		if (MonoBehaviourSingleton<PlayerActionsBase>.Instance == null || MonoBehaviourSingleton<PlayerActionsBase>.Instance.state == PlayerState.Dying || mixSubmasterFadeOut) {
			ambienceFader -= Time.unscaledDeltaTime * 60 / fadeOutTime;
		}
		else {
			ambienceFader += Time.unscaledDeltaTime * 60 / fadeInTime;
		}
		
		// The clamp keeps the fader within the mixer's -80..0 range, so a long fade-out does not
		// build up a value that would delay the next fade-in.
		ambienceFader = Mathf.Clamp(ambienceFader, -80, 0);
		// Example: ambienceFader -40 gives a low-pass of 40 * 21000 / 80 + 1000 = 11500 and a
		// distortion of 40 * -0.85 / 80 + 0.85 = 0.425.
		envAudioLowPassFilter = (ambienceFader + 80) * (21000) / 80 + 1000;
		envAudioDistortion = (ambienceFader + 80) * (-0.85f) / 80 + 0.85f;
		mixer.SetFloat("SubmasterFader", ambienceFader);
		// Same ramp as the submaster, but driven only by mixBGFaderFadeOut.
		if (mixBGFaderFadeOut) {
			bgFader -= Time.unscaledDeltaTime * 60 / fadeOutTime;
		}
		else {
			bgFader += Time.unscaledDeltaTime * 60 / fadeInTime;
		}
		bgFader = Mathf.Clamp(bgFader, -80, 0);
		mixer.SetFloat("BGFader", bgFader);
		
		// Same ramp again, driven only by mixIntefaceBGFadeOut.
		if (mixIntefaceBGFadeOut) {
			interfaceBGFader -= Time.unscaledDeltaTime * 60 / fadeOutTime;
		}
		else {
			interfaceBGFader += Time.unscaledDeltaTime * 60 / fadeInTime;
		}
		interfaceBGFader = Mathf.Clamp(interfaceBGFader, -80, 0);
		mixer.SetFloat("InterfaceBGFader", interfaceBGFader);
	}
	
	/// <summary>
	/// Maps soundScale linearly from [0.01, 1] onto [out_min, out_max], reading the singleton
	/// Instance rather than any particular caller. Values below 0.01 go slightly past out_min:
	/// soundScale 0 with (0.3, 1) gives about 0.293.
	/// </summary>
	public static float ScaleMapping(float out_min, float out_max) 
	{ 
		return (MonoBehaviourSingleton<AudioManager>.Instance.soundScale - 0.01f) * (out_max - out_min) / (1-0.01f) + out_min; 
	}
	
	/// <summary>
	/// Plays a prefab as a fully 3D sound at the given position. A prefab named exactly "audio:
	/// SfxrSynth" is used as it is rather than instantiated, so that object itself is moved, played
	/// and, unless dontDestroy is set, destroyed. The priority argument is only passed to
	/// ShouldPlay; the source keeps its prefab priority.
	/// </summary>
	public AudioSource PlaySound(GameObject prefab, Vector3 position, float pitchRandomization = 0f, int priority = 128, bool dontDestroy = false) {
        if (prefab == null) {
            // A null prefab yields a silent placeholder source instead of null, so callers can use
            // the result without a null check.
            return ErrorProofEmptyAudioSource();
        }
        GameObject soundObject;
        if (prefab.name != "audio: SfxrSynth") {
            soundObject = CreateAudioSourceGameObject(prefab);
        } else {
            soundObject = prefab;
        }
		var source = soundObject.GetComponent<AudioSource>();

		soundObject.transform.position = position;
		source.spatialBlend = 1;
		if(pitchRandomization > 0 ) {
			// Adds a uniform offset in [-r, r] to the prefab's own pitch, e.g. r 0.1 on pitch 1
			// gives 0.9 to 1.1.
			source.pitch += UnityEngine.Random.value * pitchRandomization * 2 - pitchRandomization;
		}
        if (ShouldPlay(source, position, priority)) {
            // The extra component from TryAddONSP is added only to spatialized sources that are
            // not on the interface SFX group.
            if (source.outputAudioMixerGroup != mixerInterfaceSFX && source.spatialize) {
                TryAddONSP(source);
            }
            source.Play();
        }
		// Without dontDestroy, the object is scheduled for destruction 0.5 s after the clip
		// length. With it, the source is taken out of AudioSourcePlaying so Update will not
		// destroy it when it stops, and the caller then owns its lifetime.
		if (!dontDestroy) {
			Destroy(soundObject, source.clip.length + 0.5f);
		} else {
			AudioSourcePlaying.Remove(source);
		}
		return soundObject.GetComponent<AudioSource>();
	}
	
	/// <summary>
	/// Forwards to the priority overload with the default priority 128.
	/// </summary>
	public AudioSource PlaySound(GameObject prefab, Vector3 position, float pitchRandomization, AudioFlag flag, bool dontDestroy = false) {
		return PlaySound(prefab, position, pitchRandomization, 128, dontDestroy);
	}

	/// <summary>
	/// An unknown name yields the logged placeholder source. A key whose value is null reaches the
	/// clip overload's null check and gets the same result.
	/// </summary>
	public AudioSource PlayClip(string clipName, Vector3? position = null,
		float volume = 1, AudioMixerGroup channel = null, int priority = 128, bool bypassEffects = false, bool isLooped = false,
		bool destroyOnLoad = true, bool spatializer = true) {
		if (AudioClips.ContainsKey(clipName) == false) {
			return ErrorProofEmptyAudioSource();
		}
		return PlayClip(AudioClips[clipName], position, volume, channel, priority, bypassEffects, isLooped, destroyOnLoad, spatializer);
	}

	/// <summary>
	/// Creates a fresh source object at the world origin. A given position makes the sound fully 3D
	/// at that point, and a null position makes it 2D. The source's priority is set from the
	/// argument, while ShouldPlay always receives 128. The sound is not destroyed on a timer:
	/// Update destroys it once it stops, so a looped clip played this way keeps running and is not
	/// in Loops.
	/// </summary>
	public AudioSource PlayClip(AudioClip clip, Vector3? position = null,
		float volume = 1, AudioMixerGroup channel = null, int priority = 128, bool bypassEffects = false, bool isLooped = false,
		bool destroyOnLoad = true, bool spatializer = true) {
		if (clip == null) {
			return ErrorProofEmptyAudioSource();
		}
		var soundObject = CreateAudioSourceGameObject(clip, volume);
		var source = soundObject.GetComponent<AudioSource>();
		
		// Interface voice, loading and SFX groups always bypass effects, listener effects and
		// reverb zones, even when bypassEffects is false.
		if (bypassEffects == true || 
			channel == mixerInterfaceVoice || 
			channel == mixerInterfaceLoading || 
			channel == mixerInterfaceSFX) {
			source.bypassEffects = true;
			source.bypassListenerEffects = true;
			source.bypassReverbZones = true;
		}
		if (position != null) {
			soundObject.transform.position = (Vector3)position; 
			source.spatialBlend = 1;
		}
		else {
			source.spatialBlend = 0;
		}
		if (isLooped == true) {
			source.loop = true;
		}

		// Without a channel the sound goes to the master group, so it bypasses the per-category
		// faders.
		source.outputAudioMixerGroup = channel == null ? mixerMaster : channel;
        source.priority = priority;
        if (ShouldPlay(source, position, 128)) {
            if (channel != mixerInterfaceSFX && source.spatialize) {
                TryAddONSP(source);
            }
            source.Play();
        } else {
            return ErrorProofEmptyAudioSource();
        }

		// With destroyOnLoad false, the object survives scene changes, but Update still destroys
		// it once it stops playing.
		if (!destroyOnLoad) {
			DontDestroyOnLoad(soundObject);
		}

		return source;
	}
	
	public AudioSource PlayLoopedClip(string clipName, float volume = 1, AudioMixerGroup channel = null) {
		if (AudioClips.ContainsKey(clipName) == false)
			return ErrorProofEmptyAudioSource();
		return PlayLoopedClip(AudioClips[clipName], volume, channel);
	}

	/// <summary>
	/// Unlike PlayClip, this defaults to the ambience group and does not register the source with
	/// ShouldPlay. The source is tracked only in Loops, so neither the cap nor Update's cleanup
	/// touches it. Play is called before the group is assigned, all within the same frame.
	/// </summary>
	public AudioSource PlayLoopedClip(AudioClip clip, float volume = 1, AudioMixerGroup channel = null) {
		if (clip == null) {
			return ErrorProofEmptyAudioSource();
		}
		var soundObject = CreateAudioSourceGameObject(clip, volume);
		var source = soundObject.GetComponent<AudioSource>();
		soundObject.name = "audio: " + clip.name;
		source.loop = true;
		// Clip names containing "Mus" get AudioSource priority 1, close to Unity's highest
		// priority of 0, so they are among the last sources the engine drops when voices run out.
		if(clip.name.Contains("Mus")) {
			source.priority = 1;
		}
		source.Play();

		if (channel == mixerInterfaceVoice || 
			channel == mixerInterfaceLoading || 
			channel == mixerInterfaceSFX) {
			source.bypassEffects = true;
			source.bypassListenerEffects = true;
			source.bypassReverbZones = true;
		}
		source.outputAudioMixerGroup = channel == null ? mixerAmbience : channel;
		Loops.Add(source);
		return source;
	}

	/// <summary>
	/// Matches by clip reference. It destroys only the AudioSource component and leaves its
	/// GameObject in place, while StopAllLoopedClips destroys whole objects. The RemoveAll also
	/// drops null entries left by sources destroyed elsewhere.
	/// </summary>
	public void StopLoopedClip(AudioClip clip) {
		var loopsToDestroy = Loops.FindAll(loop => loop != null && loop.clip == clip);
		loopsToDestroy.ForEach((loop) =>
		{
			Destroy(loop);
		});
		Loops.RemoveAll(loop => loop == null || loop.clip == clip);
	}

	/// <summary>
	/// Destroys the GameObject of every live loop and empties Loops, whatever clip or group each
	/// loop uses.
	/// </summary>
	public void StopAllLoopedClips() {
		foreach(AudioSource loop in Loops) {
			if (loop != null) {
				Destroy(loop.gameObject);
			}
		}
		Loops.Clear();
	}

	/// <summary>
	/// Only attaches an AudioFadeOutAndDestroy component with the given time; that component
	/// performs the fade and the destroy.
	/// </summary>
	public void FadeoutAndDestroy (GameObject go, float fadeTime = 1.0f) {
		if (go == null) {
			Debug.Log ("Trying to fade out a non-existing sound");
			return;
		}

		var audioFadeOutDestroy = go.AddComponent<AudioFadeOutAndDestroy>();
		audioFadeOutDestroy.fadeoutTime = fadeTime;
	}
	
	/// <summary>
	/// Attaches AudioFadeOut, which lowers the volume toward fadeOutVolume over fadeTime and leaves
	/// the object alive.
	/// </summary>
	public void FadeoutAndLeave (GameObject go, float fadeTime = 1.0f, float fadeOutVolume = 0f) {
		if (go == null) {
			Debug.Log ("Trying to fade out a non-existing sound");
			return;
		}

		var audioFadeOut = go.AddComponent<AudioFadeOut>();
		audioFadeOut.fadeoutTime = fadeTime;
		audioFadeOut.fadeOutVolume = fadeOutVolume;
	}

	/// <summary>
	/// Attaches AudioFadeIn, which raises the volume toward desVolume; FadeInTerminalClip relies on
	/// this after starting its source at volume 0.
	/// </summary>
	public void FadeInAudio(GameObject go, float fadeTime = 1.0f, float desVolume = 1.0f) {
		if (go == null) {
			Debug.Log ("Trying to fade in a non-existing sound");
			return;
		}

		var audioFadeIn = go.AddComponent<AudioFadeIn>();
		audioFadeIn.fadeinTime = fadeTime;
		audioFadeIn.desiredVolume = desVolume;
	}
	
	/// <summary>
	/// Substring match on GameObject names. Objects made here are named "audio: " + clip name, so
	/// passing a clip name finds all of its live instances. FindObjectsOfType skips inactive
	/// objects.
	/// </summary>
	public List<AudioSource> FindAudioSourceOnScene(string goName) {
		AudioSource[] objs = FindObjectsOfType<AudioSource>();
		List<AudioSource> returnObjs = new List<AudioSource>();
		for (int i = 0; i < objs.Length; i++) {
		    AudioSource obj = objs[i];
            if(obj.gameObject.name.Contains(goName))
                returnObjs.Add(obj);
		}
        return returnObjs;
	}
	
	/// <summary>
	/// Uses the same name matching as FindAudioSourceOnScene. desVolume is the target in both
	/// modes: the end volume of a fade-out or the goal of a fade-in. Each call adds new fade
	/// components, so calling it twice on the same objects stacks them.
	/// </summary>
	public AudioSource[] FindObjectAndFade(string goName, float fadeTime = 1.0f, float desVolume = 1.0f, bool fadeOut = false, bool destroy = true) {
		AudioSource[] objs = FindObjectsOfType<AudioSource>(); 
		List<AudioSource> returnObjs = new List<AudioSource>();
		for (int i = 0; i < objs.Length; i++) {
		    AudioSource obj = objs[i];
            if(obj.gameObject.name.Contains(goName)) 
				returnObjs.Add(obj);
		}
		if (fadeOut) {
			for (int i = 0; i < returnObjs.Count; i++) {
			    AudioSource retObj = returnObjs[i];
                if (destroy) {
					AudioFadeOutAndDestroy audioFadeOut = retObj.gameObject.AddComponent<AudioFadeOutAndDestroy>();
					audioFadeOut.fadeOutVolume = desVolume;
					audioFadeOut.fadeoutTime = fadeTime;
				}
				else {
					AudioFadeOut audioFadeOut = retObj.gameObject.AddComponent<AudioFadeOut>();
					audioFadeOut.fadeOutVolume = desVolume;
					audioFadeOut.fadeoutTime = fadeTime;
				}
			}
		}
		else {
			for (int i = 0; i < returnObjs.Count; i++) {
			    AudioSource retObj = returnObjs[i];
                AudioFadeIn audioFadeIn = retObj.gameObject.AddComponent<AudioFadeIn>();
				audioFadeIn.desiredVolume = desVolume;
				audioFadeIn.fadeinTime = fadeTime;
			}
		}
		return returnObjs.ToArray();
	}
	
	// It just verifies if a clip has been played in the last x seconds.
	// The value of x is defined in "minimumDelay"
	public bool verifyMinimumDelay(UnityEngine.Object clip) {
		if (lastPlayTime.ContainsKey(clip)) {
			if (Time.realtimeSinceStartup - lastPlayTime[clip] > minimumDelay) {
				lastPlayTime[clip] = Time.realtimeSinceStartup;
				return true;
			}
			else {
				if (DebugAudioManager) {
					Debug.Log ("Audio duplication avoided on: " + clip.name);
				}
				return false;
			}
		}
		else {
			lastPlayTime.Add(clip, Time.realtimeSinceStartup);
			return true;
		}
	}

	/// <summary>
	/// The new object sits at the world origin with logarithmic rolloff; playOnAwake is off so that
	/// callers can route and configure the source before calling Play themselves.
	/// </summary>
	GameObject CreateAudioSourceGameObject(AudioClip clip, float volume = 1f) {
		var go = new GameObject();
		go.name = "audio: " + clip.name;
		var source = go.AddComponent<AudioSource> ();
		source.clip = clip;
		source.playOnAwake = false;
		source.rolloffMode = AudioRolloffMode.Logarithmic;
		source.volume = volume;
		return go;
	}

	/// <summary>
	/// The clone keeps all of the prefab's AudioSource settings, including its clip, group and
	/// priority; only the name gets the "audio: " prefix.
	/// </summary>
	GameObject CreateAudioSourceGameObject(GameObject prefab) {
		var go = Instantiate(prefab);
		go.name = "audio: " + prefab.name;
		return go;
	}

	/// <summary>
	/// Logs an error and returns a clip-less source on a new object named "missingAudio!", so
	/// callers can set properties or call Play on it without null checks.
	/// </summary>
	AudioSource ErrorProofEmptyAudioSource() {
		Debug.LogError("MISSING AUDIO CLIP!");
		var go = new GameObject();
		go.name = "missingAudio!";
		var source = go.AddComponent<AudioSource> ();
		return source;
	}

	/// <summary>
	/// These six methods only flip flags; UpdateMixers performs the actual ramp over the following
	/// frames.
	/// </summary>
	public void AudioFadeOutSubmasterChannel() {
		mixSubmasterFadeOut = true;
	}
	
	public void AudioFadeInSubmasterChannel() {
		mixSubmasterFadeOut = false;
	}

	public void AudioFadeOutBGFader() {
		mixBGFaderFadeOut = true;
	}

	public void AudioFadeIntBGFader() {
		mixBGFaderFadeOut = false;
	}
    
    public void AudioFadeOutInterfaceBG() {
        mixIntefaceBGFadeOut = true;
    }
    
    public void AudioFadeInInterfaceBG() {
        mixIntefaceBGFadeOut = false;
    }

	/// <summary>
	/// Always registers the source and returns true. When exactly AudioSourceCap sources are
	/// tracked, it fades out over 0.1 s the first tracked source that is not on the ambience group
	/// and whose priority value is numerically lower than the given one, then stops searching. The
	/// faded source stays tracked until Update finds its object destroyed, so the count does not
	/// drop right away.
	/// </summary>
	private bool ShouldPlay(AudioSource source,Vector3? position = null, int priority = 128) {
        if (AudioSourcePlaying.Count == AudioSourceCap) {
            for(int i = 0; i < AudioSourcePlaying.Count; i++) {
                var audioSource = AudioSourcePlaying[i];

                if(audioSource == null) {
                    continue;
                }
                if(audioSource.outputAudioMixerGroup != mixerAmbience && audioSource.priority < priority) {
                    FadeoutAndDestroy(audioSource.gameObject, 0.1f);
                    break;
                }
            }
        }
		AudioSourcePlaying.Add(source);
		return true;
	}

	/// <summary>
	/// Always 2D and by default bypasses effects; unlike PlayClip it also sets pitch. The object is
	/// scheduled for destruction 0.5 s after the clip length, and because the source is also
	/// tracked, Update may destroy it earlier once it stops.
	/// </summary>
	public AudioSource PlayTerminalClip(AudioClip clip, float volume = 0.2f, AudioMixerGroup channel = null, int priority = 128, bool bypassEffects = true, bool isLooped = false, float pitch = 1) {
		if (clip == null) {
			return ErrorProofEmptyAudioSource();
		}
		var go = new GameObject();
		go.name = "audio: " + clip.name;
		var source = go.AddComponent<AudioSource> ();
		source.clip = clip;
		source.playOnAwake = false;
		source.volume = volume;
		source.spatialBlend = 0;
		source.outputAudioMixerGroup = channel == null ? mixerMaster : channel;
		source.priority = priority;
		source.pitch = pitch;
		if (bypassEffects == true) {
			source.bypassEffects = true;
			source.bypassListenerEffects = true;
			source.bypassReverbZones = true;
		}
		if(ShouldPlay(source, null, 128)) {
		  source.Play();
        }
		Destroy (go, source.clip.length + 0.5f);
		return source;
	}

	/// <summary>
	/// Starts at volume 0 and relies on the attached AudioFadeIn to raise it to desVolume over
	/// fadeTime. When isLooped is true no timed destroy is scheduled, so a looped clip ends only
	/// when something stops or destroys it.
	/// </summary>
	public AudioSource FadeInTerminalClip(AudioClip clip, float desVolume = 0.2f, float fadeTime = 1.0f, AudioMixerGroup channel = null, int priority = 128, bool bypassEffects = false, bool isLooped = false) {
		if (clip == null) {
			return ErrorProofEmptyAudioSource();
		}
		var go = new GameObject();
		go.name = "audio: " + clip.name;
		var source = go.AddComponent<AudioSource> ();
		source.clip = clip;
		source.playOnAwake = false;
		source.volume = 0;
		source.spatialBlend = 0;
		source.outputAudioMixerGroup = channel == null ? mixerMaster : channel;
		source.priority = priority;
		source.loop = isLooped;
		if(ShouldPlay(source, null, 128)) {
		  FadeInAudio(source.gameObject, fadeTime, desVolume);
		  source.Play();
        }
        if (isLooped == false) {
		 Destroy (go, source.clip.length + 0.5f);
        }
		return source;
	}
	/// <summary>
	/// Works like PlayLoopedClip but forces a 2D source: the same "Mus" priority rule, ambience
	/// default group and Loops tracking.
	/// </summary>
	public AudioSource PlayLoopedTerminalClip(AudioClip clip, float volume = 1, AudioMixerGroup channel = null) {
		if (clip == null) {
			return ErrorProofEmptyAudioSource();
		}
		var go = new GameObject();
		go.name = "audio: " + clip.name;
		var source = go.AddComponent<AudioSource> ();
		source.clip = clip;
		source.playOnAwake = false;
		source.volume = volume;
		source.spatialBlend = 0;
		go.name = "audio: " + clip.name;
		source.loop = true;
		if(clip.name.Contains("Mus")) {
			source.priority = 1;
		}
		source.Play();
		
		if (channel == mixerInterfaceVoice || 
			channel == mixerInterfaceLoading || 
			channel == mixerInterfaceSFX) {
			source.bypassEffects = true;
			source.bypassListenerEffects = true;
			source.bypassReverbZones = true;
		}
		source.outputAudioMixerGroup = channel == null ? mixerAmbience : channel;
		Loops.Add(source);
		return source;
	}
    /// <summary>
    /// Real-time stamp of the last cursor sound that played; PlayCursorSound updates it and
    /// throttles against it.
    /// </summary>
    private float lastCursorSoundTime = 0;
		
	/// <summary>
	/// Plays at most one cursor sound per 0.05 s of real time: keystrokes at 1.00 and 1.03 produce
	/// one sound, and another at 1.06 produces a second. Each played keystroke also has a 1-in-20
	/// chance of a quiet newline sound. The dictionary indexer throws if Init has not filled the
	/// key.
	/// </summary>
	public void PlayCursorSound() {

        if(Time.realtimeSinceStartup < this.lastCursorSoundTime + 0.05f) {
            return;
        }
        this.lastCursorSoundTime = Time.realtimeSinceStartup;
        var clip = AudioClips["Sounds/Source/terminal_cursor"];
        var channel = mixerInterfaceSFX;
		PlayTerminalClip(clip, 0.2f, channel, 2, true, false);
		PlayNewLineSound(20, 0.1f);
	}

	public void PlayNewLineSound(int chance = 5, float volume = 0.5f) {
		// Unity's integer Random.Range excludes its maximum, so clipNumber is 1, 2 or 3, matching
		// the three newline keys.
		var clipNumber = UnityEngine.Random.Range(1,4);
		int randomChance = UnityEngine.Random.Range(0, chance);
		// Plays with probability 1/chance, e.g. 5 → 20%. A chance of 1 or less makes Range return
		// 0, so the sound always plays.
		if (randomChance < 1) {
			PlayTerminalClip(AudioClips["Sounds/Source/R_terminal_newline_"+clipNumber], volume, mixerInterfaceSFX, 2, true, false, 1);
		}
	}

	public void PlayEnterSound() {
		// The number is picked before queuing, so the lambda below captures a fixed value and
		// plays the newline variant chosen at this moment.
		var newLineNumber = UnityEngine.Random.Range(1,4);
		PlayTerminalClip(AudioClips["TERMINAL_ENTER"], 0.1f, mixerInterfaceSFX, 2, true, false, 1);
		// The enter key sound plays at once; the newline sound at volume 0.3 is handed to
		// DelayedInvokeMarshal rather than played directly.
		MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.Enqueue(() => {PlayTerminalClip(AudioClips["Sounds/Source/R_terminal_newline_"+newLineNumber], 0.3f, mixerInterfaceSFX, 2, true, false, 1);}, 0.1f, true);
	}

}

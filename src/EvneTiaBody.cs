/*
 * Drives one ragdoll body: it gathers limb colliders and rigidbodies, fades two shader highlight
 * values, and handles stun, kill, explode, head swap and hide/show. Setup fills the limb lists,
 * and Start then reads them to re-enable colliders and set interpolation. Each Update pushes the
 * current highlight intensities into the renderers' materials and then fades both down, so callers
 * must call the fade-in methods every frame to keep a highlight on. Kill can run at once or be
 * deferred to the next FixedUpdate, and it disables this component, which stops the per-frame
 * fading and stun-flag updates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EvneTiaBody : MonoBehaviour {
	public EvneTiaController controller;

	public EvneTiaBodyPart head;

	public Rigidbody hipsRigidbody;

	public EvneTiaAnimator animator;

	public BodyMeshCutter bodyMeshCutter;

	public Material EnemyMaterial;

	public Material EnemyMaterialDead;

	public Material CivilianMaterial;

	public GameObject stunImpactParticles;

	public bool beingKilled;

	public bool stunnedThisFrame;

	/// <summary>
	/// Holds what stunnedThisFrame was at the previous Update, which lets a stun set during one
	/// frame still be read after Update clears the current flag.
	/// </summary>
	private bool stunnedLastFrame;

	public bool HasEverBeenStunned;

	/// <summary>
	/// Range 0 to 1, driven by the fade methods and written to the _Focus shader value each Update.
	/// </summary>
	private float pickupEffectIntensity;

	private float hotswitchEffectIntensity;

	public float visibility;

	private float visibilityCurrent;

	private float visibilityDest;

	public bool VisibleOnMove;

	public GameObject SFXShatteringSound;

	public GameObject SFXStunningSound;

	[Header("CustomHeads")]
	public GameObject PumpkinHeadPrefab;

	public List<RendererWrapper> meshRenderers = new List<RendererWrapper>();

	public List<Collider> LimbColliders = new List<Collider>();

	public List<Rigidbody> LimbRigidbodies = new List<Rigidbody>();

	private int focusMaterialValueHandle;

	private int phaseMaterialValueHandle;

	private int hotswitchMaterialValueHandle;

	private ObjectSpawnEffect enemySpawnEffect;

	private MaterialSwitchEffectManager materialSwitchManager;

	private bool setupCorrect;

	/// <summary>
	/// Realtime timestamp before which Stun plays no sound again.
	/// </summary>
	private float stunSoundRest;

	private bool killOnNextFixedUpdate;

	protected List<Renderer> cachedRenderers;

	public bool StunnedLastFrame {
		get {
			return this.stunnedLastFrame;
		}
		set {
			this.stunnedLastFrame = value;
		}
	}

	public bool IsHotswitchOn
	{
		get
		{
			return this.hotswitchEffectIntensity > 0f;
		}
	}

	/// <summary>
	/// Skips Setup when it has already run, so the lists are not gathered twice.
	/// </summary>
	private void Awake()	{
		if (!this.setupCorrect) {
			this.Setup();
		}
	}

	public void Setup()	{
		BodyPart[] componentsInChildren = base.gameObject.GetComponentsInChildren<BodyPart>();
		for (int i = 0; i < componentsInChildren.Length; i++) {
			this.LimbColliders.AddRange(componentsInChildren[i].GetComponents<Collider>());
			this.LimbRigidbodies.AddRange(componentsInChildren[i].GetComponents<Rigidbody>());
			// Only the first body part whose name contains "Hips" is used, and only when no hips
			// rigidbody was assigned beforehand.
			if (this.hipsRigidbody == null && componentsInChildren[i].name.Contains("Hips")) {
				this.hipsRigidbody = componentsInChildren[i].GetComponent<Rigidbody>();
			}
		}
		this.setupCorrect = true;
	}

	private void Start()	{
		for (int i = 0; i < this.LimbColliders.Count; i++) {
			Collider collider = this.LimbColliders[i];
			if (collider != null) {
				collider.enabled = true;
			}
		}
		for (int j = 0; j < this.LimbRigidbodies.Count; j++) {
			Rigidbody rigidbody = this.LimbRigidbodies[j];
			// The interpolation mode is set twice, to None and then to Interpolate, so every limb
			// ends on Interpolate.
			rigidbody.interpolation = RigidbodyInterpolation.None;
			rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		}
		this.visibilityCurrent = -0f;
		this.visibilityDest = 1f;
		// A custom head takes over the head's collision role, so the original head collider is
		// switched off.
		if (this.head.CustomHead != null) {
			this.head.GetComponent<Collider>().enabled = false;
		}
		this.focusMaterialValueHandle = Shader.PropertyToID("_Focus");
		this.hotswitchMaterialValueHandle = Shader.PropertyToID("_HotswitchFocus");
		this.phaseMaterialValueHandle = Shader.PropertyToID("_Phase");
		this.enemySpawnEffect = base.GetComponent<ObjectSpawnEffect>();
		this.materialSwitchManager = base.GetComponent<MaterialSwitchEffectManager>();
	}

	public void AvailablePickupEffectFadeIn()
	{
		// The fade uses unscaled time, so slow motion does not slow it. Update also fades out at 2
		// per second, so calling this every frame nets 4 per second: from 0 it reaches the cap of
		// 1 after about 0.25 s of real time.
		this.pickupEffectIntensity += Time.unscaledDeltaTime * 6f;
		if (this.pickupEffectIntensity > 1f) {
			this.pickupEffectIntensity = 1f;
		}
	}

	public void AvailablePickupEffectFadeOut()
	{
		// Fades out three times slower than it fades in, for example from 1 to 0 in 0.5 s of real
		// time.
		this.pickupEffectIntensity -= Time.unscaledDeltaTime * 2f;
		if (this.pickupEffectIntensity < 0f) {
			this.pickupEffectIntensity = 0f;
		}
	}

	public void AvailableHotswitchEffectFadeIn()
	{
		this.hotswitchEffectIntensity += Time.unscaledDeltaTime * 6f;
		if (this.hotswitchEffectIntensity > 1f) {
			this.hotswitchEffectIntensity = 1f;
		}
	}

	public void AvailableHotswitchEffectFadeOut()
	{
		this.hotswitchEffectIntensity -= Time.unscaledDeltaTime * 2f;
		if (this.hotswitchEffectIntensity < 0f) {
			this.hotswitchEffectIntensity = 0f;
		}
	}

	private void Update()	{
		// While paused, the stun flags are not shifted and the intensities do not fade.
		if (OmniVRSubScene.Pause) {
			return;
		}
		// Moves this frame's stun result into the last-frame flag and clears the current flag for
		// the next round of Stun calls.
		this.stunnedLastFrame = this.stunnedThisFrame;
		this.stunnedThisFrame = false;
		for (int i = 0; i < this.meshRenderers.Count; i++) {
			RendererWrapper rendererWrapper = this.meshRenderers[i];
			if (!(rendererWrapper == null)) {
				// Materials get the effect values while any effect is active or a material switch
				// is running. Otherwise they are reset, so a highlight that has faded to 0 falls
				// back to the plain material.
				if (this.pickupEffectIntensity > 0f || this.hotswitchEffectIntensity > 0f || this.materialSwitchManager.IsSwitchingEffect) {
					rendererWrapper.material.SetFloat(this.focusMaterialValueHandle, this.pickupEffectIntensity);
					rendererWrapper.material.SetFloat(this.hotswitchMaterialValueHandle, this.hotswitchEffectIntensity);
				} else {
					rendererWrapper.material.Reset();
				}
			}
		}
		// Fading out every frame means a highlight stays up only while some caller keeps fading it
		// in.
		this.AvailablePickupEffectFadeOut();
		this.AvailableHotswitchEffectFadeOut();
	}

	public void SetMaterial(Material m)	{
		for (int i = 0; i < this.meshRenderers.Count; i++) {
			RendererWrapper rendererWrapper = this.meshRenderers[i];
			rendererWrapper.GetComponent<Renderer>().materials[0] = m;
			rendererWrapper.GetComponent<Renderer>().material = m;
		}
	}

	public void SetMaterialToDead()	{
		for (int i = 0; i < this.meshRenderers.Count; i++) {
			RendererWrapper rendererWrapper = this.meshRenderers[i];
		}
	}

	public void ResetVelocities()	{
		// Kinematic bodies are skipped because their velocity is not driven by the physics step.
		for (int i = 0; i < this.LimbRigidbodies.Count; i++) {
			Rigidbody rigidbody = this.LimbRigidbodies[i];
			if (!rigidbody.isKinematic) {
				rigidbody.velocity = Vector3.zero;
				rigidbody.angularVelocity = Vector3.zero;
			}
		}
	}

	public void RemoveAllColliders()	{
		for (int i = 0; i < this.LimbColliders.Count; i++) {
			Collider collider = this.LimbColliders[i];
			UnityEngine.Object.Destroy(collider);
		}
	}

	public void Explode(bool explodeRandomPart = true)	{
		// Kills the body first, then shatters the head.
		this.Kill(null, null);
		this.bodyMeshCutter.GetBodyPart(BodyMeshCutter.BodyPart.Head).RemoveBodyPart(BodyPartMeshCutter.CutMode.Shatter, true, true, 0f);
		this.bodyMeshCutter.ExplosionForce = 1f;
		if (explodeRandomPart) {
			List<BodyPartMeshCutter> list = this.bodyMeshCutter.bodyPartMeshCutters;
			for (int i = 0; i < list.Count; i++) {
				BodyPartMeshCutter bodyPartMeshCutter = list[i];
				// Each body part has roughly a 10% chance of the Shatter mode (random value above
				// 0.9) and otherwise gets the Spawn mode. The third argument is false for
				// civilians.
				bodyPartMeshCutter.RemoveBodyPart((!(UnityEngine.Random.value > 0.9f)) ? BodyPartMeshCutter.CutMode.Spawn : BodyPartMeshCutter.CutMode.Shatter, true, !this.controller.IsCivilian(), 0f);
			}
		}
		if (this.animator != null) {
			this.animator.Kill(0f);
		}
	}

	public void Stun(Vector3 direction)	{
		// Rate-limits the stun sound to once per 0.25 s of real time. A stun at t = 10.0 plays the
		// sound and sets the rest time to 10.25, so another stun at 10.1 stays silent.
		if (this.stunSoundRest < Time.realtimeSinceStartup) {
			MonoBehaviourSingleton<AudioManager>.Instance.PlaySound(this.SFXStunningSound, base.gameObject.transform.position, 0f, AudioFlag.SlowMo, false);
			this.stunSoundRest = Time.realtimeSinceStartup + 0.25f;
		}
		this.stunnedThisFrame = true;
		this.HasEverBeenStunned = true;
		if (this.controller != null) {
			this.controller.Stun(direction);
		}
		// Clears the pickup highlight on every material at once instead of waiting for the fade.
		for (int i = 0; i < this.meshRenderers.Count; i++) {
			RendererWrapper rendererWrapper = this.meshRenderers[i];
			if (!(rendererWrapper == null)) {
				for (int j = 0; j < rendererWrapper.materials.Length; j++) {
					MaterialWrapper materialWrapper = rendererWrapper.materials[j];
					materialWrapper.SetFloat("_Focus", 0f);
				}
			}
		}
		this.AvailablePickupEffectFadeOut();
	}

	public void KillOnNextFixedUpdate()
	{
		// Only sets a flag; the kill runs in the next FixedUpdate, in step with physics.
		this.killOnNextFixedUpdate = true;
	}

	public void FixedUpdate()
	{
		if (this.killOnNextFixedUpdate) {
			// The flag is cleared before the kill so the kill happens once.
			this.killOnNextFixedUpdate = false;
			if (this.head != null) {
				this.head.BodyPartMeshCutter.RemoveBodyPart(BodyPartMeshCutter.CutMode.Shatter, true, true, 0f);
			}
			this.Kill(null, null);
		}
	}

	public void Kill(Collider col = null, Bullet bullet = null)	{
		this.beingKilled = true;
		EnemyPhysicsSystem.AddComponent(this);
		// Achievement progress is counted only for bullets with no owner that kill a controller
		// that is still alive. The weapon type is matched exactly, so subclasses of these guns are
		// not counted.
		if (bullet != null && bullet.owner == null && !this.controller.IsDead) {
			if (bullet.Weapon.GetType() == typeof(UziGun)) {
				AchievementsSystem.IncrementAchievementProgress(AchievementId.BulletHell, 1, null);
				AchievementsSystem.IncrementAchievementProgress(AchievementId.NiceCombo, 1, bullet);
			} else if (bullet.Weapon.GetType() == typeof(PistolGun)) {
				AchievementsSystem.IncrementAchievementProgress(AchievementId.TriggerHappy, 1, null);
				AchievementsSystem.IncrementAchievementProgress(AchievementId.ItsHighNoon, 1, bullet);
			} else if (bullet.Weapon.GetType() == typeof(ShotGun)) {
				AchievementsSystem.IncrementAchievementProgress(AchievementId.BloodyMess, 1, null);
			}
			AchievementsSystem.UnlockTriggerAchievement(AchievementId.TooCoolToLook, this);
		}
		// Reparents the dead body under the AI folder.
		base.transform.parent = Folders.AI;
		for (int i = 0; i < this.meshRenderers.Count; i++) {
			RendererWrapper rendererWrapper = this.meshRenderers[i];
			if (!(rendererWrapper == null)) {
				for (int j = 0; j < rendererWrapper.materials.Length; j++) {
					MaterialWrapper materialWrapper = rendererWrapper.materials[j];
					materialWrapper.SetFloat("_Focus", 0f);
					materialWrapper.SetFloat("_HotswitchFocus", 0f);
				}
			}
		}
		this.AvailablePickupEffectFadeOut();
		// Guards against killing the controller twice when it is already dead.
		if (!this.controller.IsDead) {
			this.controller.Kill(bullet);
		}
		if (this.SFXShatteringSound != null) {
			MonoBehaviourSingleton<AudioManager>.Instance.PlaySound(this.SFXShatteringSound, base.transform.position, 0f, AudioFlag.WorldPass, false);
		}
		// Disabling the component stops Update, so stun flags and fade values stay as they are
		// from here on.
		base.enabled = false;
	}

	public void ReplaceHead(GameObject headPrefab)	{
		GameObject headObject = UnityEngine.Object.Instantiate<GameObject>(headPrefab);
		headObject.transform.SetParent(this.head.transform);
		headObject.transform.localPosition = Vector3.zero;
		headObject.transform.localRotation = Quaternion.identity;
		// The prefab must carry a CustomEnemyHead component. Its renderer is added to
		// meshRenderers so highlight and stun updates reach the new head too.
		CustomEnemyHead customHead = headObject.GetComponent<CustomEnemyHead>();
		this.head.CustomHead = customHead;
		this.head.GetComponent<Collider>().enabled = false;
		this.head.BodyPartMeshCutter.CustomEnemyHead = customHead;
		customHead.Head = this.head;
		this.meshRenderers.Add(customHead.Renderer);
	}

	public void Hide()
	{
		// Only renderers that were enabled are turned off and remembered, so Show restores them
		// without re-enabling ones that were already off.
		Renderer[] componentsInChildren = base.GetComponentsInChildren<Renderer>();
		this.cachedRenderers = new List<Renderer>();
		for (int i = 0; i < componentsInChildren.Length; i++) {
			if (componentsInChildren[i].enabled) {
				componentsInChildren[i].enabled = false;
				this.cachedRenderers.Add(componentsInChildren[i]);
			}
		}
	}

	public void Show()
	{
		// Does nothing unless Hide ran first. The cache is then dropped so a second Show does
		// nothing.
		if (this.cachedRenderers != null) {
			for (int i = 0; i < this.cachedRenderers.Count; i++) {
				this.cachedRenderers[i].enabled = true;
			}
		}
		this.cachedRenderers = null;
	}
}

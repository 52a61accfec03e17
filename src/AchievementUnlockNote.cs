/*
 * Spawns a floating achievement note in front of the player's head and drifts it downward while it
 * spins. Awake makes sure a decal controller exists, Start places the note, and Update moves it
 * each frame unless it is picked up. Dropping the note resumes the drift and adds a push that
 * fades out over the next frames.
 */
using UnityEngine;


public class AchievementUnlockNote : MonoBehaviour
{

	[SerializeField]
	public ShaderDecalController decalController;
	public AchievementId id;
	private float vy;
	private float current_vy;
	private float current_vx;
	private float current_vz;
	private float extra_spin;
	private Vector3 extra_force = Vector3.zero;

	private Vector3 newPosition;

	private bool isPickedUp;

	public float MaxForceValue = 1;

	private void Awake()
	{
		// Uses the assigned controller first, then one already on the object, and adds a new one
		// only if neither exists.
		if (decalController == null)
		{
			decalController = gameObject.GetComponent<ShaderDecalController>();
			if(decalController == null)
			{
				decalController = gameObject.AddComponent<ShaderDecalController>();
			}
		}
	}

	public void SetNotificationTexture(Texture2D albedoTex, Texture2D metallnessTex = null, Texture2D inMaskTex = null)
	{
		decalController.setCurrentTextures(albedoTex, metallnessTex, inMaskTex);
	}

	// Use this for initialization
	public void Start()
	{

		Vector3 headPosition = VrTrackingSystem.Avatar.transform.position;
		headPosition = VrTrackingSystem.Avatar.Head.position;
		// The note starts 0.3 above the head and 0.5 ahead of it, turned so its forward axis
		// points back toward the head.
		headPosition.y += 0.3f;
		headPosition += VrTrackingSystem.Avatar.Head.forward * 0.5f;
		transform.position = (headPosition);

		transform.rotation = Quaternion.LookRotation(-VrTrackingSystem.Avatar.Head.forward);


	}

	private void setExtraForce(Vector3 newExtraForce)
	{
		extra_force = newExtraForce;
		// Clamps each axis on its own: with MaxForceValue 1, a force of (3, -0.5, 0) becomes (1,
		// -0.5, 0).
		extra_force = new Vector3(Mathf.Clamp(extra_force.x, -MaxForceValue, MaxForceValue),
		Mathf.Clamp(extra_force.y, -MaxForceValue, MaxForceValue),
		Mathf.Clamp(extra_force.z, -MaxForceValue, MaxForceValue));
	}

	// Update is called once per frame
	public void Update()
	{
		if (isPickedUp)
		{
			return;
		}
		vy = 0.5f;

		// Spin grows with the height above the head and with any leftover push from a drop.
		extra_spin = (transform.position.y - VrTrackingSystem.Avatar.Head.position.y) * 1f + 5f * extra_force.magnitude;

		// Sinking speed swings between 0.2 and 0.8 units per second, and it is subtracted from y
		// below.
		current_vy = vy + 0.3f * Mathf.Sin(2f * Time.unscaledTime);
		current_vx = Mathf.Sin(Time.unscaledTime) * 0.1f;
		current_vz = Mathf.Cos(Time.unscaledTime) * 0.1f;

		newPosition = transform.position;
		newPosition.y -= current_vy * Time.unscaledDeltaTime;
		newPosition.x += current_vx * Time.unscaledDeltaTime;
		newPosition.z += current_vz * Time.unscaledDeltaTime;
		// The push is added per frame, not scaled by delta time, and shrinks by 0.8 each frame, so
		// after 10 frames about 0.11 of it is left.
		newPosition += extra_force;
		extra_force *= 0.8f;
		transform.Rotate(current_vx + extra_spin, current_vy + extra_spin, current_vz + extra_spin);

		transform.position = newPosition;

		// Pressing K hands the note to AchievementsSystem for disposal.
		if (Input.GetKeyDown(KeyCode.K))
		{
			AchievementsSystem.DisposeNote(this);
		}
	}

	public void OnDestroy()
	{
		Debug.Log("Destroyed note: " + id);
	}

	public void OnPickupMessage()
	{
		isPickedUp = true;
	}

	public void OnDropMessage(Vector3 force)
	{
		isPickedUp = false;
		setExtraForce(force);
	}
}

/*
 * Base class for a VR hand controller. Subclasses supply grip, trigger and button input, while
 * this class handles bullet contact, sphere-cast aiming and which hand mesh is shown. Init picks
 * crystal or real hands from the current scene state, then sets up the rigidbody if one is
 * present. Whenever the set of active hand meshes changes, every FogOverrider in the scene is told
 * to reset its material list.
 */
using UnityEngine;

public abstract class TouchController : MonoBehaviour {

	public Transform SphereCastStart;
	public Transform SphereCastDirection;
	public Transform PistolSnap, PhoneSnap, modelsAnchor;

	public Transform Geometry, GeometryRL;
	public Transform inHandAttachementSocket;
	public Transform objectSnap;

	public Transform shockwaveStart, shockwaveEnd;
	public MaterialSwitcher MaterialSwitcher;
	private Rigidbody Rigidbody;
	[SerializeField] protected VrHandController handControl;
    public bool updatePosition = true;
	public ControllerPhysics physics;

	public bool button0Pressed, button1Pressed, button2Pressed;
	public bool button0Released, button1Released, button2Released;
	
	public abstract float GetGrip();

	public abstract float GetTrigger();

	public abstract bool GetButton(int buttonId);

	public void MarkBulletHit()
	{
		// Forwards the hit to the hand controller, which decides how a hit is applied.
		handControl.ApplyHit();
	}

    // Use this for initialization
    public void Init() {
		ToggleHandsAppearanceBasedOnScene();

		// The rigidbody step is optional: without a rigidbody only the appearance is set.
		if (Rigidbody == null) { return; }

		Rigidbody.isKinematic = false;
		// Removes Unity's default cap on angular velocity so the body can spin as fast as it is
		// driven.
		Rigidbody.maxAngularVelocity = float.MaxValue;
		
	}

	void OnTriggerEnter(Collider col)
	{
		// Bullets are only deflected by an empty hand that is not overused; a hand holding a
		// pickup ignores them here.
		if (col != null && !handControl.isOverused && handControl.CurrentPickup == null)
		{
			Bullet bulletScript = col.gameObject.GetComponent<Bullet>();
			if (bulletScript != null)
			{
				MarkBulletHit();
				// The shatter direction is the bullet velocity turned -90 degrees around world up,
				// so a bullet moving along +z shatters toward -x.
				bulletScript.Shatter(Quaternion.AngleAxis(-90, Vector3.up) * bulletScript.BulletRigidbody.velocity, true);
			}
		}
	}

	public Vector3 GetSphereCastDirection()
	{
		// Unit vector from SphereCastStart toward the SphereCastDirection marker.
		return (SphereCastDirection.position - SphereCastStart.position).normalized;
	}

	public virtual void SetHandVisibility(bool visible)
	{
		// Toggles the parent of Geometry rather than Geometry itself.
		Geometry.transform.parent.gameObject.SetActive(visible);
	}

	public void SwitchCrystalHandsToDeffered()
	{
		Renderer[] handsRenderers = Geometry.GetComponentsInChildren<Renderer>();
		foreach (Renderer renderer in handsRenderers)
		{
			// Replaces the material on every renderer under the crystal geometry with the hand
			// controller's HackerCrystal material.
			renderer.material = handControl.HackerCrystal;
		}
	}

    public virtual void ToggleHandsAppearanceBasedOnScene()
    {
        // Real hands are used in the hacker room until the flow reaches HackerGameFinished7; every
        // other state shows crystal hands.
        if (MonoBehaviourSingleton<OmniVRMainScene>.Instance.PlayerState == OmniVRMainScene.PlayerStateEnum.HackerRoom && HackerRoomVRFlowControl.CurrentFlow != HackerFlows.HackerGameFinished7)
        {
           ToggleRealHands();            
        }       
       else
        {
            ToggleCrystalHands();
        }

        RefreshFogOverriders();
    }

    public virtual void ToggleRealHands()
    {
        Geometry.gameObject.SetActive(false);
        GeometryRL.gameObject.SetActive(true);

        RefreshFogOverriders();
    }
    public virtual void ToggleCrystalHands()
    {
        Geometry.gameObject.SetActive(true);
        GeometryRL.gameObject.SetActive(false);

        RefreshFogOverriders();
    }

    void RefreshFogOverriders()
    {
        // This searches the whole scene, so its cost grows with the number of FogOverrider
        // instances.
        FogOverrider[] fogOverriders = GameObject.FindObjectsOfType<FogOverrider>();
        foreach (FogOverrider fogOverrider in fogOverriders)
        {
            fogOverrider.ResetMaterialList();
        }
    }

    protected virtual void LateUpdate()
	{
		if (Rigidbody == null || !updatePosition)
		{
			return;
		}
	}
}

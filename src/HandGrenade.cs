/*
 * A Gun that throws itself instead of firing, armed and with the attack sound played at the
 * player. The fuse countdown comes from throwawayModel, and picking it up copies the pickup's
 * explosive state and timer.
 */
using UnityEngine;

public class HandGrenade : Gun
{
    private bool throwArmed;

	protected override void Start ()
	{
		ammoCount = 1;
		gameObject.GetComponent< Explosive >().countdown= throwawayModel.GetComponent<Explosive>().countdown;
	}

	/// <summary>
	/// An empty override, so none of the base Gun's per-frame logic runs for a grenade.
	/// </summary>
	protected override void Update()
	{
	}
	
	protected override void Fire(Ray ray, LayerMask mask, Gun weapon = null)
	{
        ThrowArmed();

		MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(SFXAttack, GameObject.FindWithTag("Player").transform.position, 1, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxEnvironment, 128, false, false, true, true);
	}

    public void ThrowArmed()
    {
        throwArmed = true;
        Throw();
    }

    public override void Pickup(GunPickup pickup, bool silent = false)
    {
        if(pickup != null)
        {
            GetComponent<Explosive>().state = pickup.GetComponent<Explosive>().state;
            GetComponent<Explosive>().timer = pickup.GetComponent<Explosive>().timer;
        }
        base.Pickup(pickup, silent);
    }

}

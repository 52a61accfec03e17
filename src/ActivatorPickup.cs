/*
 * A pickup that acts as a trigger. Picking it up sends OnActivate to Receiver, or to its own
 * object when none is set, and enemies cannot take it.
 */
using UnityEngine;

public class ActivatorPickup : GunPickup
{
	public void Awake()
	{
		this.unpickableByEnemy = true;
	}

	public override void Start()
	{
	}

	public override void Update()
	{
	}

	public override bool Pickup()
	{
		if (this.Receiver != null)
		{
			this.Receiver.SendMessage("OnActivate", base.gameObject);
		}
		else
		{
			base.gameObject.SendMessage("OnActivate");
		}
		return true;
	}

	public GameObject Receiver;
}

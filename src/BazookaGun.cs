/*
 * A gun that starts with one round and replaces the base Start and Update.
 */
using UnityEngine;

public class BazookaGun : Gun
{
	protected override void Start()
	{
		this.ammoCount = 1;
	}

	protected override void Update()
	{
	}
}

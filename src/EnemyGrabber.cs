using UnityEngine;

public class EnemyGrabber : Pickup
{
	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{

	}
	public override void OnPickup(TouchController controller)
	{
		base.OnPickup(controller);
		// Marks the enemy as held once the base pickup handling has run.
		IsPickedUp = true;
	}
}

/*
 * On each enable, slides the object from its starting local position by deltaPosition over time
 * seconds, using an ObjectMover it adds once.
 */
using UnityEngine;

public class WallImpactParticlesScript : MonoBehaviour
{
	private void Start()
	{
	}

	private void OnEnable()
	{
		// The origin is recorded only on the first enable, so later enables restart from the same
		// place rather than from where the last move ended.
		if (this.om == null)
		{
			this.originalPosition = base.gameObject.transform.localPosition;
			this.om = base.gameObject.AddComponent<ObjectMover>();
		}
		this.om.MoveTo(this.originalPosition, this.originalPosition + this.deltaPosition, this.time);
	}

	private void Update()
	{
	}

	private Vector3 originalPosition;

	public Vector3 deltaPosition;

	public float time;

	private ObjectMover om;
}

/*
 * Marks a position and facing for AI camping and keeps the point registered with the AIEnvironment
 * singleton. Registration is tried on enable and retried in Update while the point is unregistered
 * and the singleton exists, which covers points enabled before AIEnvironment. OnDisable
 * unregisters only after a registration, and each registration resets Checked to false.
 */
using UnityEngine;
using UnityEngine.AI;

public class EvneTiaCampingPoint : MonoBehaviour
{
	public Vector3 Position
	{
		get { return transform.position; }
	}

	public Vector3 Direction
	{
		get { return transform.forward; }
	}

	public Transform BodyFocus
	{
		get
		{
			return bodyFocus.transform;
		}
	}

	public bool Checked { get; set; }

	[ShowInDebug]
	public GameObject bodyFocus;

	private void OnEnable()
	{
		if (MonoBehaviourSingleton<AIEnvironment>.Instance != null)
		{
			Register();
		}
	}

	private void OnDisable()
	{
		if (MonoBehaviourSingleton<AIEnvironment>.Instance != null && registered)
		{
			MonoBehaviourSingleton<AIEnvironment>.Instance.UnregisterCampingPoint(this);
		}
	}

	private void Update()
	{
		if (MonoBehaviourSingleton<AIEnvironment>.Instance != null)
		{
			if (!registered)
			{
				Register();
			}
		}
	}

	/// <summary>
	/// Guards both the Update retry and the unregister in OnDisable.
	/// </summary>
	private bool registered = false;

	protected void Register()
	{
		MonoBehaviourSingleton<AIEnvironment>.Instance.RegisterCampingPoint(this);
		Checked = false;
		registered = true;
	}

	/// <summary>
	/// Editor view: an icon on a post half a unit up, and a yellow arrow outline on the ground that
	/// points along the transform's forward.
	/// </summary>
	void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position + Vector3.up * 0.5f, "Camping.png", allowScaling: true);

		Gizmos.color = Color.yellow;

		Gizmos.DrawLine(transform.position+(Vector3.up*0.5f),transform.position);

		Gizmos.DrawLine(transform.position + transform.right * 0.25f + transform.forward * -0.5f, transform.position + transform.right * 0.25f);
		Gizmos.DrawLine(transform.position + transform.right * -0.25f + transform.forward * -0.5f, transform.position + transform.right * -0.25f);
		Gizmos.DrawLine(transform.position + transform.right * 0.25f + transform.forward * -0.5f, transform.position + transform.right * -0.25f + transform.forward * -0.5f);

		Gizmos.DrawLine(transform.position + transform.right * 0.25f, transform.position + transform.right * 0.5f);
		Gizmos.DrawLine(transform.position + transform.right * -0.25f, transform.position + transform.right * -0.5f);

		Gizmos.DrawLine(transform.position + transform.right * 0.5f, transform.position + transform.forward*0.5f);
		Gizmos.DrawLine(transform.position + transform.right * -0.5f, transform.position + transform.forward*0.5f);

	}
}

/*
 * Ties two objects into a pair for an OffMeshLink. The A side sets the link's endpoints to itself
 * and its partner, and removing either object removes the other.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

[ExecuteInEditMode]
public class OffMeshLinkHelper : MonoBehaviour
{
	private void Start()
	{
		this.offMeshLink = base.GetComponent<OffMeshLink>();
		// The B side writes itself into its partner's link, so link must already point at the A
		// object.
		if (!this.isA)
		{
			this.link.GetComponent<OffMeshLinkHelper>().link = base.gameObject;
		}
	}

	private void OnEnable()
	{
	}

	private void OnDestroy()
	{
		// The flag keeps the partner's own OnDestroy from destroying this object back.
		// ExecuteInEditMode lets this run in the editor, where DestroyImmediate is required.
		this.destroyed = true;
		if (this.link != null && !this.link.GetComponent<OffMeshLinkHelper>().destroyed)
		{
			UnityEngine.Object.DestroyImmediate(this.link);
		}
	}

	/// <summary>
	/// offMeshLink is fetched in Start, so on the A side Setup must come after Start.
	/// </summary>
	public void Setup(GameObject link)
	{
		this.link = link;
		if (this.isA)
		{
			this.offMeshLink.startTransform = base.transform;
			this.offMeshLink.endTransform = link.transform;
		}
	}

	private OffMeshLink offMeshLink;

	public bool isA;

	public GameObject link;

	[NonSerialized]
	public bool destroyed;
}

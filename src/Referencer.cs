/*
 * Holds child renderers, rigidbodies and animators assigned in the inspector and collects their
 * materials into lists. getRenderers first calls the virtual updateRenderers, which does nothing
 * here and can be overridden to refresh childrenRenderers.
 */
using UnityEngine;
using System.Collections.Generic;

public class Referencer : MonoBehaviour 
{
	public Renderer[] childrenRenderers;
	public Rigidbody[] childrenRigidbodies;
	public Animator[] childrenAnimators;



	public Renderer[] getRenderers()
	{
		updateRenderers(); 
		return childrenRenderers;
	}
	
	public Rigidbody[] getRigidBodies()
	{
		return childrenRigidbodies;
	}
	
	public Animator[] getAnimators()
	{
		return childrenAnimators;
	}
	
	public List<Material> GetMaterials()
	{
		List<Material> list = new List<Material>();

		foreach (Renderer rend in getRenderers())
		{
			if (rend != null && rend.materials != null)
			{
				// Renderer.materials returns per-renderer material instances, so the list holds
				// those instances, not the shared assets.
				list.AddRange(rend.materials);
			}
		}
		
		return list;
	}
	
	public virtual void updateRenderers()
	{
	}
	
	public static List<Material> GetMaterials(Renderer[] renderers)
	{
		List<Material> list = new List<Material>();
		foreach (Renderer rend in renderers)
		{
			list.AddRange(rend.materials);
		}
		
		return list;
	}
}

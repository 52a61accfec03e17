/*
 * Scene singleton holding the Transforms that serve as containers for particles, bullets, trails,
 * decals, pickups, audio, debris and AI objects. Each static property reads the matching
 * serialized field from the MonoBehaviourSingleton instance, and returns null when no instance
 * exists, so callers get null rather than an exception if no Folders object is loaded.
 */
using UnityEngine;

public class Folders : MonoBehaviourSingleton<Folders>
{
	
	[SerializeField]
	public Transform ParticlesFolder;
	[SerializeField]
	public Transform BulletsFolder;
	[SerializeField]
	public Transform TrailsFolder;
	[SerializeField]
	public Transform DecalsFolder;
	[SerializeField]
	public Transform PickupsFolder;
	[SerializeField]
	public Transform AudioFolder;
	[SerializeField]
	public Transform DebrisFolder;
	[SerializeField]
	public Transform AIFolder;
	
	
	/// <summary>
	/// The instance check covers only a missing singleton; a field left unassigned in the inspector
	/// still comes back as null.
	/// </summary>
	public static Transform  Particles{
		get {
			if (MonoBehaviourSingleton<Folders>.Instance != null)
				return Folders.Instance.ParticlesFolder;
			return null;
		}
	}
	
	public static Transform  Bullets{
		get {
			if (MonoBehaviourSingleton<Folders>.Instance != null)			
				return Folders.Instance.BulletsFolder;
			return null;
		}
	}
	
	public static Transform  Trails{
		get {
			if (MonoBehaviourSingleton<Folders>.Instance != null)
				return Folders.Instance.TrailsFolder;
			return null;
		}
	}
	
	public static Transform Decals{
		get {
			if (MonoBehaviourSingleton<Folders>.Instance != null)
				return Folders.Instance.DecalsFolder;
			return null;
		}
	}
	
	public static Transform Pickups{
		get {
			if (MonoBehaviourSingleton<Folders>.Instance != null)
				return Folders.Instance.PickupsFolder;
			return null;
		}
	}
	public static Transform Audio{
		get {
			if (MonoBehaviourSingleton<Folders>.Instance != null)
				return Folders.Instance.AudioFolder;
			return null;
		}
	}
	public static Transform Debris{
		get {
			if (MonoBehaviourSingleton<Folders>.Instance != null)
				return Folders.Instance.DebrisFolder;
			return null;
		}
	}
	
	public static Transform AI{
		get {
			if (MonoBehaviourSingleton<Folders>.Instance != null)
				return Folders.Instance.AIFolder;
			return null;
		}
	}
	
}

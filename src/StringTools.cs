/*
 * Trims a fixed 11-character tail from material names.
 */
using UnityEngine;

public class StringTools : MonoBehaviour
{
	public static string PrepareMaterialName(string materialName)
	{
		// Names shorter than 11 characters make Remove throw.
		return materialName.Remove(materialName.Length - 11, 11);
	}
}

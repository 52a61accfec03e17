/*
 * Waits for the end of the first frame and then does nothing more.
 */
using System.Collections;
using UnityEngine;

public class VRDisableMirroring : MonoBehaviour
{
	IEnumerator Start()
	{
		yield return new WaitForEndOfFrame();
	}
}

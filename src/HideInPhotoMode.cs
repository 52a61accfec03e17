/*
 * Keeps its GameObject active only while MainDebug.hideUI is false, checked at Start and every
 * frame.
 */
using UnityEngine;

public class HideInPhotoMode : MonoBehaviour
{
	void Start ()
	{
        gameObject.SetActive(!MainDebug.hideUI);
	}
	
	void Update ()
	{
		// Deactivating the object stops Update, so this cannot turn it back on.
		gameObject.SetActive(!MainDebug.hideUI);
	}

    void onActivate()
    {
        gameObject.SetActive(!MainDebug.hideUI);
    }
}

/*
 * Deactivates its GameObject once the global shader control reports disconnect mode. Deactivation
 * also stops Update, so the object stays hidden.
 */
using UnityEngine;

public class HideInDisconnect : MonoBehaviour
{
    GlobalShaderValueControl gsvc;

	void Start () {
	
	}

    void Awake()
    {
        gsvc = MonoBehaviourSingleton<GlobalShaderValueControl>.Instance;
    }
	
    void Update()
    {
        // If the singleton was missing in Awake, it is looked up again every frame until found.
        if (gsvc != null)
        {
            if (gsvc.GlobalIsDisconnect)
            {
                gameObject.SetActive(false);
            }
        }
        else { gsvc = MonoBehaviourSingleton<GlobalShaderValueControl>.Instance; }
    }
}

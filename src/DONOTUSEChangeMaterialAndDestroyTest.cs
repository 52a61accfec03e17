/*
 * Counts `time` down in unscaled seconds each frame. Once it drops below zero, it either
 * deactivates the object and resets its child particle systems, or destroys the object, depending
 * on dontDestroy.
 */
using UnityEngine;

public class DONOTUSEChangeMaterialAndDestroyTest : MonoBehaviour
{
    private float originalTime;
    private bool inited = false;
    public float time = 0.1f;

    public bool playSound = true;

    public bool dontDestroy = true;

    void Start()
    {
        Debug.Log("DO NOT USE THIS");
    }

    void OnEnable()
    {
        // While inited is false, enabling the component saves the current time as originalTime;
        // otherwise it restores time from that saved value.
        if (!inited)
        {
            originalTime = time;
        }
        else
        {
            time = originalTime;
        }
    }

    void Update ()
    {
        // Unscaled delta keeps the countdown at real-time speed even when Time.timeScale changes.
        time -= Time.unscaledDeltaTime;
        if (0 > time)
        {
            if (dontDestroy)
            {
                StartDeactivation();
            }
            else
            {
                Destroy(this.gameObject);
            }
        }
    }

    public void StartDeactivation()
    {
        // OnDeactivate is reached through Invoke by its name string, so renaming that method
        // breaks this call.
        this.Invoke("OnDeactivate", 0);
    }
    
    void OnDeactivate()
    {
        this.gameObject.SetActive(false);
        foreach (Transform child in transform)
            if (child.GetComponent<ParticleSystem>() != null)
            {
                child.GetComponent<ParticleSystem>().Stop();
                child.GetComponent<ParticleSystem>().time = 0;
                child.GetComponent<ParticleSystem>().Clear(true);
                (child.GetComponent<ParticleSystem>()).GetComponent<Renderer>().enabled = false;
            }
        // Only this component is destroyed; the deactivated GameObject and its children remain.
        Destroy(this);
    }
}

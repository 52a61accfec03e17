/*
 * Waits a randomized time, then swaps every child renderer to the shared glitch material,
 * optionally plays a pop sound and shrinks the object to nothing. At the end it destroys the
 * object, or deactivates it and resets its child particle systems. The pop starts when either the
 * scaled timer passes timeToPop or the unscaled timer passes realTimeToPop. OnEnable restores the
 * first-seen timings on each re-enable, so the random extras do not pile up.
 */
using System;
using UnityEngine;

public class ChangeMaterialAndPop : MonoBehaviour {

    public float realTimeToPop = 1f;
    public float timeToPop = 0.2f;

    public bool destroy = true;

    private float originalRealTimeToPop;
    private float originalTimeToPop;
    private bool inited;
    public GameObject popSound;
    public bool playSound = true;
    private float time;
    private float unscaledTime;
    private float scale = 1f;
    private float poppingTime;
    private bool isPopping;
    private float poppingDuration;

    // Use this for initialization
    void Start ()
    {
        // Start runs after the first OnEnable, so this extra of up to one fifth is added once, on
        // top of that jitter. Re-enables restore the value saved before it; for example, 1 becomes
        // 1 + r, then gains up to a further (1 + r) / 5.
        realTimeToPop += UnityEngine.Random.Range(0f, realTimeToPop / 5);
    }
    
    void OnEnable()
    {
        if (!inited)
        {
            originalTimeToPop = timeToPop;
            originalRealTimeToPop = realTimeToPop;
            inited = true;
        }
        else
        {
            timeToPop = originalTimeToPop;
            realTimeToPop = originalRealTimeToPop;   
        }
        
        gameObject.isStatic = false;
        isPopping = false;
        poppingDuration = 0.04f;

        time = 0f;
        unscaledTime = 0f;
        scale = 1f;
        // Adds 0 to 1 s to each threshold on every enable, starting from the restored originals.
        timeToPop += UnityEngine.Random.Range(0f, 1f);
        realTimeToPop += UnityEngine.Random.Range(0f, 1f);
    }

    void Update()
    {
        time += Time.deltaTime;
        unscaledTime += Time.unscaledDeltaTime;
        if ((time > timeToPop || unscaledTime > realTimeToPop) && isPopping == false)
        {
            isPopping = true;
            var children = gameObject.GetComponentsInChildren<Renderer>();
            foreach(var c in children)
            {
                c.material = MonoBehaviourSingleton<StaticParticles>.Instance.GlitchDisappearMaterial;
            }
            gameObject.isStatic = true;
            
            if (playSound){
                if (popSound != null){
                    popSound.GetComponent<AudioSource>().outputAudioMixerGroup = MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxUnscaledEnvironment;
                    MonoBehaviourSingleton<AudioManager>.Instance.PlaySound(popSound, gameObject.transform.position, 0);
                }
            }
        }
        else if (isPopping)
        {
            // The scale shrinks by 10 units per scaled second, so from 1 it reaches 0 in about 0.1
            // s.
            scale -= 10f * Time.deltaTime;
            transform.localScale = new Vector3(scale, scale, scale);
            if (scale < 0f || time > realTimeToPop + poppingDuration)
            {
                transform.localScale = new Vector3(0f, 0f, 0f);
                if (destroy)
                {
                    Destroy(gameObject);
                }
                else
                {
                    StartDeactivation();
                }
            }
        }
    }

    public void StartDeactivation()
    {
        // A zero-delay Invoke runs OnDeactivate on a later frame rather than immediately.
        Invoke("OnDeactivate", 0);
    }

    private void OnDeactivate()
    {
        gameObject.SetActive(false);
        foreach (Transform child in transform)
		{
			if (child.GetComponent<ParticleSystem>() != null)
			{
				child.GetComponent<ParticleSystem>().Stop();
				child.GetComponent<ParticleSystem>().time = 0f;
				child.GetComponent<ParticleSystem>().Clear(true);
                child.GetComponent<ParticleSystem>().GetComponent<Renderer>().enabled = false;
			}
		}
    }
}

/*
 * Pooled effect that waits until its particle systems have finished, or a fixed lifetime has run
 * out, and until its lights' animations have ended. Once both are done it returns to PoolerScript,
 * or destroys itself if no pooler exists. OnPoolExit resets the state for each reuse.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticlesControler : MonoBehaviour, IPoolable{

    public List<ParticleSystem> Particles = new List<ParticleSystem>();
    public List<SimpleXulmAnimateLight> Lights = new List<SimpleXulmAnimateLight>();

    public float LifeTime;
    public bool CustomLifeTime;

    private float elapsedTime;

    private bool particlesDone;
    private bool lightsDone;

    public void Awake()
    { 
        for(int i = 0; i< Lights.Count; i++)
        {
            var l = Lights[i];
            // Each light calls back here when its animation ends. This is assigned once, in Awake,
            // and the assignment carries over across pool reuses.
            l.OnAnimEnd = OnLightAnimEnd;
        }
    }
	
	public void Update () {
        if (!particlesDone)
        {
            if (CustomLifeTime)
            {
                // With CustomLifeTime set, the particles are done after LifeTime seconds of
                // Update. For example, LifeTime 2 at 0.5 s per frame ends on the fourth frame.
                elapsedTime += Time.deltaTime;
                if (elapsedTime >= LifeTime)
                {
                    particlesDone = true;
                }
            }
            else
            {
                // check if all particles are done
                if (CheckParticles())
                {
                    particlesDone = true;
                }
            }
        }

        if (IsReady())
        {
            if (PoolerScript.Instance != null)
                PoolerScript.Instance.PoolObject(gameObject);
            else
                Destroy(gameObject);
        }
	}

    public void OnLightAnimEnd()
    {
        // Any light callback re-checks every light, so lightsDone becomes true only once no light
        // target is still active and enabled.
        if (CheckLights())
        {
            lightsDone = true;
        }
    }

    public bool CheckParticles()
    {
        bool allDone = true;

        for (int i = 0; i < Particles.Count; i ++)
        {
            var p = Particles[i];
            // IsAlive(false) checks only this system, not its children, and a single live system
            // stops the scan.
            if (p.IsAlive(false))
            {
                allDone = false;
                break;
            }
        }

        return allDone;
    }

    public bool CheckLights()
    {
        bool allDone = true;

        for (int i = 0; i < Lights.Count; i++)
        {
            var p = Lights[i];
            if (p.target.isActiveAndEnabled)
            {
                allDone = false;
                break;
            }
        }

        return allDone;
    }

    public void OnPoolEnter()
    {
        
    }
     
    public void OnPoolExit()
    {
        // Empty lists count as done at once. With no particles and no lights, the object is pooled
        // on its first Update.
        particlesDone = Particles.Count == 0;
        lightsDone = Lights.Count == 0;
        elapsedTime = 0f;
    }

    public bool IsReady()
    {
        return particlesDone && lightsDone;
    }

}

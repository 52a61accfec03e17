/*
 * Plays a pooled muzzle flash made of a quad whose shader phase advances each frame and two
 * animated lights that report their end through callbacks. Once all three are done, the object
 * returns to the pooler, or is destroyed if there is none. Entering the pool deactivates it and
 * reruns Awake to reset it. Leaving the pool gives the quad a random roll and renders a frame at
 * once.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;

public class MuzzleFlash : MonoBehaviour, IPoolable
{
    public float QuadTTL = 0.01f;
    private bool initialized = false;

    public RendererWrapper QuadRenderer;
    public SimpleXulmAnimateLight lightEnviro;
    public SimpleXulmAnimateLight lightEnemy;
    
    public float quadPhase;
    public bool lightEnviroDone = false, lightEnemyDone = false, quadDone = false;


    void Awake()
    {
        if(lightEnviro != null)
        {
            // Subscribing only when no handler is attached stops Awake calls repeated from
            // OnPoolEnter from stacking duplicate callbacks.
            if (lightEnviro.OnAnimEnd == null)
            {
                lightEnviro.OnAnimEnd += LightEnviroDone;
            }
        }
        else
        {
            // A missing light counts as finished so it never holds back pooling.
            lightEnviroDone = true;
        }

        if (lightEnemy != null)
        {
            if (lightEnemy.OnAnimEnd == null)
            {
                lightEnemy.OnAnimEnd += LightEnemyDone;
            }      
        }
        else
        {
            lightEnemyDone = true;
        }

        // The phase starts at QuadTTL and grows by raw delta time, so from 0.01 it reaches 1 after
        // about 0.99 s.
        quadPhase = QuadTTL;
    }

    void LightEnviroDone()
    {
        lightEnviroDone = true;
    }

    void LightEnemyDone()
    {
        lightEnemyDone = true;
    }

    void Update()
    {
        if (OmniVRSubScene.Pause) return;
        if (QuadRenderer != null && quadDone != true)
        {
            quadPhase += Time.deltaTime;
            QuadRenderer.Renderer.material.SetFloat("_Phase", quadPhase);
            if (quadPhase >= 1)
            {
                quadDone = true;
            }
        }

        if (lightEnviroDone && lightEnemyDone && quadDone)
        {
            if(PoolerScript.Instance != null)
                PoolerScript.Instance.PoolObject(gameObject);
            else
                Destroy(gameObject);
        }        
    }

    public void OnPoolEnter()
    {
        gameObject.SetActive(false);
        lightEnviroDone = lightEnemyDone = quadDone = false;
        Awake(); //called to reset starting state
	}

    public void OnPoolExit()
    {
        // Rolls the quad between 0 and 360 degrees about its own forward axis on each reuse.
        QuadRenderer.gameObject.transform.RotateAround(QuadRenderer.transform.position, QuadRenderer.transform.forward, Random.Range(0f, 360f));

        Update(); //call at pool exit to update renderer to pick up changed ui params

    }

    public bool IsReady()
    {
        return true; //muzzle flash has no pre enter pool requirements 
    }
}

using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// An explosive that is armed on its instantiation.
///  - Starting with a small amount of time until the explosion
///  - Expanding to the desired explisive radius in a quick duration, aswell 
///    finely looking at objects on the way to the farest explosion reach
///  - Pushes back, shreds and breaks anything within
/// </summary>
public class Explosive : MonoBehaviour {
    public ExplosiveState state;
    [SerializeField]
    protected bool armOnInstantiate;

    // The initial amount of force applied to enviroment
    [SerializeField]
    protected float explosionPower = 200f;
    // The radius in which the explosion pushes 
    // on rigidbody objects. 
    [SerializeField]
    protected float targetRadius = 12f;
    // The desired radius in which the explosion takes effects on 
    // an environment/ shredding effect
    [SerializeField]
    protected float effectiveRadius = 8f;
    // The speed in which the explosion reaches the target radius
    [SerializeField]
    protected float radiusSpeed = 20f;

    // How long between each resolution processing
    private float processingDelay = 0.03f;

    private float currentRadius;
    private float processingLimiter;
    
    // Time before the explosive explodes 
    [SerializeField]
    public float countdown = 1f;
    // Time passed since explosion
    public float timer;
    
    public AudioClip explosionSound;
    public GameObject particlesPrefab;
    public GameObject blastwavePrefab;
    private GameObject blastwaveInstance;
    public GameObject player;

    private GameObject debugSphere;

    /// <summary>
    /// Arming here only sets the state; the countdown timer starts at whatever value it already
    /// holds, normally zero.
    /// </summary>
    protected virtual void Start () {
        if (armOnInstantiate)
        {
            state = ExplosiveState.Armed;
        }

        // The player reference is looked up once at start, so a player object created later is
        // never seen.
        player = GameObject.FindWithTag("Player");

        explosionSound = AudioManager.AudioClips["Sounds/Source/explosion"];
    }

    protected virtual void Update () {
        switch(state)
        {
            case ExplosiveState.Armed:
                Countdown();
                break;
            case ExplosiveState.Exploding:
                ProcessExplosion();
                break;
            case ExplosiveState.Ended:
                break;
        }
    }

    public virtual void Arm()
    {
        state = ExplosiveState.Armed;
    }

    public virtual void Explode()
    {
        // Guards against re-entry, so a second call during the blast spawns no second blastwave or
        // sound.
        if (state != ExplosiveState.Exploding)
        {

            if (gameObject.GetComponent<GunPickup>() != null)
            {
                gameObject.GetComponent<GunPickup>().MakeUnpickable();
            }
            // A hand grenade is handed back to ThrowArmed and returns early, so the state stays
            // unchanged and no blast effects spawn here.
            if (gameObject.GetComponent<HandGrenade>() != null)
            {
               
                gameObject.GetComponent<HandGrenade>().ThrowArmed();
                return;
            }
            // The state is set before effects spawn; Update starts growing the radius from the
            // next frame.
            state = ExplosiveState.Exploding;

            blastwaveInstance = Instantiate(blastwavePrefab, this.transform.position, this.transform.rotation);
            // making sure the rigidbody can't schmove
            this.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition;
            
            AudioManager.Instance.PlayClip(explosionSound, null, 1f, AudioManager.Instance.mixerSfxEnvironment, 128, false, false, true, true);
            if (particlesPrefab != null)
            {
                GameObject particles = Instantiate(particlesPrefab, this.transform.position, this.transform.rotation);
                if (particles != null)
                {
                    particles.transform.parent = Folders.Particles;
                    GameObject.Destroy(particles, 5);
                }
            }
        }
	}

    private void SpawnDecalInDirection(Vector3 pos, Vector3 dir, float radius)
    {
        // The origin offset is zero, so the ray starts exactly at pos; only the first entry of the
        // returned hits is checked.
        RaycastHit[] hitsAll = Physics.RaycastAll(pos - dir * 0f, dir, radius);
        if (hitsAll.Length > 0)
        {
            RaycastHit hit = hitsAll[0];
            // Decals go only on static geometry strictly inside the radius.
            if (hit.transform.gameObject.isStatic && hit.distance < radius)
            {
                StaticDecals.SpawnRemoteDecal("Concrete", hit.point, hit.normal, hit.point - this.transform.position,
                                              new Vector3(1.6f, 16f, 1.6f), 0.5f);

            }
        }
    }

    /// <summary>
    /// Fibonacci-sphere spread: inc is the golden angle of about 2.4 rad and y runs evenly from
    /// near -1 to near 1. With 4 points, off is 0.5 and y takes -0.75, -0.25, 0.25 and 0.75.
    /// Duplicate vectors are skipped, and a count of 0 or less returns an empty array.
    /// </summary>
    public Vector3[] UniformPointsOnSphere(float numberOfPoints)
    {
        var points = new List<Vector3>();
        var inc = Mathf.PI * (3 - Mathf.Sqrt(5));
        var off = 2f / numberOfPoints;
        for (var k = 0; k < numberOfPoints; k++)
        {
            var y = k * off - 1 + (off / 2);
            var r = Mathf.Sqrt(1 - y * y);
            var phi = k * inc;
            var vect = new Vector3(Mathf.Cos(phi) * r, y, Mathf.Sin(phi) * r);
            if (!points.Contains(vect))
                points.Add(vect);
        }
        return points.ToArray();
    }

    protected virtual void Countdown()
    {
        // The comparison is strictly greater, so with countdown 1 the blast starts on the first
        // frame after the timer passes 1 s.
        if (timer > countdown)
        {
            Explode();
            // Explode may return early for a hand grenade, so the state is forced here anyway.
            state = ExplosiveState.Exploding;
        }
        else
        {
            timer += Time.deltaTime;            
        }
    }

    /// Increase the radius of the explosion and process the shredding effect
    /// on the environment
    protected virtual void ProcessExplosion()
    {
        // At radiusSpeed 20 and targetRadius 12, growth takes about 0.6 s.
        if (currentRadius < targetRadius)
        {
            /// Visual effect
            float distanceToTravel = radiusSpeed * Time.deltaTime;
            currentRadius += distanceToTravel;
            processingLimiter += distanceToTravel;
            if (blastwaveInstance != null)
            {
                // The blastwave is set to the full target radius at once, not to currentRadius.
                blastwaveInstance.transform.localScale = new Vector3(targetRadius, targetRadius, targetRadius);
                blastwaveInstance.GetComponent<Renderer>().material.SetFloat("_Alpha", targetRadius);
            }
                        
        }
        else
        {
            // Destroy is deferred to the end of the frame, so the code below still runs this
            // frame.
            Destroy(this.gameObject);
            
            if (blastwaveInstance != null)
            {
                Destroy(blastwaveInstance);
            }        
        }

        // Environment processing runs only while the radius is under effectiveRadius, and at most
        // once per processingDelay of radius growth. With speed 20 and a delay of 0.03, nearly
        // every frame qualifies, so for 8 / 20 = 0.4 s.
        if (currentRadius < effectiveRadius && processingLimiter >= processingDelay) {
            processingLimiter = 0;
            EnvironmentInteraction();                                    
        }               
    }

    /// Shredding objects in the game. Add animations aand effects here if vital
    void Shred(Collider col) {
        // Modify this to chage the destruction chance
        float destroyChance = 1;
        // With destroyChance at 1 the random check always passes and the divisions leave the force
        // unchanged.
        if (col.gameObject.GetComponent<Rigidbody>() != null && Random.value <= destroyChance)
        {
            if (!col.gameObject.CompareTag("Glass") && !col.gameObject.CompareTag("Special"))
            {
                // Dead enemies get about 6.7 times the force of other bodies (2 against 0.3) and a
                // lower upward modifier.
                if(col.gameObject.layer != LayerMask.NameToLayer("DeadEnemies")) {
                    col.gameObject.GetComponent<Rigidbody>().AddExplosionForce(explosionPower * 0.3f / destroyChance, this.transform.position, targetRadius, 1.05f, ForceMode.Force);
                } else {
                    col.gameObject.GetComponent<Rigidbody>().AddExplosionForce(explosionPower * 2f / destroyChance, this.transform.position, targetRadius, 0.55f, ForceMode.Force);
                }
                
            }

            if(col.gameObject.CompareTag("Glass")) {
                // Glass gets only a tiny push; breaking it is handled by the shatter orders below.
                col.gameObject.GetComponent<Rigidbody>().AddExplosionForce(explosionPower / 2500f / destroyChance, this.transform.position, targetRadius, 0.75f, ForceMode.Force);
            }            
        }

        var stainObj = col.gameObject;
        // Random.value can be exactly 0, so this check can rarely fail.
        if (UnityEngine.Random.value > 0f && currentRadius < effectiveRadius)
        {

            Shatterable shatter = stainObj.GetComponent<Shatterable>();
            if (shatter != null)
            {
                ShatterableScheduler.Add(new ShatterOrder().ShatterNoForce(shatter));
            }
            BreakGlass glass = stainObj.GetComponent<BreakGlass>();
            if (glass != null)
            {
                ShatterableScheduler.Add(new ShatterOrder().ShatterGlass(glass, this.transform.position));
            }
        }

    }

    void PlayerInteraction()
    {
        if (player == null)
            return;
        float distance = (player.transform.position - this.transform.position).magnitude;

        if (distance < targetRadius)
        {
        }
    }


    /// This is where the magic actually happens.
    protected virtual void EnvironmentInteraction()
    {
        // The overlap uses targetRadius, not currentRadius, so every pass hits the full sphere.
        Collider[] colliders = Physics.OverlapSphere(this.transform.position, targetRadius); // Untill the desired radius
        foreach (var col in colliders)
            Shred(col);
    }
}

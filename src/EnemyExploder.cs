using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     Allows enemy to explode after touching an object on the Smashers layer
///     Work directly on meshesCutter of the enemy, therefore trying to do this with enemies that don't have meshCutter on
///     themselves will yield no result
/// </summary>
public class EnemyExploder : MonoBehaviour, ISpawnListener
{
    public GameObject Direction;
    public float DirectionalForce = 1f;
    public float ExplosionForceOverride = 1f;
    public ForceMode ForceMode = ForceMode.Acceleration;

    public float delay = 0.2f;

    public List<BodyMeshCutter.BodyPart> BodyParts = new List<BodyMeshCutter.BodyPart>();
    public List<BodyMeshCutter.BodyPart> WithoutShatter = new List<BodyMeshCutter.BodyPart>();

    private List<BodyPartMeshCutter> bodyParts = new List<BodyPartMeshCutter>();
    private BodyMeshCutter bodyMeshCutter;
    private EvneTiaBody evneTiaBody;
    private List<BodyPartMeshCutter> withoutShatter = new List<BodyPartMeshCutter>();
    private bool eploded;
    private GameObject enemy;

    private void Awake()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        // After Init the exploder follows the body. Until then it polls every frame for the body
        // parts to exist.
        if (bodyMeshCutter != null)
            gameObject.transform.position = bodyMeshCutter.gameObject.transform.position;
        else if (InitAvailable()) Init();
        // After Explode, waits delay seconds, then breaks off the remaining parts and removes
        // itself.
        if (eploded)
        {
            delay -= Time.deltaTime;
            if (delay < 0)
            {
                Explode2();
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    ///     Because of the spawn system being a little bit off, it is impossible to do init on awake or any other ways
    ///     This is workaround, which delayes initialization until the enemy's body parts are available
    /// </summary>
    private bool InitAvailable()
    {
        // Assumes the enemy has a EvneTiaController whose Body carries a BodyMeshCutter.
        return enemy != null && enemy.GetComponent<EvneTiaController>().Body.GetComponent<BodyMeshCutter>().GetBodyPartsCount() > 0;
    }

    private void Init()
    {
        var body = enemy.GetComponent<EvneTiaController>().Body;
        bodyMeshCutter = body.GetComponent<BodyMeshCutter>();
        evneTiaBody = body.GetComponent<EvneTiaBody>();
        // Listed parts that the cutter does not return are skipped.
        foreach (var x in BodyParts)
        {
            var y = bodyMeshCutter.GetBodyPart(x);
            if (y != null)
                bodyParts.Add(y);
        }

        foreach (var x in WithoutShatter)
        {
            var y = bodyMeshCutter.GetBodyPart(x);
            if (y != null)
                withoutShatter.Add(bodyMeshCutter.GetBodyPart(x));
        }
    }

    public void OnEnemySpawned(GameObject enemy)
    {
        this.enemy = enemy;
    }

    private void Explode2()
    {
        var directionalForce = Vector3.zero;
        if (Direction != null)
        {
            directionalForce = Direction.gameObject.transform.position - gameObject.transform.position;
            directionalForce.Normalize();
            directionalForce *= DirectionalForce;
        }

        foreach (var bp in withoutShatter)
        {
            // Parts in WithoutShatter come off whole. Every rigidbody on each resulting piece is
            // pushed along the directional force.
            var objects = bp.RemoveBodyPart(BodyPartMeshCutter.CutMode.None, true, true);
            foreach (var x in objects)
            {
                var r = x.GetComponent<BodyPartMeshCutter>();
                if (r != null)
                    foreach (var y in r.RigidBodies)
                        y.AddForce(directionalForce, ForceMode);
            }
        }

        bodyMeshCutter = null;
    }

    private void Explode()
    {
        // OnTriggerStay calls this every physics step, so the flag makes the explosion run once.
        // Before Init, evneTiaBody is null and contacts do nothing.
        if (eploded) return;
        if (evneTiaBody == null) return;
        evneTiaBody.Kill(null);
        bodyMeshCutter.ExplosionForce = ExplosionForceOverride;
        var directionalForce = Vector3.zero;
        if (Direction != null)
        {
            // Unit vector from this object toward Direction, scaled by DirectionalForce. It stays
            // zero when Direction is unset.
            directionalForce = Direction.gameObject.transform.position - gameObject.transform.position;
            directionalForce.Normalize();
            directionalForce *= DirectionalForce;
        }

        foreach (var bp in bodyParts)
        {
            // The part's first rigidbody gets half the force as an impulse. Each shattered piece
            // then gets the full force in the configured mode.
            bp.GetComponent<BodyPartMeshCutter>().RigidBodies[0].AddForce(directionalForce / 2f, ForceMode.Impulse);
            var objects = bp.RemoveBodyPart(BodyPartMeshCutter.CutMode.Shatter);
            foreach (var x in objects) x.GetComponent<Rigidbody>().AddForce(directionalForce, ForceMode);
        }

        eploded = true;
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.layer == LayerMask.NameToLayer("Smashers"))
            Explode();
    }

    /// <summary>
    /// Stay is handled as well, so an enemy already touching a smasher when Init finishes still
    /// explodes.
    /// </summary>
    private void OnTriggerStay(Collider col)
    {
        if (col.gameObject.layer == LayerMask.NameToLayer("Smashers"))
            Explode();
    }
}

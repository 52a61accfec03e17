/*
 * Grows a sphere from nothing to its target radius over timeToTarget seconds, drives a quad shader
 * phase alongside it, and then destroys itself. Each frame it gathers the colliders near the
 * sphere and shreds them. Shredding pushes rigidbodies, breaks glass, shatters gun pickups and
 * kills bodies. Because this repeats every frame, anything that stays in range is hit again.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {

    private Collider[] objectsAffected = null;
    public float startTime;
    public float quadTTL;
    private float scale;
    public float targetRadius = 5f;           // in meters
    public float timeToTarget = 0.5f;           // in seconds
    public float fadeStartTime = 4f;
    private float currentTime;
    private float currentRadius;
    private float refreshAffectedObjectsDelay = 0f;
    private bool fading = false;

    private void Start()
    {
        // This overrides any inspector value, so the quad phase passes 1 after 0.1 seconds.
        quadTTL = 0.1f;
        startTime = Time.time;
    }

    private void Update () {
        currentTime += Time.deltaTime;

        // Quad Renderer
        gameObject.GetComponent<Renderer>().material.SetFloat("_Phase", (Time.time - startTime) / quadTTL);

        // Explosion Sphere
        currentRadius = targetRadius * (currentTime / timeToTarget);
        // Scale grows linearly with time. With the defaults, at 0.25 s the radius is 5 × 0.25 /
        // 0.5 = 2.5.
        transform.localScale = new Vector3(currentRadius, currentRadius, currentRadius);

        // Fade Logic
        if (currentTime > fadeStartTime)
        {
            float alpha = 1 - ((currentTime - fadeStartTime) / (timeToTarget - fadeStartTime));
        }

        // If explosion is done, get rid of the game object
        if (currentTime > timeToTarget)
        {
            // Destroy takes effect after this frame, so the overlap and shredding below still run
            // once more.
            Destroy(gameObject);
        }

        // Bigger get get how far it's effected
        refreshAffectedObjectsDelay -= Time.deltaTime;
        if (refreshAffectedObjectsDelay < 0f)
        {
            // The query uses half the scale value, so at a scale of 2.5 only colliders within 1.25
            // m are gathered.
            objectsAffected = Physics.OverlapSphere(transform.position, currentRadius / 2f);
        }

        // Loop through destroyed objects and fly them out appropriately
        for (int i = 0; i < objectsAffected.Length; i++)
        {
            Shred(objectsAffected[i]);
        }
    }

    private void Shred(Collider col)
    {
        float explosionForce = 190f;

        // If there's a rigid body, use that
        if (col.gameObject.GetComponent<Rigidbody>() != null)
        {
            Rigidbody rBody = col.gameObject.GetComponent<Rigidbody>();
            // Dividing by mass weakens the push on heavy bodies: 190 on a mass of 2 gives 95.
            rBody.AddExplosionForce(explosionForce / rBody.mass, transform.position, currentRadius, 1.05f);
        }

        // Get Game Object to act on, depending on tag
        GameObject destroyedGameObject = col.gameObject;

        // Glass Object, so break glass
        BreakGlass breakGlass = destroyedGameObject.GetComponent<BreakGlass>();
        if (breakGlass != null)
            breakGlass.ExplosionBreak(transform.position, 1f);

        // Gun Pickup, so shatter;
        GunPickup gunPickup = destroyedGameObject.GetComponent<GunPickup>();
        if (gunPickup != null)
            gunPickup.Shatter(false);

        EvneTiaBodyPart bodyPart = destroyedGameObject.GetComponent<EvneTiaBodyPart>();
        // The IsDead check stops a body that stays in range on later frames from being killed
        // again.
        if (bodyPart != null && !bodyPart.GetBody().controller.IsDead)
        {
            bodyPart.GetBody().Kill(null, null);

            BodyMeshCutter bodyMeshCutter = bodyPart.GetBody().GetComponent<BodyMeshCutter>();
            if (bodyMeshCutter != null)
            {
                foreach (BodyPartMeshCutter bpMeshCutter in bodyMeshCutter.bodyPartMeshCutters)
                {
                    // Each part has an independent 50% chance to shatter.
                    if (Random.value < 0.5f)
                    {
                        bpMeshCutter.RemoveBodyPart(BodyPartMeshCutter.CutMode.Shatter, true, true, 0f);
                    }
                }
            }
        }
    }

}

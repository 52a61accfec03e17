/*
 * Spreads a ready state along bodies linked by joints or parenting. A body becomes ready when its
 * timer runs out or it hits an Environment-layer collider. Once ready, it waits delayTime, then
 * marks its joint's connected body and its direct children ready, and those start their own
 * delays. With selfdestruction set, after two seconds it adds an AnimHDRPhase that destroys the
 * object when its animation ends.
 */
using UnityEngine;

class HDRChainReaction : MonoBehaviour
{
    float time;
    float delayTime;

    OnReadyDelegate OnReady;
    bool isReady;
    bool selfdestruct = false;
    bool selfdestructionOnOff = false;
    float selfdestructTime = 2.0f;

    public bool IsReady
    {
        get { return isReady; }
        private set
        {
            // OnReady fires only on a false-to-true change, so repeated readiness from collisions
            // or neighbours calls it once.
            if (value && !isReady)
            {
                isReady = value;
                if (OnReady != null)
                    OnReady();
            }
            isReady = value;
        }
    }

    public AnimHDRPhase.OnAnimStop OnHDRAnimStop { get; private set; }

    public void Init(float time, float delayTime, OnReadyDelegate onReady = null, AnimHDRPhase.OnAnimStop onHDRAnimStop = null, bool selfdestruction = false)
    {
        this.time = time;
        this.delayTime = delayTime;
        this.OnReady = onReady;

        IsReady = false;
        this.OnHDRAnimStop = onHDRAnimStop;
        this.selfdestructionOnOff = selfdestruction;
    }

    bool delay = true;

    public void Update()
    {
        if (selfdestructionOnOff)
        {
            // After the destruction phase is added, Update returns early, so readiness timing and
            // propagation stop for this object.
            if (selfdestruct)
            {
                return;
            }
            selfdestructTime -= Time.deltaTime;
            if (selfdestructTime <= 0)
            {
                var hdr = AnimHDRPhase.AddAnimHDRPhaseComponent(gameObject, 0, 1, 0.25f);
                hdr.DestroyOnAnimEnd = true;
                selfdestruct = true;
            }
        }
        if (IsReady && delay)
        {
            delayTime -= Time.deltaTime;

            if (delayTime <= 0)
            {
                var joint = gameObject.GetComponent<CharacterJoint>();

                if (joint != null && joint.connectedBody != null)
                {
                    var hcr = joint.connectedBody.GetComponent<HDRChainReaction>();
                    if (hcr != null)
                    {
                        hcr.IsReady = true;
                    }
                }

                for (int i = 0; i < this.transform.childCount; i++)
                {
                    var hcr = this.transform.GetChild(i).GetComponent<HDRChainReaction>();
                    if (hcr != null)
                    {
                        hcr.IsReady = true;
                    }
                }

                // Clearing delay ensures neighbours are notified only once.
                delay = false;
            }
        }
        else if (!IsReady)
        {
            // The ready timer runs only while not ready; the propagation delay runs only once
            // ready.
            time -= Time.deltaTime;
            if (time <= 0)
            {
                IsReady = true;
            }
        }
    }

    public void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.layer == LayerMask.NameToLayer( "Environment" ) && !IsReady)
        {
            IsReady = true;
        }
    }

    public delegate void OnReadyDelegate();
}

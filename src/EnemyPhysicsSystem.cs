/*
 * Makes registered ragdoll bodies start with heavy hip drag that then drains away. Registration
 * sets the hips drag to killStartingDrag. Each frame, drag falls by unscaled deltaTime ×
 * killStartingDrag × decreaseSpeed until it reaches killEndDrag, where it is clamped and the body
 * leaves the list. With 500, 0 and 1, that takes about one second.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class EnemyPhysicsSystem : GameSystem 
{
    private static EnemyPhysicsSystem instance;

    public float killStartingDrag = 500f;
    public float killEndDrag;
    public float decreaseSpeed = 1f;

    private List<EvneTiaBody> bodyList = new List<EvneTiaBody>();

    void Awake()
    {
        instance = this;

    }

    void Update()
    {
        for (int i = bodyList.Count - 1; i >= 0; i--)
        {
            if (bodyList[i] == null)
                bodyList.RemoveAt(i);
            else
            {
                // Bodies already at or below killEndDrag are not changed and stay listed until
                // destroyed.
                if(bodyList[i].hipsRigidbody.drag > killEndDrag)
                {
                    bodyList[i].hipsRigidbody.drag -= Time.unscaledDeltaTime * killStartingDrag * decreaseSpeed;

                    if(bodyList[i].hipsRigidbody.drag <= killEndDrag)
                    {
                        bodyList[i].hipsRigidbody.drag = killEndDrag;
                        bodyList.RemoveAt(i);
                    }
                }
            }


        }
    }

    public static void AddComponent(EvneTiaBody body)
    {
        // With no system instance, registration is ignored and the body's drag is left unchanged.
        if(instance != null)
        {
            body.hipsRigidbody.drag = instance.killStartingDrag;
            instance.bodyList.Add(body);
        }
    }
}

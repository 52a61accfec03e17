/*
 * Spawns one enemy from a prefab at this object's position and rotation, either in Start or later
 * through the manager's spawn queue, then destroys itself. Spawn only enqueues the factory, and
 * EvneTiaManager calls SpawnForReal when its turn comes. SpawnForReal instantiates the prefab,
 * hands it to an optional EvneTiaIniter and behaviour-tree script, and notifies an optional spawn
 * listener. It then attaches the configured gun pickups to bones of the spawned hierarchy, found
 * by name.
 */
using Assets.Scripts.Other;
using NodeCanvas.BehaviourTrees;
using System;
using System.Collections.Generic;
using UnityEngine;

public class EvneTiaFactory : MonoBehaviour {
    public GameObject Prefab;
    public GameObject SpawnedGameObject;
    public GameObject Initer;
    public GameObject Script;
    public bool SpawnImmediately = true;
    public GameObject SpawnListener;
    public SculptureDisappearEffect Sculpture;
    public List<AttachmentInfo> Attachments = new List<AttachmentInfo>();

    private void Start() {
        // The factory's own mesh is hidden as soon as play starts, since it only marks the spawn
        // pose.
        gameObject.GetComponent<Renderer>().enabled = false;
        if (SpawnImmediately) {
            SpawnForReal();
        }
    }
    /// <summary>
    /// Defers spawning: the manager spawns queued factories one at a time, spaced by its
    /// delayBetweenSpawns.
    /// </summary>
    public void Spawn() {
        EvneTiaManager.CURRENT.AddFactoryToSpawnQueue(this);
    }
    public void SpawnForReal() {
        if (Prefab != null && transform != null) {
            if (Sculpture != null) {
                Sculpture.Play();
            }

            SpawnedGameObject = Instantiate(Prefab, transform.position, transform.rotation);
            EvneTiaController aiController = SpawnedGameObject.GetComponent<EvneTiaController>();

            if (Initer != null) {
                EvneTiaIniter gameObjectIniter = Initer.GetComponent<EvneTiaIniter>();
                ObjectSpawnEffect spawnEffect = aiController.Body.GetComponent<ObjectSpawnEffect>();
                spawnEffect.initer = gameObjectIniter;
                gameObjectIniter.Apply(aiController);
            }

            if (Script != null) {
                BehaviourTreeOwner owner = Script.GetComponent<BehaviourTreeOwner>();
                // The script is injected only when its tree actually has nodes, so an empty
                // BehaviourTreeOwner adds nothing to the spawned enemy.
                if (owner != null && owner.behaviour != null && owner.behaviour.allNodes.Count > 0) {
                    aiController.InjectSubTree("Script", Script);
                }
            }

            aiController.transform.rotation = transform.rotation;

            if (SpawnListener != null) {
                // Looks up any component on the listener object that implements ISpawnListener.
                ISpawnListener target = (ISpawnListener)SpawnListener.gameObject.GetComponent(typeof(ISpawnListener));
                if(target != null) {
                    target.OnEnemySpawned(SpawnedGameObject);
                }
            }
        }

        //now attach stuff...
        for (int i = 0; i < Attachments.Count; i++) {
            var attachment = Attachments[i];
            if(attachment != null)
                if(attachment.Bone != null && attachment.Item != null)
                    if(attachment.Item.GetComponent<GunPickup>() != null) {
                        GameObject bone = SpawnedGameObject.GetFirstChildByNameRecursive(attachment.Bone);
                        if(bone != null) {
                            GameObject spawned = Instantiate(attachment.Item);
                            GunPickup gunPickup = spawned.GetComponent<GunPickup>();
                            gunPickup.AttachToEnemy(bone.transform, bone.transform.position, bone.transform.rotation, attachment.TimeToDetach);

                            // The offsets are set after AttachToEnemy, so they replace the local
                            // pose it leaves; RotationOffset is Euler angles in degrees.
                            spawned.transform.localPosition = attachment.PositionOffset;
                            spawned.transform.localRotation = Quaternion.Euler(attachment.RotationOffset);
                        }
                    }
        }

        // The factory object is destroyed at the end of SpawnForReal, so a factory is gone after
        // its spawn.
        Destroy(gameObject);
    }

    [Serializable]
    public class AttachmentInfo {
        public string Bone;
        public GameObject Item;
        public float TimeToDetach;
        public Vector3 PositionOffset = Vector3.zero;
        public Vector3 RotationOffset = Vector3.zero;
    }
}

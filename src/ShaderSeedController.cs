/*
 * On Start, writes a value from 0 to 100 to the _Seed float of each listed material slot on the
 * target renderer, falling back to this object's renderer.
 */
using UnityEngine;

public class ShaderSeedController : MonoBehaviour {

    public GameObject targetObject;
    GameObject localTargetObject;

    public bool randomFromPosition = false;

    public int[] materialSlots;

    // Use this for initialization
    void Start() {
        if(targetObject != null) {
            localTargetObject = targetObject;
        } else {
            localTargetObject = this.gameObject;
        }

        Renderer r = localTargetObject.GetComponent<Renderer>();

        float randomFloat = 0;
        // Slots beyond the renderer's material count are not visited, but each entry visited must
        // still be a valid index.
        int minMaterialsCount = Mathf.Min(materialSlots.Length,r.materials.Length);

        for(int i=0;i<minMaterialsCount;i++) {
            if(randomFromPosition) {
                Vector3 p = this.gameObject.transform.position;
                // The seed is reset from the summed position for each slot, so every slot gets the
                // same value: position (1.2, 3.9, 0) sums to 5.1 and seeds 5.
                Random.InitState((int)(p.x + this.gameObject.transform.position.y + this.gameObject.transform.position.z));
                randomFloat = Random.Range(0.0f,100.0f);
            } else {
                randomFloat = Random.Range(0.0f, 100.0f);
            }

            r.materials[materialSlots[i]].SetFloat("_Seed",randomFloat);

        }
    }
}

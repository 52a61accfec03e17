/*
 * Puts decal textures on chosen material slots of a renderer. On Start, unless publicOverride was
 * called first, it picks an index seeded from the object's position. It then copies the textures
 * at that index into the current albedo, metalness and mask fields and writes them to the shader.
 * setCurrentIndex and setCurrentTextures write to the materials at once.
 * forgetDecalJustPushItToStandard sends albedo and metalness to standard texture names and skips
 * the mask.
 */
using UnityEngine;

public class ShaderDecalController : MonoBehaviour {

    public Texture2D[] decalAlbedos;
    public Texture2D[] decalMetalnesses;
    public Texture2D[] decalMasks;

    public int[] materialSlots = new int[1];

    public GameObject targetObject;
    GameObject localTargetObject;

    private int currentIndex = 0;

    public bool forgetDecalJustPushItToStandard = false;

    private bool wasPubliclyOverridden = false;

    private Texture2D currentAlbedoTexture;
    private Texture2D currentMetalnessTexture;
    private Texture2D currentMaskTexture;

    public void randomizeCurrentIndex() {
        // Seeding from position makes the choice repeatable for a given placement: position (1.5,
        // 2, 0) gives seed 3500. It also resets Unity's global random state for any later callers.
        UnityEngine.Random.seed = (int)Mathf.Abs((1000.0f * this.gameObject.transform.position.x + 1000.0f * this.gameObject.transform.position.y + 1000.0f * this.gameObject.transform.position.z));
        this.currentIndex = UnityEngine.Random.Range(0, decalAlbedos.Length);

        // This runs before the fields are filled from the index, so on Start it pushes whatever
        // textures are already held, and Start pushes again afterwards.
        pushCurrentValuesToShader();
    }
    public void publicOverride() {
        wasPubliclyOverridden = true;
    }

    public void setCurrentIndex(int inIndex) {
        this.currentIndex = inIndex;
        pushCurrentValuesToShader();
    }

    // also, set individual textures that are not coming from the Id
    public void setCurrentTextures(Texture2D inAlbedoTexture, Texture2D inMetalnessTexture = null, Texture2D inMaskTexture = null) {
        currentAlbedoTexture = inAlbedoTexture;
        currentMaskTexture = inMaskTexture;
        currentMetalnessTexture = inMetalnessTexture;

        pushCurrentValuesToShader();
    }

    private void fillValuesFromCurrentId() {
        if(decalAlbedos.Length > 0) {
            // Each array is bounds-checked on its own, so a shorter metalness or mask array, or a
            // null entry, leaves the previous texture in place.
            if(decalAlbedos.Length > currentIndex) {
                if(decalAlbedos[currentIndex] != null) {
                    currentAlbedoTexture = decalAlbedos[currentIndex];
                }
            }
            if(decalMetalnesses.Length > currentIndex) {
                if(decalMetalnesses[currentIndex] != null) {
                    currentMetalnessTexture = decalMetalnesses[currentIndex];
                }
            }
            if(decalMasks.Length > currentIndex) {
                if(decalMasks[currentIndex] != null) {
                    currentMaskTexture = decalMasks[currentIndex];
                }
            }
        }
    }

    private void pushCurrentValuesToShader() {

        if(targetObject != null) {
            localTargetObject = targetObject;
        } else {
            localTargetObject = this.gameObject;
        }

        Renderer r = localTargetObject.GetComponent<Renderer>();
        Material m = null;

        // Every listed slot gets the same textures, and each slot entry must be a valid material
        // index on the renderer.
        for(int i = 0; i < materialSlots.Length; i++) {
            
            m = r.materials[materialSlots[i]];

            if(m != null) {
                // Null textures are skipped, so a texture already on the material is kept.
                if(currentAlbedoTexture != null) {
                    if(forgetDecalJustPushItToStandard) {
                        m.SetTexture("_MainTex", currentAlbedoTexture);
                    } else {
                        m.SetTexture("_DecalAlbedo", currentAlbedoTexture);
                    }
                }

                if(currentMetalnessTexture != null) {
                    if(forgetDecalJustPushItToStandard) {
                        m.SetTexture("_Metalness", currentMetalnessTexture);
                    } else {
                        m.SetTexture("_DecalMetalness", currentMetalnessTexture);
                    }
                }

                // The mask is written only in decal mode.
                if(!forgetDecalJustPushItToStandard) {
                    if(currentMaskTexture != null) {
                        m.SetTexture("_DecalMask", currentMaskTexture);
                    }
                }
            }
        }
    }
    
    // Use this for initialization
	void Start () {

        if(!wasPubliclyOverridden) {
            randomizeCurrentIndex();
            fillValuesFromCurrentId();
            pushCurrentValuesToShader();
        }        
    }
}

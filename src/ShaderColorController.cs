/*
 * Gives an object's material a color. On Start it picks a random entry from availableColors,
 * unless publicOverride was called first. setCurrentColor writes a given color straight to the
 * material's _Color.
 */
using UnityEngine;

public class ShaderColorController : MonoBehaviour {

    public Color[] availableColors;

    public GameObject targetObject;
    public int materialSlot;

    private Color currentColor;

    private Material targetMaterial;

    private bool wasPubliclyOverridden = false;

    public void publicOverride() {
        wasPubliclyOverridden = true;
    }

    public void randomizeColor() {
        // Both arguments are ints, so this yields a whole index from 0 to Length-1, and the
        // rounding leaves it unchanged.
        float val = UnityEngine.Random.Range(0, availableColors.Length);
        int idx = Mathf.RoundToInt(val);

        currentColor = availableColors[idx];
    }

    public void setCurrentColor(Color32 inColor) {
        currentColor = inColor;
        pushCurrentValuesToShader();
    }

    private void Start() {
        refreshTargetMaterial();

        if(!wasPubliclyOverridden) {
            randomizeColor();
            pushCurrentValuesToShader();
        }
        
    }

    void refreshTargetMaterial() {
        if(targetObject == null) {
            targetObject = this.gameObject;
        }
        // Falls back to this object's renderer when no target is set; materialSlot must be a valid
        // material index.
        targetMaterial = targetObject.GetComponent<Renderer>().materials[materialSlot];
    }

    private void pushCurrentValuesToShader() {
        refreshTargetMaterial();

        if(targetMaterial != null) {

            targetMaterial.SetColor("_Color", currentColor);
        }
    }
}

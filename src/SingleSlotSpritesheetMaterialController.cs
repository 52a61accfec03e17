using UnityEngine;

/// <summary>
/// Shows one frame of a sprite sheet on its renderer by scaling and offsetting the material's main
/// texture. Frames count from 0, left to right and top to bottom.
/// </summary>
public class SingleSlotSpritesheetMaterialController : MonoBehaviour
{
    private int framesHorizontal = 1;
    private int framesVertical = 1;
    private Material material;

    private void Awake()
    {
        material = GetComponent<Renderer>().material;
    }

    public void setTexture(Texture texture)
    {
        material.mainTexture = texture;
    }

    public void setFrameSpecs(int horizontal, int vertical)
    {
        framesHorizontal = horizontal;
        framesVertical = vertical;
        material.mainTextureScale = new Vector2(1f / horizontal, 1f / vertical);
    }

    public void setFrame(int frame)
    {
        frame %= framesHorizontal * framesVertical;
        int column = frame % framesHorizontal;
        int row = frame / framesHorizontal;
        material.mainTextureOffset = new Vector2((float)column / framesHorizontal, 1f - (float)(row + 1) / framesVertical);
    }
}

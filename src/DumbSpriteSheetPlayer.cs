/*
 * Steps a grid spritesheet through its frames at a fixed rate and passes each frame index to a
 * SingleSlotSpritesheetMaterialController; Start sets up the controller and Update advances the
 * frame.
 */
using UnityEngine;

public class DumbSpriteSheetPlayer : MonoBehaviour {

    public string name;

    public int framesHorizontal = 1;
    public int framesVertical = 1;

    public float framesPerSecond = 24f;

    public Texture texture;
    public SingleSlotSpritesheetMaterialController sssmc;

    public bool useUnscaledTime = true;

    public bool autoplay = true;

    private int numFrames = 1;

    private int curFrame;
    private bool isPlaying;

    private float localTime;

    public void setTexture(Texture t) {
        texture = t;
        if (sssmc != null) sssmc.setTexture(t);
    }

    protected void updateDumbSpriteSheetPlayer() {
        if (isPlaying) {
            // localTime counts elapsed frames, not seconds: at 24 fps with a 4×2 sheet, after 0.5
            // s it is 12, and 12 % 8 gives frame 4.
            if (useUnscaledTime) {
                localTime += framesPerSecond * Time.unscaledDeltaTime;
            } else {
                localTime += framesPerSecond * Time.deltaTime;
            }
            curFrame = (Mathf.FloorToInt(localTime) % numFrames);


            if (sssmc != null) {
                sssmc.setFrame(curFrame);
            }
        }
    }

    protected void startDumbSpriteSheetPlayer() {
        isPlaying = autoplay;
        if (sssmc != null) {
            sssmc.setTexture(texture);
            sssmc.setFrameSpecs(framesHorizontal, framesVertical);
            // Without a controller numFrames stays 1, so curFrame is always 0.
            numFrames = framesHorizontal * framesVertical;
            sssmc.setFrame(curFrame);
        }
    }

    void Start() {
        startDumbSpriteSheetPlayer();
    }

    void Update() {
        updateDumbSpriteSheetPlayer();
    }

}

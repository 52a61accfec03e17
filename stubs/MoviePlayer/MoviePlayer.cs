// Stand-in for the Drag&Drop MoviePlayer asset: decodes nothing; while play is set, videoTime advances
// with game time and playback stops once it passes lengthSeconds (a field: 5 s unless set).
using UnityEngine;

public class MoviePlayerBase : MonoBehaviour
{
    public enum ScreenMode { Stretch, Crop }

    public Material material;
    public bool drawToScreen;
    public ScreenMode screenMode;
    public Rect customScreenRect;
    public bool play;
    public float videoTime;
    public float lengthSeconds = 5f;
}

public class MoviePlayer : MoviePlayerBase
{
    public bool Load(TextAsset source)
    {
        videoTime = 0f;
        return source != null;
    }

    void Update()
    {
        if (!play) return;
        videoTime += Time.deltaTime;
        if (videoTime > lengthSeconds) play = false;
    }
}

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the mind-control word sequences and owns the objects the words are shown with: a pool of
/// world-space words, the canvas for words in front of the player, and the text cameras that render
/// words onto monitors (one per text canvas id, each on its own part of the render-texture canvas).
/// Words may be marked up: each ';'-separated line can start with "S&gt;" (light), "H&gt;" (black)
/// or "T&gt;" (thin) to pick its font; other lines use the regular font.
/// </summary>
public class MindController : MonoBehaviourSingleton<MindController>
{
    public LayerMask raycastMask = Physics.DefaultRaycastLayers;
    public int textCanvasCount = 4;
    public int renderTextureSize = 512;
    public float wordCharacterSize = 0.1f;
    public int canvasFontSize = 40;

    public Transform Canvas;
    public Transform RenderTextureCanvas;
    public Camera[] RenderToTextureCameras;

    /// <summary>
    /// Set by SwitchCurrentRenderCamera: words are then drawn for RenderToTextureCamera's monitor
    /// instead of in front of the player.
    /// </summary>
    public bool RenderToTextureMode;
    public Camera RenderToTextureCamera;

    private readonly List<MindControlSequence> sequences = new List<MindControlSequence>();
    private readonly Stack<GameObject> pool = new Stack<GameObject>();
    private MindControlSequence mainSequence;

    public override void Init()
    {
        Canvas = CreateCanvas("MindControlCanvas", Vector3.zero);
        RenderTextureCanvas = CreateCanvas("MindControlRenderTextureCanvas", new Vector3(0f, -1000f, 0f));
        RenderToTextureCameras = new Camera[textCanvasCount];
        for (int i = 0; i < textCanvasCount; i++)
        {
            Camera camera = new GameObject("MindControlTextCamera_" + i).AddComponent<Camera>();
            camera.transform.SetParent(RenderTextureCanvas, false);
            camera.transform.localPosition = new Vector3(i * 200f, 0f, -100f);
            camera.cullingMask = 1 << LayerMask.NameToLayer("Hotswitchable");
            camera.clearFlags = CameraClearFlags.SolidColor;
            camera.backgroundColor = Color.black;
            camera.targetTexture = new RenderTexture(renderTextureSize, renderTextureSize, 24);
            RenderToTextureCameras[i] = camera;
        }
    }

    private Transform CreateCanvas(string name, Vector3 position)
    {
        GameObject canvasObject = new GameObject(name);
        canvasObject.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        canvasObject.transform.SetParent(transform, false);
        canvasObject.transform.position = position;
        canvasObject.transform.rotation = Quaternion.identity;
        return canvasObject.transform;
    }

    /// <summary>
    /// A new sequence; its words start showing from the next frame on.
    /// </summary>
    public MindControlSequence Sequence()
    {
        MindControlSequence sequence = new MindControlSequence();
        sequences.Add(sequence);
        return sequence;
    }

    /// <summary>
    /// The shared sequence: words added to it queue behind the ones already in it. Once it has
    /// finished a new one takes its place.
    /// </summary>
    public MindControlSequence MainSequence()
    {
        if (mainSequence == null || mainSequence.finished)
        {
            mainSequence = Sequence();
        }
        return mainSequence;
    }

    private void Update()
    {
        for (int i = 0; i < sequences.Count; i++)
        {
            sequences[i].Update(Time.unscaledDeltaTime);
        }
        sequences.RemoveAll(s => s.finished);
    }

    /// <summary>
    /// -1 draws words in front of the player; a text canvas id draws them for that monitor.
    /// </summary>
    public void SwitchCurrentRenderCamera(int id)
    {
        RenderToTextureMode = id >= 0;
        RenderToTextureCamera = RenderToTextureMode ? RenderToTextureCameras[id] : null;
    }

    /// <summary>
    /// A world-space word from the pool, active, with the marked-up text set and both its face and
    /// its glow child fully transparent white.
    /// </summary>
    public GameObject InstantiateWordMarkedUp(string markedUpWord)
    {
        GameObject word = pool.Count > 0 ? pool.Pop() : CreateWord();
        TextOverlayFonts font;
        string text = ParseMarkup(markedUpWord, out font);
        word.transform.SetParent(null);
        word.SetActive(true);
        foreach (TextMesh mesh in word.GetComponentsInChildren<TextMesh>())
        {
            mesh.text = text;
            mesh.font = TextManager.fonts[(int)font];
            Material material = mesh.GetComponent<Renderer>().material;
            material.mainTexture = mesh.font.material.mainTexture;
            material.color = new Color(1f, 1f, 1f, 0f);
            material.SetColor("_TintColor", new Color(1f, 1f, 1f, 0f));
        }
        return word;
    }

    private GameObject CreateWord()
    {
        GameObject word = CreateWordMesh("MindControlWord");
        GameObject glow = CreateWordMesh("Glow");
        glow.transform.SetParent(word.transform, false);
        return word;
    }

    private GameObject CreateWordMesh(string name)
    {
        GameObject wordObject = new GameObject(name);
        TextMesh mesh = wordObject.AddComponent<TextMesh>();
        mesh.anchor = TextAnchor.MiddleCenter;
        mesh.alignment = TextAlignment.Center;
        mesh.characterSize = wordCharacterSize;
        wordObject.GetComponent<Renderer>().sharedMaterial = new Material(TextManager.fonts[0].material);
        return wordObject;
    }

    /// <summary>
    /// One line of text for the canvas, its colour transparent so that it can fade in, on the layer
    /// of the current render target. onTop draws it over the scene, for words placed by gaze rather
    /// than at a point in the world.
    /// </summary>
    public Text InstantiateWordMarkedUpCanvas(string markedUpWord, bool onTop)
    {
        TextOverlayFonts font;
        Text text = new GameObject("MindControlText").AddComponent<Text>();
        text.text = ParseMarkup(markedUpWord, out font);
        text.font = TextManager.fonts[(int)font];
        text.fontSize = canvasFontSize;
        text.alignment = TextAnchor.MiddleCenter;
        text.color = new Color(1f, 1f, 1f, 0f);
        text.gameObject.layer = LayerMask.NameToLayer(RenderToTextureMode ? "Hotswitchable" : "TransparentFX");
        if (onTop)
        {
            text.material = new Material(Shader.Find("UI/Overlay"));
        }
        return text;
    }

    /// <summary>
    /// Takes a word back from display: it is hidden under the controller until reused.
    /// </summary>
    public void ReturnGameObjectToPool(GameObject word)
    {
        word.SetActive(false);
        word.transform.SetParent(transform, false);
        pool.Push(word);
    }

    private static string ParseMarkup(string markedUpWord, out TextOverlayFonts font)
    {
        string[] lines = markedUpWord.Split(';');
        font = FontOf(lines[0]);
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].Length >= 2 && lines[i][1] == '>')
            {
                lines[i] = lines[i].Substring(2);
            }
        }
        return string.Join("\n", lines);
    }

    private static TextOverlayFonts FontOf(string line)
    {
        if (line.StartsWith("S>"))
        {
            return TextOverlayFonts.RobotoLight;
        }
        if (line.StartsWith("H>"))
        {
            return TextOverlayFonts.RobotoBlack;
        }
        if (line.StartsWith("T>"))
        {
            return TextOverlayFonts.RobotoThin;
        }
        return TextOverlayFonts.RobotoRegular;
    }
}

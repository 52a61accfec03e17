/*
 * Shows a '|'-separated list of phrases one at a time as text meshes under this object, splitting
 * each phrase on ';' into rows that are stacked and scaled to fit the object's unit square.
 * ShowNext takes the next phrase from _text and hands it to SetText, which builds one text child
 * per row and starts a NarrativeMotionBase on each. Only the first row's motion calls
 * TextCompleted, which calls ShowNext again, so phrases chain until the list and its loops run
 * out. _text must be filled by PrepareText before ShowNext shows anything. A static field shared
 * by all instances stops non-spatial super and hot clips from overlapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class TextComponent : MonoBehaviour
{
    [Serializable]
    public class TextLine
    {
        public string Text = "DUPA";

        public float Duration = 1f;
        public AudioClip Audio;
        public bool MuteWordSound;
        public bool Localized;
    }

    public enum OnFinishAction
    {
        Destroy,
        Stop,
        Repeat
    };

    /// <summary>
    /// Shared by all instances: the component whose non-spatial super or hot clip is playing. While
    /// it is set, SetText plays no non-spatial clip, and only that component's TextCompleted clears
    /// it.
    /// </summary>
    private static TextComponent _isPlayingSuperOrHot;

    [SerializeField] private bool _playOnStart = true;
    private bool _lookatActive;
    [SerializeField] private TypogenicText _template;
    [SerializeField] [Header("Sounds")] private AudioClip _wordSound;
    [SerializeField] private AudioClip _superClip;
    [SerializeField] private AudioClip _hotClip;

    [SerializeField]
    [Header("Fonts")] private TypogenicFont _regular;
    [SerializeField] private TypogenicFont _bold;
    [SerializeField] private TypogenicFont _thin;
    [SerializeField] private Color _textColor = Color.white;
    [SerializeField] private float _duration = 0.2f;
    
    [SerializeField] private int _loops = 0; // -1 infinite, 0 only one iteration, n - n iterations
    [SerializeField] private string _textToDisplay;

    [SerializeField] private bool _requiresLookAt;
    /// <summary>
    /// Counts the extra passes already started: with _loops = 3 it goes 0, 1, 2, which gives three
    /// passes in all.
    /// </summary>
    private float _currentLoop = 0;
    private int _currentLineIndex = 0;
    private List<string> _text = new List<string>();

    private void Start()
    {
        SetupDummyRenderer();
        if (_playOnStart)
        {
            Play();
        }
    }

    /// <summary>
    /// Gives the object a Renderer so that Unity sends it OnBecameVisible and OnBecameInvisible;
    /// the mesh has two vertices and no triangles, so nothing is drawn.
    /// </summary>
    private void SetupDummyRenderer()
    {
        MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
        meshFilter.mesh = new Mesh();
        var mesh = meshFilter.mesh;

        List<Vector3> vertices = new List<Vector3>();
        vertices.Add(new Vector3(-0.5f, 0.5f, 0.5f));
        vertices.Add(new Vector3(0.5f, 0.5f, 0.5f));
        mesh.SetVertices(vertices);
        MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
    }

    /// <summary>
    /// The clone is a centred child at this object's position and rotation; with no template it
    /// logs a warning and returns null.
    /// </summary>
    private TypogenicText CreateAndSetupText()
    {
        if (_template)
        {
            TypogenicText newText = Instantiate(_template);
            newText.transform.SetParent(this.transform);
            newText.transform.position = this.transform.position;
            newText.transform.rotation = this.transform.rotation;
            newText.Alignment = TTextAlignment.Center;
            return newText;
        }
        else
        {
            Debug.LogWarning("Text has no template.", this);
            return null;
        }
    }

    private void OnDrawGizmos()
    {
        // Transforms the gizmo matrix so that the gizmo is drawn at the object's position, rotation and scale
        Gizmos.color = new Color(1, 0.1f, 0.1f, 0.25f);
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawCube(Vector3.zero, new Vector3(1, 1, 0.01f));
        Gizmos.matrix = Matrix4x4.identity;
        Gizmos.color = Color.white;
        Gizmos.DrawRay(new Ray(transform.position, -transform.forward));
    }

    /// <summary>
    /// A leading '#' picks the bold font and '^' the thin one, and the marker is stripped, so
    /// "#HOT" becomes bold "HOT". line must not be empty, because line[0] is read; SetText passes
    /// only non-empty rows.
    /// </summary>
    private void SetProperFontStyle(TypogenicText text, ref string line)
    {
        TypogenicFont font = _regular;
        if (line[0] == '#')
        {
            font = _bold;
            line = line.Substring(1);
        }
        else if (line[0] == '^')
        {
            font = _thin;
            line = line.Substring(1);
        }
        
        text.Font = font;
        text.GetComponent<Renderer>().sharedMaterial = font.material;
    }

    private void ShowNext()
    {
        // At the end of the list, the index is reset for infinite loops or while passes remain.
        if (_currentLineIndex == _text.Count)
        {
            if (_loops < 0)
            {//infinite loop
                _currentLineIndex = 0;
            }
            else if(_loops > 0 && _currentLoop < _loops - 1)
            {//more loops
                _currentLineIndex = 0;
                ++_currentLoop;
            }
        }

        // With no passes left the index stays at Count, so nothing is shown and the TextCompleted
        // chain stops.
        if(_currentLineIndex < _text.Count)
        {
            string line = _text[_currentLineIndex];
            // These two phrases get their own clips, played non-spatially. Their markers are still
            // stripped later, so they show as thin "SUPER" and bold "HOT".
            if (line == "^SUPER")
            {
                SetText(line, _duration, _textColor, _superClip, false);
            }
            else if (line == "#HOT")
            {
                SetText(line, _duration, _textColor, _hotClip, false);
            }
            else
            {
                SetText(line, _duration, _textColor, _wordSound);
            }
            _currentLineIndex++;
        }
    }

    private void PrepareText()
    {
        _text.Clear();
        // "A|B;C" gives the phrases "A" and "B;C", and the second is shown as two rows.
        this._text = _textToDisplay.Split('|').ToList();
    }

    public void SetText(string text,  float duration, Color color, AudioClip audioClip, bool spatializeAudio = true, bool localized = false)
    {
        if (localized)
        {
            text = text.T();
        }
 
        // Empty rows are skipped but still count in lines.Length, so they keep their share of the
        // height.
        string[] lines = text.Split(';');
        float currentHight = 0f;
        float spacing = 0.1f;
        bool completionAssigned = false;
        foreach (string l in lines)
        {
            if (string.IsNullOrEmpty(l) == false)
            {
                string line = l;
                TypogenicText newText = CreateAndSetupText();
                SetProperFontStyle(newText, ref line);
                newText.Text = line;
                newText.RebuildMesh();
                BoxCollider collider = newText.GetComponent<BoxCollider>();
                Vector3 localScale = Vector3.one;
                // The row becomes half the object's width, and its height including spacing
                // becomes 1/lines.Length of the object's height. With 2 rows, a y scale of 1 and a
                // Height of 0.9, scale.y = 1 / 1.0 / 2 = 0.5.
                localScale.x = 0.5f * this.transform.localScale.x / newText.Width;
                localScale.y = this.transform.localScale.y / (newText.Height + spacing) / lines.Length;

                float totalHeight = (spacing + newText.Height) * lines.Length;

                // Each row sits 1/lines.Length lower than the one above, because (spacing +
                // Height) * scale.y / parent.y reduces to that. Two rows land at 0.35 and -0.15.
                newText.transform.localPosition = new Vector3(0, (lines.Length > 1 ? 0.35f : 0) + currentHight, 0);
                currentHight -= (spacing + newText.Height) * localScale.y / transform.localScale.y;
                // The scale is set while the row is detached, so it applies as world scale.
                // Reparenting keeps the world transform, so the object's own scale is not applied
                // twice.
                newText.transform.SetParent(null);
                newText.transform.localScale = localScale;

                newText.transform.SetParent(this.transform);

                // The first row's motion calls TextCompleted back, and that moves on to the next line.
                NarrativeMotionBase motion = newText.gameObject.AddComponent<NarrativeMotionBase>();
                if (!completionAssigned)
                {
                    motion.Play(TextCompleted, color, spacing, duration, 0.2f);
                    completionAssigned = true;
                }
                else
                {
                    motion.Play(() => { }, color, spacing, duration, 0.2f);
                }
            }
        }

        if (audioClip)
        {
            // Spatial clips play at this position every time. Non-spatial clips play only when no
            // super or hot clip holds the claim, and only super and hot clips take it.
            if (spatializeAudio)
            {
                AudioManager.Instance.PlayClip(audioClip, transform.position, 1f, null, 128, false, false, true, true);
            }
            else
            {
                if (_isPlayingSuperOrHot == null)
                {
                    AudioManager.Instance.PlayClip(audioClip, null, 1f, null, 128, false, false, true, true);
                    if (audioClip == _superClip || audioClip == _hotClip)
                    {
                        _isPlayingSuperOrHot = this;
                    }
                }
            }
        }
    }

    public void Play()
    {
        Debug.Log("TEXT COMPONENTS ARE DISABLED!");
    }

    public void Stop()
    {

    }

    public void TextCompleted()
    {
        // Releases the claim only if this instance made it, before moving on to the next phrase.
        if (_isPlayingSuperOrHot == this)
        {
            _isPlayingSuperOrHot = null;
        }

        ShowNext();
    }

    /// <summary>
    /// used for think gizmos which wasnt visible at the begining if started activated. fix textComponent obj without collider.
    /// waituntil  pausability could handle but i dont want bug chain
    /// </summary>
    /// <returns></returns>
    private IEnumerator OnBecameVisible()
    {
        // Waits 0.25 seconds of real time, which time scale does not affect, then shows the next
        // phrase if the look-at flags are set and the object is still active.
        float t = Time.realtimeSinceStartup;
        yield return new WaitUntil(() => Time.realtimeSinceStartup - t > 0.25f);

        if (_requiresLookAt && _lookatActive && gameObject.activeInHierarchy)
        {
            ShowNext();
        }
    }

    public void OnBecameInvisible()
    {
        // Same flag check as OnBecameVisible, but Stop is called at once, with no delay.
        if (_requiresLookAt && _lookatActive)
        {
            Stop();
        }
    }
}

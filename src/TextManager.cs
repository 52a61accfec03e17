using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Short texts shown to the player one after another, each in front of the head for its duration
/// (real time) with the text appear sound unless silent, using the mind controller's pooled words;
/// and the uptitle, one line kept above the view. It is made on first use.
/// </summary>
public class TextManager : MonoBehaviour
{
    private class QueuedText
    {
        public string text;
        public float delay;
        public float duration;
        public bool silent;
        public Action onFinished;
    }

    private static TextManager instance;
    private static Font[] loadedFonts;

    public float quickDuration = 1f;
    public float wordDuration = 1f;
    public float textDistance = 2f;
    public float uptitleFadeTime = 3f;
    public Vector3 uptitleOffset = new Vector3(0f, 0.35f, 1.5f);

    private readonly Queue<QueuedText> queue = new Queue<QueuedText>();
    private QueuedText current;
    private GameObject currentWord;
    private float timer;

    private TextMesh uptitle;
    private bool uptitleFadeOut;
    private bool uptitleRealtime;
    private float uptitleAlpha;

    public static TextManager THIS
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("_TextManager").AddComponent<TextManager>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Indexed by the value of TextOverlayFonts.
    /// </summary>
    public static Font[] fonts
    {
        get
        {
            if (loadedFonts == null)
            {
                string[] names = Enum.GetNames(typeof(TextOverlayFonts));
                loadedFonts = new Font[names.Length];
                for (int i = 0; i < names.Length; i++)
                {
                    loadedFonts[i] = Resources.Load("Fonts/Roboto-" + names[i].Substring("Roboto".Length)) as Font;
                }
            }
            return loadedFonts;
        }
    }

    public static void DisplayQuick(string text, float delay)
    {
        THIS.Enqueue(text, delay, THIS.quickDuration, false, null);
    }

    public static void DisplayQuick(string[] texts, bool silent, float delay)
    {
        for (int i = 0; i < texts.Length; i++)
        {
            THIS.Enqueue(texts[i], delay, THIS.quickDuration, silent, null);
        }
    }

    /// <summary>
    /// Shows the words in turn, each for its scaled duration; onFinished runs after the last.
    /// </summary>
    public static void Display(OverlayWord[] words, Action onFinished)
    {
        for (int i = 0; i < words.Length; i++)
        {
            THIS.Enqueue(words[i].word, 0f, THIS.wordDuration * words[i].durationScale, false, i == words.Length - 1 ? onFinished : null);
        }
    }

    /// <summary>
    /// Puts text on the uptitle line (an empty text clears it). Without overwrite a line already
    /// shown is kept. With fadeOut the line fades away over uptitleFadeTime, in real time when
    /// realtime is set.
    /// </summary>
    public static void SetUptitle(string text, bool overwrite, bool fadeOut, bool realtime)
    {
        THIS.ShowUptitle(text, overwrite, fadeOut, realtime);
    }

    /// <summary>
    /// True when no text is shown or waiting.
    /// </summary>
    public bool IsClean()
    {
        return current == null && queue.Count == 0;
    }

    private void Enqueue(string text, float delay, float duration, bool silent, Action onFinished)
    {
        queue.Enqueue(new QueuedText { text = text, delay = delay, duration = duration, silent = silent, onFinished = onFinished });
    }

    private void ShowUptitle(string text, bool overwrite, bool fadeOut, bool realtime)
    {
        if (uptitle == null)
        {
            uptitle = new GameObject("Uptitle").AddComponent<TextMesh>();
            uptitle.font = fonts[(int)TextOverlayFonts.RobotoRegular];
            uptitle.GetComponent<Renderer>().sharedMaterial = uptitle.font.material;
            uptitle.anchor = TextAnchor.MiddleCenter;
            uptitle.alignment = TextAlignment.Center;
            uptitle.characterSize = 0.02f;
            uptitle.fontSize = 60;
        }
        if (!overwrite && uptitle.text != string.Empty)
        {
            return;
        }
        uptitle.transform.SetParent(VrTrackingSystem.Avatar.Head, false);
        uptitle.transform.localPosition = uptitleOffset;
        uptitle.transform.localRotation = Quaternion.identity;
        uptitle.text = text;
        uptitleFadeOut = fadeOut;
        uptitleRealtime = realtime;
        uptitleAlpha = 1f;
        uptitle.color = Color.white;
    }

    private void Update()
    {
        if (uptitle != null && uptitleFadeOut && uptitleAlpha > 0f)
        {
            uptitleAlpha -= (uptitleRealtime ? Time.unscaledDeltaTime : Time.deltaTime) / uptitleFadeTime;
            uptitle.color = new Color(1f, 1f, 1f, Mathf.Max(uptitleAlpha, 0f));
            if (uptitleAlpha <= 0f)
            {
                uptitle.text = string.Empty;
            }
        }

        timer += Time.unscaledDeltaTime;
        if (current == null)
        {
            if (queue.Count > 0 && timer >= queue.Peek().delay)
            {
                Show(queue.Dequeue());
            }
        }
        else if (timer >= current.duration)
        {
            Hide();
        }
    }

    private void Show(QueuedText text)
    {
        current = text;
        timer = 0f;
        Transform head = VrTrackingSystem.Avatar.Head;
        currentWord = MonoBehaviourSingleton<MindController>.Instance.InstantiateWordMarkedUp(text.text);
        currentWord.transform.position = head.position + head.forward * textDistance;
        currentWord.transform.rotation = Quaternion.LookRotation(head.forward);
        currentWord.transform.localScale = Vector3.one;
        foreach (Renderer renderer in currentWord.GetComponentsInChildren<Renderer>())
        {
            renderer.material.color = Color.white;
        }
        if (!text.silent)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("TextFrontalAppear", null, 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX);
        }
    }

    private void Hide()
    {
        QueuedText finished = current;
        MonoBehaviourSingleton<MindController>.Instance.ReturnGameObjectToPool(currentWord);
        current = null;
        currentWord = null;
        timer = 0f;
        if (finished.onFinished != null)
        {
            finished.onFinished();
        }
    }
}

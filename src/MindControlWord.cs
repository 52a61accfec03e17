/*
 * Builds and animates one text message in one of four presentation styles, chosen by the style
 * field when Display runs. A caller constructs it with its owning sequence, text and delay, chains
 * setters to adjust scale, timing, audio, anchor point and render camera, then calls Display. Each
 * style spawns word objects through the MindController singleton and drives them with DOTween
 * sequences that run on unscaled time. Spawned objects and sequences are recorded in two lists so
 * CancelDisplayingWord can finish them early. The point and normal fields are shared by the
 * setters, the reference-point helpers and the display methods, and the helpers overwrite them.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using Assets.Scripts.Utilities;

public class MindControlWord
{
    /// <summary>
    /// Owning sequence; AddWord forwards to it so a chain of calls can keep adding words to the
    /// same sequence.
    /// </summary>
    public MindControlSequence sequence;
    public string word;
    public float shotOffset = 0f;
    /// <summary>
    /// Run from FullFrontal when a line's fly-out move finishes, so text with several ';'-separated
    /// lines can trigger it once per line.
    /// </summary>
    public Action OnComplete;
    /// <summary>
    /// Anchor position and surface normal. SetPointAndNormal fills them, and the reference-point
    /// helpers overwrite them whenever FullFrontal or AllAround runs.
    /// </summary>
    private Vector3 point;
    private Vector3 normal;
    /// <summary>
    /// Local position under the head transform, used only by the Overlay style.
    /// </summary>
    private Vector3 overlayOffset = Vector3.zero;

    public MindControlWordStyle style;
    /// <summary>
    /// When set, this replaces the FullFrontal audio position even if PositionizeSound is false.
    /// </summary>
    public Vector3? AudioPositionOverride;

    /// <summary>
    /// Objects that CancelDisplayingWord destroys. Overlay and World remove their own entries when
    /// their sequence completes, so a pooled object is not destroyed here.
    /// </summary>
    private List<GameObject> wordObjects = new List<GameObject>();
    private List<DG.Tweening.Sequence> wordSequences = new List<DG.Tweening.Sequence>();

    /// <summary>
    /// Lets FullFrontal keep a caller-supplied point (the normal still comes from the raycast) and
    /// makes Overlay and World log a warning when no point was given.
    /// </summary>
    private bool pointAndNormalSet = false;

    private const float flyInTime = 0.2f;
    private const float flyOutTime = 0.1f;
    private const float singleTextTime = 2f;
    private const float delayBetweenLines = 0.25f;

    public float delay = 0.4f;
    public float scale = 1.0f;
    /// <summary>
    /// Multiplies most durations and hold times. For example, 2 makes a FullFrontal line hold for 4
    /// s instead of 2 s.
    /// </summary>
    public float durationMulti = 1.0f;

    /// <summary>
    /// Key into AudioManager.AudioClips. A name missing from that dictionary fails at play time,
    /// not when it is set.
    /// </summary>
    public string audioClipName = "TextFrontalAppear";
    /// <summary>
    /// Used instead of audioClipName by FullFrontal in the scene named in its check, except when
    /// audioClipName is one of the two excluded names.
    /// </summary>
    public string audioClipNameHR = "HackerRoomOnScreenMessage";
    public bool PositionizeSound = true;
    /// <summary>
    /// Has effect only while ShowEffects is true; it then adds scramble fade tweens around each
    /// FullFrontal line.
    /// </summary>
    private bool scrambleTransition = true;
    /// <summary>
    /// Passed to SwitchCurrentRenderCamera at the start of FullFrontal.
    /// </summary>
    public int RenderCameraID = -1;
    public bool ShowEffects = true;

    /// <summary>
    /// Starting layout size for the FullFrontal group, used before the font sizes are recomputed
    /// and the group is resized to fit.
    /// </summary>
    private readonly Vector2 smallTextSeizedDelta = new Vector2(600, 600);
    public MindControlWord(MindControlSequence sequence, string word, float delay)
    {
        this.sequence = sequence;
        this.word = word;
        this.delay = delay;
    }

    /// <summary>
    /// Like most setters here it returns this so calls chain; the style is read only when Display
    /// runs.
    /// </summary>
    public MindControlWord SetStyle(MindControlWordStyle style)
    {
        this.style = style;
        return this;
    }

    public MindControlWord SetDurationMultiplier(float durationMulti)
    {
        this.durationMulti = durationMulti;
        return this;
    }

    /// <summary>
    /// With positionizeSound false, FullFrontal plays the clip without a position unless
    /// AudioPositionOverride is set.
    /// </summary>
    public MindControlWord SetAppearAudio(string audioClipName, bool positionizeSound = true)
    {
        this.audioClipName = audioClipName;
        this.PositionizeSound = positionizeSound;
        return this;
    }

    public MindControlWord SetAudioPositionOverrride(Vector3 audioPoistionOverride)
    {
        this.AudioPositionOverride = audioPoistionOverride;
        return this;
    }

    public MindControlWord SetOverlayOffset(Vector3 offset)
    {
        this.overlayOffset = offset;
        return this;
    }

    public MindControlWord SetScale(float scale)
    {
        this.scale = scale;
        return this;
    }

    public MindControlWord SetRenderCameraID(int id)
    {
        RenderCameraID = id;
        return this;
    }

    public MindControlWord ShowHideEffect(bool ShowEffects)
    {
        this.ShowEffects = ShowEffects;
        return this;
    }

    public MindControlWord SetScrambleTransmission(bool doScramble)
    {
        scrambleTransition = doScramble;
        return this;
    }
    /// <summary>
    /// Also sets the flag that FullFrontal, Overlay and World check.
    /// </summary>
    public MindControlWord SetPointAndNormal(Vector3 point, Vector3 normal)
    {
        this.point = point;
        this.normal = normal;
        pointAndNormalSet = true;
        return this;
    }

    /// <summary>
    /// Returns the word created by the sequence, not this, so setters chained after this call
    /// configure the new word.
    /// </summary>
    public MindControlWord AddWord(string word, float delay)
    {
        return sequence.AddWord(word, delay);
    }

    public MindControlWord SetShotOffset(float offset)
    {
        shotOffset = offset;
        return this;
    }

    /// <summary>
    /// Completing each sequence first runs its OnComplete, which returns pooled words to the pool,
    /// and only then are the remaining tracked objects destroyed. Words spawned by DisplayAllAround are never
    /// added to wordObjects, so they are not reached here.
    /// </summary>
    public void CancelDisplayingWord()
    {
        foreach (Sequence item in wordSequences)
        {
            // Complete jumps each sequence to its end state and fires its OnComplete before the
            // remaining objects are destroyed below.
            item.Complete();
        }
        foreach (GameObject item in wordObjects)
        {
            UnityEngine.Object.Destroy(item);
        }
        // Clearing both lists keeps a later Display or cancel from touching stale entries.
        wordSequences.Clear();
        wordObjects.Clear();
    }

    /// <summary>
    /// Any style value other than the four handled here shows nothing.
    /// </summary>
    public void Display()
    {
        if (style == MindControlWordStyle.FullFrontal)
        {
            DisplayFullFrontal();
        }
        else if (style == MindControlWordStyle.RandomAllAround)
        {
            DisplayAllAround();
        }
        else if (style == MindControlWordStyle.World)
        {
            DisplayWorld();
        }
        else if (style == MindControlWordStyle.Overlay)
        {
            DisplayOverlay();
        }
    }

    /// <summary>
    /// Attaches one word to the head so it follows the view, fades it in, moves it within head
    /// space, fades it out and returns it to the pool.
    /// </summary>
    private void DisplayOverlay()
    {
        if (!this.pointAndNormalSet)
        {
            Debug.LogWarning("Ustawiłeś tryb na World, ale nie podałeś punktu i kierunku. Będziesz się dziwił, że się pojawia w dziwnym miejscu");
        }

        GameObject gameWord = MonoBehaviourSingleton<MindController>.Instance.InstantiateWordMarkedUp(this.word);
        var child = gameWord.transform.GetChild(0);

        this.wordObjects.Add(gameWord);
        // Parented to the head, so the localPosition values below and the later DOLocalMove target
        // are in head space, not world space.
        gameWord.transform.parent = VrTrackingSystem.Avatar.Head;
        gameWord.transform.localPosition = overlayOffset;
        gameWord.transform.rotation = Quaternion.LookRotation((VrTrackingSystem.Avatar.Head.forward));
        
        float dist = Vector3.Distance(this.point, VrTrackingSystem.Avatar.Head.position);
        float distFinal = (dist / 5f) * scale;

        // The scale used below is flyOutTime times scale. For example, scale 1 gives a local scale
        // of 0.1 and scale 2 gives 0.2.
        distFinal = (flyOutTime)*scale;

        gameWord.gameObject.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 0f);
        child.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 0f);

        DG.Tweening.Sequence wordSequence = DOTween.Sequence();
        wordSequences.Add(wordSequence);

        // The whole sequence waits 0.15 s times durationMulti before its first tween.
        // SetUpdate(true) keeps it running while the time scale is zero.
        wordSequence.SetDelay(0.15F * durationMulti);
        wordSequence.SetUpdate(true);

        // This first Append lasts 0.5 s times durationMulti, which sets where the following Append
        // begins.
        wordSequence.Append(gameWord.transform.DOShakeRotation(0.5f*durationMulti, 0.0f, 10, 90, true)
            .SetDelay(0.0f).SetEase(Ease.InOutSine));

      
        wordSequence.Insert(0f, gameWord.transform.DOShakePosition(0.5f * durationMulti, (0.0f * distFinal)
            , 10, 90, false, true)
            .SetDelay(0.0f).SetEase(Ease.InOutSine));
        wordSequence.Insert(0f, gameWord.gameObject.GetComponent<Renderer>().material.DOColor(new Color(1f, 1f, 1f, 1.0f), flyOutTime*durationMulti));
        // The child's _TintColor rises to alpha 0.3 over 0.25 s times durationMulti, alongside the
        // main fade-in.
        wordSequence.Insert(0f, child.GetComponent<Renderer>().material.DOColor(new Color(1f, 1f, 1f, 0.3f), "_TintColor", delayBetweenLines*durationMulti).SetDelay(0.0f));

        gameWord.transform.localScale = Vector3.one * distFinal;

        // Starts after the shake and moves to point plus normal times 0.5 times (distFinal + 0.1),
        // in head space. With scale 1 that is point + normal * 0.1.
        wordSequence.Append(gameWord.transform.DOLocalMove((point+normal*.5f * (distFinal+ flyOutTime)), 0.75f * durationMulti, false).SetDelay(0.0f).SetEase(Ease.InOutSine));
        // Both fade-outs start at 0.5 s times durationMulti, overlapping the move.
        wordSequence.Insert(.5f * durationMulti, gameWord.gameObject.GetComponent<Renderer>().material.DOColor(new Color(1f, 1f, 1f, 0f), 0.75F * durationMulti).SetDelay(0.0f));
        wordSequence.Insert(.5f * durationMulti, child.GetComponent<Renderer>().material.DOColor(new Color(1f, 1f, 1f, 0f), "_TintColor", 0.5f * durationMulti).SetDelay(0.0f));
        // Plays the appear clip without a position, at shotOffset seconds into the sequence.
        wordSequence.InsertCallback(shotOffset, () =>
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips[audioClipName], null, 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, false, false, true, true);
        });
        // Untracks the word before pooling it, so a later cancel does not destroy a pooled object.
        wordSequence.OnComplete(() =>
        {
            wordObjects.Remove(gameWord);
            MonoBehaviourSingleton<MindController>.Instance.ReturnGameObjectToPool(gameWord);
        });
    }

    /// <summary>
    /// Stacks each ';'-separated line in a canvas layout group at the frontal point. Each line is
    /// animated in and out on staggered times, then the group is sized and oriented toward the
    /// viewer or the render-to-texture camera.
    /// </summary>
    private void DisplayFullFrontal()
    {
        MonoBehaviourSingleton<MindController>.Instance.SwitchCurrentRenderCamera(this.RenderCameraID);

        Vector3 originalPoint = this.point;
        // The helper always writes both outputs. Restoring the saved point keeps a caller-supplied
        // position while still taking the raycast normal.
        GetFrontalReferencePoint(out this.point, out this.normal);
        if (this.pointAndNormalSet)
        {
            this.point = originalPoint;
        }

        // In render-to-texture mode only the camera's x position is kept, with y and z set to
        // zero.
        if (MonoBehaviourSingleton<MindController>.Instance.RenderToTextureMode)
        {
            this.point = new Vector3(MonoBehaviourSingleton<MindController>.Instance.RenderToTextureCamera.transform.position.x, 0, 0);
        }

        GameObject textGroupObject = new GameObject();
        VerticalLayoutGroup group = textGroupObject.AddComponent<VerticalLayoutGroup>();

        group.GetComponent<RectTransform>().sizeDelta = smallTextSeizedDelta;

        if (MonoBehaviourSingleton<MindController>.Instance.RenderToTextureMode)
        {
            textGroupObject.transform.SetParent(MonoBehaviourSingleton<MindController>.Instance.RenderTextureCanvas);
        }
        else
        {
            textGroupObject.transform.SetParent(MonoBehaviourSingleton<MindController>.Instance.Canvas);
        }

        group.GetComponent<RectTransform>().localPosition = point;
        group.childForceExpandWidth = false;
        // The layer depends on whether the text is drawn for the render texture or for the normal
        // view.
        textGroupObject.SetLayerRecursively(MonoBehaviourSingleton<MindController>.Instance.RenderToTextureMode ? LayerMask.NameToLayer("Hotswitchable") : LayerMask.NameToLayer("TransparentFX"));
        // Only the group is tracked, so cancelling destroys all line objects with it.
        wordObjects.Add(textGroupObject);

        List<Text> texts = new List<Text>();//for size recalculation

        // Text without ';' gives one line. For example, "A;B" gives two lines, with B appearing
        // 0.25 s after A.
        string[] words = word.Split(';');

        for (int j = 0; j < words.Length; j++)
        {
            Text textObj = MonoBehaviourSingleton<MindController>.Instance.InstantiateWordMarkedUpCanvas(words[j], !this.pointAndNormalSet);
            textObj.transform.SetParent(group.transform);
            textObj.transform.localPosition = Vector3.zero;
           
            UITextScrambler contentScrambler = textObj.gameObject.AddComponent<UITextScrambler>();
            texts.Add(textObj);

            Sequence wordSequence = DOTween.Sequence();
            wordSequences.Add(wordSequence);

            wordSequence.SetUpdate(true);

            // Scramble in: FadeIn goes from 0 to 1 over 0.2 s, starting 0.1 s after the line's
            // fade-in. Without effects, FadeIn is set to 1 at once so the text shows fully.
            if (ShowEffects && scrambleTransition)
            {
                contentScrambler.FadeIn = 0;
                wordSequence.Insert(j * delayBetweenLines + flyInTime / 2, DOTween.To(() => contentScrambler.FadeIn, (x) => contentScrambler.FadeIn = x, 1, flyInTime).OnStart(() =>
                {
                    contentScrambler.ResetState();
                }));
            }
            else if (!ShowEffects)
            {
                contentScrambler.FadeIn = 1;
            }

            if (ShowEffects)
            {
                // Alpha rises to 1 over 0.2 s while the line moves to local z -2 over 0.4 s.
                wordSequence.Insert(j * delayBetweenLines, textObj.DOColor(new Color(textObj.color.r, textObj.color.g, textObj.color.b, 1.0f), flyInTime));
                wordSequence.Insert(j * delayBetweenLines, textObj.rectTransform.DOLocalMoveZ(-2, flyInTime * 2, false));
            }

            // The audio position is the override if set, otherwise point when PositionizeSound is
            // true, otherwise null for unpositioned sound.
            void __PlayAudioMethod()
            {
                Vector3? audioPos, audioPos2;

                audioPos = PositionizeSound ? new Vector3?(point) : null;
                audioPos2 = this.AudioPositionOverride;
                audioPos = !audioPos2.HasValue ? audioPos : this.AudioPositionOverride;

                if (SceneManager.GetActiveScene().name == "HackerRoomVR" && audioClipName != "SUPER" && audioClipName != "HOT")
                {
                    // In that scene the alternate clip plays with a RandomizePitchOnStart
                    // component added to the returned audio object.
                    MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips[audioClipNameHR], audioPos, flyOutTime, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, false, false, true, true).gameObject.AddComponent<RandomizePitchOnStart>().PitchRandomization = flyInTime;
                }
                else
                {
                    MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips[audioClipName], audioPos, 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerInterfaceSFX, 128, false, false, true, true);
                }
            }

            // Scheduled at j * 0.25 s so each line's sound lines up with the start of its fade-in.
            MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.Enqueue(__PlayAudioMethod, j * delayBetweenLines, true);

            if (ShowEffects)
            {
                wordSequence.Insert(((j) * (delayBetweenLines*.5f)) + singleTextTime*durationMulti, textObj.DOColor(new Color(textObj.color.r, textObj.color.g, textObj.color.b, 0.0f), flyOutTime).OnStart(() =>
                {
                    contentScrambler.ResetState();
                }));
            }

            // Hides the whole group, not only this line. The first line whose move-out finishes
            // therefore hides every line, and OnComplete runs once per line.
            void __DisableTextObjectMethod()
            {
                textGroupObject.SetActive(false);
                if (OnComplete != null)
                {
                    OnComplete();
                }
                 
            }
            wordSequence.Insert( (j * (delayBetweenLines * .5f)) + singleTextTime * durationMulti, textObj.rectTransform.DOLocalMoveZ(1.5f, flyOutTime, false).OnComplete(__DisableTextObjectMethod));

            if (ShowEffects && scrambleTransition)
            {
                // Scramble out begins 0.05 s before the line's fade-out and lasts 0.1 s.
                wordSequence.Insert(((j) * (delayBetweenLines * .5f)) + singleTextTime * durationMulti - flyOutTime/2f, DOTween.To(() => contentScrambler.FadeIn, (x) => contentScrambler.FadeIn = x, 0, flyOutTime).OnStart(() =>
                {
                    contentScrambler.ResetState();
                }));
            }
            else if (!ShowEffects)
            {
                contentScrambler.FadeIn = 1;
            }

            // Copied so the closure below sees this iteration's index. The for-loop variable is
            // shared by all iterations, so closures capturing it would read its final value.
            int currentJ = j;

            void __HideTextGroup()
            {
                // Acts only for a line that is not the last of a multi-line message. It hides the
                // group and plays the disappear sound, except in the scene named in the check.
                if((words.Length) > 1 && currentJ != words.Length - 1)
                {
                    if (textGroupObject != null)
                    {
                        textGroupObject.SetActive(false);
                    }

                    Vector3? audioPos, audioPos2;

                    audioPos = PositionizeSound ? new Vector3?(point) : null;
                    audioPos2 = this.AudioPositionOverride;
                    audioPos = !audioPos2.HasValue ? audioPos : this.AudioPositionOverride;

                    if (SceneManager.GetActiveScene().name != "HackerRoomVR")
                    {
                        MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(AudioManager.AudioClips["TextFrontalDisappear"], audioPos, 0.5f, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxUnscaledEnvironment, 128, false, false, true, true);
                    }
                }
            }
            MonoBehaviourSingleton<DelayedInvokeMarshal>.Instance.Enqueue(() =>
            {
                __HideTextGroup();
            } , (j) * (delayBetweenLines) + singleTextTime * durationMulti, true);
            
        }


        if (!MonoBehaviourSingleton<MindController>.Instance.RenderToTextureMode)
        {
            // The play rate is 1 / (2 * durationMulti + 0.05 * durationMulti). With durationMulti
            // 1 that is about 0.49, so the effect stretches over the display time.
            MonoBehaviourSingleton<Utilities.CameraEffects.CameraEffectsManager>.Instance["PlatzSciemPunch"].Play(Utilities.CameraEffects.PlayMode.Normal, 1f / (singleTextTime*durationMulti + flyInTime * delayBetweenLines*durationMulti));
            MonoBehaviourSingleton<Utilities.CameraEffects.CameraEffectsManager>.Instance["PlatzSciemPunch"].TimeScale = 1f / (singleTextTime*durationMulti + flyInTime * delayBetweenLines * durationMulti);
        }
        // The layout is forced now so each Text rect width is valid before font sizes are
        // recomputed from it.
        group.childForceExpandHeight = true;
        group.CalculateLayoutInputHorizontal();
        group.CalculateLayoutInputVertical();
        group.SetLayoutHorizontal();
        group.SetLayoutVertical();

        float height = 0;
        foreach (Text text in texts)
        {
            float desiredWidth = 600;
            // Rescales each line to fill 600 units. For example, a width of 300 at font size 40
            // gives ratio 2 and size 80, rounded down. The summed font sizes give the group
            // height.
            float ratio = desiredWidth / text.rectTransform.rect.width;

            text.fontSize = Mathf.FloorToInt(ratio * text.fontSize);

            text.transform.localScale = Vector3.one;

            height += text.fontSize;
        }
        group.childForceExpandWidth = true;
        group.SetLayoutHorizontal();
        group.SetLayoutVertical();

        group.GetComponent<RectTransform>().sizeDelta = new Vector2(600f, height);

        float dist = Vector3.Distance(this.point, VrTrackingSystem.Avatar.Head.position);
        // The final local scale is 0.002 * scale * scale * dist / 2. For example, scale 1 and dist
        // 4 give 0.004, so farther text is scaled up.
        float distFinal = scale * dist / 2f;

        if (!MonoBehaviourSingleton<MindController>.Instance.RenderToTextureMode)
        {
            group.GetComponent<RectTransform>().localScale = Vector3.one * 0.002f * scale * distFinal;
            // Taken before the group is rotated and handed to the global shader control as the
            // view direction.
            Vector3 vecDiff = group.transform.position - VrTrackingSystem.Avatar.Head.position;
            // LookAt points the group's forward at the head, then the 180-degree turn points it
            // away, which is the direction a canvas faces when its text reads correctly toward the
            // viewer.
            group.transform.LookAt(VrTrackingSystem.Avatar.Head.position, VrTrackingSystem.Avatar.Head.position + new Vector3(0, 100, 0) - point);
            group.transform.Rotate(group.transform.up, 180);
            GlobalVRShaderValueControl.Instance.GlobalVRSciemPunchViewDir = vecDiff;
        }
        else
        {
            // In render-to-texture mode the scale is fixed at 0.15 and the group faces the
            // render-to-texture camera instead of the head.
            group.GetComponent<RectTransform>().localScale = Vector3.one * 0.15f;
            group.transform.LookAt(MonoBehaviourSingleton<MindController>.Instance.RenderToTextureCamera.transform.position,
                MonoBehaviourSingleton<MindController>.Instance.RenderToTextureCamera.transform.position + new Vector3(0, 100, 0) - point);
            group.transform.Rotate(group.transform.up, 180);
        }
    }

    /// <summary>
    /// Iteration 0 shows the frontal display. Each of the other 29 iterations spawns one copy of
    /// the word at a random hit point around the head, then scales it up, flies it toward the
    /// viewer and fades it out.
    /// </summary>
    private void DisplayAllAround()
    {
        for (int i = 0; i < 30; i++)
        {
            if (i == 0)
            {
                DisplayFullFrontal();
                continue;
            }
            GetRandomAllAroundReferencePoint(out this.point, out this.normal);
            for (int j = 0; j < 1; j++)
            {
                GameObject gameWord = MonoBehaviourSingleton<MindController>.Instance.InstantiateWordMarkedUp(this.word);
                gameWord.transform.parent = null;
                gameWord.transform.position = point;
                // Forward runs from the head toward the point, so the word faces the head.
                gameWord.transform.rotation = Quaternion.LookRotation((-VrTrackingSystem.Avatar.Head.position + point));
                float dist = Vector3.Distance(this.point, VrTrackingSystem.Avatar.Head.position);
                // For example, a point 10 units from the head gives distFinal 2.
                float distFinal = dist / 5f;

                gameWord.gameObject.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 0f);

                DG.Tweening.Sequence wordSequence = DOTween.Sequence();
                wordSequence.SetDelay(j * 0.15F);
                wordSequence.SetUpdate(true);

                wordSequence.Append(gameWord.transform.DOShakeRotation(0.5f, 0.0f, 10, 90, true)
                    .SetDelay(0.0f).SetEase(Ease.InOutSine));
                wordSequence.Insert(0f, gameWord.transform.DOShakePosition(0.5f, (0.05f * distFinal), 10, 90, false, true)
                    .SetDelay(0.0f).SetEase(Ease.InOutSine));
                wordSequence.Insert(0f, gameWord.gameObject.GetComponent<Renderer>().material.DOColor(new Color(1f, 1f, 1f, 0.6f), flyOutTime));

                // Starts at zero scale and grows to distFinal over 0.5 s.
                gameWord.transform.localScale = Vector3.zero;

                wordSequence.Insert(0f, gameWord.transform.DOScale(1.0f * distFinal, 0.5f));
                // The word moves along its direction from the head to a distance of distFinal +
                // 0.1. A point hit at 10 units therefore ends 2.1 units from the head.
                wordSequence.Append(gameWord.transform.DOMove((VrTrackingSystem.Avatar.Head.position + (point - VrTrackingSystem.Avatar.Head.position).normalized * 1f * (distFinal + flyOutTime)), 0.75f, false).SetDelay(0.0f).SetEase(Ease.InOutSine));
                // The fade-out waits 0.1 s past the 0.5 s mark and then lasts 0.3 s.
                wordSequence.Insert(.5f, gameWord.gameObject.GetComponent<Renderer>().material.DOColor(new Color(1f, 1f, 1f, .0f), 0.3f).SetDelay(flyOutTime));

                wordSequence.OnComplete(() =>
                {
                    MonoBehaviourSingleton<MindController>.Instance.ReturnGameObjectToPool(gameWord);
                });
            }
        }
    }

    /// <summary>
    /// Places one word in world space at point, facing into the surface along -normal, then fades
    /// it in, lifts it off the surface, fades it out and pools it.
    /// </summary>
    private void DisplayWorld()
    {
        if (!this.pointAndNormalSet)
        {
            Debug.LogWarning("Ustawiłeś tryb na World, ale nie podałeś punktu i kierunku. Będziesz się dziwił, że się pojawia w dziwnym miejscu");
        }

        for (int j = 0; j < 1; j++)
        {
            GameObject gameWord = MonoBehaviourSingleton<MindController>.Instance.InstantiateWordMarkedUp(this.word);
            var child = gameWord.transform.GetChild(0);

            this.wordObjects.Add(gameWord);
            gameWord.transform.parent = null;
            gameWord.transform.position = point;
            gameWord.transform.rotation = Quaternion.LookRotation(-normal);
            float dist = Vector3.Distance(this.point, VrTrackingSystem.Avatar.Head.position);
            float distFinal = (dist / 5f) * scale;

            // As in Overlay, the scale is flyOutTime times scale, so scale 1 gives 0.1.
            distFinal = (flyOutTime) * scale;

            gameWord.gameObject.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 0f);
            child.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 0f);

            DG.Tweening.Sequence wordSequence = DOTween.Sequence();  
            DG.Tweening.Sequence wordArrow = DOTween.Sequence();
            wordSequences.Add(wordSequence);

            wordSequence.SetDelay(j * 0.15F*durationMulti);
            wordSequence.SetUpdate(true);

            wordArrow.SetDelay(j * 0.15F * durationMulti);
            wordArrow.SetUpdate(true);

            if (j != 0)
            {
                wordSequence.Append(gameWord.transform.DOShakeRotation(0.5f * durationMulti, 60, 10, 90, true)
                    .SetDelay(0.0f).SetEase(Ease.InOutSine));

                wordSequence.Insert(0f, gameWord.transform.DOShakePosition(0.5f * durationMulti, (flyOutTime * distFinal)
                    , 10, 90, false, true)
                    .SetDelay(0.0f).SetEase(Ease.InOutSine));
            }
            else
            {
                wordSequence.Append(gameWord.transform.DOShakeRotation(0.5f * durationMulti, 0.0f, 10, 90, true)
                    .SetDelay(0.0f).SetEase(Ease.InOutSine));

                wordSequence.Insert(0f, gameWord.transform.DOShakePosition(0.5f * durationMulti, (0.0f * distFinal)
                    , 10, 90, false, true)
                    .SetDelay(0.0f).SetEase(Ease.InOutSine));
            }

            if (j == 0)
            {
                wordSequence.Insert(0f, gameWord.gameObject.GetComponent<Renderer>().material.DOColor(new Color(1f, 1f, 1f, 1.0f), flyOutTime* durationMulti));
                wordSequence.Insert(0f, child.GetComponent<Renderer>().material.DOColor(new Color(1f, 1f, 1f, 0.3f), "_TintColor", delayBetweenLines* durationMulti));
            }
            else
            {
                wordSequence.Insert(0f, gameWord.gameObject.GetComponent<Renderer>().material.DOColor(new Color(1f, 1f, 1f, flyInTime), flyOutTime * durationMulti));
            }

            gameWord.transform.localScale = Vector3.one * 1f * distFinal;

            // Moves to point + normal * 0.5 * (distFinal + 0.1) in world space; with scale 1 the
            // word lifts 0.1 units off the surface.
            wordSequence.Append(gameWord.transform.DOMove(point + (normal * 0.5f * (distFinal + flyOutTime)), 0.75f* durationMulti, false).SetDelay(0.0f).SetEase(Ease.InOutSine));
            wordSequence.Insert(.5f* durationMulti, gameWord.gameObject.GetComponent<Renderer>().material.DOColor(new Color(1f, 1f, 1f, 0f), 0.75f* durationMulti).SetDelay(0.0f));
            wordSequence.Insert(.5f* durationMulti, child.GetComponent<Renderer>().material.DOColor(new Color(1f, 1f, 1f, 0f), "_TintColor", 0.5f* durationMulti).SetDelay(0.0f));
            // Untracks the word before returning it to the pool, for the same reason as in
            // Overlay.
            wordSequence.OnComplete(() =>
            {
                wordObjects.Remove(gameWord);
                MonoBehaviourSingleton<MindController>.Instance.ReturnGameObjectToPool(gameWord);
            });
        }
    }

    /// <summary>
    /// Casts 10 units along the head's forward direction. With no hit, the point is 10 units ahead
    /// and the normal faces back toward the head; a hit replaces both.
    /// </summary>
    private void GetFrontalReferencePoint(out Vector3 point, out Vector3 normal)
    {
        RaycastHit raycast = new RaycastHit();

        Physics.Raycast(VrTrackingSystem.Avatar.Head.position, VrTrackingSystem.Avatar.Head.forward, out raycast, 10f, MonoBehaviourSingleton<MindController>.Instance.raycastMask, QueryTriggerInteraction.Ignore);

        point = VrTrackingSystem.Avatar.Head.position + VrTrackingSystem.Avatar.Head.forward * 10;
        normal = -VrTrackingSystem.Avatar.Head.forward;

        if (raycast.collider != null)
        {
            point = raycast.point;
            normal = raycast.normal;
        }

        // With a hit farther than 1.5 units, the point moves one unit along the surface normal.
        // With no hit, raycast stays default (zero point and normal), so adding its normal leaves
        // the point unchanged.
        if (Vector3.Distance(raycast.point, VrTrackingSystem.Avatar.Head.position) > 1.5f)
        {
            point = point + raycast.normal.normalized;
        }
    }

    /// <summary>
    /// Same as the frontal helper, but along a uniformly random direction and without the one-unit
    /// offset from the surface.
    /// </summary>
    private void GetRandomAllAroundReferencePoint(out Vector3 point, out Vector3 normal)
    {
        RaycastHit raycast = new RaycastHit();

        Vector3 vec = UnityEngine.Random.onUnitSphere;

        Physics.Raycast(VrTrackingSystem.Avatar.Head.position, vec, out raycast, 10f, MonoBehaviourSingleton<MindController>.Instance.raycastMask, QueryTriggerInteraction.Ignore);

        point = VrTrackingSystem.Avatar.Head.position + vec * 10;
        normal = -vec;

        if (raycast.collider != null)
        {
            point = raycast.point;
            normal = raycast.normal;
        }
    }
}

/*
 * Drives full-screen transitions. DoTransition creates a TransitionEffect, starts its Run
 * coroutine and returns it so callers can chain setters; those settings apply because Run waits
 * one frame before reading them. Run covers the screen by tweening the shared material's _Cutoff
 * from 0 to 1, or by running a registered custom coroutine. While covered it invokes the action
 * and, when a scene is set, runs ChangeScene, which loads the new scene additively and unloads the
 * old one; it then uncovers. Material, textures, currentEffect and the status flags are static, so
 * the most recent DoTransition replaces the effect that ChangeScene reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using MEC;

using static UnityEngine.SceneManagement.SceneManager;

/// <summary>
/// Handles screen transitions, automatic scene switching and stuff that relates to that
/// </summary>
public class Transitions : MonoBehaviour
{
    [SerializeField] protected Material transitionMaterial;
    [SerializeField] RectTransform loadUI;

    [SerializeField] TransitionInfo[] transitionTextures;

    /// <summary>
    /// Static, so entries survive scene changes; when a style appears twice, the first texture
    /// registered is kept.
    /// </summary>
    static Dictionary<TransitionStyle, Texture2D> materialTextures = new Dictionary<TransitionStyle, Texture2D>();
    /// <summary>
    /// Run looks up any style that has no texture here, so each style used must appear in one of
    /// the two dictionaries.
    /// </summary>
    protected static Dictionary<TransitionStyle, Func<IEnumerator<float>>> customTransitions = new Dictionary<TransitionStyle, Func<IEnumerator<float>>>();

    [Serializable]
    struct TransitionInfo
    {
        [HideInInspector] public string name;

        public TransitionStyle transitionStyle;
        public Texture2D texture;
    }

    protected static Material mainMaterial;
    protected static TransitionEffect currentEffect;
    /// <summary>
    /// Run sets this to 1 before covering and to -1 before uncovering.
    /// </summary>
    protected static int transitionDirection = 0;
    
    /// <summary>
    /// True only between the end of covering and the start of uncovering.
    /// </summary>
    public static bool ScreenCovered = false;
    public static bool TransitionPlaying = false;
    static RectTransform loadScreen;

    public static string lastLoadedScene;

    /// <summary>
    /// The material and load screen come from whichever instance ran Start last.
    /// </summary>
    public virtual void Start()
    {
        for (int i = 0; i < transitionTextures.Length; i++)
        {

            Texture2D texture = transitionTextures[i].texture;
            TransitionStyle style = transitionTextures[i].transitionStyle;

            if (!materialTextures.ContainsKey(style))
            {
                materialTextures.Add(style, texture);
            }
        }

        mainMaterial = transitionMaterial;
        loadScreen = loadUI;
    }

    public static TransitionEffect DoTransition()
    {
        currentEffect = new TransitionEffect();
        Timing.RunCoroutine(currentEffect.Run());
        return currentEffect;
    }

    public class TransitionEffect
    {
        public float _transitionInTime = 1f, _transitionOutTime = 1f;
        public bool _unscaledTime = true;
        /// <summary>
        /// -1 and an empty name both mean no scene. If both are set, lastLoadedScene takes the name
        /// while ChangeScene loads the index.
        /// </summary>
        public int _sceneToLoad = -1;
        public string _sSceneToLoad = "";
        public bool _showLoadScreen;

        public Ease _easeIn = Ease.Linear, _easeOut = Ease.Linear;
        Color _color = Color.black;

        bool _unloadLevelObjects = true;
        bool _resetTimeScaleAfterTransition = true;

        TransitionStyle _effectIn, _effectOut;
        Action _action;
        /// <summary>
        /// A time scale of -1 means unset: covering leaves the current scale alone, and uncovering
        /// uses 1.
        /// </summary>
        float _waitBetween, _delay, _timeScaleIn = -1f, _timeScaleOut = -1f;
        bool _disableInput;

        /// <summary>
        /// The out time defaults to the in time; SetDuration(0.5f) gives 0.5 s each way, while
        /// SetDuration(0.5f, 0.8f) gives 0.5 s and then 0.8 s.
        /// </summary>
        public TransitionEffect SetDuration(float transitionInTime = 1f, float? transitionOutTime = null)
        {
            _transitionInTime = transitionInTime;
            _transitionOutTime = transitionOutTime == null ? transitionInTime : (float)transitionOutTime;
            return this;
        }

        public TransitionEffect SetWaitTime(float waitBetween = 1f)
        {
            _waitBetween = waitBetween;
            return this;
        }

        public TransitionEffect SetColor(Color color)
        {
            _color = color;
            return this;
        }

        public TransitionEffect SetAction(Action action)
        {
            _action = action;
            return this;
        }

        public TransitionEffect SetUpdate(bool unscaledTime)
        {
            _unscaledTime = unscaledTime;
            return this;
        }

        public TransitionEffect SetScene(int sceneToLoad)
        {
            _sceneToLoad = sceneToLoad;
            return this;
        }

        public TransitionEffect SetScene(string sceneToLoad)
        {
            _sSceneToLoad = sceneToLoad;
            return this;
        }

        public TransitionEffect SetStyle(TransitionStyle effectIn, TransitionStyle? effectOut = null)
        {
            _effectIn = effectIn;
            _effectOut = effectOut == null ? effectIn : (TransitionStyle)effectOut;
            return this;
        }

        /// <summary>
        /// Unlike SetStyle and SetDuration, a missing out value keeps the earlier out ease, Linear
        /// by default, instead of copying the in ease.
        /// </summary>
        public TransitionEffect SetEase(Ease easeIn, Ease? easeOut = null)
        {
            _easeIn = easeIn;

            if (easeOut != null)
                _easeOut = (Ease)easeOut;

            return this;
        }

        public TransitionEffect DisableInput(bool disableInput = true)
        {
            _disableInput = disableInput;
            return this;
        }

        public TransitionEffect SetTimeScale(float? timeScaleIn = null, float? timeScaleOut = null)
        {
            if (timeScaleIn != null)
                _timeScaleIn = (float)timeScaleIn;

            if (timeScaleOut != null)
                _timeScaleOut = (float)timeScaleOut;

            return this;
        }

        public TransitionEffect SetDelay(float delay)
        {
            _delay = delay;
            return this;
        }

        public TransitionEffect KeepTimeScaleAfterTransition()
        {
            _resetTimeScaleAfterTransition = false;
            return this;
        }

        public TransitionEffect UnloadLevelObjects(bool unload = true)
        {
            _unloadLevelObjects = unload;
            return this;
        }

        public TransitionEffect ShowLoadScreen(bool showLoadScreen = true)
        {
            _showLoadScreen = showLoadScreen;
            return this;
        }

        public IEnumerator<float> Run()
        {
            // The one-frame wait lets the setters chained onto the DoTransition result run before
            // any field is read.
            yield return Timing.WaitForOneFrame;

            // With unscaled timing, waits are multiplied by the current scale: a 1 s delay at
            // scale 0.5 becomes 0.5, and from the frozen pause menu at scale 0 it becomes 0.
            float timeScaleMultiplier = _unscaledTime ? Time.timeScale : 1f;
            yield return Timing.WaitForSeconds(_delay * timeScaleMultiplier);

            transitionDirection = 1;
            ScreenCovered = false;
            TransitionPlaying = true;

            if (_timeScaleIn >= 0f)
                Time.timeScale = _timeScaleIn;

            if (_disableInput && PlayerInput.instance != null) PlayerInput.instance.DisableInput();

            mainMaterial.SetColor("_Color", _color);

            if (materialTextures.ContainsKey(_effectIn))
            {
                mainMaterial.SetTexture("_TransitionTex", materialTextures[_effectIn]);
                mainMaterial.SetFloat("_Fade", 1f);
                mainMaterial.SetFloat("_Cutoff", 0f);

                // Passing _unscaledTime to DOTween's SetUpdate makes the tween ignore
                // Time.timeScale when it is true.
                yield return Timing.WaitUntilDone(mainMaterial.DOFloat(1f, "_Cutoff", _transitionInTime).SetEase(_easeIn).SetUpdate(_unscaledTime).WaitForCompletion());
            }
            else
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(customTransitions[_effectIn]()));
            }

            ScreenCovered = true;

            // Runs while the screen is fully covered, so changes it makes are not seen.
            _action?.Invoke();

            if (_sSceneToLoad.Length > 0)
            {
                lastLoadedScene = _sSceneToLoad;
            }
            else if (_sceneToLoad >= 0)
            {
                lastLoadedScene = System.IO.Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(_sceneToLoad));
            }

            if (_sceneToLoad >= 0 || _sSceneToLoad.Length > 0)
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(ChangeScene(_unloadLevelObjects), 
                                                                      Segment.RealtimeUpdate));

            yield return Timing.WaitForSeconds(_waitBetween * timeScaleMultiplier);

            transitionDirection = -1;
            // The time scale is restored before uncovering, so a scale-driven reveal is not
            // stalled.
            Time.timeScale = _timeScaleOut >= 0f ? _timeScaleOut : 1f;
            ScreenCovered = false;

            if (materialTextures.ContainsKey(_effectOut))
            {
                mainMaterial.SetTexture("_TransitionTex", materialTextures[_effectOut]);
                mainMaterial.SetFloat("_Cutoff", 1f);
                mainMaterial.SetFloat("_Fade", 1f);

                yield return Timing.WaitUntilDone(mainMaterial.DOFloat(0f, "_Cutoff", _transitionOutTime).SetEase(_easeOut).SetUpdate(_unscaledTime).WaitForCompletion());

                // Zeroing both values afterwards leaves the material fully clear.
                mainMaterial.SetFloat("_Cutoff", 0f);
                mainMaterial.SetFloat("_Fade", 0f);
            }
            else
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(customTransitions[_effectOut]()));
            }

            // Returns the color to black, the default that _color starts with.
            mainMaterial.SetColor("_Color", Color.black);

            if (_disableInput && PlayerInput.instance != null) PlayerInput.instance.EnableInput();

            if (_resetTimeScaleAfterTransition) Time.timeScale = 1f;
            TransitionPlaying = false;
        }
    }


    static IEnumerator<float> ChangeScene(bool unloadLevelObjects)
    {
        AudioManager.instance.StopAllSounds();

        if (unloadLevelObjects)
        {
            if (PauseMenu.instance != null)
                PauseMenu.instance.UnloadLevelObjects();
        }

        // The old camera's listener is removed so the old and new scenes do not both hold a
        // listener while both are loaded.
        if (Camera.main != null) Destroy(Camera.main.GetComponent<AudioListener>());
        if (CameraController.instance != null) CameraController.instance.camEnabled = false;
        if (Player.instance != null) Player.instance.gameObject.SetActive(false);

        // Reads currentEffect, so it follows the most recent DoTransition rather than the one that
        // started this load.
        if (currentEffect._showLoadScreen)
        {
            ShowLoadScreen();
        }

        // Matches the 0.25 s slide-in of the load screen.
        yield return Timing.WaitForSeconds(0.25f);

        // Read before loading; an additive load does not change the active scene, so this names
        // the scene to unload.
        string currentScene = GetActiveScene().name;

        AsyncOperation loadOperation;

        // A build index takes precedence over a name when both are set.
        if (currentEffect._sceneToLoad >= 0)
        {
            loadOperation = LoadSceneAsync(currentEffect._sceneToLoad, LoadSceneMode.Additive);
        }
        else
        {
            loadOperation = LoadSceneAsync(currentEffect._sSceneToLoad, LoadSceneMode.Additive);
        }

        loadOperation.allowSceneActivation = true;

        yield return Timing.WaitUntilDone(loadOperation);

        loadOperation = UnloadSceneAsync(currentScene);      
        yield return Timing.WaitUntilDone(loadOperation);

        // Two extra frames pass before the load screen starts to hide.
        for (int i = 0; i < 2; i++)
        {
            yield return Timing.WaitForOneFrame;
        }

        HideLoadScreen();

        Time.timeScale = 1f;
    }

    static void ShowLoadScreen()
    {
        // Starts 100 units below its resting place and slides up over 0.25 s.
        loadScreen.anchoredPosition = new Vector2(0f, -100f);
        loadScreen.DOAnchorPosY(0f, 0.25f);
        loadScreen.gameObject.SetActive(true);
    }

    static void HideLoadScreen()
    {
        // Does nothing if the load screen was never shown; otherwise it slides down over 1 s and
        // deactivates once the slide ends.
        if (loadScreen.gameObject.activeSelf)
        {
            loadScreen.anchoredPosition = new Vector2(0f, 0f);
            loadScreen.DOAnchorPosY(-100f, 1f).OnComplete(() => 
            {
                loadScreen.gameObject.SetActive(false);
            });
        }
    }

    private void OnValidate()
    {
        for (int i = 0; i < transitionTextures.Length; i++)
        {
            // Labels each inspector entry with its style so the array reads by name in the editor.
            transitionTextures[i].name = transitionTextures[i].transitionStyle.ToString();
        }
    }
}

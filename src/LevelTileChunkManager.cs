/*
 * Holds two separate helpers: a table that shortens Unity key code names for display, and a
 * manager that survives scene loads and keeps only currentChunk active among its child chunks. The
 * first manager turns all chunks on, then two frames later turns them off and turns currentChunk
 * back on; SetChunk switches chunks by child name. A later copy turns its chunks off in Awake and
 * destroys itself in Start. The action registered with CleanUpLevel clears the instance so a
 * manager in the next scene can take over.
 */
using System.Collections.Generic;
using UnityEngine;
using MEC;

using static MECExtensionMethods;

public class KeycodeAbbreviator {
    static Dictionary<string, string> keycodeAbbreviations = new Dictionary<string, string> {
		// Keypad.
		{ "KeypadPeriod", "." },
		{ "KeypadDivide", "/" },
		{ "KeypadMultiply", "*" },
		{ "KeypadMinus", "-" },
		{ "KeypadPlus", "+" },
		{ "KeypadEnter", "Enter" },
		{ "KeypadEquals", "=" },

		// Other.
		{ "DoubleQuote", "\"" },
		{ "Ampersand", "&" },
		{ "RightBracket", "]" },
		{ "LeftBracket", "[" },
		{ "LeftCurlyBracket", "{" },
		{ "RightCurlyBracket", "}" },
		{ "RightControl", "RCtrl" },
		{ "LeftControl", "LCtrl" },
		{ "LeftShift", "LShift" },
		{ "RightShift", "RShift" },
		{ "ScrollLock", "ScrlLck" },
		{ "RightAlt", "RAlt" },
		{ "LeftAlt", "LAlt" },
		{ "LeftCommand", "LCmd" },
		{ "LeftApple", "LApple" },
		{ "LeftWindows", "LWin" },
		{ "RightCommand", "RCmd" },
		{ "RightApple", "RApple" },
		{ "RightWindows", "RWin" },

		// It's really irritating how KeyCode.Alpha1 is "1" and KeyCode.Keypad1 is "1",
		// while KeyCode.Backspace is "Backspace" and *not* "⌫"
		{ "Keypad1", "1" },
		{ "Keypad2", "2" },
		{ "Keypad3", "3" },
		{ "Keypad4", "4" },
		{ "Keypad5", "5" },
		{ "Keypad6", "6" },
		{ "Keypad7", "7" },
		{ "Keypad8", "8" },
		{ "Keypad9", "9" }
	};

    public static string AbbreviateKeycode(string keycode) {
        // Names without an entry come back unchanged: "Space" stays "Space", while "KeypadPlus"
        // becomes "+".
        if (keycodeAbbreviations.ContainsKey(keycode)) {
            return keycodeAbbreviations[keycode];
        }

        return keycode;
    }

    public static string AbbreviateKeycode(KeyCode keycode) {
        // Goes through the enum name, which is the form the dictionary keys use, such as
        // "LeftShift".
        return AbbreviateKeycode(keycode.ToString());
    }
}

public class LevelTileChunkManager : MonoBehaviour {
    public static LevelTileChunkManager instance;

    public GameObject currentChunk;
    public GameObject[] chunks;

    void Awake() {
        // Awake runs before any Start sets instance, so only a copy that arrives while a manager
        // already exists turns its chunks off here.
        if (instance != null) {
            SetChunksActive(false);
        }
    }

    void Start() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
            // All chunks are enabled first, so their components are enabled and can start before
            // _Start turns them off.
            SetChunksActive(true);
        }
        else {
            Destroy(gameObject);
            return;
        }

        CleanUpLevel.AppendAction(ResetManager);

        // CancelWith stops the coroutine if this GameObject is destroyed before the two frames
        // pass.
        Timing.RunCoroutine(_Start().CancelWith(gameObject));
    }

    void SetChunksActive(bool active) {
        for (int i = 0; i < chunks.Length; i++) {
            chunks[i].SetActive(active);
        }
    }

    IEnumerator<float> _Start() {
        yield return Timing.WaitForOneFrame;
        yield return Timing.WaitForOneFrame;

        SetChunksActive(false);
        currentChunk.SetActive(true);
    }

    public void SetChunk(string newChunkName) {
        // Find looks only at direct children by name; an unknown name leaves the current chunk
        // unchanged.
        Transform newChunkTransform = transform.Find(newChunkName);

        // The chunk exists
        if (newChunkTransform) {
            currentChunk.SetActive(false);

            currentChunk = newChunkTransform.gameObject;
            currentChunk.SetActive(true);
        }
    }

    void ResetManager() {
        // Clearing instance before destruction lets the next scene's manager claim it in Start.
        instance = null;
        Destroy(gameObject);
    }
}

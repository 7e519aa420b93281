// Stand-in for the cInput package (rebindable keyboard and mouse input): actions are bound to
// UnityEngine.KeyCode names ("Mouse0".."Mouse2" are the mouse buttons, as in Input.GetKey), axes join
// two actions, and every reader asks the stand-in UnityEngine.Input. Written from the game's calls only.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class cInput
{
    static readonly Dictionary<string, string> keyByAction = new Dictionary<string, string>();
    static readonly Dictionary<string, string> defaultKeyByAction = new Dictionary<string, string>();
    static readonly Dictionary<string, string[]> actionsByAxis = new Dictionary<string, string[]>();
    static readonly HashSet<string> forbiddenKeys = new HashSet<string>();
    static readonly KeyCode[] keyboardKeys = ((KeyCode[])Enum.GetValues(typeof(KeyCode)))
        .Where(code => code != KeyCode.None && !code.ToString().StartsWith("Mouse") && !code.ToString().StartsWith("Joystick"))
        .ToArray();

    static string actionAwaitingKey;

    /// <summary>
    /// The first key given to an action is its default and its binding; later calls for the same
    /// action (every new GameController runs Awake again) keep the binding the player chose.
    /// </summary>
    public static void SetKey(string action, string key)
    {
        if (defaultKeyByAction.ContainsKey(action)) return;
        defaultKeyByAction[action] = key;
        keyByAction[action] = key;
    }

    public static void SetAxis(string axis, string negativeAction, string positiveAction)
    {
        actionsByAxis[axis] = new[] { negativeAction, positiveAction };
    }

    /// <summary>A forbidden key is never taken by ChangeKey.</summary>
    public static void ForbidKey(string key)
    {
        forbiddenKeys.Add(key);
    }

    /// <summary>
    /// Waits for the next keyboard key pressed that is not forbidden and binds it to the action; the
    /// wait is checked whenever cInput is read. This stand-in keeps one binding an action and has no
    /// other device to choose, so the slot and the flags change nothing.
    /// </summary>
    public static void ChangeKey(string action, int input, bool option1, bool option2, bool option3, bool option4, bool option5)
    {
        actionAwaitingKey = action;
    }

    public static void ResetInputs()
    {
        foreach (KeyValuePair<string, string> binding in defaultKeyByAction)
            keyByAction[binding.Key] = binding.Value;
    }

    public static bool GetButton(string action)
    {
        return Read(action, Input.GetKey);
    }

    public static bool GetButtonDown(string action)
    {
        return Read(action, Input.GetKeyDown);
    }

    public static bool GetButtonUp(string action)
    {
        return Read(action, Input.GetKeyUp);
    }

    /// <summary>Keys are digital, so the axis is -1, 0 or 1 with no smoothing.</summary>
    public static float GetAxis(string axis)
    {
        return GetAxisRaw(axis);
    }

    public static float GetAxisRaw(string axis)
    {
        string[] actions;
        if (!actionsByAxis.TryGetValue(axis, out actions)) return 0f;
        return (GetButton(actions[1]) ? 1f : 0f) - (GetButton(actions[0]) ? 1f : 0f);
    }

    /// <summary>The name of the key bound to the action, "None" when it has none.</summary>
    public static string GetText(string action)
    {
        ListenForNewKey();
        string key;
        return keyByAction.TryGetValue(action, out key) ? key : "None";
    }

    static bool Read(string action, Func<KeyCode, bool> keyState)
    {
        ListenForNewKey();
        string key;
        KeyCode code;
        return keyByAction.TryGetValue(action, out key) && Enum.TryParse(key, out code) && keyState(code);
    }

    static void ListenForNewKey()
    {
        if (actionAwaitingKey == null) return;
        foreach (KeyCode code in keyboardKeys)
        {
            if (!Input.GetKeyDown(code) || forbiddenKeys.Contains(code.ToString())) continue;
            keyByAction[actionAwaitingKey] = code.ToString();
            actionAwaitingKey = null;
            return;
        }
    }
}

/*
 * Tracks a fixed set of key bindings, one slot per InputNames entry, with its default at the same
 * index in DefaultKeys. Update polls each bound key every frame into three parallel flag arrays
 * that other code reads by slot index. MyOnGUI draws a grid of labels and buttons: clicking a
 * button arms that slot, and the next KeyDown event with a real key rebinds it. LoadInputs runs
 * when the singleton is created and reads each slot from PlayerPrefs, falling back to its default.
 * Rebinds last across runs only after SaveInputs is called.
 */
using System;
using UnityEngine;

/// <summary>
/// The player's key bindings. Each frame it reads which bound keys are held (isInput), went down
/// (isInputDown) or came up (isInputUp). MyOnGUI draws the bindings: a click on one waits for
/// the next key. Bindings are kept in PlayerPrefs.
/// </summary>
public class CustomInputs : SingletonMonoBehaviour<CustomInputs>
{
    public static readonly string[] InputNames = new string[]
    {
        "Forward", "Backward", "Left", "Right", "Run", "Jump", "Crouch", "Toggle crouch",
        "Activate", "Drop", "Crafting", "Reload", "Map", "Inventory", "Creative menu",
        "God mode", "Look around"
    };

    public static readonly KeyCode[] DefaultKeys = new KeyCode[]
    {
        KeyCode.W, KeyCode.S, KeyCode.A, KeyCode.D, KeyCode.LeftShift, KeyCode.Space, KeyCode.C, KeyCode.LeftControl,
        KeyCode.E, KeyCode.G, KeyCode.Tab, KeyCode.R, KeyCode.M, KeyCode.I, KeyCode.U,
        KeyCode.F10, KeyCode.LeftAlt
    };

    /// <summary>
    /// Cloned so that rebinding a slot leaves DefaultKeys untouched, since LoadInputs still needs
    /// them as fallbacks.
    /// </summary>
    public KeyCode[] inputKey = (KeyCode[])DefaultKeys.Clone();
    public bool[] isInput = new bool[DefaultKeys.Length];
    public bool[] isInputDown = new bool[DefaultKeys.Length];
    public bool[] isInputUp = new bool[DefaultKeys.Length];

    /// <summary>
    /// The slot armed by a click in MyOnGUI, or -1 when no slot waits for a key.
    /// </summary>
    private int waitingForKey = -1;

    protected override void singletonCreated()
    {
        this.LoadInputs();
    }

    protected void Update()
    {
        for (int i = 0; i < this.inputKey.Length; i++)
        {
            this.isInput[i] = Input.GetKey(this.inputKey[i]);
            this.isInputDown[i] = Input.GetKeyDown(this.inputKey[i]);
            this.isInputUp[i] = Input.GetKeyUp(this.inputKey[i]);
        }
    }

    public void MyOnGUI()
    {
        if (this.waitingForKey >= 0 && Event.current.type == EventType.KeyDown && Event.current.keyCode != KeyCode.None)
        {
            this.inputKey[this.waitingForKey] = Event.current.keyCode;
            this.waitingForKey = -1;
        }
        for (int i = 0; i < this.inputKey.Length; i++)
        {
            // Nine rows per column: slot 10 gives i / 9 = 1 and i % 9 = 1, so x = 460 and y = 55.
            float x = 20f + (i / 9) * 440f;
            float y = 20f + (i % 9) * 35f;
            GUI.Label(new Rect(x, y, 200f, 30f), InputNames[i]);
            if (GUI.Button(new Rect(x + 210f, y, 200f, 30f), (this.waitingForKey == i) ? "press a key" : this.inputKey[i].ToString()))
                this.waitingForKey = i;
        }
    }

    public void SaveInputs()
    {
        for (int i = 0; i < this.inputKey.Length; i++)
            PlayerPrefs.SetInt("Input " + InputNames[i], (int)this.inputKey[i]);
        PlayerPrefs.Save();
    }

    public void LoadInputs()
    {
        for (int i = 0; i < this.inputKey.Length; i++)
            this.inputKey[i] = (KeyCode)PlayerPrefs.GetInt("Input " + InputNames[i], (int)DefaultKeys[i]);
    }
}

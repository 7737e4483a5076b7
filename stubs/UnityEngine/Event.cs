// Stand-in for the engine's Event: the immediate-mode GUI's current event. With no screen, an OnGUI pass is a repaint, but a key that went down through Input is the KeyDown event (with its keyCode) of the next OnGUI pass.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Event
    {
        private static readonly Event currentEvent = new Event();
        private static readonly Queue<KeyCode> keysDown = new Queue<KeyCode>();

        public EventType type = EventType.Repaint;
        public KeyCode keyCode;

        public static Event current { get { return currentEvent; } }

        // A key (not a mouse button) that went down waits for the next OnGUI pass.
        internal static void KeyWentDown(KeyCode key)
        {
            if (key < KeyCode.Mouse0 || key > KeyCode.Mouse6) keysDown.Enqueue(key);
        }

        // Before an OnGUI pass: the next key that went down, if any, is the current event.
        internal static void BeginGUI()
        {
            if (keysDown.Count == 0) return;
            currentEvent.type = EventType.KeyDown;
            currentEvent.keyCode = keysDown.Dequeue();
        }

        // After an OnGUI pass: back to a repaint.
        internal static void EndGUI()
        {
            currentEvent.type = EventType.Repaint;
            currentEvent.keyCode = KeyCode.None;
        }

        internal static void Reset()
        {
            keysDown.Clear();
            EndGUI();
        }
    }

    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12 }
}

// Stand-in for the engine's Event: the immediate-mode GUI's current event. With no screen, every OnGUI pass is a repaint.
namespace UnityEngine
{
    public class Event
    {
        private static readonly Event currentEvent = new Event();

        public EventType type = EventType.Repaint;
        public KeyCode keyCode;

        public static Event current { get { return currentEvent; } }
    }

    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12 }
}

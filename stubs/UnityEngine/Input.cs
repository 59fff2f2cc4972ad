// Stand-in for the Unity engine: touches and key presses that a host sets for the next frame only.
namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None = 0, Escape = 27 }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static Touch[] touches = new Touch[0];
        static KeyCode keyDown;

        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKeyDown(KeyCode key) => key != KeyCode.None && key == keyDown;

        public static void SetTouches(params Touch[] t) => touches = t;
        public static void SetKeyDown(KeyCode k) => keyDown = k;
        internal static void EndFrame() { touches = new Touch[0]; keyDown = KeyCode.None; }
    }
}

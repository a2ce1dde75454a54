// Stand-in for Unity's Input: the mouse is set by the host with SetMouse; a press is "down" only in the first
// frame that runs after it.
namespace UnityEngine
{
    public static class Input
    {
        static bool pressed;
        static int changedFrame = -1;

        public static Vector3 mousePosition { get; private set; }

        public static void SetMouse(Vector3 screenPos, bool pressed)
        {
            mousePosition = screenPos;
            if (Input.pressed == pressed) return;
            Input.pressed = pressed;
            changedFrame = Time.frames;
        }

        public static bool GetMouseButton(int button) => button == 0 && pressed;
        public static bool GetMouseButtonDown(int button) => GetMouseButton(button) && Time.frames == changedFrame + 1;
    }
}

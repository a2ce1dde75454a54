// Stand-in for Unity's Screen, Camera, RectTransformUtility, LineRenderer and Material: nothing is drawn.
// The screen is 1920 x 1080 pixels (landscape, as the app's canvas). A camera is orthographic (orthographicSize 5
// world units = half the screen height) centred on its position: ScreenToWorldPoint keeps z as the distance from
// it. The UI canvas is a screen-space overlay whose world origin is the screen centre, 1 unit a pixel, so
// RectTransformUtility.WorldToScreenPoint adds the screen centre to a UI point (whatever the camera).
using System;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public class Camera : Behaviour
    {
        public float depth;
        public float orthographicSize = 5;

        public static Camera main => GameObject.Find("Main Camera")?.GetComponent<Camera>();

        float UnitsPerPixel => 2 * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) =>
            new Vector2(worldPoint.x + Screen.width / 2f, worldPoint.y + Screen.height / 2f);
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class LineRenderer : Component
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[0];
        public float startWidth = 1, endWidth = 1;
        public Color startColor = Color.white, endColor = Color.white;
        Material instanceMaterial;

        public Material material => instanceMaterial ??= new Material();

        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, value);
        }

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
    }
}

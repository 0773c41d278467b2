// Stand-in for Unity's UnityEngine.Gizmos: editor drawing, which is never shown here; the colour is kept.
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Keeps only the colour; the Draw calls are empty here, while Unity draws them in the Scene
    /// view.
    /// </summary>
    public static class Gizmos
    {
        private static Color s_color = Color.white;

        static Gizmos()
        {
            Engine.Resetting += () => s_color = Color.white;
        }

        public static Color color
        {
            get { return s_color; }
            set { s_color = value; }
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }
}

// Stand-in for the engine's built-in UI resources: the shared default UI material that a Graphic without its own material reports.
namespace UnityEngine.UI
{
    internal static class UIDefaults
    {
        private static Material s_Material;

        static UIDefaults()
        {
            UnityEngine.StandIn.Engine.Resetting += () => s_Material = null;
        }

        public static Material Material
        {
            get
            {
                if (s_Material == null)
                {
                    s_Material = new Material(Shader.Find("UI/Default"));
                    s_Material.name = "Default UI Material";
                }
                return s_Material;
            }
        }
    }
}

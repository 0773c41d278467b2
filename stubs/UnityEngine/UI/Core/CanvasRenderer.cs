// Stand-in for Unity's UnityEngine.CanvasRenderer: the component that draws a UI graphic; nothing is drawn here.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
    }
}

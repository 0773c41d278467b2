// Stand-in for Unity's UnityEngine.UI.GraphicRaycaster: the component that lets a canvas receive pointer input; no pointer exists here, it is enabled or disabled only.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
    }
}

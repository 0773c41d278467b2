// Stand-in for Unity's UnityEngine.EventSystems.BaseInput: the input source an input module reads (a base class only here).
namespace UnityEngine.EventSystems
{
    public class BaseInput : UIBehaviour
    {
    }
}

// Stand-in for Unity's UnityEngine.UI.InputField: a text-entry Selectable (named as a required component only).
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
    }
}

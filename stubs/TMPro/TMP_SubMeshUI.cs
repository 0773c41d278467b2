// Stand-in for TextMesh Pro's TMPro.TMP_SubMeshUI: the child graphic that draws a label's sprites or fallback-font glyphs; nothing is drawn here.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_SubMeshUI : MaskableGraphic
    {
    }
}

// Stand-in for TextMesh Pro's asset types TMPro.TMP_SpriteAsset (inline sprites) and TMPro.TMP_FontAsset (fonts): named assets, no glyph data.
using UnityEngine;

namespace TMPro
{
    public class TMP_SpriteAsset : ScriptableObject
    {
    }

    public class TMP_FontAsset : ScriptableObject
    {
    }
}

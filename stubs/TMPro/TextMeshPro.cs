// Stand-in for TextMesh Pro's TMPro.TextMeshPro: a TextMesh Pro label placed in the world rather than on a canvas.
namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
    }
}

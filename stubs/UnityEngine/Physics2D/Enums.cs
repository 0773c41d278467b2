// Stand-in for Unity's 2D physics enums: RigidbodyType2D (how a body moves) and ForceMode2D (how AddForce applies).
namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }
}

// Stand-in helper for the engine's transform maths: quaternion products and rotations used by Transform.
namespace UnityEngine.StandIn
{
    internal static class QMath
    {
        public static Quaternion Multiply(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n <= 0f)
            {
                return new Quaternion(0f, 0f, 0f, 1f);
            }
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        public static Quaternion Normalize(Quaternion q)
        {
            float n = (float)System.Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            if (n < 1e-12f)
            {
                return new Quaternion(0f, 0f, 0f, 1f);
            }
            return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        public static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            // v' = v + 2w(u x v) + 2u x (u x v), with u the vector part of q.
            float cx = q.y * v.z - q.z * v.y;
            float cy = q.z * v.x - q.x * v.z;
            float cz = q.x * v.y - q.y * v.x;
            float ccx = q.y * cz - q.z * cy;
            float ccy = q.z * cx - q.x * cz;
            float ccz = q.x * cy - q.y * cx;
            return new Vector3(
                v.x + 2f * (q.w * cx + ccx),
                v.y + 2f * (q.w * cy + ccy),
                v.z + 2f * (q.w * cz + ccz));
        }
    }
}

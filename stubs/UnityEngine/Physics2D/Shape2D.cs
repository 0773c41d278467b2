// Stand-in helper for the engine's 2D physics geometry: a collider's world shape as a box with rounded corners (a plain box has radius 0, a circle has no box), with overlap, contact and cast tests.
using System;

namespace UnityEngine.StandIn
{
    internal struct Shape2D
    {
        // Shapes closer than this count as touching.
        internal const float TouchTolerance = 0.0001f;

        public Vector2 center;
        public Vector2 half;
        public float radius;

        public static Shape2D Box(Vector2 center, Vector2 half)
        {
            Shape2D s;
            s.center = center;
            s.half = half;
            s.radius = 0f;
            return s;
        }

        public static Shape2D Circle(Vector2 center, float radius)
        {
            Shape2D s;
            s.center = center;
            s.half = Vector2.zero;
            s.radius = radius;
            return s;
        }

        // Negative inside, zero on the outline, positive outside.
        public float SignedDistance(Vector2 p)
        {
            float qx = Math.Abs(p.x - center.x) - half.x;
            float qy = Math.Abs(p.y - center.y) - half.y;
            float ox = Math.Max(qx, 0f);
            float oy = Math.Max(qy, 0f);
            float outside = (float)Math.Sqrt(ox * ox + oy * oy);
            float inside = Math.Min(Math.Max(qx, qy), 0f);
            return outside + inside - radius;
        }

        public bool Contains(Vector2 p)
        {
            return SignedDistance(p) <= 0f;
        }

        // The gap between two shapes (negative or zero when they overlap).
        public static float Separation(Shape2D a, Shape2D b)
        {
            float dx = Math.Max(0f, Math.Abs(a.center.x - b.center.x) - (a.half.x + b.half.x));
            float dy = Math.Max(0f, Math.Abs(a.center.y - b.center.y) - (a.half.y + b.half.y));
            float coreGap = (float)Math.Sqrt(dx * dx + dy * dy);
            if (coreGap > 0f)
            {
                return coreGap - a.radius - b.radius;
            }
            // Inner boxes overlap: the smaller penetration along an axis, as a negative gap.
            float px = a.half.x + b.half.x + a.radius + b.radius - Math.Abs(a.center.x - b.center.x);
            float py = a.half.y + b.half.y + a.radius + b.radius - Math.Abs(a.center.y - b.center.y);
            return -Math.Min(px, py);
        }

        public static bool Touch(Shape2D a, Shape2D b)
        {
            return Separation(a, b) <= TouchTolerance;
        }

        // Where two touching shapes meet: a point on b's outline, and the normal pointing from b
        // towards a.
        public static void Contact(Shape2D a, Shape2D b, out Vector2 point, out Vector2 normal)
        {
            float ax0 = a.center.x - a.half.x, ax1 = a.center.x + a.half.x;
            float ay0 = a.center.y - a.half.y, ay1 = a.center.y + a.half.y;
            float bx0 = b.center.x - b.half.x, bx1 = b.center.x + b.half.x;
            float by0 = b.center.y - b.half.y, by1 = b.center.y + b.half.y;

            float dx = Math.Max(0f, Math.Abs(a.center.x - b.center.x) - (a.half.x + b.half.x));
            float dy = Math.Max(0f, Math.Abs(a.center.y - b.center.y) - (a.half.y + b.half.y));
            if (dx > 0f || dy > 0f)
            {
                // Inner boxes apart: the nearest points of the two inner boxes give the direction.
                float pax, pbx, pay, pby;
                NearestOnIntervals(ax0, ax1, bx0, bx1, out pax, out pbx);
                NearestOnIntervals(ay0, ay1, by0, by1, out pay, out pby);
                Vector2 onA = new Vector2(pax, pay);
                Vector2 onB = new Vector2(pbx, pby);
                normal = (onA - onB).normalized;
                point = onB + normal * b.radius;
                return;
            }

            // Inner boxes overlap: push out along the axis of least penetration.
            float px = a.half.x + b.half.x + a.radius + b.radius - Math.Abs(a.center.x - b.center.x);
            float py = a.half.y + b.half.y + a.radius + b.radius - Math.Abs(a.center.y - b.center.y);
            float midX = (Math.Max(ax0, bx0) + Math.Min(ax1, bx1)) * 0.5f;
            float midY = (Math.Max(ay0, by0) + Math.Min(ay1, by1)) * 0.5f;
            if (px < py)
            {
                float sign = a.center.x >= b.center.x ? 1f : -1f;
                normal = new Vector2(sign, 0f);
                point = new Vector2(b.center.x + sign * (b.half.x + b.radius), midY);
            }
            else
            {
                float sign = a.center.y >= b.center.y ? 1f : -1f;
                normal = new Vector2(0f, sign);
                point = new Vector2(midX, b.center.y + sign * (b.half.y + b.radius));
            }
        }

        // The nearest points of intervals [a0, a1] and [b0, b1]: the middle of their overlap, or
        // their facing ends.
        private static void NearestOnIntervals(float a0, float a1, float b0, float b1, out float onA, out float onB)
        {
            if (a1 < b0)
            {
                onA = a1;
                onB = b0;
            }
            else if (b1 < a0)
            {
                onA = a0;
                onB = b1;
            }
            else
            {
                onA = onB = (Math.Max(a0, b0) + Math.Min(a1, b1)) * 0.5f;
            }
        }

        // Sweeps a box of half size castHalf with rounded corners castRadius (a ray has both zero)
        // from origin along the unit direction for up to maxDistance. On a hit gives the distance
        // travelled, the contact point on this shape and its surface normal there. A sweep that
        // starts overlapping hits at distance 0 with the normal opposite to the direction.
        public bool Cast(Vector2 origin, Vector2 direction, float maxDistance, Vector2 castHalf, float castRadius,
            out float distance, out Vector2 point, out Vector2 normal)
        {
            distance = 0f;
            point = origin;
            normal = -direction;

            // The swept centre hits the grown shape: this shape grown by the cast shape.
            Shape2D grown;
            grown.center = center;
            grown.half = half + castHalf;
            grown.radius = radius + castRadius;

            if (grown.SignedDistance(origin) < -TouchTolerance * 0.01f)
            {
                point = ContactPointFor(origin, castHalf, Vector2.zero, false);
                return true;
            }

            float best = float.PositiveInfinity;
            Vector2 bestNormal = Vector2.zero;
            bool bestIsFace = true;

            float t;
            Vector2 n;
            if (RayBox(origin, direction, grown.center, new Vector2(grown.half.x + grown.radius, grown.half.y), out t, out n) && t < best)
            {
                best = t;
                bestNormal = n;
            }
            if (grown.radius > 0f)
            {
                if (RayBox(origin, direction, grown.center, new Vector2(grown.half.x, grown.half.y + grown.radius), out t, out n) && t < best)
                {
                    best = t;
                    bestNormal = n;
                }
                for (int i = 0; i < 4; i++)
                {
                    Vector2 corner = new Vector2(
                        grown.center.x + ((i & 1) == 0 ? -grown.half.x : grown.half.x),
                        grown.center.y + ((i & 2) == 0 ? -grown.half.y : grown.half.y));
                    // A corner that only ties with a face leaves the face hit in place.
                    if (RayCircle(origin, direction, corner, grown.radius, out t) && t < best)
                    {
                        best = t;
                        bestNormal = (origin + direction * t - corner).normalized;
                        bestIsFace = false;
                    }
                }
            }

            if (float.IsPositiveInfinity(best) || best > maxDistance)
            {
                return false;
            }
            distance = best;
            normal = bestNormal;
            point = ContactPointFor(origin + direction * best, castHalf, bestNormal, bestIsFace);
            return true;
        }

        // The contact point on this shape for a cast shape whose centre is at p, touching along
        // the given normal (or overlapping when the normal is zero).
        private Vector2 ContactPointFor(Vector2 p, Vector2 castHalf, Vector2 n, bool face)
        {
            if (n == Vector2.zero)
            {
                return p;
            }
            if (face && (n.x == 0f || n.y == 0f))
            {
                if (n.x != 0f)
                {
                    float y = MiddleOfOverlap(p.y - castHalf.y, p.y + castHalf.y, center.y - half.y, center.y + half.y);
                    return new Vector2(center.x + Math.Sign(n.x) * (half.x + radius), y);
                }
                float x = MiddleOfOverlap(p.x - castHalf.x, p.x + castHalf.x, center.x - half.x, center.x + half.x);
                return new Vector2(x, center.y + Math.Sign(n.y) * (half.y + radius));
            }
            // A rounded corner: the corner of this shape's inner box, out along the normal.
            Vector2 corner = new Vector2(
                center.x + (n.x < 0f ? -half.x : half.x),
                center.y + (n.y < 0f ? -half.y : half.y));
            return corner + n * radius;
        }

        private static float MiddleOfOverlap(float a0, float a1, float b0, float b1)
        {
            float lo = Math.Max(a0, b0);
            float hi = Math.Min(a1, b1);
            if (lo > hi)
            {
                return Math.Abs(lo - a1) < Math.Abs(hi - a0) ? lo : hi;
            }
            return (lo + hi) * 0.5f;
        }

        // First entry of the ray into an axis-aligned box; the normal is that of the face entered.
        private static bool RayBox(Vector2 o, Vector2 d, Vector2 c, Vector2 h, out float t, out Vector2 normal)
        {
            t = 0f;
            normal = Vector2.zero;
            float enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = axis == 0 ? o.x : o.y;
                float da = axis == 0 ? d.x : d.y;
                float lo = (axis == 0 ? c.x : c.y) - (axis == 0 ? h.x : h.y);
                float hi = (axis == 0 ? c.x : c.y) + (axis == 0 ? h.x : h.y);
                if (Math.Abs(da) < 1e-12f)
                {
                    if (oa < lo || oa > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - oa) / da;
                float t2 = (hi - oa) / da;
                float faceSign = -1f;
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                    faceSign = 1f;
                }
                if (t1 > enter)
                {
                    enter = t1;
                    normal = axis == 0 ? new Vector2(faceSign, 0f) : new Vector2(0f, faceSign);
                }
                exit = Math.Min(exit, t2);
            }
            if (float.IsNegativeInfinity(enter) || enter > exit || enter < -TouchTolerance)
            {
                return false;
            }
            t = Math.Max(enter, 0f);
            return true;
        }

        // First entry of the ray into a circle.
        private static bool RayCircle(Vector2 o, Vector2 d, Vector2 c, float r, out float t)
        {
            t = float.PositiveInfinity;
            Vector2 m = o - c;
            float b = Vector2.Dot(m, d);
            float cc = m.sqrMagnitude - r * r;
            float dd = d.sqrMagnitude;
            if (dd < 1e-12f)
            {
                return false;
            }
            // Solve |m + d t|^2 = r^2 for a unit-length d.
            float disc = b * b - dd * cc;
            if (disc < 0f)
            {
                return false;
            }
            float hit = (-b - (float)Math.Sqrt(disc)) / dd;
            if (hit < -TouchTolerance)
            {
                return false;
            }
            t = Math.Max(hit, 0f);
            return true;
        }
    }
}

// Stand-in for the "fts" ballistic-trajectory helper: launch solutions for projectiles under constant gravity (y is up).
using System;
using UnityEngine;

public static class fts
{
    /// <summary>
    /// Finds the launch velocity that carries a projectile from proj_pos to target while it moves
    /// across the ground plane (x and z) at lateral_speed and reaches max_height at the top of its
    /// arc, together with the gravity (a positive number, pulling down) that such an arc needs.
    /// Returns false when there is no such arc: a lateral speed that is not positive, a target
    /// straight above or below, or a max_height below the start or the target.
    /// </summary>
    public static bool solve_ballistic_arc_lateral(Vector3 proj_pos, float lateral_speed, Vector3 target, float max_height, out Vector3 fire_velocity, out float gravity)
    {
        fire_velocity = Vector3.zero;
        gravity = 0f;

        if (lateral_speed <= 0f)
        {
            return false;
        }

        double dx = target.x - proj_pos.x;
        double dz = target.z - proj_pos.z;
        double lateralDistance = Math.Sqrt(dx * dx + dz * dz);
        if (lateralDistance < 1e-6)
        {
            return false;
        }

        // Height climbed from the start to the top, and dropped from the top to the target.
        double rise = max_height - proj_pos.y;
        double drop = max_height - target.y;
        if (rise < 0.0 || drop < 0.0)
        {
            return false;
        }

        // The flight lasts as long as the lateral motion needs. Under gravity g, climbing a height
        // h to a standstill takes sqrt(2h/g), and so does falling h from one; so the climb and the
        // fall together take (sqrt(2 rise) + sqrt(2 drop)) / sqrt(g), which must equal the flight time.
        double flightTime = lateralDistance / lateral_speed;
        double sum = Math.Sqrt(2.0 * rise) + Math.Sqrt(2.0 * drop);
        double g = sum * sum / (flightTime * flightTime);

        // Starting upward speed that comes to rest exactly after climbing rise: v^2 = 2 g rise.
        double verticalSpeed = Math.Sqrt(2.0 * g * rise);

        fire_velocity = new Vector3(
            (float)(dx / lateralDistance * lateral_speed),
            (float)verticalSpeed,
            (float)(dz / lateralDistance * lateral_speed));
        gravity = (float)g;
        return true;
    }
}

/*
 * Launches the object's 2D rigidbody on an arc that lands at a target point. It samples flight
 * times, keeps the solution whose gravity best matches the body's current gravity, and writes that
 * solution's velocity and gravity scale back to the body.
 */
using UnityEngine;

public class BallisticProjectile : MonoBehaviour
{
    [SerializeField] private Rigidbody2D _rb;
    public Rigidbody2D RigidBody2D => _rb;

    public bool SetTargetLandPos(Vector2 targetPos, float heightAdd)
    {
        Vector2 pos = transform.position;

        // wants collider, it will use collider height to calculate maximum ballistic height and the destination...
        // ... but it takes some time till collider "inits" and its bounds on first frame is 0
        float startArcMaxHeight = Mathf.Max(pos.y, targetPos.y) + heightAdd;

        Vector3 vSolFirst = Vector3.zero;
        Vector3 vSol;
        float gravity;
        float arcFirstGravity = 999;
        float arcSolGravity = 9999;
        // Downward gravity as a positive number. For example, gravityScale 2 with gravity.y -9.81
        // gives 19.62, which each candidate arc's gravity is compared against.
        float currentGravity = _rb.gravityScale*-Physics2D.gravity.y;
        bool atLeastOneSolution = false;

        // Tries t = 0.2, 0.4 … 9.8 and stops at the first step that fails to beat the best
        // solution kept so far.
        for (float t = 0.2f; t < 10f; t += 0.2f)
        {
            if (fts.solve_ballistic_arc_lateral(pos, t, targetPos, startArcMaxHeight, out vSol, out arcSolGravity)
                && Mathf.Abs(arcSolGravity-currentGravity) < Mathf.Abs(arcFirstGravity-currentGravity))
            {
                arcFirstGravity = arcSolGravity;
                vSolFirst = vSol;
                atLeastOneSolution = true;
            }
            else if(atLeastOneSolution)
            {
                break;
            }
        }

        if (atLeastOneSolution)
        {
            _rb.velocity = vSolFirst;
            // Inverts the formula used for currentGravity, so the body falls with exactly the
            // chosen arc's gravity.
            _rb.gravityScale = -arcFirstGravity / Physics2D.gravity.y;

            return true;
        }
        else
        {
            Debug.Log("BallisticProjectile::SetTargetLandPos() - No fire solution");
            return false;
        }
    }
}

/*
 * Each physics step moves this object a fixed fraction toward target and turns it to face it, but
 * only while it is farther than two units away.
 */
using UnityEngine;

public class Follower : MonoBehaviour
{
    public Transform target;
    public float lerp = .02f;

    private void FixedUpdate()
    {
        FollowTarget();
    }

    void FollowTarget()
    {

        var distance = Vector3.Distance(transform.position, target.position);
        if (distance > 2f)
        {


            // With lerp 0.02 and a 10 unit gap, one step covers 0.2 units, so the approach slows
            // as the gap shrinks.
            transform.position = Vector3.Lerp(transform.position, target.position, lerp);

            transform.rotation = Quaternion.LookRotation(target.position - transform.position, transform.up);
        }
    }
}

/*
 * Holds a child animation at its first frame while the time since Start is less than the object's
 * z position. For example, an object at z = 2.5 starts animating 2.5 seconds after Start, and one
 * at z ≤ 0 starts at once.
 */
using UnityEngine;

public class AnimationOffset : MonoBehaviour
{
    private float t0;
    private Animation anim;

    // Use this for initialization
    void Start()
    {
        t0 = Time.time;
        anim = GetComponentInChildren<Animation>();
    }

    void FixedUpdate()
    {
        if (Time.time - t0 < transform.position.z)
        {
            anim.Rewind();
        }
    }
}

/*
 * Flies a seagull around a target point. Start randomizes the clip speeds, flight speed, heading
 * and an offset from the target, creating a target at the gull's spawn position if none is set.
 * Each frame, AnimationControl cycles the fly and glide clips, occasionally blends in look-around
 * or squeak, and picks new offsets. MoveControl then steers toward the target plus offset by
 * changing stored pitch, roll and yaw angles while moving forward at constant speed.
 */
using UnityEngine;

public class SeagullControl : MonoBehaviour
{
    public Transform targetTransform;
    float speed = 7;
    Animation anim;
    /// <summary>
    /// Desired Euler attitude accumulated across frames. The actual rotation is slerped toward it.
    /// </summary>
    Vector3 angles = Vector3.zero;
    float lastAnimStart;
    float animLength;
    Vector3 targetOffset;

    public float radius = 10.0f;
    public float radiusY = 5.0f;


    // Use this for initialization
    void Start()
    {
        anim = GetComponentInChildren<Animation>();
        animLength = anim.clip.length;
        lastAnimStart = Time.time;
        anim["seagull_001_fly_1_60"].speed = Random.Range(1.0f, 2.5f);
        anim["seagull_002_glide_1_150"].speed = Random.Range(1.0f, 3.0f);
        speed = Random.Range(6.0f, 7.0f);

        // The integer overload yields whole degrees from 0 to 359.
        angles.y = Random.Range(0, 360);
        transform.rotation = Quaternion.Euler(angles);
        // With the defaults the offset falls within ±10 horizontally and ±5 vertically.
        targetOffset = new Vector3(Random.Range(-radius, radius), Random.Range(-radiusY, radiusY), Random.Range(-radius, radius));

        if (targetTransform == null)
        {
            // The fallback target stays at the spawn point, so the gull circles where it started.
            GameObject go = new GameObject(name + "Target");
            go.transform.position = transform.position;
            targetTransform = go.transform;
            go.transform.parent = Utils.GetDynamicTransform();
        }
    }

    void AnimationControl()
    {

        // One draw is shared by every check. Because Time.deltaTime/10 is below Time.deltaTime/6,
        // a squeak or offset change can only fire in a frame where look-around also fires.
        float rand = Random.Range(0.0f, 1.0f);

        float secondsBetweenSqueakAttempt = 10.0f;
        float secondsBetweenLookAroundAttempt = 6.0f;
        float secondsBetweenPositionChangeAttempt = 10.0f;
        float crossFadeTime = 0.8f;

        //leaving the seagull flying makes it more busy, so i'll randomly change the animation using cross fade for transitioning into lookAround or glide
        if (Time.time - lastAnimStart > animLength)
        {
            // When the current clip's length has elapsed, the gull picks glide with chance 0.2 and
            // flying otherwise.
            if (rand < 0.2f)
            {
                anim.CrossFade("seagull_002_glide_1_150", crossFadeTime);
                animLength = anim["seagull_002_glide_1_150"].length;
            }
            else
            {
                anim.CrossFade("seagull_001_fly_1_60", crossFadeTime);
                animLength = anim["seagull_001_fly_1_60"].length;
            }
            lastAnimStart = Time.time;
        }

        // A per-frame chance of deltaTime/6 averages about one attempt every 6 seconds. At 60 fps
        // that is roughly 0.0028 per frame.
        if (rand < (Time.deltaTime / secondsBetweenLookAroundAttempt))
        {
            anim.Blend("seagull_004_lookAround_1_95");
        }

        // Squeaks never overlap a playing squeak clip or sound, and each one gets random pitch and
        // volume.
        if (rand < (Time.deltaTime / secondsBetweenSqueakAttempt) && !anim.IsPlaying("seagull_003_squeak_1_31") && !audio.isPlaying)
        {
            anim.Blend("seagull_003_squeak_1_31");
            audio.pitch = Random.Range(0.5f, 1.5f);
            audio.volume = Random.Range(0.1f, 1.0f);
            audio.Play();
        }

        if (rand < (Time.deltaTime / secondsBetweenPositionChangeAttempt))
        {
            targetOffset = new Vector3(Random.Range(-radius, radius), Random.Range(-radiusY, radiusY), Random.Range(-radius, radius));
        }

    }

    void MoveControlOld()
    {
        Vector3 myVector = transform.forward;
        Vector3 otherVector = targetTransform.position + targetOffset - transform.position;
        otherVector.Normalize();
        Vector3 cross = Vector3.Cross(myVector, otherVector );

        float dot = Vector3.Dot(cross, transform.up);

        if (dot > 0.7f)
        {
            dot = 0.7f;
        }
        if (dot < -0.7f)
        {
            dot = -0.7f;
        }

        Debug.Log(dot);

        Quaternion lookAtRotation = Quaternion.LookRotation(otherVector);

        transform.rotation = Quaternion.Slerp(transform.rotation, lookAtRotation, Time.deltaTime * 0.25f);
        
        transform.position += transform.forward * Time.deltaTime * speed;
    }

    void MoveControl()
    {
        float speedH = 90.0f;
        float inputH; //vertical y look direction is flipped
        float inputV; //horizontal
        Vector3 otherVector = targetTransform.position + targetOffset;
        // The aim height is floored at 1, so the gull never steers below y = 1.
        if (otherVector.y < 1)
        {
            otherVector.y = 1;
        }

        Vector3 toTargetVector = otherVector - transform.position;
        toTargetVector.Normalize();

        //up down
        if (otherVector.y < transform.position.y - 0.4f)
        {
            inputH = 1.0f;
        }
        else if (otherVector.y > transform.position.y + 0.4f)
        {
            inputH = -1.0f;
        }
        else
        {
            inputH = 0;
        }

        //left right
        if (Vector3.Dot(transform.right, toTargetVector) < -0.05f || Vector3.Dot(transform.forward, toTargetVector) < -0.9f)
        {
            inputV = -1.0f;
        }
        else if (Vector3.Dot(transform.right, toTargetVector) > 0.05f)
        {
            inputV = 1.0f;
        }
        else
        {
            inputV = 0;
        }

        inputH = Mathf.Clamp(inputH, -1, 1);
        inputV = Mathf.Clamp(inputV, -1, 1);


        if (inputH != 0)
        {
            // Pitch changes at 90 degrees per second while input is held. Without input it shrinks
            // 8% per frame toward level.
            angles.x += inputH * speedH * Time.deltaTime;
        }
        else
        {
            angles.x *= .92f;
        }

        if (inputV != 0)
        {
            // Roll is opposite in sign to the yaw change below, giving a bank during turns.
            angles.z -= inputV * speedH * Time.deltaTime;
        }
        else
        {
            angles.z *= .92f;
        }

        // Pitch is capped at ±40 degrees and roll at ±30.
        angles.x = Mathf.Clamp(angles.x, -40.0f, 40.0f);
        angles.z = Mathf.Clamp(angles.z, -30.0f, 30.0f);
        // Yaw is unclamped and turns at 90 degrees per second. The wrap below keeps it between
        // -360 and 360.
        angles.y += inputV * Time.deltaTime * speedH;

        if (angles.y > 360.0f)
        {
            angles.y -= 360.0f;
        }
        if (angles.y < -360.0f)
        {
            angles.y += 360.0f;
        }
        // The gull moves along its current facing before this frame's rotation update.
        transform.position += transform.forward * Time.deltaTime * speed;

        // A 0.2 factor per frame smooths the approach to the stored angles.
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(angles), 0.2f);
    }

    // Update is called once per frame
    void Update()
    {
        AnimationControl();
        MoveControl();
    }
}

/*
 * Runs a perched eagle that idles until the player is within radius and not more than one unit
 * below it. It then turns to stare, unfolds its wings with a cry on each new approach, and strikes
 * when the player is within 2 units, at most once per attackPeriod. lastAnimStart and animLength
 * are shared timers that the idle, stare, unfold and attack branches all overwrite to decide when
 * the next clip starts.
 */
using UnityEngine;

public class SittingEagleControl : MonoBehaviour
{
    public GameObject impact;

    Transform player;
    float lastAttackTime;
    Animation anim;

    bool playerWasNear = false;
    float lastAnimStart;
    float animLength;

    public float radius = 6.0f;
    public float attackPeriod = 2.0f;
    Quaternion originalRotation;

    // Use this for initialization
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
        // Back-dating the last attack lets the first strike happen immediately.
        lastAttackTime = Time.time - attackPeriod;
        // A random yaw is stored as the rest pose that idle eases back toward.
        transform.rotation = Quaternion.Euler(0, Random.Range(0, 360), 0);
        originalRotation = transform.rotation;

        anim = GetComponentInChildren<Animation>();
        anim["eagle_002_unfoldWings_1_60"].speed = 2.0f;
        lastAnimStart = Time.time;
        animLength = anim.clip.length;
    }

    void IsPlayerVisibleFrom(Vector3 pos)
    {

    }

    void IdleAnimationControl()
    {
        float rand = Random.Range(0.0f, 1.0f);

        float secondsBetweenLookAroundAttempt = 5.0f;

        if (Time.time > lastAnimStart + animLength)
        {
            // Idle speed drifts by up to ±0.1 per cycle, clamped between 0.1 and 1. Each cycle
            // holds for a random 1 to 5 seconds.
            anim["eagle_001_restIdle_1_75"].speed += Random.Range(-0.1f, 0.1f);
            anim["eagle_001_restIdle_1_75"].speed = Mathf.Clamp(anim["eagle_001_restIdle_1_75"].speed, 0.1f, 1.0f);
            anim.CrossFade("eagle_001_restIdle_1_75");
            animLength = Random.Range(1.0f, 5.0f);

            lastAnimStart = Time.time;
        }

        if (rand < (Time.deltaTime / secondsBetweenLookAroundAttempt))
        {
            anim.Blend("eagle_004_lookAround_1_95");
        }
        // The eagle turns 5% of the way back to its rest pose each step.
        transform.rotation = Quaternion.Slerp(transform.rotation, originalRotation, 0.05f);

    }

    void StareAnimationControl()
    {
        if (Time.time > lastAnimStart + animLength)
        {
            anim.CrossFade("eagle_006_stare_1_10");
            animLength = anim["eagle_006_stare_1_10"].length;
            lastAnimStart = Time.time;
        }
    }

    void FixedUpdate()
    {
        Vector3 fromPlayerVector = player.transform.position - transform.position;
        Vector3 fromPlayerVectorNoY = new Vector3(fromPlayerVector.x, 0.0f, fromPlayerVector.z);
        float dist = fromPlayerVector.magnitude;
        fromPlayerVectorNoY.Normalize();

        // Clearing playerWasNear here makes the next approach trigger the unfold again.
        if (dist > radius || player.transform.position.y < transform.position.y - 1.0f)
        {
            playerWasNear = false;
            IdleAnimationControl();
            return;
        }
        
        StareAnimationControl();
        // The direction is flattened, so the eagle only yaws toward the player.
        Quaternion lookAtRotation = Quaternion.LookRotation(fromPlayerVectorNoY);
        transform.rotation = Quaternion.Slerp(transform.rotation, lookAtRotation, 0.15f);

        // The unfold fires only on the first near step, and never while it is already playing.
        if (!playerWasNear && !anim.IsPlaying("eagle_002_unfoldWings_1_60"))
        {
            anim.CrossFade("eagle_002_unfoldWings_1_60");
            lastAnimStart = Time.time;
            // Real duration is length divided by the speed of 2, minus 0.2 seconds. For example, a
            // 2-second clip gives 0.8 seconds before the stare resumes.
            animLength = anim["eagle_002_unfoldWings_1_60"].length / anim["eagle_002_unfoldWings_1_60"].speed - 0.2f;
            audio.Play();
            audio.pitch = Random.Range(0.8f, 1.2f);
        }

        playerWasNear = true;

        if (dist < 2.0f && (Time.time >= lastAttackTime + attackPeriod))
        {
            // The impact spawns 1.5 units from the eagle, horizontally toward the player.
            Instantiate(impact, transform.position + fromPlayerVectorNoY * 1.5f, Quaternion.identity);
            anim.CrossFade("eagle_007_attack_1_20", 0.1f);
            lastAnimStart = Time.time;
            // Stare resumes 0.2 seconds after the strike.
            animLength = 0.2f;
            transform.Find("attackSound").audio.Play();
            lastAttackTime = Time.time;
            // Passes a horizontal push of length 4 pointing from the eagle toward the player.
            player.GetComponent<MainCharacterControl>().SetEjectState(fromPlayerVectorNoY * 4.0f, true);
        }


    }
}

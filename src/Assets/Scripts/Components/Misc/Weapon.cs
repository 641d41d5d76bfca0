/*
 * Gives a weapon under a character its hits and its arrow shots. Start climbs to the ancestor that
 * holds a CharacterController. On the way it notes whether it passed hand_r or hand_l, which picks
 * the animator float AttackHitR or AttackHitL. It then ignores collisions with that character's
 * own colliders and caches its Animator. Trigger contacts damage a Guard or the Player while the
 * weapon is selected and that float is positive. Shoot fires an arrow when the float rises above
 * zero.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
    public float damage = 1.0f;
    public float impactPower = 3.0f;
    public float range = 30.0f;
    public float speed = 30.0f;

    [HideInInspector] public bool selected;
    [HideInInspector] public int hitNumber = 1;

    GameObject topParent;

    string attackHitName;

    Collider[] selfColliders;
    Animator animator;

    float lastAttackHit;
    float attackHit;

    // Use this for initialization
    void Start ()
    {
        topParent = gameObject;

        // The climb stops at the CharacterController owner, or at null past the root. In that case
        // topParent stays null and every trigger is ignored. If both hand names lie on the path,
        // the one nearer the root wins because it is assigned last.
        while (topParent != null
            && topParent.GetComponent<CharacterController>() == null)
        {
            if (topParent.name == "hand_r")
            {
                attackHitName = "AttackHitR";
            }

            if (topParent.name == "hand_l")
            {
                attackHitName = "AttackHitL";
            }

            topParent = topParent.transform.parent != null
                ? topParent.transform.parent.gameObject : null;
        }

        if (topParent != null)
        {
            selfColliders = topParent.GetComponentsInChildren<Collider>();

            foreach (Collider c in selfColliders)
            {
                // The weapon's own collider is skipped; every other collider of the character is
                // told to ignore it.
                if (c != collider)
                {
                    Physics.IgnoreCollision(collider, c);
                }
            }

            animator = topParent.GetComponentInChildren<Animator>();
        }
    }

    public void Effects(Vector3 position)
    {
        Instantiate(Resources.Load("Prefabs/Effects/Particles/hitSmoke"),
            position, Quaternion.identity);

        Instantiate(Resources.Load("Prefabs/Utils/megaHitSound"),
            position, Quaternion.identity);
    }

    void OnTriggerEnter(Collider other)
    {
        if (topParent == null)
        {
            return;
        }

        if (Utils.UpperTag(other.gameObject) == Utils.UpperTag(gameObject))
        {
            return;
        }

        // Damage counts only while the animator float for this hand is positive, that is, during
        // the hit window of the attack animation.
        if (!selected || attackHitName == null || animator.GetFloat(attackHitName) <= 0f)
        {
            return;
        }

        // Combines the instance ID with hitNumber and drops the sign; for example, an ID of -5000
        // with hitNumber 1 gives -4999, then 4999.
        int hitID = GetInstanceID() + hitNumber;
        hitID = (hitID > 0) ? hitID : -hitID;

        // The direction runs from the attacker's root to the target's upper tagged object.
        // Normalized and scaled by impactPower, it gives, for example, a vector of length 3 with
        // the default value.
        Vector3 direction = Utils.GetUpperTaggedObject(other.gameObject).
            transform.position - topParent.transform.position;
        direction.Normalize();

        if (Utils.UpperTag(other.gameObject) == "Guard")
        {
            Utils.GetGuard(other.gameObject).GetComponent<ia>().SetDamage(
                damage, direction * impactPower, hitID, name);
        }

        if (Utils.UpperTag(other.gameObject) == "Player")
        {
            Utils.GetPlayer(other.gameObject).
                GetComponent<MainCharacterControl>().Damage(
                    damage, direction * impactPower, hitID, name);
        }
    }

    public bool Shoot(Vector3 target)
    {
        if (!selected || attackHitName == null)
        {
            return false;
        }

        attackHit = animator.GetFloat(attackHitName);

        // Fires only on the rising edge of the animator float: readings of 0, 0.4 and 0.8 produce
        // a single arrow, at 0.4. lastAttackHit is updated on both paths so the next call can
        // detect the edge.
        if (lastAttackHit <= 0.0f && attackHit > 0.0f)
        {
            GameObject arrow = (GameObject) Instantiate(
                Resources.Load("Prefabs/Items/arrowRoot"));

            arrow.transform.position = transform.position;

            Vector3 direction = (target - arrow.transform.position).normalized;

            arrow.transform.LookAt(arrow.transform.position + direction);

            // The arrow receives its initial velocity, its shooter as origin so it can be told
            // apart, and the weapon's range.
            arrow.GetComponent<Arrow>().v0 = direction * speed;
            arrow.GetComponent<Arrow>().origin = topParent;
            arrow.GetComponent<Arrow>().range = range;

            lastAttackHit = attackHit;

            return true;
        }

        lastAttackHit = attackHit;

        return false;
    }

    //Les méthodes onCollisionEnter etc, on est passé à la caractéristique isTrigger dans les colliders.
}

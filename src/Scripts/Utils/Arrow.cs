/*
 * Moves a projectile by hand each physics step, casting a ray ahead along its velocity to find
 * what it would hit during that step. On a hit it hides its mesh, schedules its own destruction
 * and applies effects chosen by the renderer object's name: an arrow damages a player or guard, a
 * sling stone alerts nearby guards and nudges the one hit. Until then it flies straight for range
 * units of horizontal distance and afterwards falls increasingly under gravity.
 */
using UnityEngine;

public class Arrow : MonoBehaviour
{
    public Vector3 v0; // direction * power
    public float range;
    public GameObject origin;
    private Vector3 speed;
    /// <summary>
    /// Horizontal distance flown so far, compared against range to start the drop.
    /// </summary>
    private float distance;
    private MeshRenderer meshRenderer;

    // Use this for initialization
    void Start()
    {
        meshRenderer = GetComponentInChildren<MeshRenderer>();
    }

    void FixedUpdate()
    {
        float distanceToTravel = v0.magnitude * Time.deltaTime;
        RaycastHit hitinfo;
        // The ray is exactly one step's travel long, so a hit is found before the move that would
        // pass through it; layer 2, Unity's Ignore Raycast layer, is masked out. The enabled check
        // stops all hitting and moving once a hit has happened.
        if (meshRenderer.enabled && Physics.Raycast(transform.position, v0, out hitinfo, distanceToTravel, ~(1 << 2)))
        {
            // hit something
            meshRenderer.enabled = false;
            Object.DestroyObject(gameObject, 1.0f);

            if (meshRenderer.name == "arrow")
            {
                Object.Instantiate(Resources.Load("Prefabs/Effects/Particles/zenSmoke"), hitinfo.point, Quaternion.identity);
                Object.Instantiate(Resources.Load("Prefabs/Utils/punchSound"), hitinfo.point, Quaternion.identity);
                if (hitinfo.collider.tag == "Player" || hitinfo.collider.tag == "Player2")
                {
                    GameObject player = Utils.GetPlayer(hitinfo.collider.gameObject);
                    player.GetComponent<MainCharacterControl>().Damage(1, v0.normalized * 7, -1, string.Empty);
                }
                else
                {
                    GameObject o = Utils.GetGuard(hitinfo.collider.gameObject);
                    if (o)
                        o.GetComponent<ia>().SetDamage(5, v0.normalized * 7, -1, string.Empty);
                }
            }


            if (meshRenderer.name == "slingStone")
            {
                Object.Instantiate(Resources.Load("Prefabs/Effects/Particles/slingStoneBreak"), hitinfo.point, Quaternion.identity);

                // Every guard with a collider within 10 units of the impact is sent toward that
                // point.
                Collider[] colliders = Physics.OverlapSphere(hitinfo.point, 10);
                foreach (var collider in colliders)
                {
                    GameObject o = Utils.GetGuard(collider.gameObject);
                    if (o)
                    {
                        Debug.Log("heard by " + collider.name);
                        o.GetComponent<ia>().SetWonderState(hitinfo.point);
                    }
                }


                GameObject guard = Utils.GetGuard(hitinfo.collider.gameObject);
                if (guard)
                    guard.GetComponent<ia>().SetDamage(0, v0.normalized * 3, -1, string.Empty);
            }
        }
        else if (meshRenderer.enabled)
        {
            float ratio = 30.0f;
            // Gravity is phased in by overshoot: with range 20 and ratio 30, distance 35 gives
            // half gravity and 50 or more gives full gravity; below range the negative value goes
            // unused.
            float slowDownRatio = Mathf.Min((distance - range) / ratio, 1);
            if (distance > range)
                v0 += Physics.gravity * slowDownRatio * Time.deltaTime;
            distance += new Vector3(v0.x, 0, v0.z).magnitude * Time.deltaTime;
            transform.position += v0 * Time.deltaTime;
        }
    }
}

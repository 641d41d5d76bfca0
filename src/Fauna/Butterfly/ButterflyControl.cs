/*
 * Flies a butterfly around an anchor point. Each physics step restarts the flight clip when it
 * ends and now and then picks a new random offset. It then steers toward the anchor plus that
 * offset while pushing away from the player. Start must run first, because it caches the
 * animation, randomizes speed, heading and scale, and creates the anchor when none is set.
 */
using UnityEngine;

public class ButterflyControl : MonoBehaviour
{
	public Transform targetTransform;

	public float radius = 1;
	public float radiusY = 0.5f;
	/// <summary>
	/// Steering state in degrees, kept from step to step; the transform only eases toward it.
	/// </summary>
	private Vector3 angles = Vector3.zero;

	private Animation anim;
	private float lastAnimStart;
	private float animLength;
	private float speed;
	private Vector3 targetOffset;

	private GameObject player;

	private void Start()
	{
		anim = GetComponentInChildren<Animation>();
		animLength = anim.clip.length;
		lastAnimStart = Time.time;
		player = GameObject.FindGameObjectWithTag("Player");

		anim["butterfly_001_fly_1_40"].speed = Random.Range(4f, 6f);
		speed = Random.Range(0.5f, 1f);

		anim.CrossFade("butterfly_001_fly_1_40");

		angles.y = Random.Range(0, 360);
		transform.rotation = Quaternion.Euler(angles);

		float scale = Random.Range(0.4f, 0.6f);
		transform.localScale = Vector3.one * scale;

		targetOffset = new Vector3(Random.Range(-radius, radius),
			Random.Range(-radiusY, radiusY), Random.Range(-radius, radius));

		// Without an assigned anchor, one is made at the spawn spot under the same parent, so the
		// butterfly wanders around where it started.
		if (targetTransform == null)
		{
			GameObject tgo = new GameObject(name + "Target");
			tgo.transform.position = transform.position;
			tgo.transform.parent = transform.parent;
			targetTransform = tgo.transform;
		}
	}

	private void AnimationControl()
	{
		float random = Random.Range(0f, 1f);
		float newTargetOffsetProba = 0.5f;	// between 0 and 1
		float blendTime = 0.8f;

		if (Time.time - lastAnimStart > animLength)
		{
			anim.CrossFade("butterfly_001_fly_1_40", blendTime);
			speed = Random.Range(0.6f, 1.2f);
			anim["butterfly_001_fly_1_40"].speed = Random.Range(6f, 10f);
			animLength = anim["butterfly_001_fly_1_40"].length;
			lastAnimStart = Time.time;
		}

		// The chance per step is deltaTime / 0.5, e.g. 0.02 / 0.5 = 4%, which gives a new offset
		// about every half second on average.
		if (random < Time.deltaTime / newTargetOffsetProba)
			targetOffset = new Vector3(Random.Range(-radius, radius),
				Random.Range(-radiusY, radiusY), Random.Range(-radius, radius));
	}

	private void MoveControl()
	{
		float angularSpeed = 60;
		float xNewPitch;
		float zNewRoll;

		Vector3 target = targetTransform.position + targetOffset;

		if (target.y < 1)
			target.y = 1;

		Vector3 dir = target - transform.position;
		dir.Normalize();

		if (target.y < transform.position.y - 0.05f)
			xNewPitch = 1;
		else if (target.y > transform.position.y + 0.05f)
			xNewPitch = -1;
		else
			xNewPitch = 0;

		// A target on the left or nearly straight behind gives -1, one on the right gives +1, and
		// one inside the 0.05 dead band gives 0.
		if (Vector3.Dot(transform.right, dir) < -0.05f || Vector3.Dot(transform.forward, dir) < -0.9f)
			zNewRoll = -1;
		else if (Vector3.Dot(transform.right, dir) > 0.05f)
			zNewRoll = 1;
		else
			zNewRoll = 0;

		xNewPitch = Mathf.Clamp(xNewPitch, -1, 1);
		zNewRoll = Mathf.Clamp(zNewRoll, -1, 1);

		// Pitch and bank grow at 60 degrees per second while steering and shrink by 8% per step
		// otherwise, and are then capped at 20 and 30 degrees.
		if (xNewPitch != 0)
			angles.x += xNewPitch * angularSpeed * Time.deltaTime;
		else
			angles.x *= 0.92f;

		if (zNewRoll != 0)
			angles.z -= zNewRoll * angularSpeed * Time.deltaTime;
		else
			angles.z *= 0.92f;

		angles.x = Mathf.Clamp(angles.x, -20, 20);
		angles.z = Mathf.Clamp(angles.z, -30, 30);

		angles.y += zNewRoll * Time.deltaTime * angularSpeed;

		if (angles.y > 360)
			angles.y -= 360;
		if (angles.y < -360)
			angles.y += 360;

		Vector3 vavoid = Vector3.zero;

		const float avoidingRange = 2f;
		if (player)
		{
			Vector3 fromBoyToButterfly = transform.position - (player.transform.position + Vector3.up);
			float dist = fromBoyToButterfly.magnitude;

			if (dist < avoidingRange)
			{
				// The push grows stronger nearer a point one unit above the player: at distance 1
				// it is 1 × 1 × 0.02 × 2 = 0.04 units per step; any downward part is then dropped.
				vavoid = ((avoidingRange - dist) * fromBoyToButterfly) * Time.deltaTime * 2;
			}

			if (vavoid.y < 0)
			{
				vavoid = new Vector3(vavoid.x, 0, vavoid.z);
			}
		}
		else
			player = GameObject.FindGameObjectWithTag("Player");

		transform.position += transform.forward * Time.deltaTime * speed + vavoid;
		transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(angles), 0.1f);
	}

	private void FixedUpdate()
	{
		AnimationControl();
		MoveControl();
	}
}

/*
 * Drives a koi that swims at a fixed depth toward a wandering point around a target transform and
 * now and then leaps out of the water. Start picks a random heading and size, sets a resting depth
 * that puts the top of the mesh at the surface, and creates a target if none is assigned. Each
 * frame, AnimationControl may start a jump or pick a new offset. MoveControl then steers and takes
 * the height from a parabola driven by the jump clip's normalized time. It spawns ripples and a
 * splash as the fish crosses the surface.
 */
using UnityEngine;

public class KoiControl : MonoBehaviour
{
	public Transform targetTransform;

	public float radius = 10;
	private float speed = 2;
	private Vector3 angles = Vector3.zero;
	private float vSpeed;
	private float xAngleMax;
	private Vector3 targetOffset;
	private float timeFade = 0.3f;
	
	private float y0;
	private float ySurface;
	private float scale;
	
	private Animation anim;
	private float jumpRollSpeed;
	private float jumpHeight;
	private int jumpStage;
	
	SkinnedMeshRenderer skinRenderer;

	private void Start()
	{
		anim = GetComponentInChildren<Animation>();

		angles.y = Random.Range(0, 360);
		transform.rotation = Quaternion.Euler(angles);

		scale = Random.Range(1f, 1.5f);
		transform.localScale = new Vector3(scale, scale, scale);

		ySurface = 0f;

		// *** set the koi's y position just below the water surface
		skinRenderer = GetComponentInChildren<SkinnedMeshRenderer> ();
		// Distance from the pivot to the top of the mesh bounds; subtracting it from the surface
		// height leaves the fish's top exactly at ySurface.
		float o2b_y = skinRenderer.bounds.center.y - transform.position.y + skinRenderer.bounds.extents.y;
		y0 = ySurface - o2b_y;
		transform.position = new Vector3 (transform.position.x, y0, transform.position.z);
		
		speed = Random.Range(2f, 2f);
		targetOffset = new Vector3(Random.Range(-radius, radius), 0, Random.Range(-radius, radius));

		if (targetTransform == null)
		{
			GameObject tgo = new GameObject(name + "Target");
			tgo.transform.position = transform.position;
			targetTransform = tgo.transform;
			tgo.transform.parent = Utils.GetDynamicTransform();
		}
	}

	private void AnimationControl()
	{
		float jumpProba = 3;
		float newTargetOffsetProba = 5;
		
		float random = Random.Range(0f, 1f);
		
		// Fire1 forces a jump; otherwise the chance per frame is deltaTime/3, about one jump every
		// three seconds on average.
		if (Input.GetButton("Fire1") || random < Time.deltaTime / jumpProba)
		{
			if (!anim.IsPlaying("koi_001_jump_1_80"))
			{
				speed = Random.Range(3f, 4f);
				vSpeed = Random.Range(3f, 6f);
				// Launch angle in degrees from the two velocities; for example, speed 3 and vSpeed
				// 3 give 45.
				xAngleMax = Mathf.Atan2(vSpeed,speed) / Mathf.PI * 180f;
				// Ballistic peak height v²/(2g) and airtime 2v/g; vSpeed 4.905 gives a height of
				// about 1.23 and an airtime of 1 second.
				jumpHeight = vSpeed * vSpeed / 19.62f;
				float jumpDuration = 2f * vSpeed / 9.81f;
				anim.CrossFade("koi_001_jump_1_80", timeFade);
				// Scales the clip to last exactly the airtime, so its normalizedTime can serve as
				// jump progress in MoveControl.
				anim["koi_001_jump_1_80"].speed = anim["koi_001_jump_1_80"].length / jumpDuration;
				jumpRollSpeed = Random.Range (-180f, 180f);
			}
		}

		// Retargets about every five seconds; it reuses the same random draw, so a low draw can
		// both start a jump and pick a new offset.
		if (random < Time.deltaTime / newTargetOffsetProba)
			targetOffset = new Vector3(Random.Range(-radius, radius), 0, Random.Range(-radius, radius));
	}

	private void MoveControl()
	{
		float angularSpeed = 90;
		float zNewRoll;

		Vector3 target = targetTransform.position + targetOffset;
		target.y = transform.position.y;
		Vector3 dir = target - transform.position;
		dir.Normalize();

		// Turns one way when the target is on the left or nearly behind (dot with forward under
		// -0.9) and the other way when it is clearly on the right. A ±0.05 dead zone means
		// swimming straight.
		if (Vector3.Dot(transform.right, dir) < -0.05f || Vector3.Dot(transform.forward, dir) < -0.9f)
			zNewRoll = -1;
		else if (Vector3.Dot(transform.right, dir) > 0.05f)
			zNewRoll = 1;
		else
			zNewRoll = 0;

		zNewRoll = Mathf.Clamp(zNewRoll, -1, 1);
		
		float y = y0;

		if (anim.IsPlaying ("koi_001_jump_1_80") && anim["koi_001_jump_1_80"].normalizedTime < 1f)
		{
			float te = anim["koi_001_jump_1_80"].normalizedTime;
			// Parabola in te that is zero at 0 and 1; at te = 0.5, -te(te-1) is 0.25, so y peaks
			// at y0 + jumpHeight.
			y = y0 - te * (te - 1) * jumpHeight / 0.25f;
			// Pitch sweeps from -0.75·xAngleMax to +0.75·xAngleMax across the jump while roll
			// grows linearly to jumpRollSpeed degrees.
			angles.x = (te - 0.5f) * xAngleMax * 1.5f;
			angles.z = jumpRollSpeed * te;
			
			// jumpStage goes from 0 to 1 on breaking the surface upward and from 1 to 2 on falling
			// back through it, so each effect fires once per jump; outside a jump it resets to 0.
			if (jumpStage == 0 && y > ySurface)
			{
				jumpStage = 1;
				Vector3 p = transform.position;
				p.y = ySurface;
				GameObject prefab = (GameObject) GameObject.Instantiate (Resources.Load ("Prefabs/Effects/waterRipples"), p, Quaternion.identity);
				prefab.GetComponent<RippleControl>().scaleSpeed = scale * 0.7f;
				prefab.transform.parent = Utils.GetDynamicTransform();
			}
			if (jumpStage == 1 && y < ySurface)
			{
				audio.pitch = Random.Range(0.5f, 1f);
				audio.volume = Random.Range(0.6f, 1f);
				audio.Play();
				jumpStage = 2;
				Vector3 p = transform.position;
				p.y = ySurface;
				GameObject prefab = (GameObject) GameObject.Instantiate (Resources.Load ("Prefabs/Effects/waterRipples"), p, Quaternion.identity);
				prefab.GetComponent<RippleControl>().scaleSpeed = scale * 0.7f;
				prefab.transform.parent = Utils.GetDynamicTransform();
				prefab = (GameObject) GameObject.Instantiate (Resources.Load ("Prefabs/Effects/waterSplash"), p, Quaternion.Euler (0f, Random.Range (0, 360), 0f));
				prefab.GetComponent<SplashControl>().scale = 1;
				prefab.transform.parent = Utils.GetDynamicTransform();
			}
		}
		else
		{
			// Heading changes only while swimming; during a jump the yaw stays fixed.
			jumpStage = 0;
			angles.y += zNewRoll * Time.deltaTime * angularSpeed;
			
			if (angles.y > 360)
				angles.y -= 360;
			if (angles.y < -360)
				angles.y += 360;
			
			angles.x = 0;
			angles.z = 0;
		}

		Vector3 fw = transform.forward;
		fw.y = 0;
		// Flattened but not renormalized, so pitch shortens the horizontal step, while height
		// comes only from y.
		transform.position += fw * Time.deltaTime * speed;
		transform.position = new Vector3 (transform.position.x, y, transform.position.z);
		// Eases 20% toward the target rotation each frame, smoothing heading and jump angles.
		transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(angles), 0.2f);

	}

	/// <summary>
	/// AnimationControl runs first so that jump parameters set this frame are in place before
	/// MoveControl reads them.
	/// </summary>
	private void Update()
	{
		AnimationControl();
		MoveControl();
	}
}

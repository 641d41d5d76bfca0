/*
 * Flies an eagle in 3D toward a wandering point around a target transform, mixing flap and glide
 * cycles with occasional look-around and squeak layers. Start randomizes clip speeds, flight
 * speed, heading and offset, and creates a sibling target if none is set. Each physics step,
 * AnimationControl picks clips and may retarget. MoveControl then pitches and banks toward the
 * target before moving forward.
 */
using UnityEngine;

public class EagleControl : MonoBehaviour
{
	public Transform targetTransform;

	public float radius = 20;
	public float radiusY = 5;
	private float speed = 10;
	private Vector3 angles = Vector3.zero;

	private Animation anim;
	private float lastAnimStart;
	private float animLength;
	private Vector3 targetOffset;
	private float pitchRadius = 0.2f;

	private void Start()
	{
		anim = GetComponentInChildren<Animation>();
		// Times the first cycle with the default clip; later cycles use the length of the clip
		// picked in AnimationControl.
		animLength = anim.clip.length;
		lastAnimStart = Time.time;

		anim["eagle_001_fly_1_60"].speed = Random.Range(1f, 2.5f);
		anim["eagle_002_glide_1_150"].speed = Random.Range(1f, 3f);
		speed = Random.Range(6f, 7f);

		angles.y = Random.Range(0, 360);
		transform.rotation = Quaternion.Euler(angles);

		targetOffset = new Vector3(Random.Range(-radius, radius),
			Random.Range(-radiusY, radiusY), Random.Range(-radius, radius));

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
		float squeakProba = 10;
		float looksAroundProba = 6;
		float newTargetOffsetProba = 20;
		float blendTime = 0.8f;

		// Once the current cycle has elapsed, glides with 40% chance, otherwise flaps.
		if (Time.time - lastAnimStart > animLength)
		{
			if (random < 0.4f)
			{
				anim.CrossFade("eagle_002_glide_1_150", blendTime);
				animLength = anim["eagle_002_glide_1_150"].length;
			}
			else
			{
				anim.CrossFade("eagle_001_fly_1_60", blendTime);
				animLength = anim["eagle_001_fly_1_60"].length;
			}
			lastAnimStart = Time.time;
		}

		if (random < Time.deltaTime / looksAroundProba)
		{
			anim.Blend("eagle_004_lookAround_1_95");
		}

		// Squeak chance is deltaTime/10 per step; it is skipped while the clip or the audio is
		// still playing.
		if (random < Time.deltaTime / squeakProba && !anim.IsPlaying("eagle_003_squeak_1_31"))
		{
			if (!audio.isPlaying)
			{
				anim.Blend("eagle_003_squeak_1_31");
				audio.pitch = Random.Range(1f - pitchRadius, 1f + pitchRadius);
				audio.volume = Random.Range(0.1f, 1f);
				audio.Play();
			}
		}

		if (random < Time.deltaTime / newTargetOffsetProba)
			targetOffset = new Vector3(Random.Range(-radius, radius),
				Random.Range(-radiusY, radiusY), Random.Range(-radius, radius));
	}

	private void MoveControl()
	{
		float angularSpeed = 45;
		float xNewPitch;
		float zNewRoll;

		Vector3 target = targetTransform.position + targetOffset;

		// Keeps the target at least 1 unit high.
		if (target.y < 1)
			target.y = 1;

		Vector3 dir = target - transform.position;
		dir.Normalize();

		// Pitches down (positive x) when the target is more than 0.5 below, up when it is more
		// than 0.5 above, otherwise levels out.
		if (target.y < transform.position.y - 0.5f)
			xNewPitch = 1;
		else if (target.y > transform.position.y + 0.5f)
			xNewPitch = -1;
		else
			xNewPitch = 0;

		if (Vector3.Dot(transform.right, dir) < -0.05f || Vector3.Dot(transform.forward, dir) < -0.9f)
			zNewRoll = -1;
		else if (Vector3.Dot(transform.right, dir) > 0.05f)
			zNewRoll = 1;
		else
			zNewRoll = 0;

		xNewPitch = Mathf.Clamp(xNewPitch, -1, 1);
		zNewRoll = Mathf.Clamp(zNewRoll, -1, 1);

		// Changes at 45°/s while a correction is needed; otherwise decays by 8% per step back
		// toward level.
		if (xNewPitch != 0)
			angles.x += xNewPitch * angularSpeed * Time.deltaTime;
		else
			angles.x *= 0.92f;

		if (zNewRoll != 0)
			angles.z -= zNewRoll * angularSpeed * Time.deltaTime;
		else
			angles.z *= 0.92f;

		angles.x = Mathf.Clamp(angles.x, -40, 40);
		angles.z = Mathf.Clamp(angles.z, -30, 30);

		// Yaw follows the turn direction while roll moves opposite, producing a banked turn.
		angles.y += zNewRoll * Time.deltaTime * angularSpeed;

		if (angles.y > 360)
			angles.y -= 360;
		if (angles.y < -360)
			angles.y += 360;

		transform.position += transform.forward * Time.deltaTime * speed;
		// Eases 10% per step toward the target rotation.
		transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(angles), 0.1f);
	}

	/// <summary>
	/// In FixedUpdate, deltaTime is the fixed timestep, so all chances are per physics step.
	/// </summary>
	private void FixedUpdate()
	{
		AnimationControl();
		MoveControl();
	}
}

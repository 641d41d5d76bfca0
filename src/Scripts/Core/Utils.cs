/*
 * Static helpers for scene and GUI work: visibility tests that pair a view check with a raycast,
 * lookups that walk up the transform hierarchy, marker child objects used as tags, camera
 * switching, a time formatter, and IMGUI labels and buttons with a black outline.
 */
using UnityEngine;

public class Utils
{
	public Utils()
	{
	}

	public static LayerMask playerMask = 772;	// Player, Piece, Ignore Raycast

	public static bool CameraSees(GameObject mainCamera, Transform target)
	{
		Vector3 targetInCameraSpace = mainCamera.camera.WorldToViewportPoint(target.position);

		// Viewport z > 0 means in front of the camera; x and y strictly between 0 and 1 mean
		// inside the frame.
		if (targetInCameraSpace.z > 0 && Mathf.Abs(targetInCameraSpace.x - 0.5f) < 0.5f
			&& Mathf.Abs(targetInCameraSpace.y - 0.5f) < 0.5f)
		{
			// Aims 1.5 units above the target's pivot and reaches 0.5 past it, skipping playerMask
			// layers; the result is true only when the first collider hit is on the target object
			// itself, so a child collider counts as blocking.
			Vector3 dir = target.position + 1.5f * Vector3.up - mainCamera.transform.position;
			RaycastHit hitInfo;
			if (Physics.Raycast(mainCamera.transform.position, dir, out hitInfo, dir.magnitude + 0.5f, ~playerMask))
			{
				if (hitInfo.collider.gameObject == target.gameObject)
					return true;
				else
					return false;
			}
			return false;
		}
		return false;
	}

	public static bool IsTargetVisibleFrom(Transform source, Transform target)
	{
		return IsTargetVisibleFrom(source, target, Vector3.zero, Vector3.zero);
	}

	public static bool IsTargetVisibleFrom(Transform source, Transform target, Vector3 sourceOffset, Vector3 targetOffset)
	{
		Vector3 dir = target.position + targetOffset - source.position - sourceOffset;
		Vector3 dirNormalized = dir.normalized;

		float rightness = Vector3.Dot(dirNormalized, source.right);
		float height = Vector3.Dot(dirNormalized, source.up);
		float frontness = Vector3.Dot(dirNormalized, source.forward);

		// A right or up component under 0.5 keeps the direction within about 30 degrees of the
		// source's forward axis sideways and vertically, and frontness > 0 requires the target to
		// be ahead.
		if (frontness > 0 && Mathf.Abs(rightness) < 0.5f && Mathf.Abs(height) < 0.5f)
		{
			RaycastHit hitInfo;
			// Unlike CameraSees, this raycast uses no layer mask.
			if (Physics.Raycast(source.position + sourceOffset, dir, out hitInfo, dir.magnitude + 0.5f))
			{
				if (hitInfo.collider.gameObject == target.gameObject)
					return true;
				else
				{
					Debug.Log("bad hit " + hitInfo.collider.gameObject);
					return false;
				}
			}
			else
			{
				Debug.Log("no hit");
				return false;
			}
		}
		else
		{
			Debug.Log("pouet " + rightness + height + frontness);
			return false;
		}
	}

	public static string GetFullName(GameObject go)
	{
		// Recurses up to the root, building a slash-separated path such as root/child/name.
		if (!go.transform.parent)
			return go.name;
		else
			return GetFullName(go.transform.parent.gameObject) + "/" + go.name;
	}

	public static string FormatSeconds(float seconds)
	{
		// e.g. 3725.9 floors to 3725: 5 seconds, 2 minutes and 1 hour, giving 1:02:05; hours are
		// neither padded nor wrapped.
		int iSecs = Mathf.FloorToInt(seconds);
		int secs = iSecs % 60;
		int mins = (iSecs % 3600) / 60;
		int hours = iSecs / 3600;

		return hours.ToString() + ":" + mins.ToString("00") + ":" + secs.ToString("00");
	}

	public static void SetActiveCamera(Camera camera)
	{
		// Camera.allCameras lists enabled cameras, so each of those and its AudioListener is
		// turned off before the chosen camera is enabled.
		foreach (Camera cam in Camera.allCameras)
		{
			cam.camera.enabled = false;
			cam.GetComponent<AudioListener>().enabled = false;
		}

		camera.camera.enabled = true;
		camera.GetComponent<AudioListener>().enabled = true;
	}

	public static GameObject GetObject(string name)
	{
		// Finds the object by name or creates an empty root object with that name, so callers
		// always get an object back.
		GameObject go = GameObject.Find(name);
		if (go)
			return go;
		return new GameObject(name);
	}

	public static Transform GetDynamicTransform()
	{
		return GetObject("dynamic").transform;
	}

	public static GameObject GetActiveCamera()
	{
		GameObject goCam = null;
		// Keeps the first enabled camera, but an enabled camera tagged MainCamera replaces it; the
		// result is null when no camera is enabled.
		foreach (Camera cam in Camera.allCameras)
		{
			if (cam.enabled)
			{
				if (goCam == null)
				{
					goCam = cam.gameObject;
				}
			}
			if (cam.enabled && cam.tag == "MainCamera")
				goCam = cam.gameObject;
		}
		return goCam;
	}

	/// <summary>
	/// These tags are child objects named after the tag, not Unity tags; because of the Find check,
	/// adding the same tag twice still leaves one marker.
	/// </summary>
	public static void AddTag(GameObject g, string tag)
	{
		if (g.transform.Find(tag) == null)
		{
			GameObject goTag = new GameObject(tag);
			goTag.transform.parent = g.transform;
		}
	}

	public static bool HasTag(GameObject g, string tag)
	{
		return g.transform.Find(tag) != null;
	}

	public static GameObject GetPlayer(GameObject o)
	{
		// Climbs from the object itself through its parents and stops at the first Player tag or
		// at the root.
		while (o.tag != "Player" && o.transform.parent)
		{
			o = o.transform.parent.gameObject;
		}
		if (o.tag == "Player")
			return o;
		return null;
	}

	public static GameObject GetGuard(GameObject o)
	{
		while (o.tag != "Guard" && o.transform.parent)
		{
			o = o.transform.parent.gameObject;
		}
		if (o.tag == "Guard")
			return o;
		return null;
	}

	public static GameObject GetUpperTaggedObject(GameObject o)
	{
		// Returns the nearest object, itself included, whose tag is not Untagged, or the root if
		// every object on the way is untagged.
		while (o.tag == "Untagged" && o.transform.parent)
		{
			o = o.transform.parent.gameObject;
		}
		return o;
	}

	public static string UpperTag(GameObject o)
	{
		while (o.tag == "Untagged" && o.transform.parent)
		{
			o = o.transform.parent.gameObject;
		}
		return o.tag;
	}

	private static int[] outlineX = new int[] {0, 1, 0, -1, -1, 1, -1, 1};
	private static int[] outlineY = new int[] {-1, 0, 1, 0, -1, 1, 1, -1};

	public static void OutlinedLabel(Rect r, string label)
	{
		// Draws the text in black at each of the eight one-pixel offsets, then restores the skin
		// colour and draws the text normally on top.
		Color tmpColor = GUI.skin.label.normal.textColor;
		GUI.skin.label.normal.textColor = Color.black;
		Rect rOutline;
		for (int i = 0; i < outlineX.Length; i++)
		{
			if (i < outlineX.Length)
			{
				rOutline = new Rect(r.x + outlineX[i], r.y + outlineY[i], r.width, r.height);
				GUI.Label(rOutline, label);
			}
			else
			{
				rOutline = new Rect(r.x + outlineX[i - outlineX.Length] * 2, r.y + outlineY[i - outlineX.Length] * 2, r.width, r.height);
				GUI.Label(rOutline, label);
			}
		}
		GUI.skin.label.normal.textColor = tmpColor;
		GUI.Label(r, label);
	}

	public static void OutlinedLabel(Rect r, string label, GUIStyle style)
	{
		Color tmpColor = style.normal.textColor;
		// The caller's style is changed during the call and restored afterwards.
		style.normal.textColor = Color.black;
		Rect rOutline;
		for (int i = 0; i < outlineX.Length; i++)
		{
			if (i < outlineX.Length)
			{
				rOutline = new Rect(r.x + outlineX[i], r.y + outlineY[i], r.width, r.height);
				GUI.Label(rOutline, label, style);
			}
			else
			{
				rOutline = new Rect(r.x + outlineX[i - outlineX.Length] * 2, r.y + outlineY[i - outlineX.Length] * 2, r.width, r.height);
				GUI.Label(rOutline, label, style);
			}
		}
		style.normal.textColor = tmpColor;
		GUI.Label(r, label, style);
	}

	public static bool OutlinedButton(Rect r, string label)
	{
		// An empty button supplies the click result and background. The label skin then borrows
		// the button's alignment and font size so the outlined text sits like button text, and
		// both settings are restored afterwards.
		bool res = GUI.Button(r, string.Empty);
		TextAnchor tempAnchor = GUI.skin.label.alignment;
		int tempSize = GUI.skin.label.fontSize;
		GUI.skin.label.alignment = GUI.skin.button.alignment;
		GUI.skin.label.fontSize = GUI.skin.button.fontSize;
		OutlinedLabel(r, label);
		GUI.skin.label.alignment = tempAnchor;
		GUI.skin.label.fontSize = tempSize;
		return res;
	}
}

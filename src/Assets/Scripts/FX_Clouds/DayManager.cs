/*
 * Runs a looping day and night cycle. normalizedTime grows by deltaTime/period and wraps at 1.
 * From it a blend value is derived, with 0 for day and 1 for night, and that value drives the
 * skybox "_Blend" float, a lerp of the ambient colour and the sun and moon light intensities.
 * Start caches the child transforms "sun" and "moon" and their Lights, and Update calls Start
 * again until both the camera and the skybox exist. Each frame the sun and moon are placed around
 * the camera's x and z at height 0.
 */
using UnityEngine;

public class DayManager : MonoBehaviour 
{
	#region Attributes
	//le cycle de jour à nuit en secondes
	public float period = 60f;
	public float normalizedTime;

	float blend;

	//Pourcentage du cycle occupé par le blending entre les 2 phases
	public float normalizedTransitionTime = 0.2f;

    public float sunScale = 100f;
    public float sunDistance = 700f;
    public float moonScale = 150f;
    public float moonDistance = 700f;

	public float sunMaxIntensity = 1f;
	public float moonMaxIntensity = 0.5f;

	public float sunAngleY = 0f;
	public float moonAngleY = 0f;

	public Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1);
	public Color nightAmbientLight = new Color(0.2f, 0.2f, 0.2f, 1);

	Transform sun;
	Transform moon;
	Light sunLight;
	Light moonLight;
	GameObject mainCamera;
    #endregion Attributes
	
	#region Methods

	float GetBlend()
	{
		return blend;
	}
	/// <summary>
	/// Searches by tag on each call and instantiates the prefab from Resources if no tagged object
	/// is found, so callers such as the intro cutscene always get a component back.
	/// </summary>
	public static DayManager Get()
	{
        GameObject go = GameObject.FindGameObjectWithTag("DayManager");
        if (!go)
        {
            go = (GameObject)Instantiate(Resources.Load("Prefabs/Utils/Managers/dayManager"));
        }
		return go.GetComponent<DayManager>();
	}

	// Use this for initialization
	void Start () 
	{
		sun = transform.Find("sun");
		sunLight = sun.GetComponent<Light>();
		moon = transform.Find("moon");
		moonLight = moon.GetComponent<Light>();
		RenderSettings.ambientLight = ambientLight;

		mainCamera = GameObject.FindGameObjectWithTag ("MainCamera");

        Debug.Log("Set skybox");
		RenderSettings.skybox = (Material)Resources.Load ("Materials/skybox");
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (!mainCamera || !RenderSettings.skybox)
        {
            Start();
        }

        if (!mainCamera || !RenderSettings.skybox) return;

		//On fait tourner le cycle jour nuit autour du monde, on va hardcoder les angles:
		//soleil à Y = 90 au leve du soleil: 6:00, 360 01:00 à minuit.

		normalizedTime += Time.deltaTime/period;
		// Subtracts one rather than resetting to zero, so an overshoot carries over: 0.99 plus a
		// 0.03 step gives 0.02.
		if (normalizedTime > 1f) normalizedTime--;

		blend = 1f;
		// With the default 0.2 these are 0.15, 0.35, 0.65 and 0.85. Blend is 1 (night) before
		// 0.15, fades to 0 by 0.35, stays 0 until 0.65, rises back to 1 by 0.85, and stays 1 after
		// that because of the initial assignment above.
		float nt1 = 0.25f - 0.5f * normalizedTransitionTime;
		float nt2 = 0.25f + 0.5f * normalizedTransitionTime;
		float nt3 = 0.75f - 0.5f * normalizedTransitionTime;
		float nt4 = 0.75f + 0.5f * normalizedTransitionTime;
				
		if (normalizedTime < nt1)
		{
			blend = 1f;
		}
		else if (normalizedTime < nt2)
		{
			// At 0.25 with a 0.2 transition: 1 - (0.25 - 0.15) / 0.2 = 0.5, so the middle of the
			// transition is an even mix.
			blend = 1f - (normalizedTime - nt1)/normalizedTransitionTime;
		}
		else if (normalizedTime < nt3)
		{
			blend = 0f;
		}
		else if (normalizedTime < nt4)
		{
			blend = (normalizedTime - nt3)/normalizedTransitionTime;
		}

		RenderSettings.skybox.SetFloat("_Blend", blend);
		
		RenderSettings.ambientLight = Color.Lerp(ambientLight, nightAmbientLight, blend);

		sun.transform.position = new Vector3(mainCamera.transform.position.x, 0, mainCamera.transform.position.z);
		// The moon below uses -270 instead of -90, which keeps it half a turn away from the sun.
		// Moving back along forward by the distance places each body on the opposite side of the
		// camera from the way it faces.
		sun.transform.rotation = Quaternion.Euler(normalizedTime * 360 - 90, sunAngleY, 0);
		sun.transform.position -= sun.transform.forward * sunDistance;
        sun.transform.localScale = new Vector3(sunScale, sunScale, sunScale);

		moon.transform.position = new Vector3(mainCamera.transform.position.x, 0, mainCamera.transform.position.z);
		moon.transform.rotation = Quaternion.Euler(normalizedTime * 360 - 270, moonAngleY, 0);
        moon.transform.position -= moon.transform.forward * moonDistance;
        moon.transform.localScale = new Vector3(moonScale, moonScale, moonScale);

		// The two intensities are complementary, so the sun is at full strength when blend is 0
		// and the moon when blend is 1.
		sunLight.intensity = (1 - blend) * sunMaxIntensity;
		moonLight.intensity = blend * moonMaxIntensity;
	}	
	#endregion Methods
}

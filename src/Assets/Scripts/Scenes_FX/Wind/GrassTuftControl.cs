using UnityEngine;

public class GrassTuftControl : MonoBehaviour 
{
    #region Methods
	// Use this for initialization
	void Start () 
	{
		Animation animation = GetComponentInChildren<Animation>();
        animation["grassTuft_001_wind_1_250"].speed = 0.5f;

		float scale = Random.Range (0.5f, 1.5f);
		transform.localScale = new Vector3(scale, scale, scale);
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
    #endregion Methods
}

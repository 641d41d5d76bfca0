using UnityEngine;

//We clamp the number of curls to a maximum of 20 to evitate crazy lag issues
public class WindCurlGenerator : MonoBehaviour 
{
    #region Attributes
	public GameObject windCurl;

	//in seconds
	//One windcurl will appear into this area in period[s]
	public float period = 10;

	public float radiusX;
	public float radiusY;
	public float radiusZ;

	public int maxCurls = 20;
    #endregion Attributes

    #region Methods

    //We only compute radii at the start ;)
    void Start ()
	{
		radiusX = transform.localScale.x;
		radiusY = transform.localScale.y;
		radiusZ = transform.localScale.z;	
	}

	void Update () 
	{
	    float rand = Random.Range(0f, 1f);
		// With chance deltaTime/period per frame, one curl spawns per period seconds on average;
		// at 60 fps and period 10 that is about 0.0017 per frame.
		if (rand < Time.deltaTime/period && transform.childCount < maxCurls)
		{
			Vector3 pos = new Vector3(Random.Range(-radiusX, radiusX), 
			                          Random.Range(-radiusY, radiusY), 
			                          Random.Range(-radiusZ, radiusZ));
			
			Quaternion dir = Quaternion.Euler( 0, Random.Range(-20f, 20f), 0);
			
			//On choisit l'une des 3 animations:
			string animName = "windCurl" + Random.Range(1, 4);
			
			GameObject obj = (GameObject) Instantiate(windCurl, transform.position + pos, transform.rotation * dir);
			obj.GetComponentInChildren<Animation>().Play(animName);
			
			// Parenting is what makes the childCount cap count this curl.
			obj.transform.parent = transform;
		}
	}
    #endregion Methods
}

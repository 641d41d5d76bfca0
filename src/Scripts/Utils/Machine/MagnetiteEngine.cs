using UnityEngine;

public class MagnetiteEngine : MonoBehaviour
{
    #region Attributes

	Transform halo;
	public float speed = 1f;

    #endregion Attributes
    #region Methods

    // Use this for initialization
    void Start ()
	{
		halo = transform.Find ("magnetiteEngineHalo");
	}
	
	// Update is called once per frame
	void Update ()
	{
		halo.rotation *= Quaternion.Euler(0, -360 * speed * Time.deltaTime, 0);
	}

    #endregion Methods
}

using UnityEngine;

public class SunControl : MonoBehaviour
{
    #region Attributes
	public float period = 10f;
    #endregion Attributes

    #region Methods
    // Use this for initialization
    void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
		transform.Rotate (Vector3.right * Time.deltaTime * 360/period);
	}
    #endregion Methods
}

using UnityEngine;

//Le centre de l'impact doit être à l'impact du coup
public class Impact : MonoBehaviour 
{
	#region Attributes
	public float lifeTime = 2.0f;
	public float scaleSpeed = 3f;
	#endregion Attributes
	
	#region Methods
	// Use this for initialization
	void Start()
	{
		Destroy(this.gameObject, lifeTime);
	}
	
	// Update is called once per frame
	void FixedUpdate()
	{
		float s = scaleSpeed * Time.deltaTime;
		transform.localScale += new Vector3(s, s, s);
	}
	#endregion Methods
}

using UnityEngine;

public class SplashControl : MonoBehaviour 
{
    #region Attributes
	GameObject mesh;
	float delay;
	public float scale = 1f;

	float rotationSpeed;
	float angleX;

	float maxHeight;
	float speed;

    float timeStart;
    #endregion Attributes

    #region Methods
    // Use this for initialization
    void Start () 
	{
        // distance parcourue: 4m. -> m.s-2 = 9.81 -> x(t) = x_0 + v_0t + 1/2gt^2
		float dist = 4f;
        maxHeight = dist*dist/(2*9.81f);

        //On veut le temps pour atteindre la hauteur max
		delay = 2f * dist/9.81f;
		Destroy (this.gameObject, delay + 1);
        
        speed = Random.Range(0f, 1f);
		
		rotationSpeed = Random.Range(0f, 10f);
		angleX = Random.Range(0, 20);
		transform.rotation = transform.rotation * Quaternion.Euler (angleX, 0, 0);
		
		transform.localScale = Vector3.zero;
		
		mesh = transform.Find("waterSplash").gameObject;
		mesh.renderer.material.color = new Vector4(1, 1, 1, 1);

        timeStart = Time.time;
	}
	
	// Update is called once per frame
	void Update () 
	{
        float t = (Time.time - timeStart)/delay;
        
		Color col = mesh.renderer.material.color;
		col.a = 1 - 1.2f*t;
		mesh.renderer.material.color = col;

		transform.rotation *= Quaternion.Euler (rotationSpeed * Time.deltaTime, 0, 0);

		//Select height = (-t*(t-1))/(1/4) * max Height

		float y =   - t * (t-1) / 0.25f * maxHeight;
        float x = t * maxHeight * 0.75f + 0.1f;

		Vector3 scale = new Vector3(x,y,1);
		transform.localScale = scale;

		transform.position += transform.forward * speed * Time.deltaTime;
	}
    #endregion Methods
}

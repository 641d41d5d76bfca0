/*
 * Animates a short-lived water ripple. Start gives it a random heading and spin rate, sets it to
 * half size and makes the child "waterRipples" opaque. Each frame it grows, turns and loses alpha,
 * and Start schedules it to be destroyed after delay seconds.
 */
using UnityEngine;

public class RippleControl : MonoBehaviour
{
    #region Attributes
    GameObject mesh;
    public float delay;
    public float scaleSpeed = 1f; 
    float rotationSpeed;
    float angle;
    #endregion Attributes

    #region Methods

    // Use this for initialization
    void Start ()
    {
        Destroy(this.gameObject, delay);

        rotationSpeed = Random.Range(-60f, 60f);
        angle = Random.Range(0, 360);
        transform.rotation = Quaternion.Euler(0, angle, 0);

        transform.localScale = Vector3.one * 0.5f;

        mesh = transform.Find("waterRipples").gameObject;
        mesh.renderer.material.color = new Vector4(1,1,1,1);
    }
	
	// Update is called once per frame
	void Update ()
    {
        Color col = mesh.renderer.material.color;
        // delay is a divisor here, so it must be positive. Alpha drops by one full unit over delay
        // seconds and reaches about 0 when the scheduled Destroy fires.
        col.a -= Time.deltaTime/delay;
        mesh.renderer.material.color = col;
        
        angle += rotationSpeed * Time.deltaTime;
        transform.rotation = Quaternion.Euler (0, angle, 0);

        transform.localScale += scaleSpeed * Time.deltaTime * Vector3.one;
	}
    #endregion Methods
}

/*
 * Spins the object about the vertical axis from a random start angle, at speed degrees per second.
 */
using UnityEngine;

public class SimpleRotate : MonoBehaviour
{
    #region Attributes
    public float speed = 0.2f;
    float ry;
    #endregion Attributes

    #region Methods

    // Use this for initialization
    void Start()
    {
        ry = Random.Range(0f, 360f);
        Quaternion rotation = Quaternion.Euler(transform.rotation.x, ry, transform.rotation.z);
    }

    // Update is called once per frame
    void Update()
    {
        ry += speed * Time.deltaTime;
        // X and z are reread from eulerAngles, so only the y angle changes.
        transform.rotation = Quaternion.Euler(transform.eulerAngles.x, ry, transform.eulerAngles.z);
    }
    #endregion Methods
}

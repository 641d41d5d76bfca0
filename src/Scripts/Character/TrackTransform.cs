using UnityEngine;

public class TrackTransform : MonoBehaviour
{
    #region Attributes
    public Transform target;

    float speed;
    #endregion Attributes

    #region Methods

    // Use this for initialization
    void Start()
    {
        speed = Random.Range(0.02f, 0.06f);
    }

    // Update is called once per frame
    void Update()
    {
        transform.LookAt(target);
        transform.position += Vector3.right * speed;
    }
    #endregion Methods
}

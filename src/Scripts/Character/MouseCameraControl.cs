using UnityEngine;

// The main camera's third-person camera: it orbits around the hero with the mouse axes,
// keeps its distance, looks at him and comes closer when a wall hides him.
public class MouseCameraControl : MonoBehaviour
{
    #region Attributes
    public float distance = 5.0f;
    public float height = 1.5f;
    public float sensitivity = 3.0f;
    public float minPitch = -30.0f;
    public float maxPitch = 70.0f;

    float yaw;
    float pitch = 15.0f;
    GameObject player;
    #endregion Attributes

    #region Methods

    // Snaps the camera behind the hero
    public void InitPosition()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        if (!player) return;

        yaw = player.transform.eulerAngles.y;
        pitch = 15.0f;
        Place();
    }

    // Called every physics step by the hero
    public void UpdateCamera()
    {
        if (!player)
        {
            InitPosition();
            return;
        }

        ControlManager control = ControlManager.Get();
        yaw += control.GetHorizontal2() * sensitivity;
        pitch = Mathf.Clamp(pitch - control.GetVertical2() * sensitivity, minPitch, maxPitch);
        Place();
    }

    void Place()
    {
        Vector3 target = player.transform.position + height * Vector3.up;
        transform.rotation = Quaternion.Euler(pitch, yaw, 0);

        float d = distance;
        RaycastHit hit;
        if (Physics.Raycast(target, -transform.forward, out hit, distance, ~Utils.playerMask))
        {
            d = Mathf.Max(hit.distance - 0.2f, 0.2f);
        }

        transform.position = target - transform.forward * d;
    }
    #endregion Methods
}

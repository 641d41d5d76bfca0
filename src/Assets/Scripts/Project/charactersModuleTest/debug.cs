/*
 * A test component that logs its collider's bounce settings and lets a CharacterController fall
 * under gravity.
 */
using UnityEngine;

public class debug : MonoBehaviour {
    CharacterController controller;

    Vector3 moveDirection = Vector3.zero;

    // Use this for initialization
    void Start ()
    {
        Debug.Log("Box Bounce " + collider.material.bounciness +
            " " + collider.material.bounceCombine);

        controller = GetComponent<CharacterController>();
    }
	
    // Update is called once per frame
    void Update ()
    {
        // On the ground the velocity is reset; in the air only the vertical part is kept, and
        // gravity adds to it every frame.
        if (controller.isGrounded)
        {
            moveDirection = new Vector3(0, 0, 0);
        }
        else
        {
            moveDirection = new Vector3(0, moveDirection.y, 0);
        }

        moveDirection += Physics.gravity * Time.deltaTime;
        controller.Move(moveDirection * Time.deltaTime);
    }
}

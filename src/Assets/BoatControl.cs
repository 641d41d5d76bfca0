/*
 * Moves the boat each physics step by turning it toward the camera's horizontal facing and easing
 * its speed toward a goal set by the forward axis and the Jump button. It also scales child
 * particle emission by input and speed. Start must run first to cache the camera and the child
 * particle systems that FixedUpdate reads.
 */
using UnityEngine;

public class BoatControl : MonoBehaviour
{

    GameObject mainCamera;
    Component[] particleComponents;
    float currentSpeed = 0.0f;
    float speedGoal = 0.0f;
    Vector3 speedDirection = Vector3.zero;

    // Use this for initialization
    void Start()
    {
        mainCamera = GameObject.FindGameObjectWithTag("MainCamera");

        particleComponents = GetComponentsInChildren<ParticleSystem>();
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        float maxSpeed = 15.0f;
        if (Input.GetButton("Jump"))
        {
            maxSpeed = 30.0f;
        }


        float fwrd = Input.GetAxisRaw("Vertical");
        
        // Any nonzero vertical input, backward included, sets the goal to maxSpeed, because the
        // boat only ever moves along its own facing.
        if (fwrd == 0)
        {
            speedGoal = 0;
        }
        else
        {
            speedGoal = maxSpeed;
        }

        // Dropping the camera's y component keeps pitch out, so the boat only yaws.
        Vector3 camFwrd = new Vector3(mainCamera.transform.forward.x, 0, mainCamera.transform.forward.z);

        // A fixed 0.1 factor closes 10% of the remaining angle every step.
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(camFwrd), 0.1f);

        Vector3 fwd = new Vector3(transform.forward.x, 0.0f, transform.forward.z);
        fwd.Normalize();


        // Speeding up closes 10% of the gap per step and slowing down only 2%. For example, from 0
        // toward 15 the first step gives 1.5, while from 15 toward 0 it gives 14.7.
        if (currentSpeed < speedGoal)
        {
            currentSpeed = currentSpeed + (speedGoal - currentSpeed) * 0.1f;
        }
        else
        {
            currentSpeed = currentSpeed + (speedGoal - currentSpeed) * 0.02f;
        }

        speedDirection = fwd * Time.deltaTime * currentSpeed;

        transform.position += speedDirection;

        foreach (ParticleSystem particleComp in particleComponents)
        {
            if (particleComp.gameObject.name == "wakeParticles")
            {
                // Wake emission ranges from 2 to 12 with the raw input. The other systems get 60
                // plus 20 per unit of speed, so 660 at speed 30.
                particleComp.emissionRate = Mathf.Abs(fwrd) * 10.0f + 2.0f;
            }
            else
            {
                particleComp.emissionRate = Mathf.Abs(currentSpeed) * 20.0f + 60.0f;
            }
        }

    }
}

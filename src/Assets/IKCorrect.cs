/*
 * Pushes both of the character's feet half a unit down during each IK pass, after Start has cached
 * the Animator and turned off its foot stabilization.
 */
using UnityEngine;

public class IKCorrect : MonoBehaviour {

	// Use this for initialization
    Animator anim;
	void Start () {
        anim = GetComponent<Animator>();
        anim.stabilizeFeet = false;
        Debug.Log(anim.avatar);
        Debug.Log(anim.feetPivotActive);
        Debug.Log(anim.gravityWeight);
        Debug.Log(anim.pivotPosition);
        Debug.Log(anim.pivotWeight);
        Debug.Log(anim.leftFeetBottomHeight);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnAnimatorIK(int layer)
    {
        Vector3 fpos = anim.GetIKPosition(AvatarIKGoal.LeftFoot);
        Vector3 fpos2 = anim.GetIKPosition(AvatarIKGoal.RightFoot);
        Vector3 up = Vector3.up;
        // Weight 1 below makes these lowered targets fully replace the animated foot positions;
        // with weight 0 the targets would be ignored.
        anim.SetIKPosition(AvatarIKGoal.LeftFoot, fpos + up * -.5f);
        anim.SetIKPosition(AvatarIKGoal.RightFoot, fpos2 + up * -.5f);
        anim.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 1);
        anim.SetIKPositionWeight(AvatarIKGoal.RightFoot, 1);
    }
}

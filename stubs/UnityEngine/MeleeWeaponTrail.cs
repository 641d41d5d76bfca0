// Stand-in for MeleeWeaponTrail, a third-party asset script that draws a weapon's swing trail
// (outside code): the game only turns its emission on and off.
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour
{
    public bool Emit;
}

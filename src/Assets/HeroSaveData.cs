/*
 * Holds a hero's saveable stats and item slots; the constructor seeds a new game with full life
 * and climb force, no money and four enabled starting items.
 */
using UnityEngine;

[System.Serializable]
public class HeroSaveData
{
    public float life;
    public float lifeMax;
    public float climbForce;
    public float climbForceMax;
    public float money;
    public Item[] items = new Item[5];
    public HeroSaveData()
    {
        lifeMax = 10;
        life = lifeMax;
        climbForceMax = 10000;
        climbForce = climbForceMax;
        money = 0;
        
        // Item slots are indexed by ItemName cast to int, so each name used must map below 5.
        items[(int)ItemName.Bo].power = 2;
        items[(int)ItemName.Bo].enabled = true;

        items[(int)ItemName.Bow].range = 30.0f;
        items[(int)ItemName.Bow].power = 5.0f;
        items[(int)ItemName.Bow].ammo = 30;
        items[(int)ItemName.Bow].enabled = true;

        items[(int)ItemName.Sling].range = 10.0f;
        items[(int)ItemName.Sling].enabled = true;

        items[(int)ItemName.Graple].range = 35.0f;
        items[(int)ItemName.Graple].enabled = true;
    }
    public override string ToString()
    {
        // A fresh save prints as "10/10 10000/10000 0".
        return "" + life + "/" + lifeMax + " " + climbForce + "/" + climbForceMax + " " + money;
    }
}

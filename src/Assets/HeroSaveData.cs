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
        
        items[1].power = 2;
        items[1].enabled = true;

        items[2].range = 30.0f;
        items[2].power = 5.0f;
        items[2].ammo = 30;
        items[2].enabled = true;

        items[3].range = 10.0f;
        items[3].enabled = true;

        items[4].range = 35.0f;
        items[4].enabled = true;
    }
    public override string ToString()
    {
        return "" + life + "/" + lifeMax + " " + climbForce + "/" + climbForceMax + " " + money;
    }
}

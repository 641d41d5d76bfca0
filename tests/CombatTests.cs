using System.Reflection;
using UnityEngine;
using Xunit;

public class CombatTests : GameTest
{
    GameObject hero;
    MainCharacterControl control;
    Animator animator;

    void Enter()
    {
        hero = EnterLevel("fightDemo");
        control = hero.GetComponent<MainCharacterControl>();
        animator = hero.GetComponentInChildren<Animator>();
        Host.Run(0.1f);
    }

    static ia Guard(Vector3 position)
    {
        GameObject guard = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Characters/Pirate/pirateRoot"), position, Quaternion.identity);
        Host.Step();
        return guard.GetComponent<ia>();
    }

    static float Life(ia guard)
    {
        return (float)typeof(ia).GetField("life", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(guard);
    }

    [Fact]
    public void BoSlashHurtsAGuardOncePerSwingAndTheComboSwingsAgain()
    {
        Enter();
        ia guard = Guard(new Vector3(0, 0, 0.9f));
        animator.SetFloat("AttackHitR", 1);

        PressAndRelease("Fire1");
        Host.Run(0.1f);
        Assert.Equal(MainCharacterControl.State.Slash, control.GetState());
        Assert.Equal(4, Life(guard));
        Assert.Equal(ia.State.Stunned, guard.GetState());

        guard.transform.position = new Vector3(0, 5, 0.9f);
        Host.Step();
        guard.transform.position = hero.transform.position + new Vector3(0, 0, 0.9f);
        Host.Step();
        Assert.Equal(4, Life(guard));

        animator.SetFloat("AttackNext", 1);
        guard.transform.position = new Vector3(0, 5, 0.9f);
        PressAndRelease("Fire1");
        animator.SetFloat("AttackEnd", 1);
        Host.Step();
        animator.SetFloat("AttackEnd", 0);
        Assert.Equal(2, animator.GetInteger("AttackNumber"));
        guard.transform.position = hero.transform.position + new Vector3(0, 0, 0.9f);
        Host.Run(0.1f);
        Assert.Equal(3, Life(guard));
    }

    [Fact]
    public void HoldingFire1ThenReleasingMakesAMegaAttack()
    {
        Enter();
        animator.SetFloat("AttackEnd", 1);
        Host.Press("Fire1");
        Host.Run(1.5f);
        Host.Release("Fire1");
        Host.Step();

        Assert.Equal(100, animator.GetInteger("AttackNumber"));
        Host.Step();
        Assert.Equal(new Vector3(1, 2.5f, 1), hero.GetComponentInChildren<Weapon>().GetComponent<BoxCollider>().size);
        Assert.Equal(12, hero.GetComponentInChildren<Weapon>().impactPower);
    }

    [Fact]
    public void ArrowsSpendAmmoFlyWhereTheHeroAimsAndHurtAGuard()
    {
        Enter();
        ia guard = Guard(new Vector3(0, 0, 8));
        SaveData.inventory.secondary = ItemName.Arrow;

        Host.Press("Fire2");
        Host.Run(0.1f);
        Host.Release("Fire2");
        Host.Step();
        Assert.Equal(29, SaveData.hero.items[(int)ItemName.Arrow].ammo);
        Host.Run(1);

        Assert.Equal(0, Life(guard));
        Assert.Equal(ia.State.Sleep, guard.GetState());
    }

    [Fact]
    public void DamageStunsAndZeroLifeReturnsToTheTitle()
    {
        Enter();
        control.Damage(3, new Vector3(0, 0, -3), 7, "anchorRoot(Clone)");
        control.Damage(3, new Vector3(0, 0, -3), 7, "anchorRoot(Clone)");
        Assert.Equal(7, SaveData.hero.life);
        Assert.Equal(MainCharacterControl.State.Stunned, control.GetState());
        Host.Run(1);
        Assert.Equal(MainCharacterControl.State.Run, control.GetState());

        control.Damage(10, Vector3.zero, 8, string.Empty);
        Host.Run(5);
        Assert.Equal("titleMenu", Application.loadedLevelName);
    }
}

public class ProjectileTests : GameTest
{
    [Fact]
    public void AStoneLandingSendsANearbyStandingGuardToSearchThere()
    {
        Host.AddToLevel("fightDemo", () => Host.Place("wall: BoxCollider(center=0,2,12; size=20,4,1)"));
        Host.AddToLevel("fightDemo", () => Host.Place("screen: BoxCollider(center=6,2,8; size=8,4,1)"));
        EnterLevel("fightDemo");
        GameObject guard = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Characters/Pirate/pirateRoot"), new Vector3(6, 0, 10), Quaternion.identity);
        Host.Step();

        Host.Press("Fire2");
        Host.Run(0.1f);
        Host.Release("Fire2");
        Host.Run(1);

        Assert.Equal(ia.State.Wonder, guard.GetComponent<ia>().GetState());
        Assert.Contains("heard by pirateRoot(Clone)", log);
        Vector3 stone = GameObject.Find("slingStoneRoot(Clone)").transform.position;
        Assert.True(Vector3.Distance(guard.transform.position, stone) < Vector3.Distance(new Vector3(6, 0, 10), stone) - 1.5f);

    }

    [Fact]
    public void AnArrowDropsOnlyAfterItsRange()
    {
        GameObject arrow = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Items/arrowRoot"), new Vector3(0, 5, 0), Quaternion.identity);
        arrow.GetComponent<Arrow>().v0 = new Vector3(0, 0, 30);
        arrow.GetComponent<Arrow>().range = 6;

        Host.Run(0.2f);
        Assert.Equal(5, arrow.transform.position.y, 3);
        Host.Run(0.5f);
        Assert.True(arrow.transform.position.y < 4.9f);
    }

    [Fact]
    public void TheGrapleClimbsToAClimbablePointInRange()
    {
        Host.AddToLevel("fightDemo", () => Host.Place("cliff tag=Climbable: BoxCollider(center=0,10,15; size=20,20,2)"));
        GameObject hero = EnterLevel("fightDemo");
        SaveData.inventory.secondary = ItemName.Graple;
        Host.Axis("Mouse Y", 1);
        Host.Run(0.2f);
        Host.Axis("Mouse Y", 0);

        Host.Press("Fire2");
        Host.Step();
        Host.Release("Fire2");
        Host.Run(0.5f);

        Assert.Equal(MainCharacterControl.State.Climb, hero.GetComponent<MainCharacterControl>().GetState());
        Assert.True(hero.transform.position.y > 2);
        Assert.InRange(hero.transform.position.z, 13, 14);
    }
}

public class ZoneTests : GameTest
{
    [Fact]
    public void ASafeZoneBringsTheHeroBackToTheLastCheckZoneWithTheCamera()
    {
        Host.AddToLevel("fightDemo", () => Host.Place("check layer=2: BoxCollider(isTrigger=true; center=0,1,3; size=4,2,1) CheckZone"));
        Host.AddToLevel("fightDemo", () => Host.Place("safe layer=2: BoxCollider(isTrigger=true; center=0,1,8; size=4,2,1) SafeZone"));
        GameObject hero = EnterLevel("fightDemo");
        Host.Place("goal tag=Goal: BoxCollider(center=0,1,12; size=4,2,1) Goal");
        Host.Run(0.1f);

        Host.Axis("Vertical", 1);
        Host.Run(1);
        Assert.InRange(SaveData.lastCheckZonePosition.z, 2, 3);
        Host.Run(1);
        Host.Axis("Vertical", 0);
        Host.Run(FadeScreenManager.Get().fadeLength);

        AssertNear(SaveData.lastCheckZonePosition, hero.transform.position);
        Vector3 behind = Camera.main.transform.position - hero.transform.position;
        Assert.True(behind.z < 0);

        Host.Axis("Vertical", 1);
        SaveData.lastCheckZonePosition = new Vector3(0, 0, 20);
        Host.Run(3);
        Goal goal = GameObject.Find("goal").GetComponent<Goal>();
        Assert.True(goal.GetReachedStatus());
        float reached = goal.GetReachedTime();
        goal.SetReached();
        Assert.Equal(reached, goal.GetReachedTime());
    }
}

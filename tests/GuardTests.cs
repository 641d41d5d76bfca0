/*
 * Drives the pirate guard, through its ia component, in fightDemo. Enter adds a two-point route of
 * small Path-tagged triggers to the level, enters it, spawns the pirateRoot prefab at the given
 * spot and runs one frame, filling the hero, guard and animator fields each test uses. The tests
 * cover patrol and sight, a shot then melee attacks advanced by setting animator values by hand,
 * stun, knockout and respawn, and floating in water.
 */
using UnityEngine;
using Xunit;

public class GuardTests : GameTest
{
    GameObject hero;
    ia guard;
    Animator animator;

    void Enter(Vector3 guardPosition)
    {
        // The route starts at (10,0,10) and its child p2 sits 6 further along z, at (10,0,16).
        Host.AddToLevel("fightDemo", () => Host.Place("route tag=Path layer=2: BoxCollider(isTrigger=true; size=0.2,0.2,0.2) Transform(position=10,0,10)\n"
            + "  p2 tag=Path layer=2: BoxCollider(isTrigger=true; size=0.2,0.2,0.2) Transform(localPosition=0,0,6)"));
        hero = EnterLevel("fightDemo");
        guard = ((GameObject)Object.Instantiate(Resources.Load("Prefabs/Characters/Pirate/pirateRoot"), guardPosition, Quaternion.identity)).GetComponent<ia>();
        animator = guard.GetComponentInChildren<Animator>();
        Host.Step();
    }

    [Fact]
    public void AGuardPatrolsItsPathAndTracksTheHeroItSees()
    {
        // Spawned at z 12.5, after one frame the guard is already within 0.05 of the route start.
        Enter(new Vector3(10, 0, 12.5f));
        AssertNear(new Vector3(10, 0, 10), guard.transform.position, 0.05f);
        // With no ammo, a guard that sees the hero ends up in Track rather than Shoot.
        hero.GetComponent<MainCharacterControl>().SetPosition(new Vector3(10, 0, -5));
        guard.ammo = 0;

        // While the hero is unseen the guard stays Normal with its line renderer off; farthest
        // keeps the largest z it patrols to, which must be near p2 at 16.
        float farthest = 0;
        while (!guard.Seen())
        {
            Assert.Equal(ia.State.Normal, guard.GetState());
            Assert.False(guard.GetComponent<LineRenderer>().enabled);
            farthest = Mathf.Max(farthest, guard.transform.position.z);
            Host.Step();
        }
        Assert.InRange(farthest, 15.7f, 16.1f);
        Host.Step();
        // The line renderer comes on the frame after the first sighting.
        Assert.True(guard.GetComponent<LineRenderer>().enabled);
        Host.Run(1);
        Assert.Equal(ia.State.Track, guard.GetState());
        AssertNear(hero.transform.position, guard.GetComponent<NavMeshAgent>().destination);
        Assert.Equal(1, guard.NbTimesSeen());
    }

    [Fact]
    public void AGuardShootsWhileItHasAmmoThenFightsAndAttacksInMelee()
    {
        Enter(new Vector3(0, 0, -12));
        // Facing +z from z = -12 toward the hero at the origin with one arrow, SetTrackState leads
        // to Shoot.
        guard.transform.rotation = Quaternion.Euler(0, 0, 0);
        guard.ammo = 1;
        guard.SetTrackState();
        Host.Step();
        Assert.Equal(ia.State.Shoot, guard.GetState());

        // Setting GetWeapon, then AttackHitR, on the animator moves the shot on: the guard starts
        // shooting and fires its single arrow, leaving the hero at 9 life.
        animator.SetFloat("GetWeapon", 1);
        Host.Step();
        Assert.True(animator.GetBool("IsShooting"));
        animator.SetFloat("AttackHitR", 1);
        Host.Step();
        Assert.Equal(0, guard.ammo);
        Assert.NotNull(GameObject.Find("arrowRoot(Clone)"));
        Host.Run(1);
        Assert.Equal(9, SaveData.hero.life);

        // With no ammo left the guard closes in until it attacks; the loop fails if that takes
        // until game time 20.
        while (guard.GetState() != ia.State.Attack)
        {
            Assert.True(Time.time < 20);
            Host.Step();
        }
        Assert.True(Vector3.Distance(guard.transform.position, hero.transform.position) < 3);
        Assert.Equal(1, animator.GetInteger("AttackNumber"));
        // Setting AttackEnd ends melee attack number 1 and puts the guard back in Fight.
        animator.SetFloat("AttackEnd", 1);
        Host.Step();
        Assert.Equal(ia.State.Fight, guard.GetState());
    }

    [Fact]
    public void DamageStunsThenKnocksOutASnoringGuardThatComesBackWhenFar()
    {
        Enter(new Vector3(0, 0, 6));
        // 1 damage stuns for under a second; 10 damage knocks the guard out into Sleep, which
        // SetTrackState does not leave.
        guard.SetDamage(1, new Vector3(0, 0, 2));
        Assert.Equal(ia.State.Stunned, guard.GetState());
        Host.Run(1);
        Assert.NotEqual(ia.State.Stunned, guard.GetState());

        guard.SetDamage(10, Vector3.zero);
        Assert.Equal(ia.State.Sleep, guard.GetState());
        guard.SetTrackState();
        Assert.Equal(ia.State.Sleep, guard.GetState());
        Host.Run(1);
        Assert.Contains(Host.drawn, d => d.ToString() == "Label: Z" || d.ToString() == "Label: Zz" || d.ToString() == "Label: Zzz");

        // With the hero 300 away, this guard is destroyed within 0.1 s and a new Guard-tagged one
        // exists in Normal.
        hero.GetComponent<MainCharacterControl>().SetPosition(new Vector3(0, 0, 300));
        Host.Run(0.1f);
        Assert.False(guard);
        Assert.Equal(ia.State.Normal, GameObject.FindGameObjectWithTag("Guard").GetComponent<ia>().GetState());
    }

    [Fact]
    public void AGuardInWaterFloats()
    {
        Enter(new Vector3(-10, 0, -10));
        // The trigger box spans x and z -12 to -8 and y -0.5 to 1.5, enclosing the guard, so one
        // frame puts it in Float and spawns splash droplets.
        Host.Place("sea tag=Water layer=2: BoxCollider(isTrigger=true; center=0,-1,0; size=4,2,4) Transform(position=-10,1.5,-10)");
        Host.Step();

        Assert.Equal(ia.State.Float, guard.GetState());
        Assert.NotNull(GameObject.Find("waterSplashDroplets(Clone)"));
    }
}

/*
 * Checks the hero's movement states under simulated input in fightDemo. Enter adds each spec line
 * to the level and passes a first line starting with "ground" to EnterLevel as its ground. It then
 * runs 0.1 s more and keeps the hero and its MainCharacterControl in fields. AssertInView and
 * JumpOntoTheWall serve the camera and climbing tests. SlopeTests, in the same file, checks
 * sliding down a steep slope, running up a gentle one and standing still on it.
 */
using UnityEngine;
using Xunit;

public class HeroTests : GameTest
{
    GameObject hero;
    MainCharacterControl control;

    void Enter(params string[] level)
    {
        foreach (string line in level)
        {
            Host.AddToLevel("fightDemo", () => Host.Place(line));
        }
        // A ground line given first takes the place of EnterLevel's default 100 x 100 box.
        hero = level.Length > 0 && level[0].StartsWith("ground") ? EnterLevel("fightDemo", level[0]) : EnterLevel("fightDemo");
        control = hero.GetComponent<MainCharacterControl>();
        Host.Run(0.1f);
    }

    void AssertInView(Camera camera)
    {
        // The head point is 1.5 above the hero's feet and must fall in the middle fifth of the
        // viewport, 0.4 to 0.6 on both axes.
        Vector3 head = hero.transform.position + 1.5f * Vector3.up, view = camera.WorldToViewportPoint(head);
        Assert.InRange(view.x, 0.4f, 0.6f);
        Assert.InRange(view.y, 0.4f, 0.6f);
        // No collider outside the player mask may lie on the line from camera to head, so nothing
        // blocks the view of the hero.
        Assert.False(Physics.Raycast(camera.transform.position, head - camera.transform.position, Vector3.Distance(head, camera.transform.position), ~Utils.playerMask));
    }

    [Fact]
    public void CameraOrbitsWithTheMouseAndTheHeroRunsWhereItLooksThenJumpsAndLands()
    {
        Enter();
        Camera camera = Camera.main;

        // Mouse X at 1 for 0.3 s turns the camera to a yaw of about 45 degrees.
        Host.Axis("Mouse X", 1);
        Host.Run(0.3f);
        Host.Axis("Mouse X", 0);
        Host.Run(0.1f);
        Assert.InRange(camera.transform.eulerAngles.y, 44, 46);
        // look is the camera's forward flattened onto the ground plane.
        Vector3 look = new Vector3(camera.transform.forward.x, 0, camera.transform.forward.z).normalized;

        Host.Axis("Vertical", 1);
        Host.Run(1);
        Host.Axis("Vertical", 0);
        Vector3 moved = hero.transform.position;
        // One second of forward input moves the hero 3 to 4.1 units from the origin, along look.
        Assert.InRange(moved.magnitude, 3, 4.1f);
        Assert.True(Vector3.Dot(moved.normalized, look) > 0.95f);
        AssertInView(camera);
        // A 10 x 10 screen is placed two units behind the hero along look; the view check must
        // still pass with it there.
        Host.Place("screen: BoxCollider(size=10,10,0.2) Transform(position=" + (moved - 2 * look).x + ",0," + (moved - 2 * look).z + ")");
        Host.Step();
        AssertInView(camera);

        Host.Press("Jump");
        // Jump is held 0.3 s; the hero must be in Jump above 0.5, then running on the ground again
        // 1.5 s later.
        Host.Run(0.3f);
        Host.Release("Jump");
        Assert.Equal(MainCharacterControl.State.Jump, control.GetState());
        Assert.True(hero.transform.position.y > 0.5f);
        Host.Run(1.5f);
        Assert.Equal(MainCharacterControl.State.Run, control.GetState());
        Assert.InRange(hero.transform.position.y, -0.01f, 0.01f);
    }

    // runs at the wall ahead, holding up, and jumps onto it
    static void JumpOntoTheWall(float runUp)
    {
        // Up stays held after the helper returns; callers set Vertical back to 0 themselves.
        Host.Axis("Vertical", 1);
        Host.Run(runUp);
        Host.Press("Jump");
        Host.Step();
        Host.Release("Jump");
        Host.Run(0.4f);
    }

    [Fact]
    public void HeroClimbsAClimbableWallGetsUpOnTopAndForceDrainsThenRefills()
    {
        // The wall's box spans y 0 to 3 and z 3 to 9, so its top is at 3.
        Enter("wall tag=Climbable: BoxCollider(center=0,1.5,6; size=10,3,6)");
        SaveData.hero.climbForce = 50;

        JumpOntoTheWall(0.5f);
        Assert.Equal(MainCharacterControl.State.Climb, control.GetState());
        Host.Run(1);
        Assert.True(SaveData.hero.climbForce < 50);

        // Still holding up, within a second the hero climbs over the top and runs on it at y = 3.
        Assert.Equal(MainCharacterControl.State.Run, control.GetState());
        Assert.InRange(hero.transform.position.y, 2.99f, 3.01f);
        Host.Axis("Vertical", 0);
        float force = SaveData.hero.climbForce;
        Host.Run(2);
        // With no input, climb force refills over the next 2 s.
        Assert.True(SaveData.hero.climbForce > force);
    }

    [Fact]
    public void ClimbingEndsWithAJumpOffOrWhenTheForceRunsOut()
    {
        // This wall is 10 high, so the hero cannot reach its top.
        Enter("wall tag=Climbable: BoxCollider(center=0,5,6; size=10,10,6)");
        JumpOntoTheWall(0.5f);
        Host.Axis("Vertical", 0);
        Assert.Equal(MainCharacterControl.State.Climb, control.GetState());

        Host.Press("Jump");
        Host.Run(0.1f);
        Host.Release("Jump");
        Assert.Equal(MainCharacterControl.State.Jump, control.GetState());

        Host.Run(2);
        // JumpOntoTheWall(0) jumps with no run-up from where the hero has landed.
        JumpOntoTheWall(0);
        Host.Axis("Vertical", 0);
        Assert.Equal(MainCharacterControl.State.Climb, control.GetState());
        // With 0.1 force left, half a second of climbing drains it to exactly 0 and the hero is
        // ejected.
        SaveData.hero.climbForce = 0.1f;
        Host.Run(0.5f);
        Assert.Equal(0, SaveData.hero.climbForce);
        Assert.Equal(MainCharacterControl.State.Eject, control.GetState());
    }

    [Fact]
    public void HeroSwimsInWaterAndIsEjected()
    {
        // The ground ends at z = 2, where the pond trigger begins (z 2 to 18, y -3.5 to -0.5),
        // above a floor whose top is at y = -3.
        Enter("ground: BoxCollider(center=0,-0.5,-48; size=100,1,100)", "poolFloor: BoxCollider(center=0,-3.5,10; size=20,1,16)",
            "pond tag=Water layer=2: BoxCollider(isTrigger=true; center=0,-1.5,0; size=20,3,16) Transform(position=0,-0.5,10)");

        Host.Axis("Vertical", 1);
        Host.Run(1);
        Assert.Equal(MainCharacterControl.State.Swim, control.GetState());
        Host.Axis("Vertical", 0);

        // SetEjectState takes a push vector; one frame later the swimmer is in Eject.
        control.SetEjectState(new Vector3(0, 0, -4));
        Host.Step();
        Assert.Equal(MainCharacterControl.State.Eject, control.GetState());
    }
}

public class SlopeTests : GameTest
{
    [Fact]
    public void HeroSlidesDownASteepSlopeAndRunsUpAGentleOne()
    {
        // Both slopes are 10 x 20 boxes tilted about x: the steep one at -65 degrees ahead of the
        // spawn, the gentle one at -20 degrees, 20 units to the side.
        Host.AddToLevel("fightDemo", () => Host.Place("steep: BoxCollider(center=0,-0.5,10; size=10,1,20) Transform(position=0,0,5; rotation=-65,0,0)"));
        Host.AddToLevel("fightDemo", () => Host.Place("gentle: BoxCollider(center=0,-0.5,10; size=10,1,20) Transform(position=20,0,5; rotation=-20,0,0)"));
        GameObject hero = EnterLevel("fightDemo");
        MainCharacterControl control = hero.GetComponent<MainCharacterControl>();

        Host.Axis("Vertical", 1);
        // Runs forward until the hero enters Slide, giving up after 200 frames; the log must then
        // hold "Set Slide".
        for (int i = 0; i < 200 && control.GetState() != MainCharacterControl.State.Slide; i++)
        {
            Host.Step();
        }
        Host.Axis("Vertical", 0);
        Assert.Contains("Set Slide", log);
        float top = hero.transform.position.y;
        Host.Step();
        // The very next frame is lower, and within a second the hero is running at ground level
        // again, short of the slope's start at z = 5.
        Assert.True(hero.transform.position.y < top);
        Host.Run(1);
        Assert.Equal(MainCharacterControl.State.Run, control.GetState());
        Assert.InRange(hero.transform.position.y, -0.01f, 0.01f);
        Assert.True(hero.transform.position.z < 5);

        // Clearing the log means only the gentle slope's run is checked for a slide.
        log.Clear();
        control.SetPosition(new Vector3(20, 0, 0));
        Host.Axis("Vertical", 1);
        Host.Run(3);
        Assert.True(hero.transform.position.y > 1.5f);
        Assert.Equal(MainCharacterControl.State.Run, control.GetState());
        Assert.DoesNotContain("Set Slide", log);

        Host.Axis("Vertical", 0);
        Host.Run(0.5f);
        Vector3 standing = hero.transform.position;
        // Once stopped, the hero stays within 0.01 of the same spot for 10 s rather than creeping
        // down the slope.
        Host.Run(10);
        AssertNear(standing, hero.transform.position);
    }
}

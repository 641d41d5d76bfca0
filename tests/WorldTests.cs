/*
 * Covers the world systems. These are DayManager's cycle with its sun, moon, skybox blend and
 * ambient light, and SunControl's steady turn. They also include BoatControl's camera-relative
 * steering, speed and particle emission, and LevelEditorManager turning a level hierarchy into
 * generated pieces and colliders.
 */
using UnityEngine;
using Xunit;

public class WorldTests : GameTest
{
    [Fact]
    public void DayTimeRunsOverThePeriodTurningSunAndMoonAndBlendingLights()
    {
        Host.Place("camera tag=MainCamera: Camera Transform(position=5,2,7)");
        DayManager day = DayManager.Get();
        // A 10 s period makes 5 s half a day, with the sun full and overhead. At 10 s time wraps
        // back to 0, where only the moon shows, at half intensity.
        day.period = 10;
        Host.Step();
        Light sun = day.transform.Find("sun").GetComponent<Light>(), moon = day.transform.Find("moon").GetComponent<Light>();

        Host.Run(5);
        Assert.Equal(0.5f, day.normalizedTime, 2);
        Assert.Equal(1, sun.intensity, 3);
        Assert.Equal(0, moon.intensity, 3);
        Assert.Equal(0, RenderSettings.skybox.GetFloat("_Blend"), 3);
        // The sun sits about 700 units above the camera's x and z, within 20.
        AssertNear(new Vector3(5, 700, 7), sun.transform.position, 20);

        Host.Run(5);
        Assert.Equal(0, day.normalizedTime, 2);
        Assert.Equal(0, sun.intensity, 3);
        Assert.Equal(0.5f, moon.intensity, 3);
        Assert.Equal(1, RenderSettings.skybox.GetFloat("_Blend"), 3);
        Assert.Equal(day.nightAmbientLight, RenderSettings.ambientLight);

        GameObject sunControl = Host.Place("spin: SunControl(period=4)");
        Host.Run(1);
        // A 4 s period turns 360 / 4 = 90 degrees in 1 s.
        Assert.Equal(90, sunControl.transform.eulerAngles.x, 0);
    }

    [Fact]
    public void TheBoatTurnsToTheCameraAndSpeedsUpWithVerticalAndMoreWithJump()
    {
        // A camera yawed 90 degrees faces +x, so the boat should turn to face +x.
        Host.Place("camera tag=MainCamera: Camera Transform(localEulerAngles=0,90,0)");
        GameObject boat = Host.Place("boat: BoatControl\n  wakeParticles: ParticleSystem\n  foam: ParticleSystem");
        Host.Axis("Vertical", 1);
        Host.Run(3);
        float cruising = boat.transform.position.x;
        Assert.True(Vector3.Dot(boat.transform.forward, Vector3.right) > 0.99f);
        Assert.Equal(12, boat.transform.Find("wakeParticles").GetComponent<ParticleSystem>().emissionRate, 3);
        Assert.True(boat.transform.Find("foam").GetComponent<ParticleSystem>().emissionRate > 300);

        Host.Press("Jump");
        Host.Run(1);
        // Jump adds more than 20 units along x in one second.
        Assert.True(boat.transform.position.x - cruising > 20);
        Host.Axis("Vertical", 0);
        Host.Release("Jump");
        Host.Run(5);
        // Wake emission falls from 12 while cruising to 2 once input stops.
        Assert.Equal(2, boat.transform.Find("wakeParticles").GetComponent<ParticleSystem>().emissionRate, 3);
    }

    [Fact]
    public void TheLevelEditorBuildsPiecesCollidersAndHidesNorenderOnes()
    {
        Host.Place("bloc: MeshRenderer");
        // ppBloc_01 maps to the bloc prefab and keeps ppBloc_02 as a child piece. wallCollider_01
        // becomes a climbable mesh collider, and the unmatched ppUnknown_01 builds nothing.
        Host.Place("level\n  ppBloc_01: Transform(localPosition=3,0,4)\n    ppBloc_02: Transform(localPosition=0,2,0)\n"
            + "  wallCollider_01:\n  floorNorender_01: MeshRenderer\n  ppUnknown_01:");
        Host.Place("editor: LevelEditorManager(levelFbx=level)");
        Host.Step();

        Transform generated = GameObject.Find("levelGenerated").transform;
        Assert.Equal(1, generated.childCount);
        Transform piece = generated.Find("bloc(Clone)0");
        AssertNear(new Vector3(3, 0, 4), piece.position);
        Assert.Equal(1, piece.childCount);
        Transform collider = GameObject.Find("levelColliders").transform.Find("wallCollider_01");
        Assert.Equal("Climbable", collider.tag);
        Assert.NotNull(collider.GetComponent<MeshCollider>());
        // Norender objects stay in place with their renderer off, while the pp source objects are
        // removed.
        Assert.False(GameObject.Find("floorNorender_01").renderer.enabled);
        Assert.Null(GameObject.Find("ppBloc_01"));
        Assert.Null(GameObject.Find("ppUnknown_01"));
    }
}

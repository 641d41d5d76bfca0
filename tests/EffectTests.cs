using UnityEngine;
using Xunit;

public class EffectTests : GameTest
{
    [Fact]
    public void CloudsCircleTheCameraAndThePlaneFollowsIt()
    {
        Host.Place("camera tag=MainCamera: Camera Transform(position=100,5,-40)");
        // Indented lines are children of the line above, so cloudTemplate and clouds sit under
        // sky.
        Host.Place("sky: Transform(position=0,800,0)\n  cloudTemplate: CloudControl\n    puff: MeshRenderer\n  clouds: CloudGenerator(cloud=cloudTemplate; nbClouds=5)");
        GameObject sea = Host.Place("sea: PlaneFollow Transform(position=0,-1,0)");
        Host.Run(0.5f);

        Transform clouds = GameObject.Find("clouds").transform;
        Assert.Equal(5, clouds.childCount);
        foreach (Transform cloud in clouds)
        {
            // This is the offset from the camera's x and z at sky height. Every cloud must lie on
            // a ring of about 4300–4400 around it.
            Vector3 flat = cloud.position - new Vector3(100, 800, -40);
            Assert.InRange(flat.magnitude, 4299, 4401);
            Assert.StartsWith("clouds", cloud.GetComponentInChildren<MeshRenderer>().sharedMaterial.name);
        }
        // The sea takes the camera's x and z and keeps its own y of -1.
        AssertNear(new Vector3(100, -1, -40), sea.transform.position);
    }

    [Fact]
    public void RipplesFadeAndGrowSplashesRiseAndImpactsGrowThenGo()
    {
        GameObject ripple = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Effects/waterRipples"));
        GameObject splash = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Effects/waterSplash"));
        GameObject impact = Host.Place("impact: Impact(lifeTime=0.5)");
        Host.Run(0.4f);
        // After 0.4 s the splash has risen past half height.
        Assert.True(splash.transform.localScale.y > 0.5f);
        Host.Run(0.6f);

        // After 1 s in all, the ripple has faded to about half alpha and grown to about 1.5.
        Assert.Equal(0.5f, ripple.transform.Find("waterRipples").renderer.material.color.a, 1);
        Assert.InRange(ripple.transform.localScale.x, 1.4f, 1.6f);
        // The impact's 0.5 s lifetime is over.
        Assert.False(impact);
        Host.Run(2.5f);
        // After 3.5 s the ripple and the splash have removed themselves.
        Assert.False(ripple);
        Assert.False(splash);
    }

    [Fact]
    public void SmallScriptsMoveTurnAnimateAndKill()
    {
        Host.Place("target: Transform(position=0,0,10)");
        GameObject engine = Host.Place("engine: MagnetiteEngine(speed=0.25)\n  magnetiteEngineHalo:");
        GameObject tracker = Host.Place("tracker: TrackTransform(target=target)");
        GameObject spinner = Host.Place("spinner: SimpleRotate(speed=90)");
        GameObject offset = Host.Place("offset: AnimationOffset Transform(position=0,0,5)\n  mesh: Animation(states=idle:10)");
        GameObject tuft = Host.Place("tuft: GrassTuftControl\n  mesh: Animation(states=grassTuft_001_wind_1_250:10)");
        Host.Place("curlTemplate: Transform(position=0,-100,0)\n  mesh: Animation(playAutomatically=false; states=windCurl1:1,windCurl2:1,windCurl3:1)");
        Host.Place("curls: WindCurlGenerator(windCurl=curlTemplate; period=0.02; maxCurls=3) Transform(localScale=4,1,4)");
        GameObject sound = Host.Place("sound: AudioSource SoundVariation(pitchVariation=0.5) DelayedKill(delay=0.5)");
        Host.Step();
        Assert.True(sound.audio.isPlaying);
        // The random seed is fixed at 1, so this varied pitch repeats from run to run.
        Assert.NotEqual(1, sound.audio.pitch);
        float ry = spinner.transform.eulerAngles.y;
        Host.Step();
        // With a period of 0.02, a curl exists one frame after start.
        Animation curl = GameObject.Find("curlTemplate(Clone)").GetComponentInChildren<Animation>();
        Assert.True(curl.IsPlaying("windCurl1") || curl.IsPlaying("windCurl2") || curl.IsPlaying("windCurl3"));
        Host.Run(1);

        Assert.InRange(engine.transform.Find("magnetiteEngineHalo").eulerAngles.y, 266, 271);
        Assert.True(tracker.transform.position.x > 1);
        Assert.True(Vector3.Dot(tracker.transform.forward, (new Vector3(0, 0, 10) - tracker.transform.position).normalized) > 0.99f);
        // At 90 degrees a second, one second plus a frame or two turns 89–94 degrees. Adding 360
        // before % keeps a wrap past 0 from going negative.
        Assert.InRange((spinner.transform.eulerAngles.y - ry + 360) % 360, 89, 94);
        // The idle time stays near zero through the first second and only advances later, at the
        // check after Run(5).
        Assert.InRange(offset.GetComponentInChildren<Animation>()["idle"].time, 0, 0.021f);
        Assert.Equal(0.5f, tuft.GetComponentInChildren<Animation>()["grassTuft_001_wind_1_250"].speed);
        Assert.InRange(tuft.transform.localScale.x, 0.5f, 1.5f);
        // DelayedKill destroyed the sound after 0.5 s.
        Assert.False(sound);
        // maxCurls caps the generator at 3 live curls.
        Assert.Equal(3, GameObject.Find("curls").transform.childCount);

        Host.Run(5);
        Assert.True(offset.GetComponentInChildren<Animation>()["idle"].time > 0.5f);
    }

    [Fact]
    public void TheImageEffectTheMaterialChangeTheFeetAndTheFallingBox()
    {
        GameObject camera = Host.Place("camera tag=MainCamera: Camera ShownColorEffect(colorPower=0.7; noisePower=0.2; color=1,0,0)");
        GameObject board = Host.Place("board: MeshRenderer changeMaterial");
        GameObject walker = Host.Place("walker: Animator IKCorrect Transform(position=0,2,0)");
        GameObject box = Host.Place("box: CharacterController debug Transform(position=0,5,0)");
        Host.Place("floor: BoxCollider(center=0,-0.5,0; size=10,1,10)");
        Host.Run(2);

        Material effect = camera.GetComponent<ShownColorEffect>().Shown;
        Assert.Equal(0.7f, effect.GetFloat("_ColorPower"));
        Assert.Equal(1, effect.GetColor("_Color").r);
        Assert.Equal("planches", board.renderer.material.GetTexture("_MainTex").name);
        Assert.Equal(1.5f, Host.IKPosition(walker.GetComponent<Animator>(), AvatarIKGoal.LeftFoot).y, 3);
        Assert.DoesNotContain(log, line => line.StartsWith("Error"));
        // A default CharacterController is 2 high, centred on its transform, so it comes to rest
        // at y 1 on the floor top at 0.
        Assert.Equal(1, box.transform.position.y, 3);
    }
}

// the material ColorEffect sets, which its base keeps to itself
public class ShownColorEffect : ColorEffect
{
    public Material Shown { get { return material; } }
}

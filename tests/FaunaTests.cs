/*
 * Runs the fauna controllers in the Host scene: each test places animals from text specs, steps
 * frames and checks their positions, audio, animations and spawned objects. The flight test runs
 * 60 rounds of 50 frames, keeping every creature within a band around its start while the eagle
 * keeps moving. The koi test jumps on Fire1 and counts ripples and a splash. The sitting eagle
 * faces and strikes a hero who comes close.
 */
using UnityEngine;
using Xunit;

public class FaunaTests : GameTest
{
    [Fact]
    public void BirdsAndButterfliesFlyAroundTheirTargetWithTheirAnimations()
    {
        // The eagle's start (0,10,0) is the centre its distance is checked against later; the
        // child mesh holds the animation states.
        GameObject eagle = Host.Place("eagle: EagleControl AudioSource Transform(position=0,10,0)\n"
            + "  mesh: Animation(states=eagle_001_fly_1_60:2,eagle_002_glide_1_150:5,eagle_003_squeak_1_31:1,eagle_004_lookAround_1_95:3)");
        GameObject gull = Host.Place("gull: SeagullControl AudioSource Transform(position=30,10,0)\n"
            + "  mesh: Animation(states=seagull_001_fly_1_60:2,seagull_002_glide_1_150:5,seagull_003_squeak_1_31:1,seagull_004_lookAround_1_95:3)");
        GameObject butterfly = Host.Place("butterfly: ButterflyControl Transform(position=60,2,0)\n  mesh: Animation(states=butterfly_001_fly_1_40:1)");
        Host.Step();

        // Counts frames where the eagle's audio goes from stopped to playing, so one long sound
        // counts once; the test needs more than one.
        int squeaks = 0;
        for (int i = 0; i < 60; i++)
        {
            Vector3 before = eagle.transform.position;
            // Over each 50-frame round the eagle must cover more than 4 units, so it never hangs
            // in place, yet stay within 60 of its start.
            for (int frame = 0; frame < 50; frame++)
            {
                bool wasPlaying = eagle.audio.isPlaying;
                Host.Step();
                squeaks += eagle.audio.isPlaying && !wasPlaying ? 1 : 0;
            }
            Assert.True(Vector3.Distance(before, eagle.transform.position) > 4);
            Assert.InRange(Vector3.Distance(eagle.transform.position, new Vector3(0, 10, 0)), 0, 60);
            Assert.InRange(Vector3.Distance(gull.transform.position, new Vector3(30, 10, 0)), 0, 50);
            // The butterfly's band, 6, is far tighter than the birds' 60 and 50.
            Assert.InRange(Vector3.Distance(butterfly.transform.position, new Vector3(60, 2, 0)), 0, 6);
        }
        Assert.True(squeaks > 1);
        Assert.NotNull(GameObject.Find("eagleTarget"));
        // The gull's target is parented under the shared dynamic transform.
        Assert.Equal(Utils.GetDynamicTransform(), GameObject.Find("gullTarget").transform.parent);
    }

    [Fact]
    public void AButterflyKeepsOffTheHero()
    {
        GameObject hero = Host.Place("hero tag=Player: Transform(position=0,0,0)");
        GameObject butterfly = Host.Place("butterfly: ButterflyControl Transform(position=0,1.5,0)\n  mesh: Animation(states=butterfly_001_fly_1_40:1)");
        Host.Step();
        // Distance is taken to a point one unit above the hero's feet; after a second it must have
        // grown by more than half a unit.
        float start = Vector3.Distance(butterfly.transform.position, hero.transform.position + Vector3.up);
        Host.Run(1);
        Assert.True(Vector3.Distance(butterfly.transform.position, hero.transform.position + Vector3.up) > start + 0.5f);
    }

    [Fact]
    public void AKoiSwimsAndJumpsWithRipplesAndASplash()
    {
        GameObject koi = Host.Place("koi: KoiControl AudioSource Transform(position=0,-3,0)\n"
            + "  mesh: Animation(states=koi_001_swim_1_40:1,koi_001_jump_1_80:1) SkinnedMeshRenderer");
        Host.Step();
        SkinnedMeshRenderer skin = koi.GetComponentInChildren<SkinnedMeshRenderer>();
        // The top of the koi's mesh bounds is expected at y = 0 to three decimals, both before and
        // after the jump.
        Assert.Equal(0, skin.bounds.max.y, 3);

        Host.Press("Fire1");
        Host.Step();
        Host.Release("Fire1");
        float top = koi.transform.position.y;
        bool splashSound = false;
        // Over 75 frames top keeps the highest y reached, and splashSound stays true once the
        // audio has played in any frame.
        for (int i = 0; i < 75; i++)
        {
            Host.Step();
            top = Mathf.Max(top, koi.transform.position.y);
            splashSound |= koi.audio.isPlaying;
        }
        Assert.True(top > 0);
        Assert.Equal(0, skin.bounds.max.y, 3);
        Assert.Equal(2, Utils.GetDynamicTransform().GetComponentsInChildren<RippleControl>().Length);
        Assert.Single(Utils.GetDynamicTransform().GetComponentsInChildren<SplashControl>());
        Assert.True(splashSound);
    }

    [Fact]
    public void ASittingEagleStaresAtANearHeroAndStrikesHimBack()
    {
        GameObject hero = EnterLevel("fightDemo");
        GameObject eagle = Host.Place("eagle: SittingEagleControl(impact=Prefabs/Effects/Particles/hitSmoke) AudioSource Transform(position=0,0,5)\n"
            + "  mesh: Animation(states=eagle_001_restIdle_1_75:3,eagle_002_unfoldWings_1_60:2,eagle_004_lookAround_1_95:3,eagle_006_stare_1_10:1,eagle_007_attack_1_20:0.5)\n"
            + "  attackSound: AudioSource");
        Host.Run(0.5f);
        Animation anim = eagle.GetComponentInChildren<Animation>();
        Assert.True(anim.IsPlaying("eagle_002_unfoldWings_1_60"));
        // After half a second the eagle is unfolding its wings and faces -z, toward the spawn at
        // the origin (dot above 0.9).
        Assert.True(Vector3.Dot(eagle.transform.forward, new Vector3(0, 0, -1)) > 0.9f);

        // At z = 3.5 the hero is 1.5 units from the eagle; one frame later the hero is ejected and
        // the attack animation and attackSound child play.
        hero.GetComponent<MainCharacterControl>().SetPosition(new Vector3(0, 0, 3.5f));
        Host.Step();
        Assert.Equal(MainCharacterControl.State.Eject, hero.GetComponent<MainCharacterControl>().GetState());
        Assert.True(anim.IsPlaying("eagle_007_attack_1_20"));
        Assert.True(eagle.transform.Find("attackSound").audio.isPlaying);
        Host.Run(0.5f);
        Assert.True(hero.transform.position.z < 3);
    }
}

using UnityEngine;
using Xunit;

public class CutsceneTests : GameTest
{
    [Fact]
    public void TheIntrosEventsRunTheCutsceneThroughToTheTutorialDialog()
    {
        GameObject hero = EnterLevel("thiefGuildTutorial000");
        Host.Place("master tag=Instructor: Transform(position=0,0,10)");
        Host.Place("tutorial tag=TutorialManager: DialogPlayer(dialogFile=Texts/Dialogs/tutorial; "
            + "localizationFile=Texts/Dialogs/tutorialLocalization) TutorialManager(autoPlay=false)");
        // The boat's arrival must not start on its own, so a playing state at the next check shows
        // the intro started it.
        GameObject boat = Host.Place("boat tag=EarthShip: Animation(playAutomatically=false; states=scene000_boatArrives:20) Transform(position=50,0,50)");
        GameObject intro = Host.Place("intro: Scene000_Intro");
        Host.Step();
        Camera main = Camera.main;
        // This is where the hero stands before the cutscene, and Scene000End must put him back
        // here.
        Vector3 start = hero.transform.position;

        intro.SendMessage("Scene000Init");
        Host.Step();
        Camera cutscene = GameObject.Find("cutSceneCamera(Clone)").camera;
        Assert.Equal(GameManager.InGameState.Cutscene, GameManager.GetInGameState());
        Assert.True(cutscene.enabled && !main.enabled);
        Assert.True(cutscene.animation.IsPlaying("scene000_cameraFollow"));
        Assert.True(boat.animation.IsPlaying("scene000_boatArrives"));
        Assert.False(HUDManager.Get().enabled);
        // The boat carries the hero until Scene000PlayerStartsRunning unparents him.
        Assert.Equal(boat.transform, hero.transform.parent);
        AssertNear(new Vector3(48, 1, 57.9f), hero.transform.position);

        Assert.False(hero.animation.isPlaying);
        intro.SendMessage("Scene000PlayerStartsRunning");
        Host.Step();
        Assert.Null(hero.transform.parent);
        Assert.True(hero.animation.IsPlaying("scene000_heroRuns"));

        intro.SendMessage("Scene000End");
        Host.Step();
        Assert.False(hero.animation.isPlaying);
        AssertNear(start, hero.transform.position);
        Assert.True(main.enabled && !cutscene.enabled);
        Assert.True(HUDManager.Get().enabled);
        Assert.Equal(GameManager.InGameState.Dialog, GameManager.GetInGameState());
        // The first tutorial line shows that the cutscene's end hands over to the
        // TutorialManager's dialog.
        Assert.Contains(Host.drawn, d => d.text == "Welcome to the guild, young thief.");
    }

    [Fact]
    public void ACutscenePlaysItsAnimationAndTheHeroRunsOnEvents()
    {
        GameObject hero = EnterLevel("fightDemo");
        GameObject cutscene = Host.Place("cutscene: CutSceneManager(autoPlay=true) Animation(playAutomatically=false; states=flyOver:5,landing:3)");
        Host.Step();
        Assert.True(cutscene.animation.IsPlaying("flyOver"));
        cutscene.GetComponent<CutSceneManager>().Play("landing");
        Host.Step();
        Assert.True(cutscene.animation.IsPlaying("landing"));

        hero.SendMessage("StartRun");
        // The run smoke emits at 70 only while running and drops to 0 on EndRun.
        Assert.Equal(70, hero.transform.Find("runSmoke").GetComponent<ParticleSystem>().emissionRate);
        Assert.True(hero.GetComponentInChildren<Animator>().GetBool("IsRunning"));
        hero.SendMessage("EndRun");
        Assert.Equal(0, hero.transform.Find("runSmoke").GetComponent<ParticleSystem>().emissionRate);
        Assert.False(hero.GetComponentInChildren<Animator>().GetBool("IsRunning"));
    }
}

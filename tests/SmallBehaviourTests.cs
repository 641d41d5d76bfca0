/*
 * Exercises small behaviours in isolation: dropping a duplicate object kept across level loads,
 * start-up components that log and reset the time scale, an agent sent to a target, and the Utils
 * helpers for tags, names and time formatting.
 */
using UnityEngine;
using Xunit;

public class SmallBehaviourTests : GameTest
{
    [Fact]
    public void ASecondKeptObjectOfATagIsRemoved()
    {
        GameObject first = Host.Place("music tag=MusicManager: DontDestroyOnLoad");
        GameObject second = Host.Place("music tag=MusicManager: DontDestroyOnLoad");
        Assert.True(first);
        // The second object with the same tag is removed at once, while the first one outlives the
        // level load below.
        Assert.False(second);

        Application.LoadLevel("fightDemo");
        Host.Step();
        Assert.True(first);
    }

    [Fact]
    public void StartsRunAsWritten()
    {
        // Set away from 1 so the assertion below shows it was reset.
        Time.timeScale = 0.5f;
        Host.Place("level: LevelLoader(levelText=Texts/Dialogs/reno)");
        Host.Place("settings: GlobalSettings Debug2");
        Host.Place("target: Transform(position=4,0,0)");
        GameObject agent = Host.Place("agent: NavMeshAgent(speed=2) Agent(dest=target)");
        Host.Run(1);

        Assert.Contains("  <sequence name=\"Intro\">", log);
        Assert.Contains("youpi", log);
        Assert.Equal(1, Time.timeScale);
        AssertNear(new Vector3(4, 0, 0), agent.GetComponent<NavMeshAgent>().destination);
    }

    [Fact]
    public void UtilsFindTaggedParentsAndFormatTime()
    {
        GameObject guard = Host.Place("pirate tag=Guard:\n  body:\n    hand:");
        Transform hand = guard.transform.Find("body/hand");

        Assert.Equal(guard, Utils.GetGuard(hand.gameObject));
        Assert.Null(Utils.GetPlayer(hand.gameObject));
        Assert.Equal("Guard", Utils.UpperTag(hand.gameObject));
        Assert.Equal("pirate/body/hand", Utils.GetFullName(hand.gameObject));
        Utils.AddTag(guard, "seen");
        Assert.True(Utils.HasTag(guard, "seen"));
        // 3661.5 s is 1 h, 1 min and 1 s, and the half second is dropped.
        Assert.Equal("1:01:01", Utils.FormatSeconds(3661.5f));
        Assert.Equal(Utils.GetDynamicTransform(), Utils.GetDynamicTransform());
    }
}

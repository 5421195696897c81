/*
 * Checks two scene pieces. The fly loops its path, pauses, then dives at the Player body; contact
 * with Jack leaves it alive, while any other body kills it. Restart revives the fly and StopLogic
 * sends it home and deactivates it. The indicator fills over GameTime, drains on ShutDown and
 * completes only later, at full scale.
 */
using UnityEngine;
using Xunit;

/// <summary>scene-07: a fly loops its path and goes for Jack until a swat kills it; the indicator fills over the game.</summary>
public class Scene07Tests : PageTest
{
    [Fact]
    public void TheFlyGoesForJackUntilSomethingButJackRunsIntoIt()
    {
        var fly = Body("fly", new Vector3(0, 200, 0), 20, typeof(FlyLogic));
        var logic = fly.GetComponent<FlyLogic>();
        logic.Path = new[] { Point(-100, 200), Point(100, 200) };
        logic.Dummy_Target = Point(0, -200);
        logic.Speed = 600;
        logic.PauseBeforeJackAttackMin = 0.5f;
        logic.PauseBeforeJackAttackMax = logic.DeathRotationTime = 1;
        var flying = Attach(logic.OnFlying);
        var help = Attach(logic.OnShowHelpCow);
        var jack = Attach(logic.OnJack);
        var death = Attach(logic.OnDeath);
        // The body tagged Player stands at the fly's target; the tail, placed far away, is moved
        // onto the fly only to kill it.
        Body("jack", new Vector3(0, -200, 0), 50).tag = "Player";
        var tail = Body("tail", new Vector3(500, 0, 0), 50);

        TellerDone();
        Assert.Equal(1, flying.Count);
        // Right after TellerDone the fly is already 60 units along toward its first path point.
        Assert.Equal(new Vector3(-60, 200, 0), fly.transform.position);
        EngineHost.Run(0.3f);
        Assert.Equal(0, help.Count);
        Assert.Equal(200, fly.transform.position.y);
        EngineHost.Run(0.7f);
        // Between PauseBeforeJackAttackMin (0.5 s) and Max (1 s) the fly leaves the path line and
        // the cow help is shown.
        Assert.Equal(1, help.Count);
        Assert.InRange(fly.transform.position.y, -190, 190);
        EngineHost.Run(1.5f);
        Assert.Equal(1, jack.Count);
        Assert.Equal(new Vector3(0, -200, 0), fly.transform.position);
        Assert.Equal(0, death.Count);

        // The tail sits on the fly for exactly one step and is moved away again, so only that one
        // contact can cause the death.
        tail.transform.position = fly.transform.position;
        EngineHost.Step();
        tail.transform.position = new Vector3(500, 0, 0);
        Assert.Equal(1, death.Count);
        Assert.False(fly.collider.enabled);
        // On death the fly sits 25 above Jack and then drops: 0.6 s later it is at -875, 700 units
        // lower, and turned.
        Assert.Equal(new Vector3(0, -175, 0), fly.transform.position);
        EngineHost.Run(0.6f);
        Assert.Equal(new Vector3(0, -875, 0), fly.transform.position);
        Assert.NotEqual(0, fly.transform.eulerAngles.z);

        fly.SendMessage("Restart");
        Assert.Equal(2, flying.Count);
        Assert.Equal(Vector3.zero, fly.transform.eulerAngles);
        Assert.True(fly.collider.enabled);
        EngineHost.Run(0.4f);
        // After Restart the fly is back on its path line, where a hit by the tail kills it again.
        Assert.Equal(200, fly.transform.position.y);
        tail.transform.position = fly.transform.position;
        EngineHost.Step();
        tail.transform.position = new Vector3(500, 0, 0);
        EngineHost.Run(1.5f);
        Assert.False(fly.collider.enabled);
        fly.SendMessage("Restart");
        EngineHost.Run(0.4f);
        EngineHost.Run(1);
        Assert.True(fly.transform.position.y < 190);
        // The help is not shown again after restarts: it stays at one for the whole test.
        Assert.Equal(1, help.Count);

        fly.SendMessage("StopLogic");
        EngineHost.Run(1);
        // StopLogic returns the fly to its start point and deactivates it within a second.
        Assert.Equal(new Vector3(0, 200, 0), fly.transform.position);
        Assert.False(fly.activeSelf);
    }

    [Fact]
    public void TheIndicatorFillsOverTheGameTimeAndDrainsOnShutDown()
    {
        var indicator = Make<IndicatorLogicS7>();
        indicator.GameTime = 2;
        indicator.DownTime = 0.5f;
        var complete = Attach(indicator.OnComplete);
        TellerDone();
        EngineHost.Run(1);
        // Halfway through GameTime (1 of 2 s) the indicator is about half full; ShutDown then
        // drains it close to zero over DownTime (0.5 s).
        Assert.InRange(indicator.transform.localScale.y, 0.45f, 0.6f);
        indicator.SendMessage("ShutDown");
        EngineHost.Run(0.5f);
        Assert.InRange(indicator.transform.localScale.y, 0, 0.02f);
        EngineHost.Run(1.5f);
        Assert.Equal(0, complete.Count);
        EngineHost.Run(1);
        // OnComplete fires only in the last second of this run, 4 s after the start, and leaves
        // the indicator full.
        Assert.Equal(1, complete.Count);
        Assert.Equal(1, indicator.transform.localScale.y);
    }
}

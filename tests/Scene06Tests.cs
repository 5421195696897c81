/*
 * Checks the wolf cycle: each wolf spawns at a tree point and grows and shrinks before it can be
 * touched. A touched wolf shrinks away and goes home, while an untouched one moves to the fear
 * point and grows large. The far wolf's OnFearing is wired to the controller's FearMode, which is
 * what raises OnFear. After a restart the near wolf walks to its target before it counts as
 * spawned.
 */
using UnityEngine;
using Xunit;

/// <summary>scene-06: wolves come one by one; touched they go home, untouched they frighten Masha.</summary>
public class Scene06Tests : PageTest
{
    /// <summary>
    /// Builds a wolf with a collider at x on the ground line, its help point 100 units above that x
    /// and a common fear target below.
    /// </summary>
    static RogueLogic Wolf(string name, float x)
    {
        var wolf = Body(name, new Vector3(x, 0, 0), 50, typeof(RogueLogic)).GetComponent<RogueLogic>();
        wolf.HelpHand = new GameObject("hand");
        wolf.Dummy_Help = Point(x, 100);
        wolf.Dummy_TargetForFear = Point(0, -300);
        wolf.ScaleGross = new Vector3(80, 80, 1);
        wolf.ScaleFearMode = new Vector3(200, 200, 1);
        wolf.ScaleGrossTime = wolf.ScaleSmallTime = 0.5f;
        wolf.DelaySpawnTime = wolf.WaitingTouchTime = 1;
        return wolf;
    }

    [Fact]
    public void WolvesGoHomeWhenTouchedElseFrightenMasha()
    {
        RogueLogic far = Wolf("far", -400), near = Wolf("near", 600);
        var controller = Make<RogueController>();
        controller.RogueFar = far.gameObject;
        controller.RogueNear = near.gameObject;
        controller.TargetMoveNear = Point(300, 0);
        controller.TreeSpawnPoint = new[] { Point(-200, 50), Point(-100, 50) };
        controller.WolfSpawnPeriod = controller.NearMoveSpeed = 1;
        var spawned = Attach(far.OnSpawn);
        var help = Attach(far.OnShowHelp);
        var fear = Attach(controller.OnFear);
        var nearSpawned = Attach(near.OnSpawn);
        Wire(far.OnFearing, controller.gameObject, "FearMode");

        TellerDone();
        // With the seed fixed, the tree spawn points come out in a fixed order: (-200, 50) for the
        // first spawn, (-100, 50) for the second.
        Random.seed = 1;
        EngineHost.Run(1);
        Assert.Equal(1, spawned.Count);
        Assert.Equal(new Vector3(-200, 50, 0), far.transform.position);
        Assert.False(far.collider.enabled);
        EngineHost.Run(0.5f);
        // While growing toward ScaleGross (80) the wolf cannot be touched; after the 0.5 s grow
        // and 0.5 s shrink it rests at scale 50 and takes touches.
        Assert.InRange(far.transform.localScale.x, 60, 80);
        EngineHost.Run(0.6f);
        Assert.Equal(new Vector3(50, 50, 1), far.transform.localScale);
        Assert.True(far.collider.enabled);
        Assert.Equal(1, help.Count);
        Assert.Equal(far.Dummy_Help.position, far.HelpHand.transform.position);

        far.SendMessage("Touch");
        EngineHost.Run(0.5f);
        // A touched wolf grows again, then shrinks to zero and returns to its starting position
        // (-400, 0).
        Assert.InRange(far.transform.localScale.x, 75, 80);
        EngineHost.Run(0.6f);
        Assert.Equal(Vector3.zero, far.transform.localScale);
        Assert.Equal(new Vector3(-400, 0, 0), far.transform.position);

        controller.SendMessage("NextRogue");
        EngineHost.Run(1.1f);
        Assert.Equal(2, spawned.Count);
        Assert.Equal(new Vector3(-100, 50, 0), far.transform.position);
        EngineHost.Run(2.7f);
        // The second wolf, left untouched past WaitingTouchTime, gets no second help hand and ends
        // at the fear target, raising OnFear once.
        Assert.Equal(1, help.Count);
        Assert.Equal(new Vector3(0, -300, 0), far.transform.position);
        Assert.Equal(1, fear.Count);
        EngineHost.Run(0.6f);
        Assert.Equal(new Vector3(200, 200, 1), far.transform.localScale);

        // Restart puts the far wolf home at scale 50; the near wolf stays at zero scale until it
        // reaches TargetMoveNear, and its OnSpawn comes 0.5 s after arriving.
        Make<ActionRestartGame>().DoAction(null);
        Assert.Equal(new Vector3(-400, 0, 0), far.transform.position);
        Assert.Equal(new Vector3(50, 50, 1), far.transform.localScale);
        EngineHost.Run(1.1f);
        Assert.Equal(Vector3.zero, near.transform.localScale);
        EngineHost.Run(0.5f);
        Assert.Equal(new Vector3(300, 0, 0), near.transform.position);
        Assert.Equal(0, nearSpawned.Count);
        EngineHost.Run(0.5f);
        Assert.Equal(1, nearSpawned.Count);
    }
}

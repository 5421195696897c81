/*
 * Plays out scene-01 with live bodies. Tapping the mother raises events that Wire routes back to
 * her as Unity Message actions, so she throws a copy of the carrot, shows the next one, and both
 * characters step along the row. A second test drives CarrotLogicS1's flight when a Player-tagged
 * body touches it. Event targets and counts are read from the recorders Attach returns.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>scene-01: the mother throws carrots to Jack, who collects them along the row.</summary>
public class Scene01Tests : PageTest
{
    [Fact]
    public void MotherThrowsTheCarrotsAndTheyMoveOnAlongTheRow()
    {
        var jack = Body("jack", new Vector3(-300, 0, 0), 50, typeof(JackLogicS1));
        var jackLogic = jack.GetComponent<JackLogicS1>();
        jackLogic.MoveTime = 0.5f;
        var help = Attach(jackLogic.OnShowHelp);
        var jackIdle = Attach(jackLogic.OnIdle);
        var mother = Body("mother", new Vector3(-400, 0, 0), 50, typeof(MotherLogicS1), typeof(TouchEvents));
        // Both colliders start off, and the test expects them on once the teller is done.
        jack.collider.enabled = mother.collider.enabled = false;
        var logic = mother.GetComponent<MotherLogicS1>();
        logic.Jack = jack;
        logic.Carrot = Body("carrot", new Vector3(0, 300, 0), 10);
        logic.SourcePlaceCarrot = Point(0, 0);
        logic.ThrowTargetCarrot = Point(0, 200);
        logic.SourceCarrots = new List<MotherLogicS1.CarrotData> {
            new MotherLogicS1.CarrotData { Carrot = new GameObject("carrot 1"), CollectedCarrot = new GameObject("got 1") },
            new MotherLogicS1.CarrotData { Carrot = new GameObject("carrot 2"), CollectedCarrot = new GameObject("got 2") },
        };
        logic.SourceCarrots[0].Carrot.transform.position = new Vector3(100, -100, 0);
        logic.SourceCarrots[1].Carrot.transform.position = new Vector3(300, -100, 0);
        logic.ThrowTime = logic.MoveTime = 0.5f;
        var got = Attach(logic.OnGetCarrot);
        var hidden = Attach(logic.OnHideCarrot);
        var shown = Attach(logic.OnShowCarrot);
        var collected = Attach(logic.OnShowCollectedCarrot);
        var thrown = Attach(logic.OnHideAndDestroyCarrot);
        var idle = Attach(logic.OnIdle);
        // Each event is wired to a method on the mother, so one tap runs through get, throw and
        // next carrot.
        Wire(logic.OnGetCarrot, mother, "ThrowCarrot");
        Wire(logic.OnShowCarrot, mother, "NextCarrot");
        Wire(mother.GetComponent<TouchEvents>().OnTouched, mother, "Touch");

        TellerDone();
        Assert.True(mother.collider.enabled && jack.collider.enabled);
        Tap(mother.transform.position);
        // The tap raises OnGetCarrot, hides the first source carrot, disables the mother until the
        // throw ends and shows help once.
        Assert.Equal(new[] { mother }, got.Targets);
        Assert.Equal(new[] { logic.SourceCarrots[0].Carrot }, hidden.Targets);
        Assert.False(mother.collider.enabled);
        Assert.Equal(1, help.Count);

        EngineHost.Run(1.1f);
        var copy = Assert.Single(thrown.Targets);
        // The thrown object is a clone of Carrot placed at the first source carrot, (100, -100),
        // with its collider off.
        Assert.Equal("carrot(Clone)", copy.name);
        Assert.Equal(new Vector3(100, -100, 0), copy.transform.position);
        Assert.False(copy.collider.enabled);
        Assert.Equal(new[] { logic.SourceCarrots[0].Carrot }, shown.Targets);
        Assert.Equal(new[] { logic.SourceCarrots[0].CollectedCarrot }, collected.Targets);
        EngineHost.Run(0.6f);
        // Both have moved 200 to the right, the mother from -400 to -200 and Jack from -300 to
        // -100, and both are tappable again.
        Assert.Equal(new Vector3(-200, 0, 0), mother.transform.position);
        Assert.Equal(new Vector3(-100, 0, 0), jack.transform.position);
        Assert.Equal(1, idle.Count);
        Assert.Equal(1, jackIdle.Count);
        Assert.True(mother.collider.enabled && jack.collider.enabled);

        Tap(mother.transform.position);
        EngineHost.Run(1.7f);
        // Help is not shown again, and after the last carrot the mother stays at -200.
        Assert.Equal(1, help.Count);
        Assert.Equal(new[] { logic.SourceCarrots[0].CollectedCarrot, logic.SourceCarrots[1].CollectedCarrot }, collected.Targets);
        Assert.Equal(new Vector3(-200, 0, 0), mother.transform.position);
    }

    [Fact]
    public void ACarrotThePlayerRunsIntoFliesToItsTarget()
    {
        var carrot = Body("carrot", Vector3.zero, 20, typeof(CarrotLogicS1));
        var logic = carrot.GetComponent<CarrotLogicS1>();
        logic.TargetFly = Point(200, 0);
        logic.UpperPoint = Point(0, 300);
        logic.FlyTime = 1;
        logic.RotateTime = 0.25f;
        var fly = Attach(logic.OnFly);
        var target = Attach(logic.OnTarget);
        // The stranger has no Player tag, so its overlap at the origin is ignored and only the
        // player starts the flight.
        var stranger = Body("stranger", new Vector3(100, 0, 0), 10);
        var player = Body("player", new Vector3(100, 0, 0), 10);
        player.tag = "Player";
        EngineHost.Step();

        stranger.transform.position = Vector3.zero;
        EngineHost.Step();
        Assert.Equal(0, fly.Count);
        player.transform.position = Vector3.zero;
        EngineHost.Step();
        Assert.Equal(1, fly.Count);
        // The flight starts once and disables the carrot's collider.
        Assert.False(carrot.collider.enabled);
        EngineHost.Run(0.5f);
        // Halfway through the 1 s flight the carrot is near UpperPoint (y 300) and turned; at the
        // end it sits on TargetFly.
        Assert.InRange(carrot.transform.position.y, 250, 300);
        Assert.NotEqual(0, carrot.transform.eulerAngles.z);
        EngineHost.Run(0.55f);

        Assert.Equal(new[] { carrot }, target.Targets);
        Assert.Equal(new Vector3(200, 0, 0), carrot.transform.position);
    }
}

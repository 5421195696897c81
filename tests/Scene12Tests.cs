/*
 * Checks the hit game around Jack. The runner moves between two boards, and its zone events call
 * Jack's SetGreenZone with 1 for green and 0 for red. Jack's touches are then counted as hits or
 * misses. Stop, resume and speed-up messages act on the runner. After StopGame, the animation's
 * user trigger raises OnPull, which moves the plait down and back up.
 */
using UnityEngine;
using Xunit;

/// <summary>scene-12: Jack hits when the runner is in the green zone; his pull lowers the plait.</summary>
public class Scene12Tests : PageTest
{
    [Fact]
    public void TouchesHitInTheGreenZoneAndThePullMovesThePlait()
    {
        var jack = Body("jack", Vector3.zero, 50, typeof(JackLogicS12), typeof(SmoothMoves.BoneAnimation));
        var logic = jack.GetComponent<JackLogicS12>();
        var (hit, miss, pull) = (Attach(logic.OnHit), Attach(logic.OnMiss), Attach(logic.OnPull));
        var plait = Inactive("plait", typeof(PlaitLogic));
        var p = plait.GetComponent<PlaitLogic>();
        (p.DownTarget, p.DownTime, p.UpTime) = (Point(0, -90), 0.3f, 0.6f);
        plait.SetActive(true);
        Wire(logic.OnPull, plait, "Move");
        var host = Inactive("indicator", typeof(RunnerIndicatorLogic));
        var r = host.GetComponent<RunnerIndicatorLogic>();
        r.Runner = new GameObject("runner");
        (r.LowerBoard, r.UpperBoard, r.GreenZoneLower, r.GreenZoneUpper) = (Point(0, 0), Point(0, 300), Point(0, 100), Point(0, 200));
        (r.TimeCicle, r.TimeCicleIncrease) = (1, 2);
        var (green, red, help) = (Attach(r.OnGreenZone), Attach(r.OnRedZone), Attach(r.OnShowHelp));
        // Zone wires the event point to Jack and sets the integer parameter on the message action
        // that Wire has just appended.
        void Zone(EventPoint point, int state)
        {
            Wire(point, jack, "SetGreenZone");
            var send = (ActionUnityMessage)point.AttachedActions[^1];
            (send.ParamType, send.IntParam) = (ActionUnityMessage.ParameterType.Integer, state);
        }
        Zone(r.OnGreenZone, 1);
        Zone(r.OnRedZone, 0);
        // The runner starts at 50, but the first step resets it to the lower board at 0, and Jack
        // stays untouchable until TellerDone.
        r.Runner.transform.position = Point(0, 50).position;
        host.SetActive(true);
        var runner = r.Runner.transform;

        EngineHost.Step();
        Assert.False(jack.collider.enabled);
        Assert.Equal(0, runner.position.y);
        TellerDone();
        jack.SendMessage("Touch");
        EngineHost.Run(0.4f);
        Assert.Equal((1, 0, 1), (green.Count, red.Count, help.Count));
        jack.SendMessage("Touch");
        EngineHost.Run(0.4f);
        Assert.InRange(runner.position.y, 230, 290);
        jack.SendMessage("Touch");
        EngineHost.Run(1.6f);
        // Over the run the runner crosses the zones several times; one touch landed in green and
        // two in red.
        Assert.Equal((3, 2, 2), (green.Count, red.Count, help.Count));
        Assert.Equal((1, 2), (hit.Count, miss.Count));

        host.SendMessage("StopRunner");
        var y = runner.position.y;
        EngineHost.Run(0.3f);
        // StopRunner holds the runner in place until ResumeRunner, which moves it again on the
        // next step.
        Assert.Equal(y, runner.position.y);
        host.SendMessage("ResumeRunner");
        EngineHost.Step();
        Assert.NotEqual(y, runner.position.y);
        host.SendMessage("IncreaseSpeed");
        Assert.Equal(0, runner.position.y);
        EngineHost.Run(0.2f);
        // IncreaseSpeed restarts the runner at 0, and it covers 110 to 130 units in 0.2 s.
        Assert.InRange(runner.position.y, 110, 130);

        jack.SendMessage("StopGame");
        jack.SendMessage("Touch");
        // After StopGame a touch counts as neither hit nor miss.
        Assert.Equal((1, 2), (hit.Count, miss.Count));
        jack.GetComponent<SmoothMoves.BoneAnimation>().FireUserTrigger();
        Assert.Equal(1, pull.Count);
        EngineHost.Run(0.15f);
        Assert.InRange(plait.transform.position.y, -50, -40);
        EngineHost.Run(0.2f);
        // The plait heads for -90 over DownTime (0.3 s), is near halfway at 0.15 s, then rises
        // over UpTime (0.6 s) back to 0.
        Assert.InRange(plait.transform.position.y, -90, -75);
        EngineHost.Run(0.7f);
        Assert.Equal(0, plait.transform.position.y);
    }
}

/*
 * Checks the interactive framework's building blocks one by one: event points and the actions
 * attached to them, each stock action's effect on its target, and reflective static calls. It also
 * covers timers, restart, animation events, component cloning, the text holder's format, the
 * dotted line and uniform space cells. Objects come from Make, Inactive and Attach. Time passes
 * only through EngineHost.Step and Run, so each frame-based count below follows from the step
 * sizes given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InteractiveFramework;
using UnityEngine;
using Xunit;

public class FrameworkTests : SceneTest
{
    [Fact]
    public void EventPointDoesEachActionOnTheSenderOrOnItsTarget()
    {
        var point = new EventPoint();
        var first = Attach(point);
        var second = Attach(point);
        second.TargetObject = new GameObject("target");
        var sender = new GameObject("sender");

        point.Raise(sender);

        // The first action has no TargetObject, so ActionBase.DoAction hands it the sender; the
        // second one's target replaces the sender.
        Assert.Equal(new[] { sender }, first.Targets);
        Assert.Equal(new[] { second.TargetObject }, second.Targets);
    }

    [Fact]
    public void ChangeActiveSetsTheTargetActiveOrInactive()
    {
        var action = Make<ActionChangeActive>();
        var target = new GameObject("target");
        action.Activate = false;
        action.DoAction(target);
        Assert.False(target.activeSelf);
        action.Activate = true;
        action.DoAction(target);
        Assert.True(target.activeSelf);
    }

    [Fact]
    public void DestroyObjectWaitsForTheEndOfTheFrameOnlyWhenDelayed()
    {
        var action = Make<ActionDestroyObject>();
        var now = new GameObject("now");
        var later = new GameObject("later");
        action.Delayed = false;
        action.DoAction(now);
        action.Delayed = true;
        action.DoAction(later);
        // Destroyed objects compare equal to null under Unity's operator, so the immediate one is
        // gone now while the delayed one lasts until the next step.
        Assert.True(now == null);
        Assert.False(later == null);
        EngineHost.Step();
        Assert.True(later == null);
    }

    [Fact]
    public void SetZPositionKeepsXAndY()
    {
        var action = Make<ActionSetZPosition>();
        var target = new GameObject("target");
        target.transform.position = new Vector3(1, 2, 3);
        action.ZPosition = 7;
        action.DoAction(target);
        Assert.Equal(new Vector3(1, 2, 7), target.transform.position);
    }

    [Fact]
    public void TextToLogNamesTheSender()
    {
        var action = Make<ActionToLog>();
        action.Text = "hello";
        action.DoAction(new GameObject("sender"));
        // The sender is named by its ToString, which appends the type in brackets.
        Assert.Contains("Log: from 'sender (UnityEngine.GameObject)': 'hello'", Logs);
    }

    [Fact]
    public void UnityMessageSendsOrBroadcastsItsValue()
    {
        var action = Make<ActionUnityMessage>();
        action.MethodName = "Message";
        var target = Make("target", typeof(Receiver));
        var child = Make("child", typeof(Receiver));
        child.transform.parent = target.transform;

        action.DoAction(target);
        action.ParamType = ActionUnityMessage.ParameterType.Integer;
        action.IntParam = 3;
        action.DoAction(target);
        action.ParamType = ActionUnityMessage.ParameterType.Float;
        action.FloatParam = 1.5f;
        action.DoAction(target);
        action.ParamType = ActionUnityMessage.ParameterType.String;
        action.StringParam = "s";
        action.DoAction(target);
        action.ParamType = ActionUnityMessage.ParameterType.Object;
        action.DoAction(target);
        action.ObjectParam = child;
        action.DoAction(target);
        // The default parameter type records null, and the Object type with no ObjectParam sends
        // the action's own game object; SendMessage reaches only the target's components, so the
        // child got nothing.
        Assert.Equal(new object[] { null, 3, 1.5f, "s", action.gameObject, child }, target.GetComponent<Receiver>().Got);
        Assert.Empty(child.GetComponent<Receiver>().Got);

        action.HowToSend = ActionUnityMessage.SendType.Broadcast;
        action.DoAction(target);
        // Broadcast reaches the child as well, which records the current ObjectParam.
        Assert.Equal(new object[] { child }, child.GetComponent<Receiver>().Got);
    }

    [Fact]
    public void CallMethodCallsTheStaticMethodWithItsParameters()
    {
        var action = Make<ActionCallMethod>();
        // Choosing a type selects a default method and rebuilds the parameter list, here one
        // string for GetTextGlobal.
        action.SetUsedType(typeof(TextHolder));
        Assert.Equal(ActionCallMethod.AssemblyType.Local, action.UsedType.AssemblyOfType);
        Assert.Equal("GetTextGlobal", action.MethodName);
        var param = Assert.Single(action.CallParameters);
        Assert.Equal(ActionCallMethod.ParameterType.String, param.ParameterType);
        param.StringParam = "title";

        action.DoAction(null);

        // No TextHolder exists in this scene, so the call logs instead of returning text.
        AssertLogged("There is no 'TextHolder' objects in current scene.");

        action.SetUsedType(typeof(Sounds.StopChannel));
        action.SetUsedType(typeof(Sounds.StartSound));
        // The parameter list follows the last chosen type; the earlier StopChannel choice leaves
        // nothing behind.
        Assert.Equal(new[] { "channel", "sound" }, action.CallParameters.Select(p => p.Name));
        // StartSound.Call is called: its event has no handler here
        var e = Assert.Throws<System.Reflection.TargetInvocationException>(() => action.DoAction(null));
        // Reflection wraps what the invoked method throws, so the event's own message is in the
        // inner exception.
        Assert.Contains("Sounds.StartSound", e.InnerException.Message);
    }

    [Fact]
    public void CallMethodListsWhatCanBeCalledAndRefusesTheRest()
    {
        var action = Make<ActionCallMethod>();
        action.SetUsedType(typeof(LayerMask));
        Assert.Equal(ActionCallMethod.AssemblyType.Engine, action.UsedType.AssemblyOfType);
        // Of LayerMask's static methods only NameToLayer is offered, taking the layer name.
        Assert.Equal(new[] { "NameToLayer" }, action.SuitableMethods);
        Assert.Equal("layerName", action.CallParameters.Single().Name);
        action.SetUsedType(typeof(GeomUtils));
        Assert.Equal("CreatePlaneMesh", action.MethodName);
        Assert.Equal(new[] { "width", "height" }, action.CallParameters.Select(p => p.Name));
        Assert.All(action.CallParameters, p => Assert.Equal(ActionCallMethod.ParameterType.Float, p.ParameterType));

        // The list mixes local and engine types by full name and comes sorted.
        var names = ActionCallMethod.GetSuitableTypes().TypeNames;
        Assert.Contains("TextHolder", names);
        Assert.Contains("UnityEngine.Mathf", names);
        Assert.Equal(names.OrderBy(n => n), names);
        action.SetUsedType(typeof(Mathf));
        Assert.Equal("Abs", action.MethodName);
        // Abs with its default parameter value runs without throwing.
        action.DoAction(null);

        Assert.Throws<ArgumentException>(() => action.SetMethod("NoSuchMethod"));
        // An unknown method name and the string type are both refused with ArgumentException.
        Assert.Throws<ArgumentException>(() => action.SetUsedType(typeof(string)));
    }

    [Fact]
    public void StartTimerRaisesOnTimeEachPeriodThenOnDone()
    {
        var timer = Make<ActionStartTimer>();
        timer.Period = 0.5f;
        timer.Repeats = 3;
        var onTime = Attach(timer.OnTime);
        var onDone = Attach(timer.OnDone);
        var target = new GameObject("target");

        timer.DoAction(target);
        // With a 0.5 s period, 0.6 s of 0.1 s steps gives one tick.
        EngineHost.Run(0.6f, 0.1f);
        Assert.Equal(1, onTime.Count);
        timer.DoAction(target);
        EngineHost.Run(1f, 0.1f);

        // The second DoAction mid-run does not carry the count past Repeats, and OnDone passes the
        // original target.
        Assert.Equal(3, onTime.Count);
        Assert.Equal(new[] { target }, onDone.Targets);
    }

    [Fact]
    public void StopTimerEndsAnEndlessTimer()
    {
        var timer = Make<ActionStartTimer>();
        timer.UseRandomPeriod = true;
        timer.RandomPeriodMin = timer.RandomPeriodMax = 0.2f;
        var onTime = Attach(timer.OnTime);
        var onDone = Attach(timer.OnDone);

        timer.DoAction(timer.gameObject);
        EngineHost.Run(1f, 0.1f);
        // Min equal to max fixes the period at 0.2 s, so 1 s of 0.1 s steps gives five ticks.
        Assert.Equal(5, onTime.Count);
        Make<ActionStopTimer>().DoAction(timer.gameObject);
        EngineHost.Run(0.3f, 0.1f);

        // After the stop no further tick comes, and OnDone is raised once.
        Assert.Equal(5, onTime.Count);
        Assert.Equal(1, onDone.Count);
    }

    [Fact]
    public void RestartGameResetsTheScrolledTexturesAndNeedsAHandler()
    {
        var quad = Make("quad", typeof(MeshRenderer));
        quad.renderer.material = new Material("");
        var area = Inactive("area", typeof(CAreaObjectLogic));
        var logic = area.GetComponent<CAreaObjectLogic>();
        logic.Objects = new[] { new CAreaObjectLogic.ObjectData { Obj = quad, Speed = 2 } };
        logic.Direction = new Vector2(1, 0.5f);
        area.SetActive(true);

        EngineHost.Run(1f, 0.25f);
        // The offset is speed times direction times time: 2 × (1, 0.5) × 1 s = (2, 1).
        Assert.Equal(new Vector2(2, 1), quad.renderer.material.GetTextureOffset("_MainTex"));
        var restart = Make<ActionRestartGame>();
        restart.DoAction(null);
        Assert.Equal(Vector2.zero, quad.renderer.material.GetTextureOffset("_MainTex"));

        area.SetActive(false);
        var e = Assert.Throws<InvalidOperationException>(() => restart.DoAction(null));
        // With the area inactive, the restart event has no handler, and the error names its nested
        // event type.
        Assert.Contains("ActionRestartGame+RestartGame", e.Message);
    }

    [Fact]
    public void AnimationEventRaisesTheNamedEntry()
    {
        var events = Make<CAnimationEvents>();
        var jump = new CAnimationEvents.EventEntry { EventName = "jump" };
        events.EventEntries.Add(jump);
        events.EventEntries.Add(new CAnimationEvents.EventEntry { EventName = "old", IsValid = false });
        var probe = Attach(jump.OnEvent);

        events.SendMessage(CAnimationEvents.FuncName, "jump");
        events.SendMessage(CAnimationEvents.FuncName, "none");

        // Only the matching valid entry fires, with the events object as target; an unknown name
        // is ignored.
        Assert.Equal(new[] { events.gameObject }, probe.Targets);
        // Invalid entries stay listed, marked with an ':invalid' suffix.
        Assert.Equal(new[] { "jump", "old:invalid" }, ((IEventsProvider)events).EventPoints.Select(d => d.Name));
    }

    [Fact]
    public void CloneComponentCopiesFieldsAndGivesTheCopyItsOwnActions()
    {
        var timer = Make<ActionStartTimer>();
        timer.Period = 2;
        Attach(timer.OnTime);
        var host = new GameObject("host");

        var copy = (ActionStartTimer)CloneUtils.CloneComponent(host, timer);

        Assert.Equal(2, copy.Period);
        // The clone gets its own event point, with the probe copied onto the host rather than
        // shared.
        Assert.NotSame(timer.OnTime, copy.OnTime);
        var action = Assert.Single(copy.OnTime.AttachedActions);
        Assert.IsType<Probe>(action);
        Assert.Same(host, action.gameObject);
    }

    [Fact]
    public void TextHolderParsesItsNamedTexts()
    {
        var go = Inactive("texts", typeof(TextHolder));
        var holder = go.GetComponent<TextHolder>();
        // Lines starting with '#' are skipped, and each '%%text' header opens a named text with
        // ';'-separated options.
        holder.Text = new TextAsset("# comment\n%%text name=title\nHello\nworld\n%%text name=story; packline=true; voice=masha\nOnce\nupon\n");
        go.SetActive(true);

        Assert.Equal("Hello\nworld", holder.GetText("title"));
        // packline joins the lines with a space after each, including the last; plain texts keep
        // their line breaks without a trailing one.
        Assert.Equal("Once upon ", holder.GetText("story"));
        Assert.Equal("masha", holder.GetTextOptions("story")["voice"]);
        Assert.True(holder.HasText("story"));
        Assert.Null(holder.GetText("none"));
        Assert.Equal(new[] { "title", "story" }, holder.GetAllTextKeys());
        Assert.Equal("Hello\nworld", TextHolder.GetTextGlobal("title"));
        // The static lookup on an object without a TextHolder returns an empty string and logs.
        Assert.Equal("", TextHolder.GetText(new GameObject("plain"), "title"));
        AssertLogged("TextHolder component not found");

        Make("second", typeof(TextHolder));
        // A second holder makes the global lookup ambiguous, so it returns an empty string and
        // logs.
        Assert.Equal("", TextHolder.GetTextGlobal("title"));
        AssertLogged("There is more than one 'TextHolder'");
    }

    [Fact]
    public void DotedLineLaysDotsOnceAndReusesThem()
    {
        var go = Inactive("line", typeof(DotedLineDrawer));
        var line = go.GetComponent<DotedLineDrawer>();
        line.DotMaterial = new Material("");
        go.SetActive(true);
        var texture = (Texture2D)line.DotTexture;
        // The dot texture is a white disc with a black rim and transparent corners.
        Assert.Equal(Color.white, texture.GetPixel(32, 32));
        Assert.Equal(Color.black, texture.GetPixel(1, 32));
        Assert.Equal(0, texture.GetPixel(0, 0).a);

        var style = DotedLineDrawer.DefaultLine(10, 20, Color.white);
        line.SetLine(Vector3.zero, new Vector3(100, 0, 0), style);
        var dots = go.GetComponentsInChildren<MeshRenderer>();
        // Dots on a 100-unit line start at 0 and their gaps shrink, 25, 20, 16, 15, 15, with each
        // dot scaled to 20 and tinted at alpha 0.9.
        Assert.Equal(new[] { 0, 25, 45, 61, 76, 91 }, dots.Select(d => Mathf.RoundToInt(d.transform.position.x)));
        Assert.Equal(20, dots[0].transform.localScale.x);
        Assert.Equal(0.9f, dots[0].material.color.a, 3);
        Assert.Same(texture, dots[0].material.mainTexture);

        line.SetLine(Vector3.zero, new Vector3(100, 0, 0), style);
        // Redrawing the same line reuses the six dots instead of adding more.
        Assert.Equal(6, go.transform.childCount);
        line.ClearLine();
        // Clearing keeps the children but makes them inactive, so the default
        // GetComponentsInChildren skips them.
        Assert.Empty(go.GetComponentsInChildren<MeshRenderer>());
        line.SetLine(Vector3.zero, new Vector3(0, 30, 0), style);
        // A 30-unit line shows only two dots, taken from the six already made.
        Assert.Equal(2, go.GetComponentsInChildren<MeshRenderer>().Length);
        Assert.Equal(6, go.transform.childCount);
    }

    /// <summary>
    /// A DiscreteSpace kind that GenerateCells has no case for.
    /// </summary>
    class OtherSpace : DiscreteSpace { }

    [Fact]
    public void UniformSpaceCellsLieOverTheMainCamerasBounds()
    {
        var camera = Make<Camera>();
        camera.tag = "MainCamera";
        camera.orthographicSize = 384;

        var cells = DiscreteSpaceUtils.GenerateCells(new UniformDiscreteSpace { UniformCellWidth = 256, UniformCellHeight = 256 }, r => r);

        // With orthographic size 384 the view spans y from −384 to 384, and the asserts show x
        // from −512 to 512, so 256-unit cells form a 4 by 3 grid starting at the lower left.
        Assert.Equal(new Rect(-512, -384, 256, 256), cells[0]);
        Assert.Equal(4, cells.Count(c => c.y == -384));
        Assert.Equal(12, cells.Count);
        Assert.All(cells, c => Assert.True(c.xMin >= -512 && c.xMax <= 512 && c.yMin >= -384 && c.yMax <= 384));
        // Any other space type is refused.
        Assert.Throws<ArgumentException>(() => DiscreteSpaceUtils.GenerateCells(new OtherSpace(), r => r));
    }
}

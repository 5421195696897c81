/*
 * Drives InputEvents with simulated mouse frames and uses DragProbe to record which source and
 * destination calls it makes, in what order and on which object. A second test checks that a newer
 * iTween move on the same object replaces the older one. World points become screen pixels by
 * adding 512 and 384, as PageTest does.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Records what InputEvents asks of a touched, dragged or target object.</summary>
public class DragProbe : MonoBehaviour, IDragSource, IDragDestination
{
    /// <summary>
    /// This is what StartDrag hands back as the object to drag: another probe, or the probe itself.
    /// </summary>
    public DragProbe Gives;
    public bool Accepts = true;
    /// <summary>
    /// Calls are logged in arrival order, and the tests assert on their indexes, so the order
    /// matters.
    /// </summary>
    public List<string> Calls = new List<string>();

    IDragSource IDragSource.StartDrag() { Calls.Add("start"); return Gives; }
    void IDragSource.DragPerformed(IDragDestination dst) { Calls.Add("performed on " + ((Component)dst).name); }
    void IDragSource.DragStoped() { Calls.Add("stoped"); }
    bool IDragDestination.AcceptDrag(IDragSource source) { Calls.Add("accept"); return Accepts; }
    bool IDragDestination.PerformDrag(IDragSource source) { Calls.Add("perform"); return true; }
    void Touched() { Calls.Add("touched"); }
}

public class InputTests : PageTest
{
    static DragProbe Probe(string name, Vector3 position) { return Body(name, position, 40, typeof(DragProbe)).GetComponent<DragProbe>(); }

    [Fact]
    public void DragAndDropFollowsThePointerAndAsksTheDestination()
    {
        var source = Probe("source", Vector3.zero);
        var behind = Probe("behind", new Vector3(0, 0, 50));
        var piece = Probe("piece", new Vector3(10, 0, 5));
        var target = Probe("target", new Vector3(200, 0, 0));
        source.Gives = piece;

        // Pressing at the origin hits source, not behind at z 50, which gets no calls: only the
        // nearest body under the pointer is touched.
        Press(Vector3.zero);
        EngineHost.SetMouse(new Vector3(612, 434, 0), true);
        EngineHost.Step();
        // The piece follows the pointer's motion, not its place. Screen (612,434) is world
        // (100,50), so the piece moves from (10,0,5) by (100,50) and keeps its z.
        Assert.Equal(new Vector3(110, 50, 5), piece.transform.position);
        Assert.Equal(new[] { "touched", "start" }, source.Calls);
        Assert.Empty(behind.Calls);
        EngineHost.SetMouse(new Vector3(712, 384, 0), true);
        EngineHost.Step();
        Release(new Vector3(200, 0, 0));
        Assert.Equal(new[] { "accept", "perform" }, target.Calls);
        Assert.Equal(new[] { "performed on target" }, piece.Calls);
        // The source that started the drag is told of the drop too, after its touched and start
        // entries.
        Assert.Equal("performed on target", source.Calls[2]);

        target.Accepts = false;
        Press(Vector3.zero);
        EngineHost.SetMouse(new Vector3(712, 384, 0), true);
        EngineHost.Step();
        Release(new Vector3(200, 0, 0));
        Assert.Equal(new[] { "accept", "perform", "accept" }, target.Calls);
        // A refused drop sends stoped to both the piece and the source, and the target gets no
        // perform.
        Assert.Equal("stoped", piece.Calls[1]);
        Assert.Equal("stoped", source.Calls[5]);

        source.Gives = source;
        source.transform.position = new Vector3(-300, 0, 0);
        Tap(new Vector3(-300, 0, 0));
        Assert.Equal(new[] { "touched", "start", "stoped" }, source.Calls.GetRange(6, 3));
        // When the source gives itself, a tap with no target adds one stoped, not two.
        Assert.Equal(9, source.Calls.Count);
    }

    [Fact]
    public void ATweenCallsBackOnceAtTheEndOfTheMoveThatRuns()
    {
        var bird = new GameObject("bird");
        int first = 0, second = 0;
        Singleton<iTweenGlobal>.Instance.MoveTo(bird, new Vector3(100, 0, 0), new TweenData { Time = 1 }, () => ++first);
        EngineHost.Run(0.5f);
        // The second move on the same object replaces the first: the first callback never runs and
        // the bird ends at the second target.
        Singleton<iTweenGlobal>.Instance.MoveTo(bird, new Vector3(0, 100, 0), new TweenData { Time = 1 }, () => ++second);
        EngineHost.Run(1.1f);
        Assert.Equal(0, first);
        Assert.Equal(1, second);
        Assert.Equal(new Vector3(0, 100, 0), bird.transform.position);
    }
}

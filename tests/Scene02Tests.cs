/*
 * Drags carrots from a source at x -300 onto a mouth at x 300 that opens and shuts on timers. It
 * also steps a three-step IndicatorLogic up and down.
 */
using UnityEngine;
using Xunit;

/// <summary>scene-02: carrots dragged from the source into the personage's mouth while it opens and shuts; the indicator steps.</summary>
public class Scene02Tests : PageTest
{
    /// <summary>
    /// Pressing the source spawns the carrot clone, a press at the drop point moves it there, and
    /// the release drops it. The returned carrot is Unity-null once destroyed.
    /// </summary>
    static CarrotDragable Drop(Vector3 at)
    {
        Press(new Vector3(-300, 0, 0));
        var carrot = System.Array.Find((CarrotDragable[])Object.FindObjectsOfType(typeof(CarrotDragable)), c => c.name == "carrot(Clone)");
        Press(at);
        Assert.Equal(at.y, carrot.transform.position.y);
        Release(at);
        return carrot;
    }

    [Fact]
    public void TheMouthEatsCarrotsOnlyWhileOpen()
    {
        var source = Body("source", new Vector3(-300, 0, 0), 50, typeof(CarrotSource)).GetComponent<CarrotSource>();
        source.DragableObject = Body("carrot", new Vector3(0, 1000, 0), 10, typeof(CarrotDragable));
        var got = Attach(source.OnGetCarrot);
        var miss = Attach(source.OnCarrotMiss);
        var go = Body("personage", new Vector3(300, 0, 0), 50, typeof(CarrotTarget), typeof(PersonageLogicS2));
        var target = go.GetComponent<CarrotTarget>();
        var p = go.GetComponent<PersonageLogicS2>();
        p.WaitForCarrotTime = p.RotOpenPeriod = 1;
        var dropped = Attach(target.OnPerformDrag);
        var open = Attach(p.OnRotOpen);
        var close = Attach(p.OnRotClose);
        var eat = Attach(p.OnEating);
        var wrong = Attach(p.OnWrong);
        var pain = Attach(p.OnStradaine);
        Wire(target.OnPerformDrag, go, "CarrotInRot");
        Wire(p.OnRotOpen, go, "RotOpen");
        Wire(p.OnRotClose, go, "RotClose");

        TellerDone();
        // A drop away from the mouth is a miss: the carrot is destroyed, and neither OnPerformDrag
        // nor the mouth fires.
        Assert.True(Drop(new Vector3(0, -200, 0)) == null);
        Assert.Equal(new[] { source.gameObject }, got.Targets);
        Assert.Equal(new[] { source.gameObject }, miss.Targets);
        Assert.Equal(new[] { 0, 0 }, new[] { dropped.Count, open.Count });

        EngineHost.Run(0.5f);
        Assert.Equal(1, open.Count);
        EngineHost.Run(1);
        Assert.Equal(1, close.Count);
        // Dropping into the shut mouth counts as wrong and as a miss, not as eating.
        Assert.True(Drop(new Vector3(300, 0, 0)) == null);
        Assert.Equal(new[] { go }, dropped.Targets);
        Assert.Equal(new[] { 1, 1, 0 }, new[] { wrong.Count, miss.Count, eat.Count });
        EngineHost.Run(1);
        Assert.Equal(2, open.Count);

        // After Stradanie the mouth neither opens nor shuts for 3 s. It stays open from its second
        // opening, so the next drop is eaten.
        go.SendMessage("Stradanie");
        Assert.Equal(1, pain.Count);
        EngineHost.Run(3);
        Assert.Equal(new[] { 2, 1 }, new[] { open.Count, close.Count });
        Drop(new Vector3(300, 0, 0));
        Assert.Equal(new[] { go }, eat.Targets);
    }

    [Fact]
    public void TheIndicatorStepsBetweenEmptyAndComplete()
    {
        var indicator = Make<IndicatorLogic>();
        indicator.Steps = 3;
        var complete = Attach(indicator.OnComplete);
        var empty = Attach(indicator.OnEmpty);
        EngineHost.Step();
        // With Steps 3 the scale starts at one step, 1/3, and each SetProgress of 1 adds a third.
        Assert.Equal(1 / 3f, indicator.transform.localScale.y, 4);
        indicator.SendMessage("SetProgress", 1);
        Assert.Equal(2 / 3f, indicator.transform.localScale.y, 4);
        indicator.SendMessage("SetProgress", 1);
        Assert.Equal(1, indicator.transform.localScale.y);
        Assert.Equal(1, complete.Count);
        for (int i = 0; i < 3; ++i)
        {
            indicator.SendMessage("SetProgress", -1);
        }
        // Going down stops at 0.01, not 0; empty and complete each fire once.
        Assert.Equal(0.01f, indicator.transform.localScale.y);
        Assert.Equal(new[] { 1, 1 }, new[] { empty.Count, complete.Count });
    }
}

/*
 * Sets up CObstacleLogic with two obstacle templates, born at x 525 and ending at -525 on rows 0
 * and 100, plus a CAreaObjectLogic scrolling a background texture. It then follows the live
 * obstacles through moving, pausing, resuming, restarting and stopping. Live obstacles are found
 * by the Respawn tag their templates carry.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The runner: obstacles cross the screen in turn over the scrolling background.</summary>
public class RunnerTests : PageTest
{
    /// <summary>
    /// Only active objects are found, so the inactive templates don't count.
    /// </summary>
    static GameObject[] Moving() { return GameObject.FindGameObjectsWithTag("Respawn"); }

    /// <summary>
    /// The largest x is the obstacle that entered last, since obstacles move toward -525.
    /// </summary>
    static GameObject Newest() { return Moving().OrderBy(o => o.transform.position.x).Last(); }

    [Fact]
    public void ObstaclesCrossInTurnPauseWithTheBackgroundRestartAndStop()
    {
        var runner = Inactive("runner", typeof(CObstacleLogic));
        var logic = runner.GetComponent<CObstacleLogic>();
        logic.Obstacles = new List<CObstacleLogic.ObstacleObjectData>();
        for (int y = 0; y < 200; y += 100)
        {
            var data = new CObstacleLogic.ObstacleObjectData { Obj = Inactive("o" + y), BirthPoint = Make("b").transform, EndPoint = Make("e").transform };
            data.Obj.tag = "Respawn";
            data.BirthPoint.position = new Vector3(525, y, 0);
            data.EndPoint.position = new Vector3(-525, y, 0);
            logic.Obstacles.Add(data);
        }
        logic.MoveSpeed = 0.5f;
        logic.ObstacleFreqMin = logic.ObstacleFreqMax = 1;
        logic.ProgressStepTime = 0.5f;
        var progress = Attach(logic.OnProgress);
        var restart = Attach(logic.OnRestart);
        var back = Make("back", typeof(MeshRenderer));
        back.renderer.material = new Material("");
        System.Func<Vector2> Offset = () => back.renderer.material.GetTextureOffset("_MainTex");
        var area = Inactive("area", typeof(CAreaObjectLogic));
        area.GetComponent<CAreaObjectLogic>().Objects = new[] { new CAreaObjectLogic.ObjectData { Obj = back, Speed = 1 } };
        area.SetActive(true);
        runner.SetActive(true);

        TellerDone();
        EngineHost.Run(1);
        var first = Assert.Single(Moving());
        Assert.InRange(first.transform.position.x, 420, 524);
        var names = new List<string> { first.name };
        for (int i = 0; i < 3; i++)
        {
            EngineHost.Run(1);
            names.Add(Newest().name);
        }
        // Unity's == null is true once the first obstacle has been destroyed.
        Assert.True(first == null);
        Assert.NotEqual(names[0], names[1]);
        Assert.NotEqual(names[2], names[3]);
        // Progress counts match ProgressStepTime 0.5: 8 after these four seconds, 10 after 1.1 s
        // more, and 14 after 2.1 s from the restart.
        Assert.Equal(8, progress.Count);

        runner.SendMessage("StopMoving");
        area.SendMessage("Disable");
        var at = Moving().Select(o => o.transform.position).ToArray();
        var offset = Offset();
        EngineHost.Run(1.5f);
        // While stopped and disabled, nothing moves, the texture offset holds and no progress is
        // counted.
        Assert.Equal(at, Moving().Select(o => o.transform.position));
        Assert.Equal(offset, Offset());
        Assert.Equal(8, progress.Count);
        runner.SendMessage("ResumeMoving");
        area.SendMessage("Enable");
        EngineHost.Run(1.1f);
        Assert.Equal(2, Moving().Length);
        Assert.Equal(10, progress.Count);
        Assert.NotEqual(offset, Offset());

        Make<ActionRestartGame>().DoAction(null);
        Assert.Equal(1, restart.Count);
        // Restarting raises OnRestart once and removes every live obstacle.
        Assert.Empty(Moving());
        EngineHost.Run(2.1f);
        Assert.Equal(2, Moving().Length);
        Assert.Equal(14, progress.Count);

        runner.SendMessage("StopGame");
        EngineHost.Run(1);
        // After StopGame one obstacle is still live and progress stays at 14. The removing variant
        // clears it, and a restart counts progress again.
        Assert.Single(Moving());
        Assert.Equal(14, progress.Count);
        runner.SendMessage("StopGameWithRemoveObstacle");
        Assert.Empty(Moving());
        Make<ActionRestartGame>().DoAction(null);
        EngineHost.Run(0.6f);
        Assert.Equal(15, progress.Count);
    }
}

/*
 * Plays one well round from the first lowering of the bucket to its catch and the start of the
 * next round. It sends touch messages to the controller and runs the engine for set times between
 * them. Probes on the buttons', girl's and controller's event points record which events fire and
 * on which targets. The value v reads the lift indicator as the indicator's y scale, which the
 * asserts track through every lift, fall and catch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>scene-03: the girls' bucket is lowered into the well, lifted step by step and caught at the top.</summary>
public class Scene03Tests : PageTest
{
    [Fact]
    public void TheBucketIsFilledLiftedAndCaughtInTime()
    {
        var c = Inactive("well", typeof(GameControllerS3)).GetComponent<GameControllerS3>();
        ButtonLogicS3 up = Make<ButtonLogicS3>(), down = Make<ButtonLogicS3>();
        var b = c.Buttons = new GameControllerS3.ButtonData { Up = up.gameObject, Down = down.gameObject,
            GetWater = Body("get", Vector3.zero, 50), Indicator = new GameObject("i").transform, QTETimer = 1, GWScalePulsation = new Vector3(2, 2, 1), PulsationTime = 0.25f };
        var w = c.Well = new GameControllerS3.WellData { Wheel = new GameObject("w"), Bucket = new GameObject("b"),
            BucketFull = Make<exSprite>(), BucketEmpty = Make<exSprite>(), BucketUpperPos = 100, BucketLowerPos = -100, BucketUpTime = 0.5f, BucketDownTime = 1, BucketUpStep = 0.6f };
        // The get-water target starts untouchable; later asserts expect its collider on only while
        // the bucket is at the top.
        b.GetWater.collider.enabled = false;
        var girl = Make<DevaLogicS3>();
        // The second girl, "next", is the one that must remain in Girls once the first girl has
        // been served.
        c.Girls = new List<GameObject> { girl.gameObject, new GameObject("next") };
        // Each of these probes is shared by Up and Down, so its target list shows the order in
        // which the two buttons were acted on.
        Probe on = Attach(up.OnActivate), off = Attach(up.OnDeactivate), help = Attach(down.OnShowHelp);
        down.OnActivate.AttachedActions.Add(on);
        down.OnDeactivate.AttachedActions.Add(off);
        up.OnShowHelp.AttachedActions.Add(help);
        Probe place = Attach(girl.OnPlaceBucket), gets = Attach(girl.OnGetBucket);
        Probe upFail = Attach(c.OnBucketUpFail), downFail = Attach(c.OnBucketDownFail), qteFail = Attach(c.OnQTEFail), earth = Attach(c.OnPlaceBucketToEarth);
        c.gameObject.SetActive(true);
        Func<float> v = () => b.Indicator.localScale.y;
        Action<string, float> touch = (m, t) => { c.SendMessage(m); EngineHost.Run(t); };

        TellerDone();
        Assert.Equal(new[] { b.Up, b.Down }, on.Targets);
        Assert.Equal(new[] { b.Down }, help.Targets);
        Assert.Equal(1, place.Count);
        touch("TouchDown", 1.1f);
        // After the 1 s lowering the indicator sits at its floor of 0.01 and the full bucket
        // sprite is shown, the empty one hidden.
        Assert.Equal(0.01f, v());
        Assert.Equal(new[] { 1f, 0 }, new[] { w.BucketFull.color.a, w.BucketEmpty.color.a });

        touch("TouchUp", 0.6f);
        // One lift adds BucketUpStep: 0.01 + 0.6 = 0.61, and the bucket's y follows it between the
        // two positions: -100 + 0.61 × 200 = 22.
        Assert.Equal(0.61f, v(), 4);
        Assert.Equal(22, w.Bucket.transform.position.y, 3);
        EngineHost.Run(0.5f);
        // Left untouched, the raised bucket raises OnBucketUpFail, and 0.7 s later the indicator
        // is back at 0.01.
        Assert.Equal(1, upFail.Count);
        EngineHost.Run(0.7f);
        Assert.Equal(0.01f, v());
        touch("TouchUp", 0.2f);
        // Touching down while the bucket is partway up raises OnBucketDownFail and moves the help
        // from Down to Up.
        touch("TouchDown", 0.4f);
        Assert.Equal(1, downFail.Count);
        Assert.Equal(0.01f, v());
        Assert.Equal(new[] { b.Down, b.Up }, help.Targets);

        touch("TouchUp", 0.55f);
        touch("TouchUp", 0.55f);
        // Two more steps of 0.6 from 0.01 put the indicator at exactly 1, where the get-water
        // target becomes touchable and pulses larger.
        Assert.Equal(1, v());
        Assert.True(b.GetWater.collider.enabled && b.GetWater.transform.localScale.x > 1);
        EngineHost.Run(1);
        // Letting QTETimer (1 s) pass untouched raises OnQTEFail: the target is switched off,
        // reset to unit scale, and the indicator drops below 1.
        Assert.Equal(1, qteFail.Count);
        Assert.True(!b.GetWater.collider.enabled && b.GetWater.transform.localScale == Vector3.one && v() < 1);

        EngineHost.Run(1.1f);
        touch("TouchUp", 0.55f);
        touch("TouchUp", 0.55f);
        // A catch in time deactivates both buttons, places the bucket on the ground, drops the
        // served girl from Girls and counts one bucket taken.
        touch("TouchGetWater", 1.5f);
        Assert.Equal(new[] { b.Up, b.Down }, off.Targets);
        Assert.Equal(new[] { c.gameObject }, earth.Targets);
        Assert.Equal("next", Assert.Single(c.Girls).name);
        Assert.False(b.GetWater.collider.enabled);
        Assert.Equal(new[] { 1f, 1, 1 }, new[] { v(), qteFail.Count, gets.Count });

        touch("TouchDown", 1.1f);
        touch("TouchUp", 0.55f);
        touch("TouchUp", 0.55f);
        Assert.True(b.GetWater.collider.enabled);
        touch("TouchDown", 0);
        // TouchDown at the top switches the get-water collider off at once, without waiting.
        Assert.False(b.GetWater.collider.enabled);
    }
}

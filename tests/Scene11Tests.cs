/*
 * Checks the action buttons around Jack. After one step the five buttons are shuffled into slots
 * and pulse one after another. A wrong touch hides its own button, raises OnBadAction and dims all
 * buttons until AnimationComplete. Right touches must come in order: tree, stand up, cry. The last
 * one raises OnFinish and leaves every button inactive.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Act = CActionButton.ActionTouch.ActionType;

/// <summary>scene-11: the player picks Jack's actions on the buttons: tree, stand up, then cry.</summary>
public class Scene11Tests : PageTest
{
    [Fact]
    public void TrueActionsInTurnHideTheirButtonsAndFinish()
    {
        // A fixed seed makes the slot shuffle repeatable, so the checks on the shuffled order do
        // not vary between runs.
        Random.seed = 3;
        var entries = Page.GetComponent<CAnimationEvents>().EventEntries;
        var jack = Make<JackLogicS11>();
        var states = new[] { jack.OnTreeState, jack.OnStandupState, jack.OnCryState, jack.OnEatState, jack.OnKickState }.Select(Attach).ToArray();
        var buttons = new List<GameObject>();
        // One button per action value from TREE up to NONE, at x = 100 × value. Each button's
        // touch drives its own ActionTouchActionButton, and hide events are added in the same
        // order, so hides[i] matches buttons[i].
        for (var a = Act.TREE; a < Act.NONE; ++a)
        {
            var b = Body(a.ToString(), new Vector3(100 * (int)a, -300, 0), 50, typeof(exSprite), typeof(ActionTouchActionButton), typeof(TouchEvents));
            b.GetComponent<ActionTouchActionButton>().Action = a;
            b.GetComponent<TouchEvents>().OnTouched.AttachedActions.Add(b.GetComponent<ActionTouchActionButton>());
            buttons.Add(b);
            entries.Add(new CAnimationEvents.EventEntry { EventName = a + "_HIDE" });
        }
        var hides = entries.Select(e => Attach(e.OnEvent)).ToArray();
        var host = Inactive("buttons", typeof(CActionButton));
        var logic = host.GetComponent<CActionButton>();
        logic.ActionButtons = buttons;
        logic.Personage = jack.gameObject;
        var (good, bad, finish) = (Attach(logic.OnGoodAction), Attach(logic.OnBadAction), Attach(logic.OnFinish));
        host.SetActive(true);
        void Touch(Act a) { Tap(buttons[(int)a].transform.position); }
        void Done() { host.SendMessage("AnimationComplete"); }
        int[] Counts(Probe[] probes) { return probes.Select(p => p.Count).ToArray(); }
        void Lit(float a) { Assert.All(buttons, b => Assert.Equal((a, a == 1), (b.GetComponent<exSprite>().color.a, b.collider.enabled))); }

        EngineHost.Step();
        var slots = buttons.OrderBy(b => b.transform.position.x).ToList();
        // After the first step the buttons stand in a different order in the same five x slots.
        Assert.NotEqual(buttons, slots);
        Assert.Equal(new[] { 0f, 100, 200, 300, 400 }, slots.Select(b => b.transform.position.x));
        Touch(Act.TREE);
        // A touch while the buttons are still pulsing starts no state on Jack.
        Assert.Equal(0, states[0].Count);
        var pulsed = new List<GameObject>();
        for (int f = 0; f < 60; ++f)
        {
            EngineHost.Step();
            // A button counts as pulsed once its scale rises above 62 from the base 50; every slot
            // pulses within 60 frames, in slot order.
            pulsed.AddRange(slots.Where(b => b.transform.localScale.x > 62 && !pulsed.Contains(b)));
        }
        Assert.Equal(slots, pulsed);
        Assert.All(buttons, b => Assert.Equal(50, b.transform.localScale.x, 3));

        Touch(Act.EAT);
        // EAT is wrong here: only its hide event (index 3) fires, and all buttons dim to alpha 0.5
        // with their colliders off.
        Assert.Equal(new[] { 0, 0, 0, 1, 0 }, Counts(hides));
        Lit(0.5f);
        EngineHost.Run(1.1f);
        // The four remaining buttons end at x 100 to 400 after the hidden one leaves its slot.
        Assert.Equal(new[] { 100f, 200, 300, 400 }, slots.Where(b => b != buttons[3]).Select(b => b.transform.position.x));
        Done();
        Assert.Equal(1, bad.Count);
        Lit(1);

        Touch(Act.TREE);
        Assert.True(jack.CheckCurrentAnswer());
        Done();
        Touch(Act.CRY);
        // CRY before STANDUP is wrong: it dims the buttons and counts as bad, but its button is
        // not hidden.
        Lit(0.5f);
        Done();
        Assert.Equal(new[] { 1, 0, 0, 1, 0 }, Counts(hides));
        Assert.Equal((1, 2), (good.Count, bad.Count));
        Touch(Act.STANDUP);
        Done();
        Touch(Act.CRY);
        Done();
        Assert.Equal(new[] { 1, 1, 1, 1, 0 }, Counts(hides));
        Assert.Equal(new[] { 1, 1, 2, 1, 0 }, Counts(states));
        // Three right actions and two wrong ones; CRY's state fired twice, once for the wrong
        // touch.
        Assert.Equal((3, 2, 1), (good.Count, bad.Count, finish.Count));
        Assert.All(buttons, b => Assert.False(b.activeSelf));
    }
}

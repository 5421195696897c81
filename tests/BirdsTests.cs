/*
 * Drives the birds page game through taps and frame steps. The constructor builds the game object
 * inactive, gives it two bubble prefabs and three sounds, adds a teller icon and a progress text
 * expecting two pairs, then activates it so the game starts fully set up. One test plays a wrong
 * pair and then a right one, checking bubble visibility, sounds, icon events, progress and the
 * birds that remain. The other checks that a bird count not matching the bubbles is logged.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The birds page: two birds holding the same bubble fly away.</summary>
public class BirdsTests : PageTest
{
    readonly Game01 Game;
    readonly TellerIcon Icon;
    readonly TextMesh Progress;

    public BirdsTests()
    {
        var game = Inactive("game", typeof(Game01));
        Game = game.GetComponent<Game01>();
        Game.BubblesPrefabs = new List<GameObject> { Bubble("sun"), Bubble("moon") };
        Game.TouchBirdSound = Sound(game, "sound");
        Game.GoodBirdsSound = Sound(game, "sound");
        Game.WrongBirdsSound = Sound(game, "sound");
        Icon = Make<TellerIcon>();
        var progress = Inactive("progress", typeof(ProgressTextHelper));
        progress.GetComponent<ProgressTextHelper>().Total = 2;
        progress.SetActive(true);
        Progress = progress.GetComponent<TextMesh>();
        game.SetActive(true);
    }

    static GameObject Bubble(string name)
    {
        var bubble = Make(name, typeof(Bubble01), typeof(exSprite));
        bubble.GetComponent<Bubble01>().Name = name;
        // Parked far from the birds' row at y 0, where every tap in these tests lands.
        bubble.transform.position = new Vector3(0, -1000, 0);
        return bubble;
    }

    static Bird01 Bird(float x)
    {
        var bird = Inactive("bird", typeof(Bird01), typeof(SmoothMoves.BoneAnimation));
        bird.transform.position = new Vector3(x, 0, 0);
        var logic = bird.GetComponent<Bird01>();
        logic.BubblePoint = new GameObject("point").transform;
        logic.BubblePoint.parent = bird.transform;
        bird.SetActive(true);
        return logic;
    }

    /// <summary>
    /// Birds carry no exSprite of their own, so the only one under a bird is its bubble's; Single
    /// fails on any other count.
    /// </summary>
    static float Alpha(Bird01 bird) { return bird.GetComponentsInChildren<exSprite>().Single().color.a; }

    [Fact]
    public void MatchingBirdsFlyAwayAndOthersHideTheirBubbles()
    {
        // The asserts below expect the two bubble kinds to be split two and two over these four
        // birds.
        var birds = new[] { Bird(-300), Bird(-100), Bird(100), Bird(300) };
        var good = Attach(Icon.OnGood);
        var wrong = Attach(Icon.OnWrong);
        EngineHost.Step();
        var sun = birds.Where(b => b.BubbleName == "sun").ToArray();
        var moon = birds.Where(b => b.BubbleName == "moon").ToArray();
        Assert.Equal(2, sun.Length);
        Assert.Equal(0, Alpha(sun[0]));

        Tap(sun[0].transform.position);
        Assert.True(Game.TouchBirdSound.IsPlaying);
        EngineHost.Run(0.4f);
        Assert.Equal(1, Alpha(sun[0]));
        // Sun then moon is a wrong pair: OnWrong fires at once, and a second later both bubbles
        // are hidden again.
        Tap(sun[0].transform.position);
        Tap(moon[0].transform.position);
        Assert.Equal(1, wrong.Count);
        Assert.Equal(0, good.Count);
        EngineHost.Run(1f);
        Assert.True(Game.WrongBirdsSound.IsPlaying);
        Assert.Equal(0, Alpha(sun[0]));
        Assert.Equal(0, Alpha(moon[0]));

        Tap(moon[0].transform.position);
        Tap(moon[1].transform.position);
        Assert.Equal(1, good.Count);
        Assert.Equal("1/2", Progress.text);
        EngineHost.Run(1f);
        Assert.True(Game.GoodBirdsSound.IsPlaying);
        Assert.True(moon[1].GetComponent<SmoothMoves.BoneAnimation>().IsPlaying("Ptica_Letit"));
        Assert.False(moon[1].collider.enabled);
        EngineHost.Run(2f);
        // Only the two sun birds remain after the moon pair flew off, and in the same order.
        Assert.Equal(sun, Object.FindObjectsOfType(typeof(Bird01)));
    }

    [Fact]
    public void BirdsAndBubblesMustMatchInNumber()
    {
        Bird(0);
        EngineHost.Step();
        AssertLogged("BrokenLogicException: Birds and bubbles - bad count");
    }
}

/*
 * Builds the bird page's scene in code and then drives it. Every object is made inactive, given
 * its components and field values, and only then activated, so each component wakes on a fully
 * set-up object. Objects are activated in an order where the ones others look up come first: the
 * camera, the sound manager with its registry and voice channel, input, the teller icon and
 * progress text, then the page, the game and the birds. After running 1.5 s for the teller, it
 * touches the first bird, then a bird with another bubble name, then both birds sharing that name.
 * It prints the progress text and the birds not yet destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Does the host's part (Unity's, here the engine stand-in's) for the bird page: builds its scene as a
/// scene load would (objects built inactive, components added, then activated), steps frames, touches
/// two birds that differ and two that match, and prints what happens (the engine stand-in prints the logs).
/// </summary>
public static class Program
{
    /// <summary>
    /// The object is deactivated before components are added, so their activation callbacks wait
    /// until the caller has set their fields and calls SetActive(true).
    /// </summary>
    static GameObject Build(string name, params Type[] components)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        Array.ForEach(components, t => go.AddComponent(t));
        return go;
    }

    /// <summary>
    /// The sounds used with it are the four registered in Main, all played on the voice channel.
    /// </summary>
    static SoundSource2 Sound(GameObject host, string sound)
    {
        var source = host.AddComponent<SoundSource2>();
        source.Channel = "voice";
        source.Sound = sound;
        return source;
    }

    /// <summary>
    /// No TargetObject is set on the action, so ActionBase.DoAction hands it the sender that raised
    /// the point.
    /// </summary>
    static void Log(EventPoint point, GameObject host, string text)
    {
        var action = host.AddComponent<ActionToLog>();
        action.Text = text;
        point.AttachedActions.Add(action);
    }

    static void Touch(Bird01 bird)
    {
        Console.WriteLine("-- touch {0} ({1})", bird.name, bird.BubbleName);
        // the camera is at the origin, one unit a pixel
        var screen = new Vector3(Screen.width / 2f, Screen.height / 2f) + bird.transform.position;
        // The button is pressed for one step and released on the next, so InputEvents sees it go
        // down and then up; the 1.5 s run then lets the bird's reaction play out.
        EngineHost.SetMouse(screen, true);
        EngineHost.Step();
        EngineHost.SetMouse(screen, false);
        EngineHost.Run(1.5f);
    }

    public static void Main()
    {
        var camera = Build("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";
        // An orthographic size of half the screen height makes one world unit one pixel, which
        // Touch relies on when it turns a bird's position into a screen point.
        camera.camera.orthographicSize = Screen.height / 2f;
        camera.SetActive(true);

        var sounds = Build("Sounds", typeof(SoundManager2), typeof(SoundsRegistry));
        var entries = new List<Sounds.SoundEntry>();
        foreach (var name in new[] { "teller", "touch", "good", "wrong" })
        {
            // Each clip is mono with 22050 samples at 44100 Hz, so it lasts half a second.
            var clip = AudioClip.Create(name, 22050, 1, 44100, false);
            entries.Add(new Sounds.SoundEntry { Name = name, Clips = new List<AudioClip> { clip } });
        }
        sounds.GetComponent<SoundsRegistry>().SoundEntries = entries;
        // The channel's name "voice" is the Channel given to every SoundSource2 made by Sound.
        var channel = Build("voice", typeof(SoundChannel2));
        channel.GetComponent<SoundChannel2>().ChannelName = "voice";
        channel.transform.parent = sounds.transform;
        channel.SetActive(true);
        // The channel was set active already but stays inactive in the hierarchy until its parent
        // is activated here, so both come up together.
        sounds.SetActive(true);

        Build("Input", typeof(InputEvents)).SetActive(true);

        var icon = Build("Teller Icon", typeof(TellerIcon));
        // Raising OnGood logs "good!" and raising OnWrong logs "wrong".
        Log(icon.GetComponent<TellerIcon>().OnGood, icon, "good!");
        Log(icon.GetComponent<TellerIcon>().OnWrong, icon, "wrong");
        icon.SetActive(true);

        var progress = Build("Progress", typeof(ProgressTextHelper));
        progress.GetComponent<ProgressTextHelper>().Total = 2;
        progress.SetActive(true);

        var page = Build("Page", typeof(Page));
        page.GetComponent<Page>().StartTeller = Sound(page, "teller");
        page.SetActive(true);

        var game = Build("Game", typeof(Game01));
        var logic = game.GetComponent<Game01>();
        logic.BubblesPrefabs = new List<GameObject>();
        foreach (var name in new[] { "Sun", "Moon" })
        {
            // The bubble objects stay inactive; they only fill the game's prefab list.
            var bubble = Build(name, typeof(Bubble01), typeof(exSprite));
            bubble.GetComponent<Bubble01>().Name = name;
            logic.BubblesPrefabs.Add(bubble);
        }
        logic.TouchBirdSound = Sound(game, "touch");
        logic.GoodBirdsSound = Sound(game, "good");
        logic.WrongBirdsSound = Sound(game, "wrong");
        game.SetActive(true);

        var birds = new List<Bird01>();
        for (int i = 0; i < 4; ++i)
        {
            var bird = Build("Bird " + (i + 1), typeof(Bird01), typeof(SmoothMoves.BoneAnimation));
            // This puts the four birds at x = -300, -100, 100 and 300.
            bird.transform.position = new Vector3(-300 + 200 * i, 0, 0);
            var point = new GameObject("Bubble Point").transform;
            point.parent = bird.transform;
            // Each bird's bubble point is 80 units above it.
            point.localPosition = new Vector3(0, 80, 0);
            bird.GetComponent<Bird01>().BubblePoint = point;
            bird.SetActive(true);
            birds.Add(bird.GetComponent<Bird01>());
        }

        // This gives the teller 1.5 s before any bird is touched.
        EngineHost.Run(1.5f);
        Console.WriteLine("teller done; progress {0}", progress.GetComponent<TextMesh>().text);

        var first = birds[0];
        // Find returns null if all four birds share the first one's bubble name, and Touch would
        // then throw on it.
        var other = birds.Find(b => b.BubbleName != first.BubbleName);
        Touch(first);
        Touch(other);
        // pair[0] is always `other` itself, because every bird before it shares the first bird's
        // name. pair[1] needs a second bird with that name, or the indexing throws.
        var pair = birds.FindAll(b => b.BubbleName == other.BubbleName);
        Touch(pair[0]);
        Touch(pair[1]);
        EngineHost.Run(2f);

        Console.WriteLine("progress {0}", progress.GetComponent<TextMesh>().text);
        // A destroyed Unity object compares equal to null, so only the birds still alive are
        // listed.
        var left = birds.FindAll(b => b != null).ConvertAll(b => b.name + " (" + b.BubbleName + ")");
        Console.WriteLine("birds left: {0}", string.Join(", ", left));
    }
}

using System;
using UnityEngine;

/// <summary>
/// A page as its scene holds it: a main camera (one unit a pixel, the origin at the screen's centre),
/// a sound manager with the "voice" channel and the entries "teller" and "sound" (one second each),
/// the scene's InputEvents and the Page, whose StartTeller tells the task at Start.
/// </summary>
public abstract class PageTest : SceneTest
{
    /// <summary>
    /// 100 samples at 100 Hz on one channel make exactly one second of silence, the length the
    /// teller and sound entries rely on.
    /// </summary>
    protected static readonly AudioClip OneSecond = AudioClip.Create("second", 100, 1, 100, false);

    protected readonly Page Page;

    protected PageTest()
    {
        var camera = Make<Camera>();
        camera.tag = "MainCamera";
        // Half the view height is 384 units, so a 768-pixel-high screen shows one unit per pixel.
        // The camera at z -100 sees the z 0 plane in front of it.
        camera.orthographicSize = 384;
        camera.transform.position = new Vector3(0, 0, -100);

        // Built inactive so the entries and the child channel exist before the sound manager wakes
        // up on activation.
        var sounds = Inactive("sounds", typeof(SoundManager2), typeof(SoundsRegistry));
        sounds.GetComponent<SoundsRegistry>().SoundEntries = new System.Collections.Generic.List<Sounds.SoundEntry> {
            new Sounds.SoundEntry { Name = "teller", Clips = new System.Collections.Generic.List<AudioClip> { OneSecond } },
            new Sounds.SoundEntry { Name = "sound", Clips = new System.Collections.Generic.List<AudioClip> { OneSecond } },
        };
        var channel = Make("voice", typeof(SoundChannel2));
        channel.GetComponent<SoundChannel2>().ChannelName = "voice";
        channel.GetComponent<SoundChannel2>().AllowSoundsDuplication = true;
        channel.transform.parent = sounds.transform;
        sounds.SetActive(true);

        Make<InputEvents>();
        var page = Inactive("page", typeof(Page), typeof(CAnimationEvents));
        Page = page.GetComponent<Page>();
        // Set before activation so the page's Start finds its teller.
        Page.StartTeller = Sound(page);
        page.SetActive(true);
    }

    /// <summary>A SoundSource2 on the object playing "sound" on "voice".</summary>
    protected static SoundSource2 Sound(GameObject host, string sound = "teller")
    {
        var source = host.AddComponent<SoundSource2>();
        source.Channel = "voice";
        source.Sound = sound;
        return source;
    }

    /// <summary>Steps until the teller has told the task: StartTellerIsDone, the page's games start.</summary>
    protected static void TellerDone() { EngineHost.Run(1.1f); }

    /// <summary>An object with a collider of that size, built inactive with its components, then activated.</summary>
    protected static GameObject Body(string name, Vector3 position, float size, params Type[] components)
    {
        var go = Inactive(name, components);
        // A unit box scaled by size gives a collider size units wide, for example 50 for a body of
        // size 50.
        go.AddComponent<BoxCollider>();
        go.transform.position = position;
        go.transform.localScale = new Vector3(size, size, 1);
        go.SetActive(true);
        return go;
    }

    protected static Transform Point(float x, float y)
    {
        var point = new GameObject("point").transform;
        point.position = new Vector3(x, y, 0);
        return point;
    }

    /// <summary>Wires the point to send the message to the target, as the scene's Unity Message actions do.</summary>
    protected static void Wire(EventPoint point, GameObject target, string method)
    {
        var action = Make<ActionUnityMessage>();
        action.TargetObject = target;
        action.MethodName = method;
        point.AttachedActions.Add(action);
    }

    /// <summary>
    /// With the camera centred on the origin, world (0,0) maps to screen (512,384), the centre of
    /// 1024×768. For example, world (-300,0) maps to (212,384).
    /// </summary>
    static Vector3 OnScreen(Vector3 world) { return new Vector3(world.x + 512, world.y + 384, 0); }

    /// <summary>The mouse pressed (and held) over the world point for one frame.</summary>
    protected static void Press(Vector3 world)
    {
        EngineHost.SetMouse(OnScreen(world), true);
        EngineHost.Step();
    }

    protected static void Release(Vector3 world)
    {
        EngineHost.SetMouse(OnScreen(world), false);
        EngineHost.Step();
    }

    protected static void Tap(Vector3 world)
    {
        Press(world);
        Release(world);
    }
}

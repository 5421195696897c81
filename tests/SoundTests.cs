/*
 * Checks the sound system through its events, actions and sources. Each test builds a manager with
 * named channels and a registry of entries, then starts sounds. It steps the engine in 0.1 s
 * frames and reads the playing AudioSource on a channel. The tests cover repeat counts, fades, the
 * default clip, duplicates, single-sound channels, sequence modes and loudest-channel volume. They
 * also cover the warnings logged for starts that cannot play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SoundTests : SceneTest
{
    /// <summary>
    /// Each clip has 100 samples at 100 Hz, so it lasts exactly 1 s, and repeat counts convert
    /// straight into seconds.
    /// </summary>
    static readonly AudioClip One = AudioClip.Create("one", 100, 1, 100, false);
    static readonly AudioClip Two = AudioClip.Create("two", 100, 1, 100, false);

    /// <summary>
    /// Set by SoundScene so tests can reach the manager's settings, such as DefaultSound.
    /// </summary>
    SoundManager2 Manager;

    /// <summary>A SoundManager2 with these channels under it and a registry of the entries "one" (clip One) and "both" (One, Two).</summary>
    SoundChannel2[] SoundScene(params string[] channels)
    {
        // The manager and registry stay inactive while channels are parented and entries set.
        // Activating them afterward, manager first, lets them find the channels and entries as
        // they start.
        var manager = Inactive("sounds", typeof(SoundManager2));
        Manager = manager.GetComponent<SoundManager2>();
        foreach (var name in channels)
        {
            var channel = Make(name, typeof(SoundChannel2));
            channel.GetComponent<SoundChannel2>().ChannelName = name;
            channel.transform.parent = manager.transform;
        }
        var registry = Inactive("registry", typeof(SoundsRegistry));
        // The third entry, "none", has no clips and is used to show the fallback to the manager's
        // DefaultSound.
        registry.GetComponent<SoundsRegistry>().SoundEntries = new List<Sounds.SoundEntry> {
            new Sounds.SoundEntry { Name = "one", Clips = new List<AudioClip> { One } },
            new Sounds.SoundEntry { Name = "both", Clips = new List<AudioClip> { One, Two } },
            new Sounds.SoundEntry { Name = "none", Clips = new List<AudioClip>() },
        };
        manager.SetActive(true);
        registry.SetActive(true);
        return Manager.GetAllChannels();
    }

    /// <summary>
    /// SingleOrDefault returns null when nothing plays and throws when two sources play, so tests
    /// using it also assert that at most one plays.
    /// </summary>
    static AudioSource Playing(SoundChannel2 channel) { return channel.GetComponents<AudioSource>().SingleOrDefault(s => s.isPlaying); }

    static SoundSource2 Source(string channel, string sound, int repeats = 1)
    {
        var source = Make<SoundSource2>();
        source.Channel = channel;
        source.Sound = sound;
        source.Repeats = repeats;
        return source;
    }

    static Sounds.SoundUid Start(string channel, string sound, int repeats = 1)
    {
        // Starts a sound through the StartSound function event and returns the uid it hands back.
        return GEvents.FuncEvent<Sounds.StartSound, Sounds.SoundUid>.Call(new Sounds.StartSound { Channel = channel, Sound = sound, Repeats = repeats });
    }

    [Fact]
    public void SoundSourcePlaysItsEntryForTheClipsLengthTimesRepeats()
    {
        var channel = SoundScene("fx")[0];
        var source = Source("fx", "one", 2);
        int stopped = 0;
        var started = Make("started", typeof(AutoSubscriber), typeof(Receiver)).GetComponent<Receiver>();

        source.Play(() => ++stopped);
        // The Receiver, subscribed by AutoSubscriber, records one SoundStarted event when Play is
        // called.
        Assert.Single(started.Got);
        // Repeats 2 of a 1 s clip: still playing at 1.5 s, stopped by 2.2 s, with the stop
        // callback run once.
        EngineHost.Run(1.5f, 0.1f);
        Assert.True(source.IsPlaying);
        Assert.Same(One, Playing(channel).clip);
        EngineHost.Run(0.7f, 0.1f);

        Assert.False(source.IsPlaying);
        Assert.Null(Playing(channel));
        Assert.Equal(1, stopped);
        source.Play();
        Assert.True(source.IsPlaying);
    }

    [Fact]
    public void SoundSourceStopFadesOverTheChannelsFadeTime()
    {
        var channel = SoundScene("fx")[0];
        channel.FadeTime = 0.5f;
        // Repeats -1 loops without end; PlayOnStart starts it on the first step.
        var source = Source("fx", "one", -1);
        source.PlayOnStart = true;
        EngineHost.Step(0.1f);
        var audio = Playing(channel);

        source.Stop();
        EngineHost.Run(0.3f, 0.1f);
        // Stop fades over FadeTime (0.5 s): 0.3 s in, the volume is between 0.3 and 0.5 and the
        // source still counts as playing.
        Assert.InRange(audio.volume, 0.3f, 0.5f);
        Assert.True(source.IsPlaying);
        EngineHost.Run(0.3f, 0.1f);

        Assert.False(source.IsPlaying);
        Assert.False(audio.isPlaying);
    }

    [Fact]
    public void AnEntryWithoutClipsPlaysTheDefaultSoundAndNegativeRepeatsNeverStop()
    {
        var channel = SoundScene("fx")[0];
        Manager.DefaultSound = Two;
        var source = Source("fx", "none", -1);
        source.Play();
        // Even after 5 s the looping default sound is still playing.
        EngineHost.Run(5f, 0.1f);
        Assert.True(source.IsPlaying);
        Assert.Same(Two, Playing(channel).clip);
    }

    [Fact]
    public void ChannelsShareDuplicatesOrKeepOneSound()
    {
        var channels = SoundScene("fx", "voice");
        var first = Start("fx", "one");
        // Without duplication a second start of the same sound on a channel returns the same uid;
        // with it allowed, a new uid and a second playing source.
        Assert.True(first == Start("fx", "one"));
        channels[0].AllowSoundsDuplication = true;
        Assert.True(first != Start("fx", "one"));
        EngineHost.Step(0.1f);
        Assert.Equal(2, channels[0].GetComponents<AudioSource>().Count(s => s.isPlaying));

        // A single-sound channel with no fade stops the earlier "one" once "both" starts.
        channels[1].IsSingleSound = true;
        channels[1].FadeTime = 0;
        var voice = Start("voice", "one");
        Start("voice", "both");
        EngineHost.Step(0.1f);
        Assert.False(channels[1].GetInfo(voice).IsPlayed);
        // Starting "both" again returns a uid whose info names that entry.
        Assert.Equal("both", Sounds.GetSoundInfo.Call(Start("voice", "both")).EntryName);
    }

    [Fact]
    public void ClipsFollowTheSequenceMode()
    {
        var channel = SoundScene("fx")[0];
        var both = Sounds.GetSoundEntry.Call("both");
        both.SequenceMode = Sounds.SoundEntry.SequenceModeType.Sequentially;
        Start("fx", "both", 3);
        var clips = new List<AudioClip>();
        // Sampling each second halfway through shows the sequential order wrapping: One, Two, One.
        for (int i = 0; i < 3; ++i)
        {
            EngineHost.Run(0.5f, 0.1f);
            clips.Add(Playing(channel).clip);
            EngineHost.Run(0.5f, 0.1f);
        }
        Assert.Equal(new[] { One, Two, One }, clips);

        var random = new Sounds.SoundEntry { Clips = new List<AudioClip> { One, Two } };
        // A new entry not set to Sequentially, asked ten times, only ever gives clips from its own
        // list.
        Assert.All(Enumerable.Range(0, 10), i => Assert.Contains(random.NextClip, random.Clips));
    }

    [Fact]
    public void LoudestChannelTurnsTheOthersDown()
    {
        var channels = SoundScene("music", "fx", "voice");
        // IgnoreLoudest keeps the voice channel at full volume while another channel is loudest.
        channels[2].IgnoreLoudest = true;
        var music = Start("music", "one", -1);

        Sounds.SetLoudestChannel.Call("fx");
        // Making fx loudest turns music down to 0.15, and its playing source follows; an empty
        // name returns every channel to 1; an unknown name throws.
        Assert.Equal(new[] { 0.15f, 1f, 1f }, channels.Select(c => c.Volume2));
        Assert.Equal(0.15f, Playing(channels[0]).volume, 3);
        Sounds.SetLoudestChannel.Call("");
        Assert.Equal(new[] { 1f, 1f, 1f }, channels.Select(c => c.Volume2));
        Assert.Throws<Exception>(() => Sounds.SetLoudestChannel.Call("nowhere"));
    }

    [Fact]
    public void ManagerListsChannelsAndEntriesAndControlsPlayingSounds()
    {
        var channels = SoundScene("fx");
        channels[0].FadeTime = 0;
        var added = GEvents.FuncEvent<Sounds.AddChannel, SoundChannel2>.Call(new Sounds.AddChannel { ChannelName = "extra" });
        // Adding a channel name that already exists returns null and logs a warning; the first
        // channel added stays registered.
        Assert.Null(GEvents.FuncEvent<Sounds.AddChannel, SoundChannel2>.Call(new Sounds.AddChannel { ChannelName = "extra" }));
        AssertLogged("Sound channel 'extra' already exists");
        Assert.Same(added, Sounds.GetChannel.Call("extra"));
        Assert.Equal(2, GEvents.FuncEvent<Sounds.GetAllChannels, SoundChannel2[]>.Call(new Sounds.GetAllChannels()).Length);
        // Entries are listed in registry order.
        Assert.Equal(new[] { "one", "both", "none" }, GEvents.FuncEvent<Sounds.GetAllSoundEntries, Sounds.SoundEntry[]>.Call(new Sounds.GetAllSoundEntries()).Select(e => e.Name));

        var uid = Start("fx", "one", -1);
        var control = Sounds.GetSoundParametersControl.Call(uid);
        // Changes through the parameters control reach the playing AudioSource straight away.
        control.Volume = 0.5f;
        control.Pitch = 2f;
        Assert.Equal(0.5f, Playing(channels[0]).volume);
        Assert.Equal(2f, control.Pitch);
        Assert.Equal(2f, Playing(channels[0]).pitch);
        Assert.Equal("Sound (one): played = True", Sounds.GetSoundInfo.Call(uid).ToString());

        // With FadeTime 0, StopChannel silences the channel within one step.
        Sounds.StopChannel.Call("fx");
        EngineHost.Step(0.1f);
        Assert.False(control.IsPlaying);
        Assert.Null(Playing(channels[0]));
    }

    [Fact]
    public void StartsThatCannotPlayWarnAndStartNothing()
    {
        var channel = SoundScene("fx")[0];
        // Each unplayable start (unknown or empty channel, zero repeats, unknown sound) returns an
        // empty uid and logs its own warning.
        Assert.True(Start("nowhere", "one").IsEmpty);
        AssertLogged("Named sound channel 'nowhere' isn't found.");
        Assert.True(Start("", "one").IsEmpty);
        AssertLogged("channel isn't specified");
        Assert.True(Start("fx", "one", 0).IsEmpty);
        AssertLogged("repeats is 0");
        Assert.True(Start("fx", "unknown").IsEmpty);
        AssertLogged("Sound session not started on 'fx' for 'unknown'");
        Assert.Null(Playing(channel));
        var source = Source("nowhere", "one");
        int stopped = 0;
        source.Play(() => ++stopped);
        Assert.False(source.IsPlaying);
        // A source whose start fails calls its stop callback at once, exactly once, and is not
        // playing.
        Assert.Equal(1, stopped);
        var action = PlayAction("nowhere", "one");
        action.DoAction(null);
        action.DoAction(null);
        // Two failed plays by one action do not raise the multiple-sounds warning.
        Assert.DoesNotContain(Logs, l => l.Contains("multiple sounds"));
        Assert.False(Sounds.SoundUid.Empty == null);
        // A StopSound request with default fields does not throw.
        Sounds.StopSound.Call(new Sounds.StopSound());

        EngineHost.Clear();
        // Once the scene is cleared, calling StartSound throws InvalidOperationException whose
        // message names the event type.
        var e = Assert.Throws<InvalidOperationException>(() => Start("fx", "one"));
        Assert.Contains("Sounds.StartSound", e.Message);
    }

    static ActionPlaySound2 PlayAction(string channel, string sound)
    {
        var action = Make<ActionPlaySound2>();
        action.Channel = channel;
        action.Sound = sound;
        return action;
    }

    [Fact]
    public void PlaySound2PlaysOnceAtATimeAndRaisesOnSoundStoped()
    {
        var channel = SoundScene("fx")[0];
        channel.AllowSoundsDuplication = true;
        var action = PlayAction("fx", "one");
        action.Repeats = 2;
        var stopped = Attach(action.OnSoundStoped);

        action.DoAction(null);
        action.DoAction(null);
        // By default an action plays one sound at a time: its second DoAction is refused with a
        // warning even though the channel allows duplicates.
        AssertLogged("multiple sounds is not allowed");
        Assert.Single(channel.GetComponents<AudioSource>(), s => s.isPlaying);
        EngineHost.Run(2.1f, 0.1f);
        // After the 2 s of two repeats, OnSoundStoped fires once with the action's own object as
        // target.
        Assert.Equal(new[] { action.gameObject }, stopped.Targets);

        action.AllowMultiple = true;
        action.DoAction(null);
        action.DoAction(null);
        EngineHost.Step(0.1f);
        Assert.Equal(2, channel.GetComponents<AudioSource>().Count(s => s.isPlaying));
        channel.FadeTime = 0;
        // Disabling the action, with FadeTime 0, stops its sounds by the next step.
        action.enabled = false;
        EngineHost.Step(0.1f);
        Assert.Null(Playing(channel));
    }

    [Fact]
    public void PlaySound2WithoutChannelOrSoundWarns()
    {
        var channel = SoundScene("fx")[0];
        PlayAction("", "one").DoAction(null);
        AssertLogged("'Channel' isn't specified");
        PlayAction("fx", "").DoAction(null);
        AssertLogged("'Sound' isn't specified");
        // Neither action creates an AudioSource on the channel.
        Assert.Empty(channel.GetComponents<AudioSource>());
    }

    [Fact]
    public void StopSound2StopsTheTargetsNamedSoundsOrAll()
    {
        var channel = SoundScene("fx")[0];
        channel.FadeTime = 0;
        var host = Inactive("host", typeof(ActionPlaySound2), typeof(ActionPlaySound2));
        host.SetActive(true);
        var plays = host.GetComponents<ActionPlaySound2>();
        plays[0].Channel = plays[1].Channel = "fx";
        plays[0].Sound = "one";
        plays[1].Sound = "both";
        Array.ForEach(plays, p => { p.Repeats = -1; p.DoAction(null); });
        var stop = Make<ActionStopSound2>();

        stop.Sound = "both";
        // Stopping "both" on the host ends only that sound; with StopAll, every sound the host
        // started stops.
        stop.DoAction(host);
        EngineHost.Step(0.1f);
        Assert.Same(One, Playing(channel).clip);
        stop.StopAll = true;
        stop.DoAction(host);
        EngineHost.Step(0.1f);
        Assert.Null(Playing(channel));
    }

    [Fact]
    public void StopSoundFadesTheTargetsAudioSourceOrAsksTheTarget()
    {
        var target = Inactive("target", typeof(AudioSource));
        target.audio.clip = One;
        target.audio.loop = true;
        target.audio.volume = 0.8f;
        target.SetActive(true);
        var stop = Make<ActionStopSound>();
        stop.FadeTime = 0.4f;

        stop.DoAction(target);
        EngineHost.Run(0.2f, 0.1f);
        // A 0.4 s fade from 0.8 is at half volume, 0.4, after 0.2 s.
        Assert.Equal(0.4f, target.audio.volume, 3);
        EngineHost.Run(0.3f, 0.1f);
        Assert.False(target.audio.isPlaying);
        // Once faded out, the source stops and its volume is put back to 0.8.
        Assert.Equal(0.8f, target.audio.volume);

        var other = Make("other", typeof(Receiver));
        stop.AudioClip = One;
        // A target without an AudioSource is sent AttemptToStopSound with the clip, which the
        // Receiver records.
        stop.DoAction(other);
        Assert.Equal(new object[] { One }, other.GetComponent<Receiver>().Got);
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// the engine stand-in is global state: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh scene for each test: the engine stand-in is cleared and its logs collected ("Warning: text").</summary>
public abstract class SceneTest : IDisposable
{
    /// <summary>
    /// Each entry reads "type: message", and AssertLogged matches on any part of it.
    /// </summary>
    protected readonly List<string> Logs = new List<string>();

    protected SceneTest()
    {
        EngineHost.Clear();
        // The callback is registered after Clear, so this test's logs are collected.
        Application.RegisterLogCallback((message, stack, type) => Logs.Add(type + ": " + message));
    }

    /// <summary>
    /// Clearing here keeps this test's objects out of the next test.
    /// </summary>
    public void Dispose() { EngineHost.Clear(); }

    /// <summary>An inactive object: its components are added, then it is activated, as a scene load does.</summary>
    protected static GameObject Inactive(string name, params Type[] components)
    {
        var go = new GameObject(name);
        // The object is deactivated before its components are added, so their start-up code runs
        // only on activation, after the caller has set their fields.
        go.SetActive(false);
        foreach (var t in components)
        {
            go.AddComponent(t);
        }
        return go;
    }

    protected static GameObject Make(string name, params Type[] components)
    {
        var go = Inactive(name, components);
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// The object takes the type's name.
    /// </summary>
    protected static T Make<T>() where T : Component { return Make(typeof(T).Name, typeof(T)).GetComponent<T>(); }

    /// <summary>A Probe action on its own object, attached to the point.</summary>
    protected static Probe Attach(EventPoint point)
    {
        // Each probe sits on its own object, so its target list is its own.
        var probe = Make("probe", typeof(Probe)).GetComponent<Probe>();
        point.AttachedActions.Add(probe);
        return probe;
    }

    protected void AssertLogged(string text) { Assert.Contains(Logs, l => l.Contains(text)); }
}

/// <summary>An action that records the targets it is done on.</summary>
public class Probe : ActionBase
{
    public List<GameObject> Targets = new List<GameObject>();

    public int Count { get { return Targets.Count; } }

    /// <summary>
    /// The target is null when the action is done with null.
    /// </summary>
    protected override void DoActionImpl(GameObject target) { Targets.Add(target); }
}

/// <summary>Records the values of the messages it gets.</summary>
public class Receiver : MonoBehaviour
{
    public List<object> Got = new List<object>();

    /// <summary>
    /// These handlers are found by their message names, so they must keep those names.
    /// </summary>
    void Message(object value) { Got.Add(value); }
    void AttemptToStopSound(object clip) { Got.Add(clip); }
    [GEvents.EventHandler] void Started(Sounds.SoundStarted e) { Got.Add(e.SoundUid); }
}

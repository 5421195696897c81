// Stand-in for the iTween asset-store plug-in: Hashtable-driven tweens of position, scale, rotation
// and a float, as the game's scripts call them. A tween is an iTween component on the tweened object,
// advanced in its Update by Time.deltaTime (from the frame after it is made); paths are straight segments.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// iTween also offers easeInExpo, easeInOutExpo and the quart, quint, circ, back, bounce,
    /// elastic and spring families, which this enum lacks.
    /// </summary>
    public enum EaseType
    {
        linear,
        easeInQuad,
        easeOutQuad,
        easeInOutQuad,
        easeInSine,
        easeOutSine,
        easeInOutSine,
        easeInCubic,
        easeOutCubic,
        easeInOutCubic,
        easeOutExpo,
    }

    public enum LoopType
    {
        none,
        loop,
        pingPong,
    }

    enum Kind
    {
        Move,
        Scale,
        Rotate,
        Value,
    }

    Kind m_kind;
    Hashtable m_args;
    Vector3[] m_points;
    bool m_local;
    float m_time;
    float m_elapsed;
    EaseType m_ease;
    LoopType m_loop;
    bool m_stopped;

    /// <summary>Moves to "position" (a Vector3 or a Transform) or along "path" (Vector3[] or Transform[]).</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        var h = Keys(args);
        bool local = true.Equals(h["islocal"]);
        Vector3[] points;
        if (h["path"] != null)
        {
            var transforms = h["path"] as Transform[];
            points = transforms != null ? Array.ConvertAll(transforms, t => t.position) : (Vector3[])((Vector3[])h["path"]).Clone();
        }
        else
        {
            var from = local ? target.transform.localPosition : target.transform.position;
            var to = h["position"] as Transform;
            // Only "position" gives the goal here; iTween also reads separate "x", "y" and "z"
            // values, which are ignored here.
            points = new[] { from, (object)to != null ? to.position : (Vector3)h["position"] };
        }
        Launch(target, h, Kind.Move, points, local);
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        var h = Keys(args);
        // Takes "scale" only as a Vector3; iTween also accepts a Transform there, as well as
        // separate "x", "y" and "z" values.
        Launch(target, h, Kind.Scale, new[] { target.transform.localScale, (Vector3)h["scale"] }, true);
    }

    /// <summary>Adds "amount" (whole turns about each axis) to the local Euler angles.</summary>
    public static void RotateBy(GameObject target, Hashtable args)
    {
        var h = Keys(args);
        var from = target.transform.localEulerAngles;
        Launch(target, h, Kind.Rotate, new[] { from, from + (Vector3)h["amount"] * 360f }, true);
    }

    /// <summary>Sends the float going "from" "to" to "onupdate" each frame.</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        var h = Keys(args);
        var points = new[] { new Vector3(Number(h, "from", 0f), 0, 0), new Vector3(Number(h, "to", 0f), 0, 0) };
        Launch(target, h, Kind.Value, points, true);
    }

    /// <summary>Stops every tween on the object (not its children).</summary>
    public static void Stop(GameObject target)
    {
        if (target == null)
        {
            return;
        }
        foreach (var t in target.GetComponents<iTween>())
        {
            t.Kill();
        }
    }

    public static void Pause(GameObject target) { SetRunning(target, false); }
    public static void Resume(GameObject target) { SetRunning(target, true); }

    /// <summary>Draws nothing here.</summary>
    public static void DrawPathGizmos(Transform[] path, Color color) { }

    static void SetRunning(GameObject target, bool running)
    {
        if (target == null)
        {
            return;
        }
        foreach (var t in target.GetComponents<iTween>())
        {
            if (!t.m_stopped)
            {
                t.enabled = running;
            }
        }
    }

    static Hashtable Keys(Hashtable args) { return new Hashtable(args, StringComparer.OrdinalIgnoreCase); }

    static float Number(Hashtable h, string key, float fallback) { return h[key] != null ? Convert.ToSingle(h[key]) : fallback; }

    static float Length(Vector3[] points)
    {
        float length = 0;
        for (int i = 1; i < points.Length; ++i)
        {
            length += Vector3.Distance(points[i - 1], points[i]);
        }
        return length;
    }

    static void Launch(GameObject target, Hashtable h, Kind kind, Vector3[] points, bool local)
    {
        foreach (var old in target.GetComponents<iTween>())
        {
            if (old.m_kind == kind)
            {
                old.Kill();
            }
        }
        var t = target.AddComponent<iTween>();
        t.m_kind = kind;
        t.m_args = h;
        t.m_points = points;
        t.m_local = local;
        // No "delay" key is read, so the tween starts at once, where iTween would first wait that
        // many seconds.
        t.m_time = h["speed"] != null ? Length(points) / Number(h, "speed", 1f) : Number(h, "time", 1f);
        // Only enum values are taken here. iTween also accepts the ease and loop names as strings,
        // which here fall back to easeOutExpo and no loop.
        t.m_ease = h["easetype"] is EaseType ? (EaseType)h["easetype"] : EaseType.easeOutExpo;
        t.m_loop = h["looptype"] is LoopType ? (LoopType)h["looptype"] : LoopType.none;
    }

    void Kill()
    {
        if (!m_stopped)
        {
            m_stopped = true;
            enabled = false;
            Destroy(this);
        }
    }

    void Update()
    {
        if (m_stopped || m_points == null)
        {
            return;
        }
        m_elapsed += Time.deltaTime;
        bool done = m_loop == LoopType.none && m_elapsed >= m_time;
        Vector3 value = done ? m_points[m_points.Length - 1] : At(Ease(m_ease, Phase()));
        Apply(value);
        Send("onupdate", m_kind == Kind.Value ? value.x : m_args["onupdateparams"]);
        if (done && !m_stopped)
        {
            Kill();
            Send("oncomplete", m_args["oncompleteparams"]);
        }
    }

    /// <summary>The time's fraction, 0 to 1: looping starts again, ping-pong comes back.</summary>
    float Phase()
    {
        if (m_time <= 0)
        {
            return 1;
        }
        if (m_loop != LoopType.none)
        {
            m_elapsed %= m_loop == LoopType.loop ? m_time : 2 * m_time;
        }
        float t = m_elapsed / m_time;
        return t > 1 ? 2 - t : t;
    }

    /// <summary>The point at that fraction of the way along the points.</summary>
    Vector3 At(float fraction)
    {
        float left = fraction * Length(m_points);
        for (int i = 1; i < m_points.Length; ++i)
        {
            Vector3 a = m_points[i - 1], b = m_points[i];
            float segment = Vector3.Distance(a, b);
            if (left <= segment || i == m_points.Length - 1)
            {
                return segment > 0 ? a + (b - a) * (left / segment) : b;
            }
            left -= segment;
        }
        return m_points[0];
    }

    void Apply(Vector3 value)
    {
        switch (m_kind)
        {
            case Kind.Move:
                if (m_local)
                {
                    transform.localPosition = value;
                }
                else
                {
                    transform.position = value;
                }
                break;
            case Kind.Scale:
                transform.localScale = value;
                break;
            case Kind.Rotate:
                transform.localEulerAngles = value;
                break;
        }
    }

    void Send(string callback, object value)
    {
        var method = m_args[callback] as string;
        var target = m_args.ContainsKey(callback + "target") ? m_args[callback + "target"] as GameObject : gameObject;
        if (method != null && target != null)
        {
            target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
        }
    }

    static float Ease(EaseType ease, float t)
    {
        const float half = MathF.PI / 2;
        switch (ease)
        {
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return t * (2 - t);
            case EaseType.easeInOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
            case EaseType.easeInSine: return 1 - MathF.Cos(t * half);
            case EaseType.easeOutSine: return MathF.Sin(t * half);
            case EaseType.easeInOutSine: return (1 - MathF.Cos(t * MathF.PI)) / 2;
            case EaseType.easeInCubic: return t * t * t;
            case EaseType.easeOutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
            case EaseType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - 4 * (1 - t) * (1 - t) * (1 - t);
            case EaseType.easeOutExpo: return t >= 1 ? 1 : 1 - MathF.Pow(2, -10 * t);
            default: return t;
        }
    }
}

// Stand-in for LeanTween (asset-store package): LeanTween.move/value/cancel/isTweening, LTDescr, LeanTweenType and
// LTBezierPath. Tweens advance once a frame by Time.deltaTime through the hidden plugin driver and call their
// completion when done.
using System;
using System.Collections.Generic;
using UnityEngine;
using PluginStandIns;

/// <summary>
/// Only these six of LeanTween's ease types exist here.
/// </summary>
public enum LeanTweenType
{
    notUsed, linear, easeInOutQuad, easeOutCubic, easeInOutCubic, easeOutSine
}

/// <summary>
/// Only setEase, setDelay and setOnComplete are offered here, whereas LeanTween's LTDescr has many
/// more setters, such as setLoopPingPong.
/// </summary>
public class LTDescr
{
    internal enum Kind { Move, MoveBezier, ValueColor, ValueVector3 }

    internal readonly GameObject obj;
    internal readonly Kind kind;
    internal readonly float time;
    internal float delay, passed;
    internal bool started;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Vector3 fromV, toV;
    internal Color fromC, toC;
    internal LTBezierPath path;
    internal Action<Vector3> onVector3;
    internal Action<Color> onColor;
    internal Action onComplete;

    internal LTDescr(GameObject obj, Kind kind, float time)
    {
        this.obj = obj; this.kind = kind; this.time = time;
    }

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }

    // Advances by dt; true when finished.
    internal bool Step(float dt)
    {
        passed += dt;
        if (passed < delay) return false;
        if (!started)
        {
            started = true;
            if (kind == Kind.Move) fromV = obj.transform.position;
        }
        float ratio = time <= 0f ? 1f : Math.Min(1f, (passed - delay) / time);
        float e = LeanTween.Ease(ease, ratio);
        switch (kind)
        {
            case Kind.Move: obj.transform.position = fromV + (toV - fromV) * e; break;
            case Kind.MoveBezier: obj.transform.position = path.point(e); break;
            case Kind.ValueVector3: onVector3(fromV + (toV - fromV) * e); break;
            case Kind.ValueColor:
                onColor(new Color(fromC.r + (toC.r - fromC.r) * e, fromC.g + (toC.g - fromC.g) * e,
                    fromC.b + (toC.b - fromC.b) * e, fromC.a + (toC.a - fromC.a) * e));
                break;
        }
        return ratio >= 1f;
    }
}

public static class LeanTween
{
    /// <summary>
    /// Tweens are kept in this list with no upper bound, whereas LeanTween itself works from a
    /// fixed pool of tweens whose size LeanTween.init sets.
    /// </summary>
    static readonly List<LTDescr> _tweens = new List<LTDescr>();
    static bool _hooked;

    static LTDescr Add(LTDescr d)
    {
        if (d.obj == null) throw new ArgumentNullException("gameObject");
        PluginDriver.Ensure();
        if (!_hooked) { _hooked = true; PluginDriver.Tick += Update; }
        _tweens.Add(d);
        return d;
    }

    // Moves the object's world position to 'to' in 'time' seconds.
    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        return Add(new LTDescr(gameObject, LTDescr.Kind.Move, time) { toV = to });
    }

    // Moves the object's world position along the bezier path in 'time' seconds.
    public static LTDescr move(GameObject gameObject, LTBezierPath path, float time)
    {
        if (path == null) throw new ArgumentNullException(nameof(path));
        return Add(new LTDescr(gameObject, LTDescr.Kind.MoveBezier, time) { path = path });
    }

    public static LTDescr value(GameObject gameObject, Action<Color> callOnUpdate, Color from, Color to, float time)
    {
        return Add(new LTDescr(gameObject, LTDescr.Kind.ValueColor, time) { onColor = callOnUpdate, fromC = from, toC = to });
    }

    public static LTDescr value(GameObject gameObject, Action<Vector3> callOnUpdate, Vector3 from, Vector3 to, float time)
    {
        return Add(new LTDescr(gameObject, LTDescr.Kind.ValueVector3, time) { onVector3 = callOnUpdate, fromV = from, toV = to });
    }

    // Stops every tween on the object; with callOnComplete their completions run.
    public static void cancel(GameObject gameObject) { cancel(gameObject, false); }

    public static void cancel(GameObject gameObject, bool callOnComplete)
    {
        List<LTDescr> removed = new List<LTDescr>();
        for (int i = _tweens.Count - 1; i >= 0; i--)
        {
            if (!ReferenceEquals(_tweens[i].obj, gameObject)) continue;
            removed.Insert(0, _tweens[i]);
            _tweens.RemoveAt(i);
        }
        if (callOnComplete)
            foreach (LTDescr d in removed) Complete(d);
    }

    public static bool isTweening(GameObject gameObject)
    {
        foreach (LTDescr d in _tweens)
            if (ReferenceEquals(d.obj, gameObject) && d.obj) return true;
        return false;
    }

    static void Update(float dt)
    {
        LTDescr[] snapshot = _tweens.ToArray();
        foreach (LTDescr d in snapshot)
        {
            if (!_tweens.Contains(d)) continue; // cancelled by an earlier callback this frame
            if (!d.obj) { _tweens.Remove(d); continue; }
            bool done;
            try { done = d.Step(dt); }
            catch (Exception e) { Debug.LogException(e); done = true; d.onComplete = null; }
            if (!done) continue;
            _tweens.Remove(d);
            Complete(d);
        }
    }

    static void Complete(LTDescr d)
    {
        if (d.onComplete == null) return;
        try { d.onComplete(); }
        catch (Exception e) { Debug.LogException(e); }
    }

    internal static float Ease(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.easeInOutQuad:
                return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case LeanTweenType.easeOutCubic:
                { float u = 1f - t; return 1f - u * u * u; }
            case LeanTweenType.easeInOutCubic:
                { if (t < 0.5f) return 4f * t * t * t; float u = 1f - t; return 1f - 4f * u * u * u; }
            case LeanTweenType.easeOutSine:
                return (float)Math.Sin(t * Math.PI / 2.0);
            default:
                return t;
        }
    }
}

// One or more cubic bezier curves, four points each, in the order start, end control, start control, end.
// point(ratio) moves at an even speed along the whole path (by arc length).
public class LTBezierPath
{
    const int Samples = 32;
    readonly Vector3[] _pts;
    readonly float[] _cumulative; // length from the start to each sample
    public float length { get; private set; }

    public LTBezierPath(Vector3[] pts)
    {
        if (pts == null || pts.Length < 4 || pts.Length % 4 != 0)
            throw new ArgumentException("LTBezierPath needs points in groups of four");
        _pts = (Vector3[])pts.Clone();
        int curves = _pts.Length / 4;
        _cumulative = new float[curves * Samples + 1];
        Vector3 prev = Evaluate(0, 0f);
        for (int c = 0, k = 1; c < curves; c++)
            for (int s = 1; s <= Samples; s++, k++)
            {
                Vector3 p = Evaluate(c, s / (float)Samples);
                _cumulative[k] = _cumulative[k - 1] + (p - prev).magnitude;
                prev = p;
            }
        length = _cumulative[_cumulative.Length - 1];
    }

    Vector3 Evaluate(int curve, float t)
    {
        Vector3 a = _pts[curve * 4], endControl = _pts[curve * 4 + 1], startControl = _pts[curve * 4 + 2], d = _pts[curve * 4 + 3];
        float u = 1f - t;
        return a * (u * u * u) + startControl * (3f * u * u * t) + endControl * (3f * u * t * t) + d * (t * t * t);
    }

    // The position at 'ratio' (0..1) of the path's length.
    public Vector3 point(float ratio)
    {
        if (ratio <= 0f) return _pts[0];
        if (ratio >= 1f || length <= 0f) return _pts[_pts.Length - 1];
        float target = ratio * length;
        int k = Array.BinarySearch(_cumulative, target);
        if (k < 0) k = ~k;
        if (k == 0) return _pts[0];
        float segStart = _cumulative[k - 1], segLen = _cumulative[k] - segStart;
        float f = segLen > 0f ? (target - segStart) / segLen : 0f;
        int curve = (k - 1) / Samples;
        float t = ((k - 1) % Samples + f) / Samples;
        return Evaluate(curve, t);
    }
}

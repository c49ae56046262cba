// Stand-in for the LeanTween tweening library: LeanTween, LTDescr, LTSpline and LeanTweenType with
// the members src calls, in the global namespace where most callers find them (the namespace
// LeanTweenDLL exists for the files that also import it). Tweens really run: a driver object's
// Update advances them by Time.deltaTime, eases them, moves/scales/rotates/colours the target or
// hands the value to onUpdate, and calls onComplete at the end. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LeanTweenDLL { }

public enum LeanTweenType
{
    linear, easeOutQuad, easeOutCubic, easeOutSine, easeOutCirc, easeInOutCirc, easeOutExpo, easeInOutExpo,
    easeInBack, easeOutBack, easeInOutBack, easeOutBounce, easeInOutBounce, pingPong
}

public static class LeanTween
{
    internal static readonly List<LTDescr> tweens = new List<LTDescr>();
    static LeanTweenDriver driver;

    public static LTDescr value(GameObject target, float from, float to, float time)
    {
        return Add(new LTDescr(target, LTDescr.Kind.Value, new Vector3(from, 0f, 0f), new Vector3(to, 0f, 0f), time));
    }

    public static LTDescr value(GameObject target, Action<float> onUpdate, float from, float to, float time)
    {
        return value(target, from, to, time).setOnUpdate(onUpdate);
    }

    /// <summary>onUpdate gets the eased value and the linear ratio (0 to 1).</summary>
    public static LTDescr value(GameObject target, Action<float, float> onUpdate, float from, float to, float time)
    {
        LTDescr tween = value(target, from, to, time);
        tween.onUpdateRatio = onUpdate;
        return tween;
    }

    public static LTDescr move(GameObject target, Vector3 to, float time)
    {
        return Add(new LTDescr(target, LTDescr.Kind.Move, Vector3.zero, to, time));
    }

    public static LTDescr move(GameObject target, LTSpline path, float time)
    {
        LTDescr tween = Add(new LTDescr(target, LTDescr.Kind.MoveSpline, Vector3.zero, Vector3.zero, time));
        tween.spline = path;
        return tween;
    }

    public static LTDescr moveLocal(GameObject target, Vector3 to, float time)
    {
        return Add(new LTDescr(target, LTDescr.Kind.MoveLocal, Vector3.zero, to, time));
    }

    public static LTDescr scale(GameObject target, Vector3 to, float time)
    {
        return Add(new LTDescr(target, LTDescr.Kind.Scale, Vector3.zero, to, time));
    }

    public static LTDescr rotate(GameObject target, Vector3 toEulerAngles, float time)
    {
        return Add(new LTDescr(target, LTDescr.Kind.Rotate, Vector3.zero, toEulerAngles, time));
    }

    public static LTDescr rotateLocal(GameObject target, Vector3 toEulerAngles, float time)
    {
        return Add(new LTDescr(target, LTDescr.Kind.RotateLocal, Vector3.zero, toEulerAngles, time));
    }

    /// <summary>Fades the alpha of the target's renderer colour, if it has a renderer.</summary>
    public static LTDescr alpha(GameObject target, float to, float time)
    {
        return Add(new LTDescr(target, LTDescr.Kind.Alpha, Vector3.zero, new Vector3(to, 0f, 0f), time));
    }

    /// <summary>Changes the target's renderer colour, if it has a renderer.</summary>
    public static LTDescr color(GameObject target, Color to, float time)
    {
        LTDescr tween = Add(new LTDescr(target, LTDescr.Kind.Color, Vector3.zero, Vector3.zero, time));
        tween.toColor = to;
        return tween;
    }

    /// <summary>Stops every tween of the object without calling its onComplete.</summary>
    public static void cancel(GameObject target)
    {
        foreach (LTDescr tween in tweens)
            if (tween.target == target) tween.done = true;
    }

    /// <summary>Stops the tween with that id, if it belongs to the object, without calling its onComplete.</summary>
    public static void cancel(GameObject target, int id)
    {
        foreach (LTDescr tween in tweens)
            if (tween.target == target && tween.id == id) tween.done = true;
    }

    static LTDescr Add(LTDescr tween)
    {
        if (driver == null)
        {
            var go = new GameObject("LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(go);
            driver = go.AddComponent<LeanTweenDriver>();
        }
        tweens.Add(tween);
        return tween;
    }
}

/// <summary>Runs the tweens once a frame.</summary>
internal sealed class LeanTweenDriver : MonoBehaviour
{
    void Update()
    {
        float dt = Time.deltaTime;
        foreach (LTDescr tween in LeanTween.tweens.ToArray())
        {
            if (tween.done) continue;
            if (tween.target == null) tween.done = true;
            else tween.Step(dt);
        }
        LeanTween.tweens.RemoveAll(tween => tween.done);
    }
}

/// <summary>One tween; the set* methods return it for chaining.</summary>
public class LTDescr
{
    internal enum Kind { Value, Move, MoveLocal, MoveSpline, Scale, Rotate, RotateLocal, Alpha, Color }

    static int lastId;

    internal readonly GameObject target;
    /// <summary>Tells this tween from the others, for cancel.</summary>
    public int id { get; } = ++lastId;
    readonly Kind kind;
    Vector3 from, to;
    Color fromColor;
    internal Color toColor;
    internal LTSpline spline;
    readonly float time;
    float delay, passed;
    LeanTweenType ease = LeanTweenType.linear;
    AnimationCurve curve;
    int loops;
    bool pingPong, reversed, started, paused;
    internal bool done;
    Action<float> onUpdate;
    internal Action<float, float> onUpdateRatio;
    Action<float, object> onUpdateObject;
    object onUpdateParam, onCompleteParam;
    Action onComplete, onStart;
    Action<object> onCompleteObject;

    internal LTDescr(GameObject target, Kind kind, Vector3 from, Vector3 to, float time)
    {
        this.target = target;
        this.kind = kind;
        this.from = from;
        this.to = to;
        this.time = time;
    }

    public LTDescr setEase(LeanTweenType ease) { this.ease = ease; curve = null; return this; }
    public LTDescr setEase(AnimationCurve curve) { this.curve = curve; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setOnStart(Action onStart) { this.onStart = onStart; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }

    public LTDescr setOnUpdate(Action<float, object> onUpdate, object param)
    {
        onUpdateObject = onUpdate;
        onUpdateParam = param;
        return this;
    }

    public LTDescr setOnUpdateParam(object param) { onUpdateParam = param; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setOnComplete(Action<object> onComplete) { onCompleteObject = onComplete; return this; }
    public LTDescr setOnCompleteParam(object param) { onCompleteParam = param; return this; }

    /// <summary>Goes back and forth without end.</summary>
    public LTDescr setLoopPingPong() { pingPong = true; loops = -1; return this; }

    public LTDescr setLoopType(LeanTweenType loopType)
    {
        pingPong = loopType == LeanTweenType.pingPong;
        if (pingPong && loops == 0) loops = -1;
        return this;
    }

    /// <summary>Runs the tween that many times in all; -1 for without end.</summary>
    public LTDescr setRepeat(int repeat) { loops = repeat; return this; }

    public LTDescr pause() { paused = true; return this; }

    internal void Step(float dt)
    {
        if (paused) return;
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f) return;
            dt = -delay;
        }
        if (!started)
        {
            started = true;
            if (onStart != null) onStart();
            if (done || target == null) return;
            Begin();
        }
        passed += dt;
        float t = time > 0f ? Mathf.Clamp01(passed / time) : 1f;
        Apply(reversed ? 1f - t : t);
        if (t < 1f || done) return;
        if (loops == -1 || loops > 1)
        {
            if (loops > 1) loops--;
            passed = time > 0f ? passed - time : 0f;
            if (pingPong) reversed = !reversed;
            return;
        }
        done = true;
        if (onComplete != null) onComplete();
        if (onCompleteObject != null) onCompleteObject(onCompleteParam);
    }

    /// <summary>Takes the starting state from the target when the tween starts (after its delay).</summary>
    void Begin()
    {
        Transform tr = target.transform;
        if (kind == Kind.Move) from = tr.position;
        else if (kind == Kind.MoveLocal) from = tr.localPosition;
        else if (kind == Kind.Scale) from = tr.localScale;
        else if (kind == Kind.Rotate) from = tr.eulerAngles;
        else if (kind == Kind.RotateLocal) from = tr.localEulerAngles;
        else if (kind == Kind.Alpha || kind == Kind.Color)
        {
            Renderer renderer = target.GetComponent<Renderer>();
            fromColor = renderer != null ? renderer.material.color : Color.white;
            if (kind == Kind.Alpha) { toColor = fromColor; toColor.a = to.x; }
        }
    }

    void Apply(float t)
    {
        float e = curve != null ? curve.Evaluate(t) : Ease(ease, t);
        Transform tr = target.transform;
        Vector3 v = from + (to - from) * e;
        switch (kind)
        {
            case Kind.Value:
                if (onUpdate != null) onUpdate(v.x);
                if (onUpdateRatio != null) onUpdateRatio(v.x, t);
                if (onUpdateObject != null) onUpdateObject(v.x, onUpdateParam);
                break;
            case Kind.Move: tr.position = v; break;
            case Kind.MoveLocal: tr.localPosition = v; break;
            case Kind.MoveSpline: tr.position = spline.Point(e); break;
            case Kind.Scale: tr.localScale = v; break;
            case Kind.Rotate: tr.eulerAngles = v; break;
            case Kind.RotateLocal: tr.localEulerAngles = v; break;
            default:
                Renderer renderer = target.GetComponent<Renderer>();
                if (renderer != null) renderer.material.color = fromColor + (toColor - fromColor) * e;
                break;
        }
    }

    static float Ease(LeanTweenType type, float t)
    {
        const float c1 = 1.70158f, c2 = c1 * 1.525f, c3 = c1 + 1f;
        float u = 1f - t;
        switch (type)
        {
            case LeanTweenType.easeOutQuad: return 1f - u * u;
            case LeanTweenType.easeOutCubic: return 1f - u * u * u;
            case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case LeanTweenType.easeOutCirc: return Mathf.Sqrt(1f - u * u);
            case LeanTweenType.easeInOutCirc:
                return t < 0.5f ? (1f - Mathf.Sqrt(1f - 4f * t * t)) / 2f : (Mathf.Sqrt(1f - 4f * u * u) + 1f) / 2f;
            case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case LeanTweenType.easeInOutExpo:
                if (t <= 0f || t >= 1f) return t;
                return t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, 10f - 20f * t)) / 2f;
            case LeanTweenType.easeInBack: return c3 * t * t * t - c1 * t * t;
            case LeanTweenType.easeOutBack: return 1f - c3 * u * u * u + c1 * u * u;
            case LeanTweenType.easeInOutBack:
                if (t < 0.5f) return 2f * t * t * ((c2 + 1f) * 2f * t - c2);
                return (4f * u * u * (c2 - (c2 + 1f) * 2f * u) + 2f) / 2f;
            case LeanTweenType.easeOutBounce: return Bounce(t);
            case LeanTweenType.easeInOutBounce: return t < 0.5f ? (1f - Bounce(1f - 2f * t)) / 2f : (1f + Bounce(2f * t - 1f)) / 2f;
            default: return t;
        }
    }

    static float Bounce(float t)
    {
        const float n = 7.5625f, d = 2.75f;
        if (t < 1f / d) return n * t * t;
        if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
        if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
        t -= 2.625f / d;
        return n * t * t + 0.984375f;
    }
}

/// <summary>A smooth path through the given points.</summary>
public class LTSpline
{
    readonly Vector3[] points;

    public LTSpline(Vector3[] points) { this.points = points; }

    /// <summary>The point at the given fraction (0 to 1) along the path.</summary>
    internal Vector3 Point(float ratio)
    {
        // Every point is passed through here, the first and last included, where in LeanTween the
        // first and last points only steer the curve.
        if (points.Length == 1) return points[0];
        int sections = points.Length - 1;
        float at = Mathf.Clamp01(ratio) * sections;
        int i = Mathf.Min(Mathf.FloorToInt(at), sections - 1);
        float u = at - i;
        Vector3 p0 = points[Mathf.Max(i - 1, 0)], p1 = points[i], p2 = points[i + 1], p3 = points[Mathf.Min(i + 2, sections)];
        // Catmull-Rom segment from p1 to p2.
        return 0.5f * ((2f * p1) + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u)
            + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
    }
}

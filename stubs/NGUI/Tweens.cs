// Stand-in for NGUI (the UI library): the tweens (UITweener, TweenAlpha, TweenColor,
// TweenTransform). Written from the game's callers. A tween moves its value from `from` to `to`
// over its duration in the frame loop, then runs onFinished; a Once tween then disables itself.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public Style style = Style.Once;
    public float duration = 1f;
    public bool ignoreTimeScale = true;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float mFactor;
    float mDirection = 1f;

    void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        mFactor += duration > 0f ? mDirection * delta / duration : mDirection;
        if (style == Style.Loop && (mFactor > 1f || mFactor < 0f))
        {
            mFactor -= Mathf.Floor(mFactor);
        }
        else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
        {
            mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
            mDirection = -mDirection;
        }
        if (style == Style.Once && (mFactor > 1f || mFactor < 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
        else
        {
            Sample(mFactor, false);
        }
    }

    public void Sample(float factor, bool isFinished) { OnUpdate(Mathf.Clamp01(factor), isFinished); }

    protected abstract void OnUpdate(float factor, bool isFinished);

    public void Play(bool forward)
    {
        mDirection = forward ? 1f : -1f;
        enabled = true;
    }

    public void ResetToBeginning()
    {
        mFactor = mDirection < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    // Gets or adds the tween on go and starts it from the beginning; a zero duration ends at once.
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp.style = Style.Once;
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.mDirection = 1f;
        comp.enabled = true;
        return comp;
    }

    protected static void EndIfInstant(UITweener tw)
    {
        if (tw.duration > 0f) return;
        tw.Sample(1f, true);
        tw.enabled = false;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    // The alpha of the widget, else of the panel, on this object.
    public float value
    {
        get
        {
            UIWidget[] w = GetComponents<UIWidget>();
            if (w.Length > 0) return w[0].alpha;
            UIPanel[] p = GetComponents<UIPanel>();
            return p.Length > 0 ? p[0].alpha : 1f;
        }
        set
        {
            UIWidget[] w = GetComponents<UIWidget>();
            if (w.Length > 0) { w[0].alpha = value; return; }
            UIPanel[] p = GetComponents<UIPanel>();
            if (p.Length > 0) p[0].alpha = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        EndIfInstant(comp);
        return comp;
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        UIWidget[] w = GetComponents<UIWidget>();
        if (w.Length > 0) w[0].color = Color.Lerp(from, to, factor);
    }
}

public class TweenTransform : UITweener
{
    public Transform from;
    public Transform to;
    public List<EventDelegate> FDDNCBFHNFH = new List<EventDelegate>();

    protected override void OnUpdate(float factor, bool isFinished)
    {
        if (from == null || to == null) return;
        Transform t = transform;
        t.position = Vector3.Lerp(from.position, to.position, factor);
        t.rotation = Quaternion.Slerp(from.rotation, to.rotation, factor);
        t.localScale = Vector3.Lerp(from.localScale, to.localScale, factor);
    }
}

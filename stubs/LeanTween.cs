// Replacement of the LeanTween plug-in: own code, only the members the scripts call. Tweens of local
// position, position, scale, colour and values, driven by the engine stand-in's frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
    linear, easeOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
    easeOutQuart, easeInElastic, easeOutElastic, easeSpring,
}

public class LTDescr
{
    public int id;
    internal GameObject m_obj;
    internal float m_fTime, m_fDelay, m_fPassed;
    internal bool m_bStarted, m_bPingPong, m_bDone;
    internal LeanTweenType m_ease = LeanTweenType.linear;
    internal Func<float[]> m_getFrom;
    internal Action<float[]> m_apply;
    internal float[] m_from, m_to;
    Action m_onComplete;
    Action<Color> m_onUpdateColor;

    public LTDescr setEase(LeanTweenType ease) { m_ease = ease; return this; }
    public LTDescr setDelay(float fDelay) { m_fDelay = fDelay; return this; }
    public LTDescr setLoopPingPong() { m_bPingPong = true; return this; }
    public LTDescr setOnComplete(Action onComplete) { m_onComplete = onComplete; return this; }
    public LTDescr setOnUpdate(Action<Color> onUpdate) { m_onUpdateColor = onUpdate; return this; }
    public void cancel() { m_bDone = true; }
    // Makes the descriptor inert: the tween stops where it is and nothing more is called.
    public LTDescr reset() { m_bDone = true; m_onComplete = null; m_onUpdateColor = null; return this; }

    internal void Tick(float dt)
    {
        if (m_obj == null) { m_bDone = true; return; }
        if (m_fDelay > 0f) { m_fDelay -= dt; if (m_fDelay > 0f) return; dt = -m_fDelay; }
        if (!m_bStarted) { m_bStarted = true; m_from = m_getFrom(); }
        m_fPassed += dt;
        float t = m_fTime <= 0f ? 1f : m_fPassed / m_fTime;
        if (m_bPingPong)
        {
            float cycle = t % 2f;
            Apply(cycle <= 1f ? cycle : 2f - cycle);
            return;
        }
        if (t >= 1f) t = 1f;
        Apply(t);
        if (t >= 1f && !m_bDone)
        {
            m_bDone = true;
            if (m_onComplete != null) m_onComplete();
        }
    }

    void Apply(float t)
    {
        float e = LeanTween.Ease(m_ease, t);
        float[] v = new float[m_to.Length];
        for (int i = 0; i < v.Length; i++) v[i] = m_from[i] + (m_to[i] - m_from[i]) * e;
        if (m_apply != null) m_apply(v);
        if (m_onUpdateColor != null) m_onUpdateColor(new Color(v[0], v[1], v[2], v[3]));
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> s_listTween = new List<LTDescr>();
    static int s_nNextId;

    static LeanTween() { Engine.FrameUpdate += Update; }

    static void Update(float dt)
    {
        foreach (LTDescr d in s_listTween.ToArray()) if (!d.m_bDone) d.Tick(dt);
        s_listTween.RemoveAll(d => d.m_bDone);
    }

    internal static float Ease(LeanTweenType ease, float t)
    {
        switch (ease)
        {
            case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
            case LeanTweenType.easeOutQuart: return 1f - (float)Math.Pow(1f - t, 4);
            case LeanTweenType.easeInElastic:
                return t <= 0f || t >= 1f ? t : -(float)(Math.Pow(2, 10 * t - 10) * Math.Sin((t * 10 - 10.75) * (2 * Math.PI / 3)));
            case LeanTweenType.easeOutElastic:
                return t <= 0f || t >= 1f ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
            case LeanTweenType.easeSpring:
                return t >= 1f ? 1f : (float)((Math.Sin(t * Math.PI * (0.2f + 2.5f * t * t * t)) * Math.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t)));
            default: return t;
        }
    }

    static LTDescr Add(GameObject obj, float fTime, Func<float[]> getFrom, float[] to, Action<float[]> apply)
    {
        LTDescr d = new LTDescr { id = ++s_nNextId, m_obj = obj, m_fTime = fTime, m_getFrom = getFrom, m_to = to, m_apply = apply };
        s_listTween.Add(d);
        return d;
    }

    public static LTDescr description(int nId)
    {
        return s_listTween.Find(d => d.id == nId && !d.m_bDone);
    }

    public static void cancel(GameObject obj)
    {
        foreach (LTDescr d in s_listTween) if (d.m_obj == obj) d.cancel();
    }

    static float[] V(Vector3 v) { return new[] { v.x, v.y, v.z }; }
    static Vector3 V(float[] v) { return new Vector3(v[0], v[1], v[2]); }

    public static LTDescr moveLocal(GameObject obj, Vector3 to, float fTime)
    {
        return Add(obj, fTime, () => V(obj.transform.localPosition), V(to), v => obj.transform.localPosition = V(v));
    }
    public static LTDescr moveLocalX(GameObject obj, float to, float fTime)
    {
        return Add(obj, fTime, () => new[] { obj.transform.localPosition.x }, new[] { to }, v => { Vector3 p = obj.transform.localPosition; p.x = v[0]; obj.transform.localPosition = p; });
    }
    public static LTDescr moveLocalY(GameObject obj, float to, float fTime)
    {
        return Add(obj, fTime, () => new[] { obj.transform.localPosition.y }, new[] { to }, v => { Vector3 p = obj.transform.localPosition; p.y = v[0]; obj.transform.localPosition = p; });
    }
    public static LTDescr move(GameObject obj, Vector3 to, float fTime)
    {
        return Add(obj, fTime, () => V(obj.transform.position), V(to), v => obj.transform.position = V(v));
    }
    public static LTDescr scale(GameObject obj, Vector3 to, float fTime)
    {
        return Add(obj, fTime, () => V(obj.transform.localScale), V(to), v => obj.transform.localScale = V(v));
    }

    // The colour of the object's SpriteRenderer, Image or Text.
    public static LTDescr color(GameObject obj, Color to, float fTime)
    {
        SpriteRenderer sr = obj.Find(typeof(SpriteRenderer)) as SpriteRenderer;
        Graphic g = obj.Find(typeof(Graphic)) as Graphic;
        Func<Color> get = () => sr != null ? sr.color : g != null ? g.color : Color.white;
        Action<Color> set = c => { if (sr != null) sr.color = c; else if (g != null) g.color = c; };
        return Add(obj, fTime, () => C(get()), C(to), v => set(new Color(v[0], v[1], v[2], v[3])));
    }

    public static LTDescr value(GameObject obj, Color from, Color to, float fTime)
    {
        return Add(obj, fTime, () => C(from), C(to), null);
    }

    static float[] C(Color c) { return new[] { c.r, c.g, c.b, c.a }; }
}

// Stand-in for NGUI's UITweener: the base of TweenPosition, TweenScale and TweenAlpha. It moves a
// value from `from` to `to` over `duration` seconds of stepped time (Time.deltaTime, or
// Time.unscaledDeltaTime when ignoreTimeScale), after `delay`. Once stops at the end and switches
// itself off; Loop starts over; PingPong goes back and forth.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public Style style = Style.Once;
    public float delay;
    public float duration = 1f;
    public bool ignoreTimeScale = true;

    float m_Elapsed;

    // Sets the value for a factor from 0 (from) to 1 (to).
    protected abstract void OnUpdate(float factor);

    // Begin: takes the current value as the start, restarts the clock and switches the tween on.
    protected void Restart(float time)
    {
        duration = time;
        delay = 0f;
        style = Style.Once;
        m_Elapsed = 0f;
        enabled = true;
    }

    protected static T Prepare<T>(GameObject go) where T : UITweener
    {
        T tween = go.GetComponent<T>();
        return tween != null ? tween : go.AddComponent<T>();
    }

    void Update()
    {
        m_Elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float t = m_Elapsed - delay;
        if (t < 0f)
        {
            return;
        }
        float f = duration > 0f ? t / duration : 1f;
        if (style == Style.Once)
        {
            if (f >= 1f)
            {
                OnUpdate(1f);
                enabled = false;
                return;
            }
        }
        else if (style == Style.Loop)
        {
            f -= Mathf.Floor(f);
        }
        else
        {
            f -= Mathf.Floor(f / 2f) * 2f;
            if (f > 1f) f = 2f - f;
        }
        OnUpdate(f);
    }
}

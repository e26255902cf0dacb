// Stand-in for NGUI's TweenAlpha: tweens one alpha value and writes it into the colour of every
// SpriteRenderer on its object and its children.
using UnityEngine;

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor)
    {
        SetAlpha(gameObject, from + (to - from) * factor);
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha tween = Prepare<TweenAlpha>(go);
        SpriteRenderer sr = go.GetComponentInChildren<SpriteRenderer>();
        tween.from = sr != null ? sr.color.a : 1f;
        tween.to = alpha;
        tween.Restart(duration);
        return tween;
    }

    static void SetAlpha(GameObject go, float alpha)
    {
        foreach (SpriteRenderer sr in go.GetComponentsInChildren<SpriteRenderer>())
        {
            Color c = sr.color;
            c.a = alpha;
            sr.color = c;
        }
    }
}

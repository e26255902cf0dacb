// Stand-in for iTween: each call adds one iTween component to the target object that moves,
// rotates, fades or counts a value linearly over stepped time (Time.deltaTime, or
// Time.unscaledDeltaTime with "ignoretimescale"), sets the exact end value, sends "oncomplete" to
// "oncompletetarget" (default: the target) and removes itself. A new tween of one kind replaces a
// running one of the same kind on that object; tweens of different kinds run side by side.
// Unknown hash keys are ignored.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear }

    enum Kind { Move, Rotate, Value, Fade }

    Kind m_Kind;
    Hashtable m_Args;
    float m_Time;
    float m_Elapsed;
    bool m_Started;
    bool m_Stopped;
    Vector3 m_From, m_To;
    float m_FromValue, m_ToValue;
    SpriteRenderer[] m_Renderers;
    float[] m_FromAlphas;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.Move, args);
    }

    public static void RotateTo(GameObject target, Vector3 rotation, float time)
    {
        RotateTo(target, Hash("rotation", rotation, "time", time));
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.Rotate, args);
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.Value, args);
    }

    public static void FadeTo(GameObject target, float alpha, float time)
    {
        Launch(target, Kind.Fade, Hash("alpha", alpha, "time", time));
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.Halt();
        }
    }

    static void Launch(GameObject target, Kind kind, Hashtable args)
    {
        foreach (iTween old in target.GetComponents<iTween>())
        {
            if (old.m_Kind == kind) old.Halt();
        }
        iTween tween = target.AddComponent<iTween>();
        tween.m_Kind = kind;
        tween.m_Args = args;
    }

    void Halt()
    {
        m_Stopped = true;
        Destroy(this);
    }

    static float ToFloat(object value)
    {
        return Convert.ToSingle(value);
    }

    // Reads the start values on the first step, so the tween starts from where the object is then.
    void Begin()
    {
        m_Started = true;
        m_Time = m_Args.ContainsKey("time") ? ToFloat(m_Args["time"]) : 1f;
        switch (m_Kind)
        {
            case Kind.Move:
                m_From = transform.position;
                m_To = (Vector3)m_Args["position"];
                if (m_Args.ContainsKey("speed"))
                {
                    float speed = ToFloat(m_Args["speed"]);
                    m_Time = speed > 0f ? Vector3.Distance(m_From, m_To) / speed : 0f;
                }
                break;
            case Kind.Rotate:
                m_From = transform.eulerAngles;
                m_To = (Vector3)m_Args["rotation"];
                // The engine reports angles in 0..360; a start angle is taken as its nearest turn
                // to an ordinary target (so 270 -> 0 turns 90 degrees), while a target beyond one
                // turn (2000) is reached by turning all the way.
                m_From = new Vector3(Near(m_From.x, m_To.x), Near(m_From.y, m_To.y), Near(m_From.z, m_To.z));
                break;
            case Kind.Value:
                m_FromValue = ToFloat(m_Args["from"]);
                m_ToValue = ToFloat(m_Args["to"]);
                break;
            case Kind.Fade:
                m_ToValue = ToFloat(m_Args["alpha"]);
                m_Renderers = GetComponentsInChildren<SpriteRenderer>();
                m_FromAlphas = new float[m_Renderers.Length];
                for (int i = 0; i < m_Renderers.Length; i++)
                {
                    m_FromAlphas[i] = m_Renderers[i].color.a;
                }
                break;
        }
    }

    static float Near(float from, float to)
    {
        if (Mathf.Abs(to) > 360f) return from;
        while (from - to > 180f) from -= 360f;
        while (to - from > 180f) from += 360f;
        return from;
    }

    void Update()
    {
        if (m_Stopped) return;
        if (!m_Started) Begin();
        bool unscaled = m_Args.ContainsKey("ignoretimescale") && (bool)m_Args["ignoretimescale"];
        m_Elapsed += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
        float t = m_Time > 0f ? Mathf.Clamp01(m_Elapsed / m_Time) : 1f;
        Apply(t);
        if (t >= 1f)
        {
            Halt();
            if (m_Args.ContainsKey("oncomplete"))
            {
                GameObject receiver = m_Args.ContainsKey("oncompletetarget") ? (GameObject)m_Args["oncompletetarget"] : gameObject;
                if (receiver != null)
                {
                    receiver.SendMessage((string)m_Args["oncomplete"], null, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    void Apply(float t)
    {
        switch (m_Kind)
        {
            case Kind.Move:
                transform.position = t >= 1f ? m_To : m_From + (m_To - m_From) * t;
                break;
            case Kind.Rotate:
                transform.eulerAngles = t >= 1f ? m_To : m_From + (m_To - m_From) * t;
                break;
            case Kind.Value:
                float value = t >= 1f ? m_ToValue : m_FromValue + (m_ToValue - m_FromValue) * t;
                if (m_Args.ContainsKey("onupdate"))
                {
                    gameObject.SendMessage((string)m_Args["onupdate"], value, SendMessageOptions.DontRequireReceiver);
                }
                break;
            case Kind.Fade:
                for (int i = 0; i < m_Renderers.Length; i++)
                {
                    if (m_Renderers[i] == null) continue;
                    Color c = m_Renderers[i].color;
                    c.a = t >= 1f ? m_ToValue : m_FromAlphas[i] + (m_ToValue - m_FromAlphas[i]) * t;
                    m_Renderers[i].color = c;
                }
                break;
        }
    }
}

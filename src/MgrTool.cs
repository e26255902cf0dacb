using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Delayed and repeated calls and small press and shake tweens, run as coroutines on the App object.
/// </summary>
public class MgrTool : MonoBehaviour
{
	private float m_ShakeTime = 0.4f;
	private float m_ShakeAngle = 10f;
	/// <summary>
	/// The scale each pressed object rests at, kept while its press runs so a second press does not
	/// grow it further.
	/// </summary>
	private Dictionary<GameObject, Vector3> m_PressScales = new Dictionary<GameObject, Vector3>();

	public void YieldMethod(float time, Action method)
	{
		StartCoroutine(YieldCoroutine(time, method));
	}

	public void RandomMethod(GameObject go, Action<float> method, float min, float max)
	{
		StartCoroutine(RandomCoroutine(go, method, min, max));
	}

	public void RandomMethod(GameObject go, Action method, float min, float max)
	{
		StartCoroutine(RandomCoroutine(go, delegate(float dur) { method(); }, min, max));
	}

	public void TweenPress(GameObject go, float time, float scale)
	{
		StartCoroutine(PressCoroutine(go, time, scale));
	}

	public void TweenShake(GameObject go, float delay)
	{
		StartCoroutine(ShakeCoroutine(go, delay));
	}

	IEnumerator YieldCoroutine(float time, Action method)
	{
		yield return new WaitForSeconds(time);
		method();
	}

	IEnumerator RandomCoroutine(GameObject go, Action<float> method, float min, float max)
	{
		// Repeats while the object lives; the call gets the random wait that came before it.
		while (go != null)
		{
			float dur = UnityEngine.Random.Range(min, max);
			yield return new WaitForSeconds(dur);
			if (go == null)
			{
				yield break;
			}
			method(dur);
		}
	}

	IEnumerator PressCoroutine(GameObject go, float time, float scale)
	{
		if (go == null)
		{
			yield break;
		}
		Vector3 rest;
		if (!m_PressScales.TryGetValue(go, out rest))
		{
			rest = go.transform.localScale;
			m_PressScales[go] = rest;
		}
		TweenScale.Begin(go, time / 2, rest * scale);
		yield return new WaitForSeconds(time / 2);
		if (go == null)
		{
			m_PressScales.Remove(go);
			yield break;
		}
		TweenScale.Begin(go, time / 2, rest);
		yield return new WaitForSeconds(time / 2);
		m_PressScales.Remove(go);
	}

	IEnumerator ShakeCoroutine(GameObject go, float delay)
	{
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}
		if (go == null)
		{
			yield break;
		}
		Transform t = go.transform;
		Vector3 start = t.localEulerAngles;
		float time = 0;
		while (time < m_ShakeTime)
		{
			yield return null;
			if (go == null)
			{
				yield break;
			}
			time += Time.deltaTime;
			// Two swings each way that die down to nothing.
			float f = Mathf.Clamp01(time / m_ShakeTime);
			float angle = Mathf.Sin(f * Mathf.PI * 4) * m_ShakeAngle * (1 - f);
			t.localEulerAngles = new Vector3(start.x, start.y, start.z + angle);
		}
		t.localEulerAngles = start;
	}
}

using UnityEngine;
using System;
using System.Collections;

public enum LoadType
{
	StreamAsync,
	/// <summary>
	/// Fades out, loads, and fades in again.
	/// </summary>
	LoadingCacheStreamFadeAsync,
	/// <summary>
	/// Fades out and loads; the new scene calls FadeScene.FadeIn itself when it is ready.
	/// </summary>
	LoadingCacheStreamFadeInAsync,
}

/// <summary>
/// Loads levels after a delay, with or without a fade.
/// </summary>
public class MgrLevel : MonoBehaviour
{
	/// <summary>
	/// Raised with the level name as soon as Load is called, before the delay.
	/// </summary>
	public event Action<string> Event_BeforeLoad;

	public void Load(string name, float delay, LoadType type)
	{
		if (Event_BeforeLoad != null)
		{
			Event_BeforeLoad(name);
		}
		StartCoroutine(LoadCoroutine(name, delay, type));
	}

	IEnumerator LoadCoroutine(string name, float delay, LoadType type)
	{
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}
		if (type == LoadType.StreamAsync)
		{
			yield return Application.LoadLevelAsync(name);
			yield break;
		}

		FadeScene.FadeOut();
		yield return new WaitForSeconds(GetComponent<FadeScene>()._FadeTime);
		yield return Application.LoadLevelAsync(name);
		if (type == LoadType.LoadingCacheStreamFadeAsync)
		{
			FadeScene.FadeIn();
		}
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays sounds from Resources/Audio. Each sound plays on an AudioSource of its own object, named
/// after the sound and made in the current scene, so a level load ends the old scene's sounds.
/// </summary>
public class MgrAudio : MonoBehaviour
{
	private Dictionary<string, AudioSource> m_Sources = new Dictionary<string, AudioSource>();

	/// <summary>
	/// Plays the sound on its named source, reusing the source while it lives.
	/// </summary>
	public AudioSource Play(string name, bool loop = false, float volume = 1, float pitch = 1)
	{
		AudioSource source;
		if (!m_Sources.TryGetValue(name, out source) || source == null)
		{
			source = CreateSource(name);
			m_Sources[name] = source;
		}
		source.loop = loop;
		source.volume = volume;
		source.pitch = pitch;
		source.Play();
		return source;
	}

	public AudioSource Play(string name, float volume)
	{
		return Play(name, false, volume, 1);
	}

	/// <summary>
	/// Plays the sound once on a new source, so calls can overlap; the source goes when the clip ends.
	/// </summary>
	public AudioSource MultPlay(string name, float volume = 1, float pitch = 1)
	{
		AudioSource source = CreateSource(name);
		source.volume = volume;
		source.pitch = pitch;
		source.Play();
		float length = source.clip != null ? source.clip.length : 0;
		Destroy(source.gameObject, length + 0.1f);
		return source;
	}

	public AudioSource RandomPlay(string[] names, bool loop = false)
	{
		return Play(names[Random.Range(0, names.Length)], loop);
	}

	public void DestroyAudio(string name, float time = 0)
	{
		AudioSource source;
		if (m_Sources.TryGetValue(name, out source))
		{
			m_Sources.Remove(name);
			if (source != null)
			{
				Destroy(source.gameObject, time);
			}
		}
	}

	public void Stop(string name)
	{
		AudioSource source;
		if (m_Sources.TryGetValue(name, out source) && source != null)
		{
			source.Stop();
		}
	}

	AudioSource CreateSource(string name)
	{
		GameObject go = new GameObject(name);
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = Resources.Load<AudioClip>("Audio/" + name);
		return source;
	}
}

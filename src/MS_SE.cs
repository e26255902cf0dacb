/*
 * Scene selection screen: starts its looping music at 0.2 volume, and its Lock and Unlock also
 * pass to every ExpButton found.
 */
using UnityEngine;

/// <summary>
/// 选场景界面
/// </summary>
public class MS_SE : MgrScene
{
	void Start()
	{
		App.MgrAudio.Play("90_loop4_kids-having-a-good-time_0014", true, 1, 1).volume = 0.2f;
	}

	public override void Lock()
	{
		base.Lock();
		foreach (ExpButton bt in FindObjectsOfType<ExpButton>())
		{
			bt.Lock();
		}
	}

	public override void Unlock()
	{
		base.Unlock();
		foreach (ExpButton bt in FindObjectsOfType<ExpButton>())
		{
			bt.Unlock();
		}
	}
}

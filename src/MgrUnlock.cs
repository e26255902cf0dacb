using UnityEngine;
using System;

/// <summary>
/// Holds whether the game is unlocked; only a paid answer of the store unlocks it. Applies the lock
/// state to each scene as it starts.
/// </summary>
public class MgrUnlock : MonoBehaviour
{
	private bool m_IsUnlocked;
	private MgrScene m_LastScene;

	/// <summary>
	/// Answers whether the game is unlocked. Locked with callbacks, it also asks the store and runs
	/// onUnlock or onFail when the answer comes.
	/// </summary>
	public bool CheckUnlock(Action onUnlock = null, Action onFail = null)
	{
		if (m_IsUnlocked)
		{
			return true;
		}
		if (onUnlock == null && onFail == null)
		{
			return false;
		}
		Store.Purchase("unlock", delegate(bool paid)
		{
			if (!paid)
			{
				if (onFail != null)
				{
					onFail();
				}
				return;
			}
			m_IsUnlocked = true;
			if (App.MgrScene != null)
			{
				App.MgrScene.Unlock();
			}
			if (onUnlock != null)
			{
				onUnlock();
			}
		});
		return false;
	}

	void Update()
	{
		// A destroyed scene equals null, so only a live new scene gets its lock state.
		if (App.MgrScene != m_LastScene)
		{
			m_LastScene = App.MgrScene;
			if (m_LastScene != null)
			{
				if (m_IsUnlocked)
				{
					m_LastScene.Unlock();
				}
				else
				{
					m_LastScene.Lock();
				}
			}
		}
	}
}

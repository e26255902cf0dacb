using UnityEngine;

/// <summary>
/// Base of the scene scripts. Registers itself as App.MgrScene; MgrUnlock calls Lock or Unlock when
/// the scene starts and Unlock when the game is unlocked.
/// </summary>
public class MgrScene : MonoBehaviour
{
	void Awake()
	{
		App.MgrScene = this;
	}

	public virtual void Lock()
	{
	}

	public virtual void Unlock()
	{
	}
}

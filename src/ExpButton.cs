/*
 * A scene choice button. A click raises its sprites 50 sorting orders, shakes the parent, loads
 * the level named by _ExpName and disables every child collider so the button can't fire again.
 */
using UnityEngine;

/// <summary>
/// 进入场景按钮
/// </summary>
public class ExpButton : MonoBehaviour
{
	public string _ExpName;

	public bool _IsFree;

	public GameObject _Lock;

	SpriteRenderer[] m_Sprites;

	void Start()
	{
		// Cached for OnClick, while Lock and Unlock query the children again on each call.
		m_Sprites = GetComponentsInChildren<SpriteRenderer>();
	}

	void OnClick()
	{
		foreach (SpriteRenderer spriteRenderer in m_Sprites)
		{
			spriteRenderer.sortingOrder += 50;
		}
		App.MgrAudio.Play("touch_blinking");
		App.MgrTool.TweenShake(transform.parent.gameObject, 0);
		App.MgrLevel.Load(_ExpName, 1, LoadType.LoadingCacheStreamFadeAsync);
		foreach (Collider2D coll in GetComponentsInChildren<Collider2D>())
		{
			coll.enabled = false;
		}
	}

	/// <summary>
	/// Free buttons never show the lock.
	/// </summary>
	public void Lock()
	{
		if (_IsFree)
		{
			return;
		}

		_Lock.SetActive(true);
		foreach (SpriteRenderer sp in GetComponentsInChildren<SpriteRenderer>())
		{
			sp.color = Color.grey;
		}
	}

	public void Unlock()
	{
		if (_IsFree)
		{
			return;
		}

		_Lock.SetActive(false);
		foreach (SpriteRenderer sp in GetComponentsInChildren<SpriteRenderer>())
		{
			sp.color = Color.white;
		}
	}
}

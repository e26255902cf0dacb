/*
 * A tappable car choice. A click shakes the button and plays its sound, and asks the unlock
 * manager when the car isn't free. It then loads the Builder level with a new CarData for this ID.
 * Lock and Unlock grey out or restore the sprites.
 */
using UnityEngine;

/// <summary>
/// 小车的按钮
/// </summary>
public class CarButton : MonoBehaviour
{
	/// <summary>
	/// 小车的ID
	/// </summary>
	public int _ID;

	/// <summary>
	/// 点击音效
	/// </summary>
	public string _AudioName;

	/// <summary>
	/// 是否免费
	/// </summary>
	public bool _IsFree;

	public GameObject _Lock;
	public SpriteRenderer[] _Sprites;

	void OnClick()
	{
		App.MgrTool.TweenShake(gameObject, 0);
		App.MgrAudio.Play(_AudioName, false, 1, 1);
		// A locked car stops here, and Unlock is passed as the success callback.
		if( !_IsFree && !App.MgrUnlock.CheckUnlock(
			()=>
			{
				Unlock();
			},null))
		{
			return;
		}

		App.MgrLevel.Load("Builder", 1, LoadType.LoadingCacheStreamFadeInAsync);
		App.MgrData._Car = new CarData(_ID);

		// Disabling the collider keeps a second click from starting another load.
		collider2D.enabled = false;

	}

	public void Lock()
	{
		if (_IsFree)
		{
			return;
		}
		_Lock.SetActive(true);
		foreach (SpriteRenderer sp in _Sprites)
		{
			sp.color = Color.gray;
		}

	}

	public void Unlock()
	{
		if (_IsFree)
		{
			return;
		}

		_Lock.SetActive(false);
		foreach (SpriteRenderer sp in _Sprites)
		{
			sp.color = Color.white;
		}
	}
}

/*
 * Lays child objects out in pages of _CellNumX by _CellNumY cells, with the pages placed side by
 * side along x, and pages between them by drag. Each item gets a fixed slot from its index when
 * added. Removing an item frees the last slot and tweens the rest into place. Page changes go
 * through _CurrentPage, which also updates Points, so Start must have run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class Grid : MonoBehaviour
{
	public enum SortType
	{
		Horizontal,
		Vertical
	}

	public SortType _SortType;

	public int _CellNumX = 2;
	public int _CellNumY = 2;
	public float _CellWidth = 3;
	public float _CellHeight = 2;
	public float _DragThreshold = 0.2f;

	int m_CurrentPage;

	Transform m_Transform;
	float m_PageLength;
	List<GameObject> m_Items;
	List<Vector3> m_Poses;
	Vector2[] m_OnePagePoses;
	Points m_Points;
	public int _CurrentPage
	{
		get
		{
			return m_CurrentPage;
		}
		set
		{
			m_CurrentPage = value;
			m_Points.SetCurrentPage(m_CurrentPage);
		}
	}

	public int _PageCount
	{
		get
		{
			// Items divided by cells per page, rounded up: 5 items with 4 cells gives 2 pages, and
			// no items gives 0.
			return Mathf.CeilToInt((float)m_Items.Count / (_CellNumX * _CellNumY));
		}
	}

	void Start()
	{
		m_Transform = transform;
		m_Points = FindObjectOfType<Points>();
		m_Items = new List<GameObject>();
		m_Poses = new List<Vector3>();
		// Page width scales with the aspect ratio: a 1024x768 screen gives 1.333 × 1536 / 100 =
		// 20.48.
		m_PageLength = (float)Screen.width / Screen.height * 1536 / 100;
		InitOnePagePoses();
		InitExistItems();
	}

	void InitExistItems()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			AddItem( transform.GetChild(i).gameObject );
		}
	}

	void InitOnePagePoses()
	{
		// Cells are centered on the origin: for 2x2 cells of 3 by 2, the top-left is (-1.5, 1).
		// Horizontal fills rows first, so index 1 is (1.5, 1), while Vertical fills columns first,
		// so index 1 is (-1.5, -1).
		Vector2 pos = new Vector2(-(_CellNumX - 1) * _CellWidth * 0.5f , (_CellNumY - 1) * _CellHeight * 0.5f);
		m_OnePagePoses = new Vector2[_CellNumX * _CellNumY];
		int index = 0;
		switch (_SortType)
		{
			case SortType.Horizontal:
				for (int row = 0; row < _CellNumY; row++)
				{
					for (int column = 0; column < _CellNumX; column++)
					{
						index = _CellNumX * row + column;
						m_OnePagePoses[index] = new Vector2(pos.x + column * _CellWidth, pos.y - row * _CellHeight);
					}
				}
				break;
			case SortType.Vertical:
				for (int column = 0; column < _CellNumX; column++)
				{
					for (int row = 0; row < _CellNumY; row++)
					{
						index = _CellNumY * column + row;
						m_OnePagePoses[index] = new Vector2(pos.x + column * _CellWidth, pos.y - row * _CellHeight);
					}
				}
				break;
		}	
	}

	public void AddItem(GameObject go)
	{
		m_Items.Add(go);
		int index = m_Items.Count - 1;
		// Needs Start to have run. The slot repeats every page and _PageCount already counts the
		// new item, so with 4 cells the fifth item takes slot 0 shifted one page right.
		Vector2 pos = m_OnePagePoses[index % (_CellNumX*_CellNumY)];
		Vector2 realPos = new Vector2(pos.x + (_PageCount - 1) * m_PageLength, pos.y);
		if (go.transform.parent != transform)
		{
			go.transform.parent = transform;
		}
		go.transform.localPosition = realPos;
		m_Poses.Add(realPos);
	}

	public void RemoveItem(GameObject item)
	{
		m_Items.Remove(item);
		DestroyImmediate(item);

		// Positions are slot-based, so dropping the last one leaves each remaining item its new
		// slot by index.
		m_Poses.RemoveAt(m_Poses.Count - 1);
		SortPoses();

		// True when the remaining count is an exact multiple of a page, meaning the last page has
		// just emptied.
		if( (float)m_Items.Count / (_CellNumX * _CellNumY) == _PageCount )
		{
			FindObjectOfType<Points>().DeletePoint();
		}
	}

	public void SortPoses()
	{
		// The current page no longer exists, so the grid scrolls back one page instead of tweening
		// items. Page 0 stays, even with no items left.
		if (_CurrentPage == _PageCount && _CurrentPage > 0)
		{
			_CurrentPage--;
			TweenPosition.Begin(gameObject, 0.3f, new Vector3(-_CurrentPage * m_PageLength, 0, 0));
		}
		else
		{
			for (int i = 0; i < m_Items.Count; i++)
			{
				if (m_Items[i].transform.localPosition != m_Poses[i])
				{
					TweenPosition.Begin(m_Items[i], 0.3f, m_Poses[i]);
				}
			}
		}

	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.blue;
		Vector2 pos = new Vector2(transform.position.x - (_CellNumX - 1) * _CellWidth * 0.5f , transform.position.y + (_CellNumY - 1) * _CellHeight * 0.5f);
		Vector2[,] poses = new Vector2[_CellNumX, _CellNumY];
		for (int column = 0; column < _CellNumX; column++)
		{
			for (int row = 0; row < _CellNumY; row++)
			{
				poses[column, row] = new Vector2(pos.x + column * _CellWidth, pos.y - row * _CellHeight);
				Gizmos.DrawWireCube(poses[column, row], new Vector3(_CellWidth, _CellHeight, 0));
			}
		}
	}

	void OnDrag(DragGesture gesture)
	{
		if (gesture.Phase == ContinuousGesturePhase.Ended)
		{
			// Drag offset from the current page's resting x: with a 20.48 page and a 0.2
			// threshold, moving past -4.096 advances a page and past 4.096 goes back, within the
			// page range. Otherwise the grid snaps back.
			if (m_Transform.localPosition.x + _CurrentPage * m_PageLength < -m_PageLength * _DragThreshold && _CurrentPage < _PageCount - 1)
			{
				App.MgrAudio.MultPlay("card_flip");
				_CurrentPage++;
			}
			else if (m_Transform.localPosition.x + _CurrentPage * m_PageLength > m_PageLength * _DragThreshold && _CurrentPage > 0)
			{
				App.MgrAudio.MultPlay("card_flip");
				_CurrentPage--;
			}

			TweenPosition.Begin(gameObject, 0.3f, new Vector3(-_CurrentPage * m_PageLength, 0, 0)).ignoreTimeScale = true;
		}

	}
}

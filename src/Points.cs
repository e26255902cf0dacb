/*
 * Page indicator with one point object per page under this object. SetCurrentPage shows only the
 * current page's renderer, and the UIGrid is re-enabled after points are added or removed.
 */
using UnityEngine;
using System.Collections.Generic;

public class Points : MonoBehaviour
{
	public GameObject _Point;

	List<GameObject> m_Points;
	UIGrid m_UIGrid;

	void Awake()
	{
		m_UIGrid = GetComponent<UIGrid>();
	}

	public void Init(int count, int current = 0)
	{
		m_Points = new List<GameObject>();
		for(int i = 0; i < count; i++)
		{
			GameObject go = Instantiate(_Point) as GameObject;
			go.transform.parent = transform;
			m_Points.Add(go);
			if (i == current)
			{
				go.renderer.enabled = true;

			}
		}
		m_UIGrid.enabled = true;
	}

	public void SetCurrentPage(int current)
	{
		for(int i = 0; i < m_Points.Count; i++)
		{
			if (i == current)
			{
				m_Points[i].renderer.enabled = true;
			}
			else
			{
				m_Points[i].renderer.enabled = false;
			}
		}
	}

	public void DeletePoint()
	{
		// Removes only the last point, so pages must shrink from the end.
		Destroy(m_Points[m_Points.Count - 1]);
		m_Points.RemoveAt(m_Points.Count - 1);
		m_UIGrid.enabled = true;
	}
}

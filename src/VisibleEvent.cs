using UnityEngine;
using System;

/// <summary>
/// Passes the visibility messages of its object on as events.
/// </summary>
public class VisibleEvent : MonoBehaviour
{
	public event Action Event_BecameVisible;
	public event Action Event_BecameInvisible;

	/// <summary>
	/// The VisibleEvent of the object, added on first use.
	/// </summary>
	public static VisibleEvent Get(GameObject go)
	{
		VisibleEvent e = go.GetComponent<VisibleEvent>();
		if (e == null)
		{
			e = go.AddComponent<VisibleEvent>();
		}
		return e;
	}

	void OnBecameVisible()
	{
		if (Event_BecameVisible != null)
		{
			Event_BecameVisible();
		}
	}

	void OnBecameInvisible()
	{
		if (Event_BecameInvisible != null)
		{
			Event_BecameInvisible();
		}
	}
}

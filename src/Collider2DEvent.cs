/*
 * Turns the six 2D trigger and collision messages of this object into C# events, each raised with
 * this object first and then the other collider or the collision. A handler added to several
 * objects can tell them apart by that first argument. Get returns the component already on the
 * object or adds one, and a message with no handler does nothing.
 */
using UnityEngine;
using System;

/// <summary>
/// Passes the 2D trigger and collision messages of its object on as events.
/// </summary>
public class Collider2DEvent : MonoBehaviour
{
	public event Action<GameObject, Collider2D> Event_TriggerEnter2D;
	public event Action<GameObject, Collider2D> Event_TriggerStay2D;
	public event Action<GameObject, Collider2D> Event_TriggerExit2D;
	public event Action<GameObject, Collision2D> Event_ColliderEnter2D;
	public event Action<GameObject, Collision2D> Event_ColliderStay2D;
	public event Action<GameObject, Collision2D> Event_ColliderExit2D;

	/// <summary>
	/// The Collider2DEvent of the object, added on first use.
	/// </summary>
	public static Collider2DEvent Get(GameObject go)
	{
		// Reusing the existing component keeps every handler on one instance, so a second Get for
		// the same object adds nothing.
		Collider2DEvent e = go.GetComponent<Collider2DEvent>();
		if (e == null)
		{
			e = go.AddComponent<Collider2DEvent>();
		}
		return e;
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (Event_TriggerEnter2D != null)
		{
			Event_TriggerEnter2D(gameObject, other);
		}
	}

	void OnTriggerStay2D(Collider2D other)
	{
		if (Event_TriggerStay2D != null)
		{
			Event_TriggerStay2D(gameObject, other);
		}
	}

	void OnTriggerExit2D(Collider2D other)
	{
		if (Event_TriggerExit2D != null)
		{
			Event_TriggerExit2D(gameObject, other);
		}
	}

	void OnCollisionEnter2D(Collision2D other)
	{
		if (Event_ColliderEnter2D != null)
		{
			Event_ColliderEnter2D(gameObject, other);
		}
	}

	void OnCollisionStay2D(Collision2D other)
	{
		if (Event_ColliderStay2D != null)
		{
			Event_ColliderStay2D(gameObject, other);
		}
	}

	void OnCollisionExit2D(Collision2D other)
	{
		if (Event_ColliderExit2D != null)
		{
			Event_ColliderExit2D(gameObject, other);
		}
	}
}

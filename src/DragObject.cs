using UnityEngine;

/// <summary>
/// Follows a touch drag in world space. OnPress and OnDrag are the NGUI messages of the touch.
/// </summary>
public class DragObject : MonoBehaviour
{
	protected Transform m_Transform;

	protected virtual void Awake()
	{
		m_Transform = transform;
	}

	protected virtual void OnPress(bool isDown)
	{
	}

	/// <summary>
	/// Moves by the screen delta turned into world units through the main camera; z stays.
	/// </summary>
	protected virtual void OnDrag(Vector2 delta)
	{
		Camera cam = Camera.main;
		Vector3 move = cam.ScreenToWorldPoint(new Vector3(delta.x, delta.y, 0)) - cam.ScreenToWorldPoint(Vector3.zero);
		m_Transform.position += new Vector3(move.x, move.y, 0);
	}
}

using UnityEngine;

/// <summary>
/// A DragObject kept within _Range of its start local position.
/// </summary>
public class DragRangeObject : DragObject
{
	/// <summary>
	/// Half the size of the allowed area, in local units around the start position.
	/// </summary>
	public Vector2 _Range;

	private Vector3 m_StartPos;

	protected override void Awake()
	{
		base.Awake();
		m_StartPos = m_Transform.localPosition;
	}

	protected override void OnDrag(Vector2 delta)
	{
		base.OnDrag(delta);
		Vector3 pos = m_Transform.localPosition;
		pos.x = Mathf.Clamp(pos.x, m_StartPos.x - _Range.x, m_StartPos.x + _Range.x);
		pos.y = Mathf.Clamp(pos.y, m_StartPos.y - _Range.y, m_StartPos.y + _Range.y);
		m_Transform.localPosition = pos;
	}

	public void RePos()
	{
		m_Transform.localPosition = m_StartPos;
	}
}

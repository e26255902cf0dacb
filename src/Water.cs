using UnityEngine;

/// <summary>
/// Water that either reacts to the car or plays its Animator.
/// </summary>
public class Water : MonoBehaviour
{
	public enum Type
	{
		Interaction,
		Animation,
	}

	private Type m_Type;
	/// <summary>
	/// Animation switches the Animator on, Interaction switches it off.
	/// </summary>
	public Type _Type
	{
		get { return m_Type; }
		set
		{
			Animator animator = GetComponent<Animator>();
			if (animator)
			{
				animator.enabled = value == Type.Animation;
			}
			m_Type = value;
		}
	}
}

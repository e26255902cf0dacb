using UnityEngine;

/// <summary>
/// Runs the Animator on this object only while its renderer is visible.
/// </summary>
public class AutoAnimatorEnable : MonoBehaviour
{
	private Animator m_Animator;

	void Awake()
	{
		m_Animator = GetComponent<Animator>();
		if (m_Animator)
		{
			m_Animator.enabled = renderer != null && renderer.isVisible;
		}
	}

	void OnBecameVisible()
	{
		if (m_Animator)
		{
			m_Animator.enabled = true;
		}
	}

	void OnBecameInvisible()
	{
		if (m_Animator)
		{
			m_Animator.enabled = false;
		}
	}
}

/*
 * Makes a small fish trail a mother Fish. Fish.Move broadcasts FollowMe to its children, and each
 * call waits a random 0.3 to 1 second. The child then mirrors the mother's facing and tweens
 * toward her target plus the offset it measured on its first follow.
 */
using UnityEngine;

public class ChildFish : MonoBehaviour
{
    /// <summary>
    /// Size factor picked once in Start, between 0.3 and 0.5.
    /// </summary>
    float m_Rate;
    /// <summary>
    /// Offset from the mother, measured on the first follow; a zero vector means it has not been
    /// measured yet.
    /// </summary>
    Vector3 m_StartDis = Vector3.zero;

    void Start()
    {
        m_Rate = Random.Range(0.3f, 0.5f);
    }

    void FollowMe(Fish mother)
    {
        App.MgrTool.YieldMethod(Random.Range(0.3f, 1.0f), delegate()
        {
            if (m_StartDis.Equals(Vector3.zero))
            {
                m_StartDis = transform.position - mother.transform.position;
            }
            transform.localScale = new Vector3(m_Rate * Mathf.Sign(mother.transform.localScale.x), m_Rate, m_Rate);
            // Random.value adds 0 to 1 unit of jitter on both x and y on top of the mother's
            // target and the stored offset.
            Vector3 pos = m_StartDis + mother._TargetPos + new Vector3(Random.value, Random.value, 0);
            iTween.MoveTo(gameObject, iTween.Hash("position", pos, "time", 3, "easetype", iTween.EaseType.linear));
        });
    }
}

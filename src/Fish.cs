/*
 * Makes a fish wander around its starting point. Move picks a target in a range box, flips the
 * sprite toward it, tweens there over 3 seconds and broadcasts FollowMe to the child fish. Move
 * runs from a repeating timer and when the fish becomes visible, but returns at once while it is
 * off-screen.
 */
using UnityEngine;

public class Fish : MonoBehaviour
{
    public GameObject _Children;
    [HideInInspector]
    public Vector3 _TargetPos;
    public bool _IsMother;

    public Vector2 _MaxRange = new Vector2(15, 5);
    public Vector2 _MinRange = new Vector2(-15, -5);
    private float m_Rate = 1;
    private Vector3 m_StartPos;
    void Start()
    {
        m_Rate = Random.Range(0.5f, 1);
        // Mothers get a size factor of 1.1 to 1.4. Other fish get 0.5 to 1 and are placed at
        // random on sorting order 28 or 92.
        if (_IsMother)
        {
            m_Rate = Random.Range(1.1f, 1.4f);
        }
        else if (Random.value < 0.5f)
        {
            GetComponent<SpriteRenderer>().sortingOrder = 28;
        }
        else
        {
            GetComponent<SpriteRenderer>().sortingOrder = 92;
        }
        m_StartPos = transform.position;
        App.MgrTool.RandomMethod(gameObject, Move, 3.0f, 3.0f);
        VisibleEvent.Get(gameObject).Event_BecameVisible += Move;
    }

    void Move()
    {
        if (!renderer.isVisible)
            return;

        // Only the x range is scaled, by half the size factor. With m_Rate 1.2 and the default
        // ±15, x falls in ±9, while y uses the unscaled ±5.
        float x = Random.Range(_MinRange.x * 0.5f * m_Rate, _MaxRange.x * 0.5f * m_Rate);
        // Positive x scale when the target lies right of the current position, mirrored otherwise.
        if (m_StartPos.x + x > transform.position.x)
        {
            transform.localScale = new Vector3(1f, 1f, 1f) * m_Rate;
        }
        else
        {
            transform.localScale = new Vector3(-1f, 1f, 1f) * m_Rate;
        }
        float y = Random.Range(_MinRange.y, _MaxRange.y);
        _TargetPos = new Vector3(m_StartPos.x + x, m_StartPos.y + y, transform.position.z);
        iTween.MoveTo(gameObject, iTween.Hash("position", _TargetPos, "time", 3, "easetype", iTween.EaseType.linear));

        if (_Children)
        {
            // BroadcastMessage reaches _Children and all its descendants; DontRequireReceiver
            // skips objects with no FollowMe.
            _Children.BroadcastMessage("FollowMe", this, SendMessageOptions.DontRequireReceiver);
        }
    }
}

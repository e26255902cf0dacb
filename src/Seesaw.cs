/*
 * Launches a ball when the car drives onto the seesaw fast enough. The ball is reset to its start,
 * faded in and made physical, then faded out and frozen after 2 seconds. A ball hitting the seesaw
 * body plays an impact sound and, 0.2 s later, a spring sound.
 */
using UnityEngine;

public class Seesaw : MonoBehaviour
{
    public GameObject _EnterTri;
    public GameObject _Ball;
    public GameObject _Body;

    private MS_Exp m_MgrScene;
    private Vector3 m_BallStartPos;

    private void Start()
    {
        m_MgrScene = App.MgrScene as MS_Exp;
        m_BallStartPos = _Ball.transform.position;

        Collider2DEvent.Get(_Body).Event_ColliderEnter2D += delegate(GameObject go, Collision2D other)
        {
            if (other.gameObject == _Ball)
            {
                App.MgrAudio.Play("rock_impact", false, 1, 1);
                App.MgrTool.YieldMethod(0.2f, delegate()
                {
                    App.MgrAudio.MultPlay("spring_hit", 1, 1);
                });
            }
        };

        Collider2DEvent.Get(_EnterTri).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            if (other.gameObject == m_MgrScene._Car.gameObject)
            {
                // Only rightward speed above 2 units/s counts; slow or reversing cars do nothing.
                if (m_MgrScene._Car.rigidbody2D.velocity.x > 2.0f)
                {
                    TweenAlpha.Begin(_Ball, 0.1f, 1f);
                    // Velocity and spin are cleared before the teleport so the ball restarts from
                    // rest at its start position.
                    _Ball.rigidbody2D.velocity = Vector2.zero;
                    _Ball.rigidbody2D.angularVelocity = 0;
                    _Ball.transform.position = m_BallStartPos;
                    _Ball.rigidbody2D.isKinematic = false;
                    _Ball.collider2D.enabled = true;
                    // After 2 s the ball fades over 0.3 s. Only when that fade ends does it become
                    // kinematic with its collider off. Entering again within that time does not
                    // cancel these callbacks.
                    App.MgrTool.YieldMethod(2f, delegate()
                    {
                        TweenAlpha.Begin(_Ball, 0.3f, 0f);
                        App.MgrTool.YieldMethod(.3f, delegate()
                        {
                            _Ball.rigidbody2D.isKinematic = true;
                            _Ball.collider2D.enabled = false;
                        });
                    });
                }
            }
        };
    }
}

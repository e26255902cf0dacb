/*
 * Runs a loop section of the track. Trigger zones switch the car between the Default and Agravic
 * drive modes, change its wheel suspension, and swing a pole between two angles. Start hooks every
 * trigger to a handler that acts only when the entering object is the scene's car. Start also
 * makes the car body ignore collisions with the road and with each pole collider. The pole changes
 * only through the _PoleState setter, which tweens its rotation.
 */
using UnityEngine;

public class CircleRoad : MonoBehaviour
{
    public GameObject _Pole;
    public GameObject _PoleModeTriLeft;
    public GameObject _PoleModeTriRight;
    public GameObject _EnterTrigger;
    public GameObject _ExitTriLeft;
    public GameObject _ExitTriRight;
    public GameObject _Road;
    public GameObject _PreEnterTriRight;
    public GameObject _PreEnterTriLeft;
    /// <summary>
    /// Setting the current state again does nothing. Otherwise the pole rotates over 0.3 s to z 147
    /// degrees for Left or 19 for Right. The backing field changes at once, before the tween ends.
    /// </summary>
    public PoleState _PoleState
    {
        get { return m_PoleState; }
        set
        {
            if (value == m_PoleState)
                return;
            switch (value)
            {
                case PoleState.Left:
                    iTween.RotateTo(_Pole, new Vector3(0, 0, 147f), 0.3f);
                    break;
                case PoleState.Right:
                    iTween.RotateTo(_Pole, new Vector3(0, 0, 19f), 0.3f);
                    break;
            }
            m_PoleState = value;
        }
    }

    /// <summary>
    /// Starts as Right, so a first assignment of Right does nothing and the pole is not rotated to
    /// match at start.
    /// </summary>
    private PoleState m_PoleState = PoleState.Right;
    private MS_Exp m_MgrScene;

    private void Start()
    {
        // The cast gives null if the scene manager is not an MS_Exp, and every handler below then
        // reads m_MgrScene._Car.
        m_MgrScene = App.MgrScene as MS_Exp;

        Collider2DEvent.Get(_EnterTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            if (other.gameObject == m_MgrScene._Car.gameObject)
            {
                // The loop sound plays only when switching from Default, so entering again while
                // already Agravic stays silent.
                if (m_MgrScene._Car._DriveMode == Car.DriveMode.Default)
                {
                    App.MgrAudio.Play("big_circle", false, 1, 1);
                }
                m_MgrScene._Car._DriveMode = Car.DriveMode.Agravic;
                // Stiffer suspension on the loop: 15 Hz against the 7 Hz set on exit, with the
                // same 0.7 damping and 90-degree axis. JointSuspension2D is a struct, so each
                // wheel joint receives its own copy.
                JointSuspension2D suspension = new JointSuspension2D();
                suspension.dampingRatio = 0.7f;
                suspension.frequency = 15.0f;
                suspension.angle = 90.0f;
                m_MgrScene._Car._LeftWheelJoint.suspension = suspension;
                m_MgrScene._Car._RightWheelJoint.suspension = suspension;

            }
        };

        Collider2DEvent.Get(_PoleModeTriLeft).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            if (other.gameObject == m_MgrScene._Car.gameObject)
            {
                // Entering the left pole trigger swings the pole to the Left angle.
                _PoleState = PoleState.Left;
            }
        };

        Collider2DEvent.Get(_PoleModeTriRight).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            if (other.gameObject == m_MgrScene._Car.gameObject)
            {
                // Entering the right pole trigger swings the pole to the Right angle.
                _PoleState = PoleState.Right;
            }
        };

        Collider2DEvent.Get(_ExitTriLeft).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            if (other.gameObject == m_MgrScene._Car.gameObject)
            {
                m_MgrScene._Car._DriveMode = Car.DriveMode.Default;

                // Drive mode goes back to Default before AutoFinger is called on the car.
                m_MgrScene._Car.AutoFinger();
                // Restores the softer 7 Hz suspension. The right exit below does exactly the same,
                // so either exit ends the Agravic mode.
                JointSuspension2D suspension = new JointSuspension2D();
                suspension.dampingRatio = 0.7f;
                suspension.frequency = 7.0f;
                suspension.angle = 90.0f;
                m_MgrScene._Car._LeftWheelJoint.suspension = suspension;
                m_MgrScene._Car._RightWheelJoint.suspension = suspension;
            }
        };

        Collider2DEvent.Get(_ExitTriRight).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            if (other.gameObject == m_MgrScene._Car.gameObject)
            {
                m_MgrScene._Car._DriveMode = Car.DriveMode.Default;

                m_MgrScene._Car.AutoFinger();

                JointSuspension2D suspension = new JointSuspension2D();
                suspension.dampingRatio = 0.7f;
                suspension.frequency = 7.0f;
                suspension.angle = 90.0f;
                m_MgrScene._Car._LeftWheelJoint.suspension = suspension;
                m_MgrScene._Car._RightWheelJoint.suspension = suspension;
            }
        };

        Collider2DEvent.Get(_PreEnterTriLeft).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            if (other.gameObject == m_MgrScene._Car.gameObject)
            {
                // Each pre-entry trigger selects the opposite side: the left pre-entry sets Right.
                _PoleState = PoleState.Right;
            }
        };

        Collider2DEvent.Get(_PreEnterTriRight).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            if (other.gameObject == m_MgrScene._Car.gameObject)
            {
                // The right pre-entry sets Left.
                _PoleState = PoleState.Left;
            }
        };

        // Only the car's body collider is exempted here, from the road and from every collider
        // under the pole.
        Physics2D.IgnoreCollision(m_MgrScene._Car._BodyCollider.collider2D, _Road.collider2D);
        foreach (var c in _Pole.GetComponentsInChildren<Collider2D>())
        {
            Physics2D.IgnoreCollision(m_MgrScene._Car._BodyCollider.collider2D, c);
        }
    }

    /// <summary>
    /// The two pole positions; the setter maps Left to 147 and Right to 19 degrees of z rotation.
    /// </summary>
    public enum PoleState
    {
        Left,
        Right
    }
}

/*
 * Opens a pair of hinged door leaves when the car is inside this trigger at under 8 units/s, then
 * closes them six seconds later. Enter and stay both run the same check, so a car that slows down
 * inside the trigger still opens the door. Start is a coroutine that waits one second before
 * making both leaves ignore the listed colliders.
 */
using UnityEngine;
using System.Collections;

public class DouDoor : MonoBehaviour
{
    public GameObject[] _IgnoreColliders;
    public HingeJoint2D _LeftJoint;
    public HingeJoint2D _RightJoint;
    private MS_Exp m_MgrScene;
    /// <summary>
    /// True from Open until the 6-second close callback runs. While true, neither handler calls
    /// Open again, so the sound does not repeat.
    /// </summary>
    private bool m_OpenFlag;

    private IEnumerator Start()
    {
        m_MgrScene = App.MgrScene as MS_Exp;

        Collider2DEvent.Get(gameObject).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            if (other.gameObject == m_MgrScene._Car.gameObject)
            {
                // The threshold applies to the car's overall speed: at a speed of 8 or more the
                // door stays shut.
                if (m_MgrScene._Car.rigidbody2D.velocity.magnitude < 8)
                {
                    if (!m_OpenFlag)
                        Open();
                }
            }
        };

        Collider2DEvent.Get(gameObject).Event_TriggerStay2D += delegate(GameObject go, Collider2D other)
        {
            if (other.gameObject == m_MgrScene._Car.gameObject)
            {
                if (m_MgrScene._Car.rigidbody2D.velocity.magnitude < 8)
                {
                    if (!m_OpenFlag)
                        Open();
                }
            }
        };

        // For the first second after Start the leaves still collide with the listed objects.
        yield return new WaitForSeconds(1);
        foreach (var g in _IgnoreColliders)
        {
            Physics2D.IgnoreCollision(_LeftJoint.collider2D, g.collider2D);
            Physics2D.IgnoreCollision(_RightJoint.collider2D, g.collider2D);
        }
    }

    private void Open()
    {
        App.MgrAudio.MultPlay("door_open", 1f, 1f);
        m_OpenFlag = true;
        JointAngleLimits2D leftLimits = new JointAngleLimits2D();
        // The two leaves open in opposite directions: the left hinge minimum is 120 degrees and
        // the right is -120.
        leftLimits.min = 120.0f;
        JointAngleLimits2D rightLimits = new JointAngleLimits2D();
        rightLimits.min = -120.0f;
        _LeftJoint.limits = leftLimits;
        _RightJoint.limits = rightLimits;

        // After 6 seconds both minimums reset to 0 and the flag clears, so the next slow entry can
        // open the door again.
        App.MgrTool.YieldMethod(6.0f, delegate()
        {
            JointAngleLimits2D closedLimits = new JointAngleLimits2D();
            closedLimits.min = 0.0f;
            _LeftJoint.limits = closedLimits;
            _RightJoint.limits = closedLimits;
            m_OpenFlag = false;
        });
    }
}

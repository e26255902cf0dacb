/*
 * A trigger zone that puts the car into the Agravic drive mode, with suspension frequency 15 and a
 * looping track sound. The zone has no exit handler of its own, so the car stays in this mode
 * after leaving it. The mode ends only when the car enters _ExitTri or _ExitTri2. Either one stops
 * the sound, restores Default mode and frequency 7, and calls AutoFinger.
 */
using UnityEngine;

public class CiTie1 : MonoBehaviour 
{
    public GameObject _ExitTri;
    public GameObject _ExitTri2;

    MS_Exp m_MgrScene;
	void Start()
    {
        m_MgrScene = App.MgrScene as MS_Exp;
        Collider2DEvent.Get( gameObject ).Event_TriggerEnter2D += ( GameObject go, Collider2D other ) =>
            {
                if( other.gameObject == m_MgrScene._Car.gameObject )
                {
                    App.MgrAudio.Play( "track_loop", true );
                    m_MgrScene._Car._DriveMode = Car.DriveMode.Agravic;

                    // A frequency of 15, against 7 on exit, gives the wheel joints a stiffer
                    // spring while the mode is on. The struct is copied into each joint.
                    var suspension = new JointSuspension2D
                    {
                        dampingRatio = 0.7f,
                        frequency = 15,
                        angle = 90,
                    };
                    m_MgrScene._Car._LeftWheelJoint.suspension = suspension;
                    m_MgrScene._Car._RightWheelJoint.suspension = suspension;
                }
            };
        // Leaving the zone's own trigger is not handled here. Restoring the car waits for one of
        // these two exit objects.
        Collider2DEvent.Get( _ExitTri ).Event_TriggerEnter2D += ( GameObject go, Collider2D other ) =>
            {
                if( other.gameObject == m_MgrScene._Car.gameObject )
                {
                    App.MgrAudio.Stop( "track_loop" );
                    m_MgrScene._Car._DriveMode = Car.DriveMode.Default;
                    m_MgrScene._Car.AutoFinger();
                    var suspension = new JointSuspension2D
                    {
                        dampingRatio = 0.7f,
                        frequency = 7,
                        angle = 90,
                    };
                    m_MgrScene._Car._LeftWheelJoint.suspension = suspension;
                    m_MgrScene._Car._RightWheelJoint.suspension = suspension;
                }
            };
        // This repeats the first exit exactly, so the car is restored whichever exit it reaches.
        Collider2DEvent.Get( _ExitTri2 ).Event_TriggerEnter2D += ( GameObject go, Collider2D other ) =>
            {
                if( other.gameObject == m_MgrScene._Car.gameObject )
                {
                    App.MgrAudio.Stop( "track_loop" );
                    m_MgrScene._Car._DriveMode = Car.DriveMode.Default;
                    m_MgrScene._Car.AutoFinger();
                    var suspension = new JointSuspension2D
                    {
                        dampingRatio = 0.7f,
                        frequency = 7,
                        angle = 90,
                    };
                    m_MgrScene._Car._LeftWheelJoint.suspension = suspension;
                    m_MgrScene._Car._RightWheelJoint.suspension = suspension;
                }
            };
	}
}

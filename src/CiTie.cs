/*
 * A trigger zone that puts the car into the Agravic drive mode, with stiffer wheel suspension and
 * a looping track sound, while the car is inside. Leaving the zone, or entering the separate
 * _ExitTri, stops the sound and restores Default mode and a suspension frequency of 7. Only the
 * _ExitTri path also calls the car's AutoFinger.
 */
using UnityEngine;

public class CiTie : MonoBehaviour 
{
    public GameObject _ExitTri;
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
                    // JointSuspension2D is a struct, so each joint gets its own copy of this
                    // value. Frequency 15 against the 7 used on exit makes the wheels spring back
                    // faster inside the zone.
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
        // Exiting the zone itself restores the car without calling AutoFinger.
        Collider2DEvent.Get( gameObject ).Event_TriggerExit2D += ( GameObject go, Collider2D other ) =>
            {
                if( other.gameObject == m_MgrScene._Car.gameObject )
                {
                    App.MgrAudio.Stop( "track_loop" );
                    m_MgrScene._Car._DriveMode = Car.DriveMode.Default;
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
        // A car can set off both exit handlers on one pass. Both write the same mode and
        // suspension, so the end state matches, apart from the extra AutoFinger call here.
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
	}
}

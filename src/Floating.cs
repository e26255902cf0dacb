/*
 * While the car is inside this trigger, each physics step pushes its body upward with a force of
 * 15 times its mass, and a looping sound plays. Exiting the trigger clears the stored body and
 * stops the sound.
 */
using UnityEngine;

public class Floating : MonoBehaviour 
{
    Rigidbody2D m_FloatingBody;
    MS_Exp m_MgrScene;
	void Start() 
    {
        m_MgrScene = App.MgrScene as MS_Exp;
        Collider2DEvent.Get( gameObject ).Event_TriggerEnter2D += ( GameObject go, Collider2D other ) =>
            {
                if( other.gameObject == m_MgrScene._Car.gameObject )
                {
                    m_FloatingBody = m_MgrScene._Car.rigidbody2D;
                    App.MgrAudio.Play( "alalolo", true );
                }
            };
        Collider2DEvent.Get( gameObject ).Event_TriggerExit2D += ( GameObject go, Collider2D other ) =>
            {
                if( other.gameObject == m_MgrScene._Car.gameObject )
                {
                    m_FloatingBody = null;
                    App.MgrAudio.Stop( "alalolo" );
                }
            };
	}

    void FixedUpdate()
    {
        // Unity's object-to-bool test is false for null and for destroyed objects. Once the car
        // exits, the force stops.
        if( m_FloatingBody )
        {
            // Scaling by mass gives the same upward acceleration of 15 for any car. For example, a
            // mass of 2 receives a force of 30 each step.
            m_FloatingBody.AddForce( Vector2.up * m_FloatingBody.mass * 15 );
        }
    }
}

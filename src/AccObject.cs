/*
 * Pushes the scene's car while either of its wheels stays in contact with this object, but only if
 * the car is already moving in the set direction. An optional second object pushes the car along
 * the car's own local y axis while anything touches it. Both handlers are added in Start and read
 * the car through the scene manager cast to MS_Exp.
 */
using UnityEngine;

public class AccObject : MonoBehaviour 
{
    public enum AccDirection
    {
        Left,
        Right
    }
    public AccDirection _Direction = AccDirection.Right;
    public float _Force = 0.8f;
    public GameObject _PreAcc;

    MS_Exp m_MgrScene;
	void Start() 
    {
        m_MgrScene = App.MgrScene as MS_Exp;
        Collider2DEvent.Get( gameObject ).Event_ColliderStay2D += ( GameObject go, Collision2D other ) =>
            {
                if( other.gameObject == m_MgrScene._Car._LeftWheel ||
                    other.gameObject == m_MgrScene._Car._RightWheel )
                {
                    if( _Direction == AccDirection.Right )
                    {
                        // A car moving against the set direction gets nothing. For example, with
                        // Right and a velocity.x of -2, no force is applied, so this object never
                        // turns a car around.
                        if( m_MgrScene._Car.rigidbody2D.velocity.x > 0 )
                        {
                            m_MgrScene._Car.AccForce( _Force );
                        }
                    }
                    else
                    {
                        if( m_MgrScene._Car.rigidbody2D.velocity.x < 0 )
                        {
                            // A negative ratio turns AccForce's push to the left.
                            m_MgrScene._Car.AccForce( -_Force );
                        }
                    }
                }
            };

        if( _PreAcc )
        {
            Collider2DEvent.Get( _PreAcc ).Event_ColliderStay2D += ( GameObject go, Collision2D other ) =>
                {
                    // This fires for any contact, not only the car's. It adds a fixed -80000 along
                    // the car's local y on every stay callback.
                    m_MgrScene._Car.rigidbody2D.AddRelativeForce( new Vector2( 0, -80000 ) );
                };
        }
	}
}

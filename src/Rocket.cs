/*
 * A booster that bobs 0.5 units up and down and gives the car an impulse when the car passes
 * through. After each boost it fades out and turns off its collider for 3 s, then comes back. With
 * _DoubleDir it boosts the car the way the car is heading, once it moves faster than 1 unit/s.
 * Otherwise it boosts only a car that is not moving against the _Right direction, and always in
 * that direction.
 */
using UnityEngine;

public class Rocket : MonoBehaviour 
{
    MS_Exp m_MgrScene;
    public bool _Right = true;
    public bool _DoubleDir = true;
    public float _Rate = 1.0f;
    void Start() 
    {
        m_MgrScene = App.MgrScene as MS_Exp;
        // The target keeps the start x and adds 0.5 to y, and z becomes 0. PingPong runs the 1 s
        // tween back and forth.
        TweenPosition.Begin( gameObject, 1, new Vector3( transform.position.x, transform.position.y + 0.5f ) ).style = UITweener.Style.PingPong;
        Collider2DEvent.Get( gameObject ).Event_TriggerEnter2D += ( GameObject go, Collider2D other ) =>
            {
                if( other.gameObject == m_MgrScene._Car.gameObject )
                {
                    if( _DoubleDir )
                    {
                        // A car slower than 1 unit/s gets no impulse here. The rocket still fades
                        // and disables itself, so a velocity.x of 0.5 uses it up for 3 s.
                        if( m_MgrScene._Car.rigidbody2D.velocity.x > 1.0f )
                        {
                            m_MgrScene._Car.AccImpulse( _Rate );
                        }
                        else if( m_MgrScene._Car.rigidbody2D.velocity.x < -1.0f )
                        {
                            m_MgrScene._Car.AccImpulse( -1.0f * _Rate );
                        }

                        TweenAlpha.Begin( gameObject, 0.15f, 0 );
                        // Turning the collider off stops further triggers until the delayed call
                        // turns it back on.
                        collider2D.enabled = false;

                        App.MgrTool.YieldMethod( 3, () =>
                        {
                            TweenAlpha.Begin( gameObject, 0.15f, 1 );
                            collider2D.enabled = true;
                        } );
                    }
                    else 
                    {
                        if( _Right )
                        {
                            // A velocity.x of exactly 0 passes both guards. With _Right true, a
                            // car at rest gets AccImpulse(_Rate).
                            if( m_MgrScene._Car.rigidbody2D.velocity.x < 0 )
                            {
                                return;
                            }
                        }
                        if( !_Right )
                        {
                            if( m_MgrScene._Car.rigidbody2D.velocity.x > 0 )
                            {
                                return;
                            }
                        }

                        if( _Right )
                        {
                            m_MgrScene._Car.AccImpulse( _Rate );
                        }
                        else
                        {
                            // A negative rate pushes the car left.
                            m_MgrScene._Car.AccImpulse( -1.0f * _Rate );
                        }
                        
                        TweenAlpha.Begin( gameObject, 0.15f, 0 );
                        collider2D.enabled = false;

                        App.MgrTool.YieldMethod( 3, () =>
                            {
                                TweenAlpha.Begin( gameObject, 0.15f, 1 );
                                collider2D.enabled = true;
                            } );
                    }
                }
            };
	}

}

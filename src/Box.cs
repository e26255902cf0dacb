/*
 * Plays a sound when the car body or either wheel hits this object, choosing it by _IsBox. After
 * 0.1 s the car ignores this collider, so it passes through. When the object leaves view, the
 * car's IgnoreCollider is called again with false.
 */
using UnityEngine;

public class Box : MonoBehaviour 
{
    MS_Exp m_MgrScene;
    public bool _IsBox = true;
    void Start()
    {
        m_MgrScene = App.MgrScene as MS_Exp;
        Collider2DEvent.Get( gameObject ).Event_ColliderEnter2D += ( GameObject go, Collision2D other ) =>
            {
                if( other.gameObject == m_MgrScene._Car.gameObject ||
                    other.gameObject == m_MgrScene._Car._LeftWheel ||
                    other.gameObject == m_MgrScene._Car._RightWheel )
                {
                    if( _IsBox )
                    {
                        App.MgrAudio.MultPlay( "hit_box" );
                    }
                    else
                    {
                        App.MgrAudio.MultPlay( "bone_touch" );
                    }
                    // Because of the delay, the impact that started it still happens. Ignoring
                    // starts only 0.1 s later.
                    App.MgrTool.YieldMethod( 0.1f, () =>
                    {
                        m_MgrScene._Car.IgnoreCollider( GetComponent<Collider2D>() );
                    } );
                }
            };

        VisibleEvent.Get( gameObject ).Event_BecameInvisible += () =>
            {
                // This is the counterpart of the call made on impact, with the second argument
                // false. It runs on every becoming-invisible event, whether or not the box was
                // hit.
                m_MgrScene._Car.IgnoreCollider( GetComponent<Collider2D>(),false );
            };
    }
}

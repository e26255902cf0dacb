/*
 * A bridge plank. One second after Start it stops colliding with _Ignore, if that is set. When an
 * object tagged Car enters _LeftTri, its gravity scale becomes 5. A sound plays when something
 * tagged Car hits it while it is tilted past 5°.
 */
using UnityEngine;

public class SingleBridge : MonoBehaviour 
{
    public GameObject _Ignore;
    public GameObject _LeftTri;

	void Start() 
    {
	    App.MgrTool.YieldMethod( 1, () =>
        {
            if( _Ignore )
            {
                Physics2D.IgnoreCollision( collider2D, _Ignore.collider2D );
            }
        } );

        Collider2DEvent.Get( _LeftTri ).Event_TriggerEnter2D += ( GameObject go, Collider2D other ) =>
            {
                if( other.tag == "Car" )
                {
                    // Only the scale is changed here. Any plank with a gravity scale of 5 is
                    // pulled five times as hard by gravity.
                    rigidbody2D.gravityScale = 5;
                }
            };

        Collider2DEvent.Get( gameObject ).Event_ColliderEnter2D += ( GameObject go, Collision2D other ) =>
            {
                if( other.gameObject.tag == "Car" )
                {
                    // eulerAngles.z lies in 0 to 360, so a small negative tilt also passes. For
                    // example, -3° reads as 357.
                    if( transform.rotation.eulerAngles.z > 5 )
                    {
                        App.MgrAudio.Play( "rotate_down" );
                    }
                }
            };
	}
}

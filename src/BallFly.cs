/*
 * On its first collision a ball switches to negative gravity so it rises, and about one hit in ten
 * plays a sound. One second later the car stops colliding with it. A ball that has been hit
 * destroys itself once it leaves view.
 */
using UnityEngine;
using System.Collections;

public class BallFly : MonoBehaviour 
{
	void Start() 
    {
        Collider2DEvent.Get( gameObject ).Event_ColliderEnter2D += ( GameObject go, Collision2D other ) =>
            {
                rigidbody2D.gravityScale = -1;
                StartCoroutine( IE_IgnoreCollider() );
                // Random.value lies in 0 to 1, so only values above 0.9 play the sound, roughly
                // 10% of hits.
                if( UnityEngine.Random.value > 0.9f )
                {
                    App.MgrAudio.MultPlay( "balloon_fly", 0.5f );
                }
            };
        VisibleEvent.Get( gameObject ).Event_BecameInvisible += () =>
            {
                // The collision handler sets the gravity scale to -1. A ball whose scale is still
                // 0 stays alive when it goes off screen.
                if( rigidbody2D.gravityScale != 0 )
                {
                    Destroy( gameObject );
                }
            };
	}

    IEnumerator IE_IgnoreCollider()
    {
        yield return new WaitForSeconds( 1 );
        ( App.MgrScene as MS_Exp )._Car.IgnoreCollider( collider2D );
    }
}

/*
 * A bubble that remembers its spawn position, moves back there each time it is enabled, and starts
 * its Animator after _Delay seconds. When the car's body collider enters it while it still sits at
 * its start x, the car is told to follow it. End pops the bubble. A bubble with exactly one child
 * also releases the car.
 */
using UnityEngine;

public class Paopao : MonoBehaviour 
{
    public float _Delay = 0;
    MS_Exp m_MgrScene;
    Animator m_Animator;
    float m_StartX;
    Vector3 m_StartPos;

    void Awake()
    {
        m_StartPos = transform.position;

        // The handler is added once here, so a bubble enabled again still catches the car once a
        // contact.
        Collider2DEvent.Get( gameObject ).Event_TriggerEnter2D += ( GameObject go, Collider2D other ) =>
            {
                // The check is against the body collider only, so wheel contacts do not capture
                // the car.
                if ( other.gameObject == m_MgrScene._Car._BodyCollider )
                {
                    // Only a bubble that has not yet moved in x can capture the car. Once the
                    // animation shifts it, contacts are ignored.
                    if ( transform.position.x == m_StartPos.x )
                    {
                        App.MgrAudio.Play( "bubble_click2" );
                        m_MgrScene._Car.Follow( gameObject );
                    }
                }
            };
    }

    void OnEnable()
    {
        // OnEnable runs right after Awake on activation, so m_MgrScene is set before the trigger
        // handler can fire.
        m_MgrScene = App.MgrScene as MS_Exp;
        transform.position = m_StartPos;

        m_Animator = GetComponent<Animator>();
        // The bubble holds still for the delay. For example, a _Delay of 1.5 leaves it at its
        // start for 1.5 s before the animation runs.
        m_Animator.enabled = false;

        App.MgrTool.YieldMethod( _Delay, () =>
        {
            m_Animator.enabled = true;
        } );
    }

    void End()
    {
        // With exactly one child, StopFollow runs even when the bubble is off screen. The pop
        // sound plays only if it is visible.
        if( transform.childCount == 1 )
        {
            if( renderer.isVisible )
            {
                App.MgrAudio.MultPlay( "big_bubble_pop" );
            }
            
            m_MgrScene._Car.StopFollow( gameObject );
        }
        else if( renderer.isVisible )
        {
            // Other bubbles only pop at half volume when visible and leave the car alone.
            App.MgrAudio.MultPlay( "big_bubble_pop" ).volume = 0.5f;
        }
    }
}

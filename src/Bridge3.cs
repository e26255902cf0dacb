/*
 * Runs a two-handle lift bridge as a state machine. Hitting the right handle while the bridge is
 * Down starts MoveUp, and hitting the left handle while it is Up starts MoveDown. Each move brakes
 * the car and takes control from it, turns one handle, and tweens the platform while the wheels
 * spin for 3 s. It then turns the other handle and sets the resting state, which gives control
 * back. The sequence is a chain of delayed callbacks, so the setter returns at once and the
 * resting state arrives about 4.5 s later.
 */
using UnityEngine;

public class Bridge3 : MonoBehaviour 
{
    public enum State
    {
        Down,
        Up,
        MoveUp,
        MoveDown,
    }
    /// <summary>
    /// Starts as Down, the enum's default value, so the first move can only be MoveUp from the
    /// right handle.
    /// </summary>
    State m_State;
    public State _State
    {
        get{ return m_State; }
        set
        {
            // Assigning the current state again does nothing. This keeps repeated contacts from
            // restarting a move or replaying sounds.
            if( value == m_State )
            {
                return;
            }
            
            switch( value )
            {
            case State.Down:
                // Down and Up only give control back. The handle and platform positions were
                // already set by the move that led here.
                m_MgrScene._Car._ControlState = Car.ControlState.PlayerControl;
                break;
            case State.Up:
                m_MgrScene._Car._ControlState = Car.ControlState.PlayerControl;
                break;
            // Timeline of MoveUp. At 0 s _Left turns to 0°. At 0.5 s the pulley loop starts and
            // the platform tweens to _UpPos over 3 s. At 3.5 s the loop is removed. At 4 s _Right
            // turns to -90°. At 4.5 s the state becomes Up.
            case State.MoveUp:
                m_MgrScene._Car._DriveState = Car.DriveState.Brake;
                m_MgrScene._Car._ControlState = Car.ControlState.LostControl;

                App.MgrAudio.MultPlay( "handle_turn" );
                iTween.RotateTo( _Left, iTween.Hash( "rotation", new Vector3( 0, 0, 0 ), "time", .5f, "easetype", iTween.EaseType.linear ) );
                App.MgrTool.YieldMethod( 0.5f, () =>
                {
                    // The loop starts 0.3 s into its clip.
                    App.MgrAudio.Play( "pulley_metal", true ).time = 0.3f;

                    WheelsBegin();
                    TweenPosition.Begin( _Move, 3, _UpPos ).ignoreTimeScale = false;
                    App.MgrTool.YieldMethod( 3, () =>
                    {
                        App.MgrAudio.DestroyAudio( "pulley_metal", 0 );
                        App.MgrTool.YieldMethod( 0.5f, () =>
                        {
                            App.MgrAudio.MultPlay( "handle_turn" );
                            iTween.RotateTo( _Right, iTween.Hash( "rotation", new Vector3( 0, 0, -90 ), "time", .5f, "easetype", iTween.EaseType.linear ) );
                            App.MgrTool.YieldMethod( 0.5f, () =>
                            {
                                // This goes back through the setter and ends with m_State set to
                                // Up. The outer call stored MoveUp long before, so the bridge
                                // reads MoveUp for the whole 4.5 s.
                                _State = State.Up;
                            } );
                        } );
                    } );
                } );
                break;
            // The mirror of MoveUp. _Right returns to 0°, the platform goes to _DownPos, and _Left
            // turns to 90° before the state becomes Down.
            case State.MoveDown:
                m_MgrScene._Car._DriveState = Car.DriveState.Brake;
                m_MgrScene._Car._ControlState = Car.ControlState.LostControl;

                App.MgrAudio.MultPlay( "handle_turn" );
                iTween.RotateTo( _Right, iTween.Hash( "rotation", new Vector3( 0, 0, 0 ), "time", .5f, "easetype", iTween.EaseType.linear ) );
                App.MgrTool.YieldMethod( 0.5f, () =>
                {
                    App.MgrAudio.Play( "pulley_metal", true ).time = 0.3f;

                    WheelsBegin();
                    TweenPosition.Begin( _Move, 3, _DownPos ).ignoreTimeScale = false;
                    App.MgrTool.YieldMethod( 3, () =>
                    {
                        App.MgrAudio.DestroyAudio( "pulley_metal", 0 );
                        App.MgrTool.YieldMethod( 0.5f, () =>
                        {
                            App.MgrAudio.MultPlay( "handle_turn" );
                            iTween.RotateTo( _Left, iTween.Hash( "rotation", new Vector3( 0, 0, 90 ), "time", .5f, "easetype", iTween.EaseType.linear ) );
                            App.MgrTool.YieldMethod( 0.5f, () =>
                            {
                                _State = State.Down;
                            } );
                        } );
                    } );
                } );
                break;
            }
            
            // The state is stored only after the switch. While the switch runs, the getter still
            // returns the old value.
            m_State = value;
        }
    }
    public GameObject _Move;
    public GameObject _Left;
    public GameObject _Right;

    public Vector3 _UpPos;
    public Vector3 _DownPos;

    public GameObject[] _Wheels;

    MS_Exp m_MgrScene;
	void Start() 
    {
        m_MgrScene = App.MgrScene as MS_Exp;

        Collider2DEvent.Get( _Right ).Event_ColliderEnter2D += ( GameObject go, Collision2D other ) =>
            {
                // Checking the state here means contacts during either move, or with the wrong
                // handle, are ignored.
                if( other.gameObject == m_MgrScene._Car.gameObject && _State == State.Down )
                {
                    _State = State.MoveUp;
                }
            };

        Collider2DEvent.Get( _Left ).Event_ColliderEnter2D += ( GameObject go, Collision2D other ) =>
            {
                if( other.gameObject == m_MgrScene._Car.gameObject && _State == State.Up )
                {
                    _State = State.MoveDown;
                }
            };
	}
    
    void WheelsBegin()
    {
        // Each wheel turns linearly to z 2000° over 3 s, the same length as the platform tween
        // started beside it.
        foreach( var w in _Wheels )
        {
            iTween.RotateTo( w, iTween.Hash( "rotation", new Vector3( 0, 0, 2000 ), "time", 3, "easetype", iTween.EaseType.linear ) );
        }
    }
}

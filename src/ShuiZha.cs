/*
 * Runs a lock. A water body rests at one of three heights and a set of doors at one of two, each
 * behind a state property whose setter moves the objects. Trigger zones snap the lock at once:
 * _UpTri gives doors down and water up, _DownTri gives doors up and water down, and the optional
 * _MidTri gives doors up and water mid. When the water is not up, _WaterTri starts a sequence: the
 * doors tween down over 0.5 s, then the water rises over 5 s carrying the car as a child, then
 * settles at Up. While the water is rising, all these zones are ignored.
 */
using UnityEngine;

public class ShuiZha : MonoBehaviour 
{
    public enum WaterState
    {
        Up,
        Down,
        Mid,
        MoveUp,
    }
    /// <summary>
    /// Both states start at their first member, Up. Because the setters skip equal values,
    /// assigning Up first does nothing, and the objects keep their scene positions.
    /// </summary>
    WaterState m_WaterState;
    public enum DoorState
    {
        Up,
        Down,
        MoveDown,
    }
    DoorState m_DoorState;

    public GameObject _Water;
    public GameObject _UpTri;
    public GameObject _DownTri;
    public GameObject _MidTri;
    public GameObject[] _Doors;

    public GameObject _WaterTri;

    public float _WaterUpPos;
    public float _WaterDownPos;
    public float _WaterMidPos;

    public float _DoorUpPos;
    public float _DoorDownPos;

    MS_Exp m_MgrScene;
    public WaterState _WaterState
    {
        get{ return m_WaterState; }
        set
        {
            if( value == m_WaterState )
            {
                return;
            }
            
            switch( value )
            {
            case WaterState.Up:
                // Only local y changes. x is kept and z becomes 0, since the two-argument Vector3
                // sets z to 0.
                _Water.transform.localPosition = new Vector3( _Water.transform.localPosition.x, _WaterUpPos );
                break;
            case WaterState.Down:
                _Water.transform.localPosition = new Vector3( _Water.transform.localPosition.x, _WaterDownPos );
                break;
            case WaterState.Mid:
                _Water.transform.localPosition = new Vector3( _Water.transform.localPosition.x, _WaterMidPos );
                break;
            case WaterState.MoveUp:
                // Only the trigger colliders under the water are switched off during the rise. The
                // callback re-enables every trigger among them.
                foreach( var tri in m_WaterTris )
                {
                    if( tri.isTrigger )
                    {
                        tri.enabled = false;
                    }
                }

                App.MgrAudio.Play( "water_grow_loop", true );
                TweenPosition.Begin( _Water, 5, new Vector3( _Water.transform.localPosition.x, _WaterUpPos ) );
                // While parented, the car moves with the water tween. It is unparented before the
                // state is set to Up.
                m_MgrScene._Car.transform.parent = _Water.transform;
                App.MgrTool.YieldMethod( 5, () =>
                    {
                        m_MgrScene._Car.transform.parent = null;
                        // This goes back through the setter. Up snaps the water to _WaterUpPos,
                        // which is where the tween ends, and stores Up over the MoveUp stored when
                        // the rise began.
                        _WaterState = WaterState.Up;

                        foreach( var tri in m_WaterTris )
                        {
                            if( tri.isTrigger )
                            {
                                tri.enabled = true;
                            }
                        }

                        App.MgrAudio.DestroyAudio( "water_grow_loop", 0 );
                    } );
                break;
            }
            
            // The state is stored after the switch, so during the rise the getter reads MoveUp,
            // and that blocks the trigger zones.
            m_WaterState = value;
        }
    }
    public DoorState _DoorState
    {
        get{ return m_DoorState; }
        set
        {
            if( value == m_DoorState )
            {
                return;
            }
            
            switch( value )
            {
            case DoorState.Up:
                {
                    foreach( var d in _Doors )
                    {
                        d.transform.localPosition = new Vector3( d.transform.localPosition.x, _DoorUpPos );
                    }
                }
                break;
            case DoorState.Down:
                {
                    foreach( var d in _Doors )
                    {
                        d.transform.localPosition = new Vector3( d.transform.localPosition.x, _DoorDownPos );
                    }
                }
                break;
            case DoorState.MoveDown:
                {
                    App.MgrAudio.Play( "sluices_close" );
                    foreach( var d in _Doors )
                    {
                        TweenPosition.Begin( d, 0.5f, new Vector3( d.transform.localPosition.x, _DoorDownPos ) );
                    }
                    App.MgrTool.YieldMethod( 0.5f, () =>
                    {
                        // The water starts rising only after the 0.5 s door close.
                        _WaterState = WaterState.MoveUp;
                    } );
                }
                break;
            }
            
            // After the close sequence, the door state stays MoveDown. A later _UpTri sets Down,
            // which differs, so the doors are placed at _DoorDownPos again.
            m_DoorState = value;
        }
    }
    Collider2D[] m_WaterTris;
	void Start() 
    {
        m_MgrScene = App.MgrScene as MS_Exp;
        // Collected once in Start, so colliders added under _Water later are not switched during a
        // rise.
        m_WaterTris = _Water.GetComponentsInChildren<Collider2D>();

        Collider2DEvent.Get( _UpTri ).Event_TriggerEnter2D += ( GameObject go, Collider2D other ) =>
            {
                if( other.gameObject == m_MgrScene._Car.gameObject )
                {
                    if( _WaterState == WaterState.MoveUp )
                    {
                        return;
                    }
                    // The doors are set before the water, so both reach their positions in the
                    // same call.
                    _DoorState = DoorState.Down;
                    _WaterState = WaterState.Up;
                }
            };
        
        Collider2DEvent.Get( _DownTri ).Event_TriggerEnter2D += ( GameObject go, Collider2D other ) =>
            {
                if( other.gameObject == m_MgrScene._Car.gameObject )
                {
                    if( _WaterState == WaterState.MoveUp )
                    {
                        return;
                    }
                    _DoorState = DoorState.Up;
                    _WaterState = WaterState.Down;
                }
            };

        if ( _MidTri )
        {
            Collider2DEvent.Get( _MidTri ).Event_TriggerEnter2D += ( GameObject go, Collider2D other ) =>
                {
                    if ( other.gameObject == m_MgrScene._Car.gameObject )
                    {
                        if( _WaterState == WaterState.MoveUp )
                        {
                            return;
                        }
                        _DoorState = DoorState.Up;
                        _WaterState = WaterState.Mid;
                    }
                };
        }

        Collider2DEvent.Get( _WaterTri ).Event_TriggerEnter2D += ( GameObject go, Collider2D other ) =>
            {
                if( other.gameObject == m_MgrScene._Car.gameObject )
                {
                    // Water that is Down or Mid starts the close and rise. Water that is Up or
                    // MoveUp is left as it is.
                    if( _WaterState == WaterState.Up || _WaterState == WaterState.MoveUp )
                    {
                        return;
                    }
                    _DoorState = DoorState.MoveDown;
                }
            };
    }
}

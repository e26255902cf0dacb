/*
 * Bounces the car off a sprung bridge. The car must enter the trigger moving right above 2 units/s
 * or, on a _DownTri bridge, falling faster than 3 units/s. The bridge is then made light for 0.5 s
 * and heavy again. After another 0.1 s the car gets the _AddForce impulse, 30% of it when falling.
 * FixedUpdate lays out the spring sprites between the bridge and its bottom while the bridge is
 * visible.
 */
using UnityEngine;

public class SpringBridge : MonoBehaviour
{
    /// <summary>
    /// Mass restored 0.5 s after a bounce starts.
    /// </summary>
    public float _UpMass = 20000;
    public Transform[] _LeftSprings;
    public Transform[] _RightSprings;
    public GameObject _EnterTri;
    public Transform _Bottom;
    public Transform _Bridge;
    public SpriteRenderer _BridgeSprite;

    public Vector2 _AddForce;

    public bool _DownTri;

    private float m_LeftX;
    private float m_RightX;
    /// <summary>
    /// Time of the last bounce; a bounce within 3 seconds of the previous one is refused. Since it
    /// starts at 0, no bounce happens in the first 3 seconds of play.
    /// </summary>
    private float m_Time;
    private MS_Exp m_MgrScene;


    void Start()
    {
        m_MgrScene = App.MgrScene as MS_Exp;
        m_LeftX = _LeftSprings[0].position.x;
        m_RightX = _RightSprings[0].position.x;

        Collider2DEvent.Get(_EnterTri).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            if (other.gameObject == m_MgrScene._Car.gameObject)
            {
                // Read at entry, so the later impulse uses the fall state at that moment, not 0.6
                // s later.
                bool fromDown = m_MgrScene._Car.rigidbody2D.velocity.y < -3f;
                if (m_MgrScene._Car.rigidbody2D.velocity.x > 2.0f || (_DownTri && fromDown))
                {
                    if (Time.time - m_Time > 3.0f)
                    {
                        m_Time = Time.time;
                        _Bridge.rigidbody2D.mass = 10.0f;
                        App.MgrTool.YieldMethod(0.5f, delegate()
                        {
                            _Bridge.rigidbody2D.mass = _UpMass;
                            App.MgrTool.YieldMethod(0.1f, delegate()
                            {
                                if (fromDown)
                                {
                                    m_MgrScene._Car.rigidbody2D.AddForce(_AddForce * 0.3f, ForceMode2D.Impulse);
                                }
                                else
                                {
                                    m_MgrScene._Car.rigidbody2D.AddForce(_AddForce, ForceMode2D.Impulse);
                                }
                            });
                        });
                    }
                    else
                    {
                        // Entries inside the cooldown, and cars that do not qualify, set the mass
                        // to 300, between the bounce value of 10 and _UpMass.
                        _Bridge.rigidbody2D.mass = 300.0f;
                    }
                }
                else
                {
                    _Bridge.rigidbody2D.mass = 300.0f;
                }
            }
        };
    }

    private void FixedUpdate()
    {
        if (_BridgeSprite.isVisible)
        {
            UpdateSprings();
        }
    }

    private void UpdateSprings()
    {
        float dis = _Bridge.position.y - _Bottom.position.y;
        // Springs come in pairs placed at the same height, and d is the spacing between pairs.
        // With 6 springs (3 pairs) and a gap of 3, d is 1 and the pairs sit 0.5, 1.5 and 2.5 below
        // the bridge. Array lengths must be even.
        float d = dis / (_LeftSprings.Length / 2);
        for (int i = 0; i < _LeftSprings.Length; i += 2)
        {
            _LeftSprings[i].position = new Vector3(m_LeftX, _Bridge.position.y - d * 0.5f - i * 0.5f * d);
            _LeftSprings[i + 1].position = new Vector3(m_LeftX, _Bridge.position.y - d * 0.5f - i * 0.5f * d);
        }
        // The right side uses d computed from the left array's length.
        for (int i = 0; i < _RightSprings.Length; i += 2)
        {
            _RightSprings[i].position = new Vector3(m_RightX, _Bridge.position.y - d * 0.5f - i * 0.5f * d);
            _RightSprings[i + 1].position = new Vector3(m_RightX, _Bridge.position.y - d * 0.5f - i * 0.5f * d);
        }
    }
}

/*
 * Drives a 2D physics car from touch input. Finger events and AutoFinger request a DriveState, and
 * its setter checks control and mode, starts an iTween fade of m_CurrentSpeed, and sets sounds,
 * wheel locks and the dino animation. Each FixedUpdate, Control pushes that speed into the wheel
 * bodies, or applies forces to the body in Agravic mode, then corrects tilt and sets the engine
 * loop volume. Start must keep its order: InitCarData rebuilds the wheels before OnLandListener
 * hooks their contact events, which keep m_TouchCollider current for braking, jumping and tilt
 * correction. Other objects call the public methods to add thrust, attach the car to a spring, or
 * play dino reactions.
 */
using UnityEngine;
using System.Collections;

public class Car : MonoBehaviour
{
    public enum ControlState
    {
        PlayerControl,
        SystemControl,
        LostControl
    }

    /// <summary>
    /// Arrived is terminal, because once it is stored the setter rejects every later request.
    /// PreArrived accepts only Arrived after it.
    /// </summary>
    public enum DriveState
    {
        Forward,
        Back,
        Brake,
        Jump,
        Inertia,
        Arrived,
        PreArrived
    }

    public enum DriveMode
    {
        Default,
        Agravic
    }

    public GameObject[] _WheelPrefabs;
    public GameObject[] _TopLightPrefabs;
    public GameObject[] _RocketPrefabs;
    public GameObject[] _SmokePrefabs;
    public GameObject[] _PropPrefabs;
    public GameObject _DinoPrefab;
    public GameObject _LeftWheel;
    public GameObject _RightWheel;
    public WheelJoint2D _LeftWheelJoint;
    public WheelJoint2D _RightWheelJoint;
    public HingeJoint2D _LeftWheelSpring;
    public HingeJoint2D _RightWheelSpring;
    public GameObject _TopLight;
    public Transform _TopLightPos;
    public GameObject _GCenter;
    public GameObject _Body;
    public GameObject _BodyCollider;
    public GameObject _Rocker;
    public GameObject _HuoYan;

    Rigidbody2D m_Rigidbody;
    Transform m_Transform;

    /// <summary>
    /// Wheel bodies, left at 0 and right at 1, filled by InitCarData. DefaultDrive reads the
    /// fixedAngle of index 0 as the brake lock for both wheels.
    /// </summary>
    Rigidbody2D[] m_Wheels = new Rigidbody2D[2];
    /// <summary>
    /// Set while either wheel stays in contact with something not carrying the excluded tag. It is
    /// cleared when either wheel leaves contact, so one wheel lifting clears it until the next stay
    /// event.
    /// </summary>
    bool m_TouchCollider = true;

    Vector2 m_AgravicDirection = Vector2.right;
    /// <summary>
    /// Set once by InitAgravicForce and added every physics step in Agravic mode, where gravity
    /// scale is 0.
    /// </summary>
    Vector2 m_AgravicForce;

    Animator m_DinoAnim;
    Vector2 m_DinoPos = new Vector2(-3.54f, -1.58f);
    /// <summary>
    /// Last time a touch was present. The dino idle callback waits for 8 seconds without one.
    /// </summary>
    float m_StopTime;
    AudioSource m_EngineLoop;

    float m_ForwardSpeed = 15;
    float m_BackSpeed = -15;
    /// <summary>
    /// Target horizontal wheel velocity, written only through ChangeSpeed by iTween fades. A
    /// negative value means reverse.
    /// </summary>
    float m_CurrentSpeed;

    /// <summary>
    /// Handle of the running IE_HuoYan, so AccImpulse can restart the flame instead of stacking a
    /// second run.
    /// </summary>
    Coroutine m_HuoJian;

    ControlState m_ControlState;
    public ControlState _ControlState
    {
        get { return m_ControlState; }
        set
        {
            if (value == m_ControlState)
            {
                return;
            }
            m_ControlState = value;
            switch (value)
            {
                case ControlState.LostControl:
                    // m_ControlState is already LostControl here, so the drive setter refuses this
                    // request: the car keeps the Brake that every caller sets just before.
                    _DriveState = DriveState.Inertia;
                    break;
                case ControlState.PlayerControl:

                    break;
                case ControlState.SystemControl:

                    break;
            }
        }
    }

    /// <summary>
    /// Tweens m_CurrentSpeed from from to to over time seconds, and iTween calls ChangeSpeed by
    /// name on each update. Callers stop earlier tweens on this object first, so two fades never
    /// overwrite each other.
    /// </summary>
    void FadeSpeed(float from, float to, float time, iTween.EaseType type = iTween.EaseType.linear)
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", from, "to", to, "onupdate", "ChangeSpeed", "easetype", type, "time", time));
    }

    void ChangeSpeed(float value)
    {
        m_CurrentSpeed = value;
    }

    /// <summary>
    /// Only PlayerControl and LostControl drive. Under LostControl, Drive keeps applying whatever
    /// m_CurrentSpeed holds, because the drive setter refuses new requests. SystemControl leaves
    /// the car to physics and joints.
    /// </summary>
    void Control()
    {
        switch (_ControlState)
        {
            case ControlState.PlayerControl:
                Drive();
                break;
            case ControlState.LostControl:
                Drive();
                break;
            case ControlState.SystemControl:
                break;
        }
    }


    DriveMode m_DriveMode;
    /// <summary>
    /// Default restores gravity scale 1 on the body and both wheels. Agravic turns gravity off and
    /// takes the push direction from the sign of horizontal velocity, keeping the previous
    /// direction when it is exactly 0. It then unlocks the wheels and fades the target to 15 with
    /// the current sign. Mathf.Sign gives 1 for 0, so a stopped car fades to +15.
    /// </summary>
    public DriveMode _DriveMode
    {
        get { return m_DriveMode; }
        set
        {
            if (value == m_DriveMode)
            {
                return;
            }
            switch (value)
            {
                case DriveMode.Default:
                    _LeftWheel.rigidbody2D.gravityScale = 1;
                    _RightWheel.rigidbody2D.gravityScale = 1;
                    m_Rigidbody.gravityScale = 1;
                    break;
                case DriveMode.Agravic:
                    if (m_Rigidbody.velocity.x > 0)
                    {
                        m_AgravicDirection = Vector2.right;
                    }
                    else if (m_Rigidbody.velocity.x < 0)
                    {
                        m_AgravicDirection = -Vector2.right;
                    }
                    _LeftWheel.rigidbody2D.fixedAngle = false;
                    _RightWheel.rigidbody2D.fixedAngle = false;
                    _LeftWheel.rigidbody2D.gravityScale = 0;
                    _RightWheel.rigidbody2D.gravityScale = 0;
                    m_Rigidbody.gravityScale = 0;
                    iTween.Stop(gameObject);
                    FadeSpeed(m_CurrentSpeed, 15 * Mathf.Sign(m_CurrentSpeed), 1);
                    m_DinoAnim.SetBool("IsDriving", true);
                    break;
            }
            m_DriveMode = value;
        }
    }

    [SerializeField]
    DriveState m_DriveState = DriveState.Inertia;
    public DriveState _DriveState
    {
        get { return m_DriveState; }
        set
        {
            // Drive requests are dropped unless the player has control, so LostControl and
            // SystemControl keep whatever state the car had.
            if (_ControlState != ControlState.PlayerControl)
            {
                return;
            }
            if (_DriveMode == DriveMode.Agravic)
            {
                return;
            }
            if (value == m_DriveState || m_DriveState == DriveState.Arrived)
            {
                return;
            }
            if (value != DriveState.Arrived && m_DriveState == DriveState.PreArrived)
            {
                return;
            }
            // Cancels any running fade before a case starts its own. Brake and Jump start none, so
            // the target freezes at its value at this point. An airborne Jump also passes through
            // here before returning.
            iTween.Stop(gameObject);
            switch (value)
            {

                case DriveState.Back:
                    m_DinoAnim.SetBool("IsDriving", true);
                    for (int i = 0; i < m_Wheels.Length; ++i)
                    {
                        m_Wheels[i].fixedAngle = false;
                    }
                    // Reversing while rolling right faster than 1 makes the setter call itself
                    // with Brake and return, so Brake is stored instead of Back. For example, from
                    // Forward at x-velocity 4, a Back request leaves the car in Brake, and a later
                    // request is needed to reverse.
                    if (_DriveState == DriveState.Forward || _DriveState == DriveState.Inertia)
                    {
                        if (m_Rigidbody.velocity.x > 1)
                        {
                            _DriveState = DriveState.Brake; return;
                        }
                    }
                    // The engine start sound plays only when the car is nearly stationary, at a
                    // speed under 2.
                    if (m_Rigidbody.velocity.magnitude < 2)
                    {
                        App.MgrAudio.Play("engine_start", false, 1, 1);
                    }
                    // The fade starts at -3 rather than at the current target, so reversing gets
                    // an immediate push and reaches -15 after 1.5 s.
                    FadeSpeed(-3, m_BackSpeed, 1.5f);
                    break;
                case DriveState.Brake:
                    // The brake sound plays only with a wheel on the ground. Volume is speed*0.1
                    // and pitch is speed*0.1+0.5, both clamped to 0..1, so speed 8 gives volume
                    // 0.8 and pitch 1.
                    if (m_TouchCollider)
                    {
                        // 急刹车
                        App.MgrAudio.DestroyAudio("engine_start");
                        var brakes = App.MgrAudio.MultPlay("digger_brakes", 1, 1);
                        brakes.volume = Mathf.Clamp01(Mathf.Abs(m_Rigidbody.velocity.magnitude * 0.1f));
                        brakes.pitch = Mathf.Clamp01(Mathf.Abs(m_Rigidbody.velocity.magnitude * 0.1f + 0.5f));

                    }
                    m_DinoAnim.SetBool("IsDriving", false);
                    Surprise();
                    // Locking wheel rotation is the braking itself, and DefaultDrive stops setting
                    // wheel velocity while wheel 0 is locked.
                    for (int i = 0; i < m_Wheels.Length; ++i)
                    {
                        m_Wheels[i].fixedAngle = true;
                    }




                    break;
                case DriveState.Forward:
                    m_DinoAnim.SetBool("IsDriving", true);
                    for (int i = 0; i < m_Wheels.Length; ++i)
                    {
                        m_Wheels[i].fixedAngle = false;
                    }
                    // This mirrors Back: from Back or Inertia while moving left faster than 1, a
                    // Forward request stores Brake instead.
                    if (_DriveState == DriveState.Back || _DriveState == DriveState.Inertia)
                    {
                        if (m_Rigidbody.velocity.x < -1)
                        {
                            _DriveState = DriveState.Brake; return;
                        }
                    }
                    if (m_Rigidbody.velocity.magnitude < 2)
                    {
                        App.MgrAudio.Play("engine_start", false, 1, 1);
                    }
                    FadeSpeed(3, m_ForwardSpeed, 1.5f);

                    break;
                case DriveState.Inertia:
                    m_DinoAnim.SetBool("IsDriving", false);
                    FadeSpeed(m_CurrentSpeed, 0, 1);
                    break;
                case DriveState.Jump:
                    // An airborne jump returns before the state is stored, so a later Jump can
                    // still be accepted once the car lands.
                    if (!m_TouchCollider)
                    {
                        return;
                    }
                    Surprise();
                    // Applied once, along the car's own up axis, not along world up.
                    m_Rigidbody.AddRelativeForce(Vector2.up * 1.5e6f);
                    break;
                case DriveState.Arrived:
                    // Brakes the same way as Brake, then plays the engine stop sound and hands
                    // Laugh to App.MgrTool.YieldMethod with the argument 1. From here on
                    // UpdateEngineVolume keeps the loop muted.
                    if (m_TouchCollider)
                    {
                        // 急刹车
                        App.MgrAudio.DestroyAudio("engine_start");
                        var brakes = App.MgrAudio.MultPlay("digger_brakes", 1, 1);
                        brakes.volume = Mathf.Clamp01(Mathf.Abs(m_Rigidbody.velocity.magnitude * 0.1f));

                        brakes.pitch = Mathf.Clamp01(Mathf.Abs(m_Rigidbody.velocity.magnitude * 0.1f + 0.5f));

                    }
                    m_DinoAnim.SetBool("IsDriving", false);
                    Surprise();
                    for (int i = 0; i < m_Wheels.Length; ++i)
                    {
                        m_Wheels[i].fixedAngle = true;
                    }
                    App.MgrAudio.Play("engine_stop", false, 1, 1);

                    App.MgrTool.YieldMethod(1, delegate
                    {
                        Laugh();


                    });


                    break;
                case DriveState.PreArrived:
                    m_DinoAnim.SetBool("IsDriving", true);
                    for (int i = 0; i < m_Wheels.Length; ++i)
                    {
                        m_Wheels[i].fixedAngle = false;
                    }
                    // Restarts the forward fade only when moving right slower than 3, so a car
                    // already under way keeps its current target.
                    if (m_Rigidbody.velocity.x < 3)
                    {
                        FadeSpeed(3, m_ForwardSpeed, 1.5f);
                    }
                    break;

            }
            // Stored only after the case ran. The nested Brake calls above have already stored
            // Brake themselves and returned early.
            m_DriveState = value;
        }
    }

    void Drive()
    {
        switch (_DriveMode)
        {
            case DriveMode.Default:
                DefaultDrive();
                break;
            case DriveMode.Agravic:
                AgravicDrive();
                break;
        }

    }

    /// <summary>
    /// Wheels are only ever sped up toward the target. If wheel 0 already moves faster than it in
    /// either direction, for example 20 downhill against a target of 15, nothing is set. Otherwise
    /// both wheels get the target x-velocity together with the body's own y-velocity, so falls are
    /// not damped.
    /// </summary>
    void DefaultDrive()
    {
        CheckRot();
        if (m_Wheels[0].fixedAngle)
        {
            return;
        }
        if (Mathf.Abs(m_Wheels[0].velocity.x) > Mathf.Abs(m_CurrentSpeed))
        {
            return;
        }
        for (int i = 0; i < m_Wheels.Length; ++i)
        {
            m_Wheels[i].velocity = new Vector2(m_CurrentSpeed, m_Rigidbody.velocity.y);
        }

    }

    /// <summary>
    /// Below speed 15, adds mass*10 each step along m_AgravicDirection. It then always adds
    /// m_AgravicForce. Both forces act in the car's local frame, so they turn with the body.
    /// </summary>
    void AgravicDrive()
    {
        if (m_Rigidbody.velocity.magnitude < 15)
        {
            m_Rigidbody.AddRelativeForce(m_AgravicDirection * m_Rigidbody.mass * 10);
        }
        m_Rigidbody.AddRelativeForce(m_AgravicForce);



    }

    /// <summary>
    /// Maps z into -180..180, so 300 becomes -60, then applies a torque opposite to the tilt. Past
    /// ±70 it uses factor 3000 whether or not the car is grounded. A grounded car is corrected only
    /// past ±50 with factor 2000, and an airborne one past ±15 with factor 1000. For example,
    /// airborne at -30 the torque is 30000.
    /// </summary>
    void CheckRot()
    {
        float z = m_Transform.rotation.eulerAngles.z;
        if (z > 180)
        {
            z -= 360;
        }
        if (z > 70 || z < -70)
        {
            m_Rigidbody.AddTorque(-z * 3000);
            return;
        }
        if (m_TouchCollider)
        {
            if (z > 50 || z < -50)
            {
                m_Rigidbody.AddTorque(-z * 2000);
            }
            return;
        }
        if (z > 15 || z < -15)
        {
            m_Rigidbody.AddTorque(-z * 1000);
        }
    }
    /// <summary>
    /// Subscribes to the objects currently held in _LeftWheel and _RightWheel, so it must run after
    /// InitCarData has created them.
    /// </summary>
    void OnLandListener()
    {
        Collider2DEvent.Get(gameObject).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            // Trigger on the body: tags AO or Water surprise the dino above speed 3, and LianZi
            // plays one of four chain sounds.
            if (other.gameObject.tag == "AO" || other.gameObject.tag == "Water")
            {
                if (m_Rigidbody.velocity.magnitude > 3)
                {
                    Surprise();
                }
            }
            if (other.gameObject.tag == "LianZi")
            {
                App.MgrAudio.RandomPlay(new string[] { "chain_1", "chain_2", "chain_3", "chain_4" }, false);
            }
        };

        // Stay events on either wheel set contact, and the trigger and collision exits below clear
        // it.
        Collider2DEvent.Get(_LeftWheel).Event_ColliderStay2D += delegate(GameObject go, Collision2D other)
        {
            if (other.gameObject && other.gameObject.tag != "Fuck")
            {
                m_TouchCollider = true;
            }
        };


        Collider2DEvent.Get(_RightWheel).Event_ColliderStay2D += delegate(GameObject go, Collision2D other)
        {
            if (other.gameObject && other.gameObject.tag != "Fuck")
            {
                m_TouchCollider = true;
            }
        };
        Collider2DEvent.Get(_LeftWheel).Event_TriggerExit2D += delegate(GameObject go, Collider2D other)
        {
            if (other.gameObject && other.gameObject.tag != "Fuck")
            {
                m_TouchCollider = false;
            }
        };
        Collider2DEvent.Get(_RightWheel).Event_TriggerExit2D += delegate(GameObject go, Collider2D other)
        {
            if (other.gameObject && other.gameObject.tag != "Fuck")
            {
                m_TouchCollider = false;
            }
        };

        Collider2DEvent.Get(_LeftWheel).Event_ColliderExit2D += delegate(GameObject go, Collision2D other)
        {
            if (other.gameObject && other.gameObject.tag != "Fuck")
            {
                m_TouchCollider = false;
            }
        };
        Collider2DEvent.Get(_RightWheel).Event_ColliderExit2D += delegate(GameObject go, Collision2D other)
        {
            if (other.gameObject && other.gameObject.tag != "Fuck")
            {
                m_TouchCollider = false;
            }
        };

        // The landing sound plays only on the first contact after being airborne, falling faster
        // than 3, in Default mode. SingleBridge compares the Euler z in Unity's 0..360 range, so
        // tilts like 350 also pass the test against 5. Hit reacts above speed 6, and CenterBridge
        // plays its sound above speed 5.
        Collider2DEvent.Get(_RightWheel).Event_ColliderEnter2D += delegate(GameObject go, Collision2D other)
        {
            if (other.gameObject.tag == "Fuck")
            {
                return;
            }
            if (other.gameObject)
            {
                if (!m_TouchCollider)
                {

                    if (m_Rigidbody.velocity.y < -3 && _DriveMode == DriveMode.Default)
                    {


                        App.MgrAudio.Play("car_falldown_hit", false, 1, 1);
                    }
                }
            }
            if (other.gameObject.tag == "SingleBridge")
            {
                if (other.transform.eulerAngles.z > 5)
                {
                    Surprise();
                    App.MgrAudio.Play("car_falldown_hit", false, 1, 1);
                }

            }
            if (other.gameObject.tag == "Hit")
            {
                if (m_Rigidbody.velocity.magnitude > 6)
                {

                    App.MgrAudio.Play("car_falldown_hit", false, 1, 1);
                    Surprise();
                }

            }
            if (other.gameObject.tag == "CenterBridge")
            {
                if (m_Rigidbody.velocity.magnitude > 5)
                {
                    App.MgrAudio.Play("wood_rotate", false, 1, 1);
                }
                
            }
        };

        // Same checks as the right wheel handler, so either wheel can trigger the reactions.
        Collider2DEvent.Get(_LeftWheel).Event_ColliderEnter2D += delegate(GameObject go, Collision2D other)
        {

            if (other.gameObject.tag == "Fuck")
            {
                return;
            }
            if (other.gameObject)
            {
                if (!m_TouchCollider)
                {


                    if (m_Rigidbody.velocity.y < -3 && _DriveMode == DriveMode.Default)
                    {

                        App.MgrAudio.Play("car_falldown_hit", false, 1, 1);
                    }
                }
            }

            if (other.gameObject.tag == "SingleBridge")
            {
                if (other.transform.eulerAngles.z > 5)
                {


                    Surprise();
                    App.MgrAudio.Play("car_falldown_hit", false, 1, 1);
                }
            }
            if (other.gameObject.tag == "Hit")
            {
                if (m_Rigidbody.velocity.magnitude > 6)
                {


                    App.MgrAudio.Play("car_falldown_hit", false, 1, 1);
                    Surprise();
                }
            }
            if (other.gameObject.tag == "CenterBridge")
            {
                if (m_Rigidbody.velocity.magnitude > 5)
                {
                    App.MgrAudio.Play("wood_rotate", false, 1, 1);
                }
            }


        };
    }
    // Use this for initialization
    void Awake()
    {
        // Cached in Awake so that Start, InitAgravicForce and the first physics steps can use
        // them.
        m_Rigidbody = rigidbody2D;
        m_Transform = transform;
    }

    void Start()
    {
        // The centre of mass comes from the local position of _GCenter, which sets how the car
        // tips and rights itself.
        m_Rigidbody.centerOfMass = _GCenter.transform.localPosition;
        m_StopTime = Time.time;
        InitAgravicForce();
        InitCarData();
        // Runs after InitCarData so the listeners attach to the newly created wheels rather than
        // the destroyed ones.
        OnLandListener();
        // Surprise and the drive setter use m_DinoAnim, so the dino must exist before any
        // collision or touch arrives.
        InitDino();
        // Started silent; UpdateEngineVolume sets the volume every physics step.
        m_EngineLoop = App.MgrAudio.Play("engine_loop_low", true, 0, 1);
    }

    // FixedUpdate 写需要操作游戏世界的逻辑
    void FixedUpdate()
    {
        Control();
        UpdateEngineVolume();
        // Any touch resets the idle timer used by the dino callback.
        if (FingerGestures.Touches.Count != 0)
        {
            m_StopTime = Time.time;
        }
        // Wind is played on every physics step while speed is above 20.
        if (m_Rigidbody.velocity.magnitude > 20)
        {
            Wind();
        }
    }

    /// <summary>
    /// Muted once Arrived, and 0.3 when idle below speed 1. Otherwise it is 0.07 per unit of speed
    /// plus 0.3, clamped to 0..1: speed 5 gives 0.65, and speed 10 or more gives full volume.
    /// </summary>
    void UpdateEngineVolume()
    {
        if (_DriveState == DriveState.Arrived)
        {
            m_EngineLoop.volume = 0;
        }
        else if (m_Rigidbody.velocity.magnitude < 1)
        {
            m_EngineLoop.volume = 0.3f;
        }
        else
        {
            m_EngineLoop.volume = Mathf.Clamp01(m_Rigidbody.velocity.magnitude * 0.07f + 0.3f);
        }


    }
    // Update 写不需要操作游戏世界的逻辑，响应用户输入，工具逻辑，UI逻辑等


    void Update()
    {
        

    }

    /// <summary>
    /// The dino is parented under _Rocker with the car's scale and starts out not driving. The
    /// callback passed to App.MgrTool.RandomMethod with 3 and 7 plays Sleep when dur is above 5 and
    /// Doubt otherwise. It does so only after 8 seconds without a touch and while the dino is in
    /// Drive.
    /// </summary>
    void InitDino()
    {
        GameObject dino = Instantiate(_DinoPrefab) as GameObject;
        dino.transform.localScale = m_Transform.localScale;
        dino.transform.parent = _Rocker.transform;
        dino.transform.localPosition = m_DinoPos;
        m_DinoAnim = dino.GetComponent<Animator>();
        m_DinoAnim.SetBool("IsDriving", false);
        App.MgrTool.RandomMethod(gameObject, delegate(float dur)
        {
            if (Time.time - m_StopTime > 8)
            {
                if (m_DinoAnim.GetCurrentAnimatorStateInfo(0).IsName("Drive"))
                {
                    if (dur > 5)
                    {
                        m_DinoAnim.Play("Sleep");
                    }
                    else
                    {
                        m_DinoAnim.Play("Doubt");
                    }
                }
            }

        }, 3, 7);
    }

    /// <summary>
    /// Builds a downward force of 40*mass tilted by App.MgrData._Incline, taken in degrees: x =
    /// -40m·sin and y = -40m·cos. At 30 degrees, x = -20m and y ≈ -34.6m.
    /// </summary>
    void InitAgravicForce()
    {
        m_AgravicForce = new Vector2(0, -40 * m_Rigidbody.mass);
        m_AgravicForce.x = m_AgravicForce.y * Mathf.Sin(App.MgrData._Incline * Mathf.Deg2Rad);
        m_AgravicForce.y *= Mathf.Cos(Mathf.Abs(App.MgrData._Incline * Mathf.Deg2Rad));
    }

    /// <summary>
    /// Builds the car's look from App.MgrData._Car. The body sprite is loaded through ES2 when a
    /// name is set, with a centred pivot, and the top light is replaced when its id is at least 0.
    /// Both wheels are always destroyed and recreated. Rockets, smokes and props are then placed
    /// from their stored position, rotation and sorting order.
    /// </summary>
    public void InitCarData()
    {
        if (!string.IsNullOrEmpty(App.MgrData._Car._BodyName))
        {
            Texture2D tex = ES2.LoadImage(App.MgrData._Car._BodyName);
            _Body.GetComponent<SpriteRenderer>().sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }
        if (App.MgrData._Car._TopLightID >= 0)
        {
            if (_TopLight)
            {
                Destroy(_TopLight);
            }
            GameObject toplight = Instantiate(_TopLightPrefabs[App.MgrData._Car._TopLightID]) as GameObject;
            toplight.transform.parent = _TopLightPos;
            toplight.transform.localPosition = Vector3.zero;
            toplight.transform.localScale = Vector3.one;
        }
        // Each new wheel is reconnected to its WheelJoint2D and HingeJoint2D and stored in
        // m_Wheels, because the old bodies are destroyed.
        if (_LeftWheel)
        {
            Destroy(_LeftWheel);
        }
        _LeftWheel = Instantiate(_WheelPrefabs[App.MgrData._Car._LeftWheelID]) as GameObject;
        _LeftWheel.transform.parent = m_Transform;
        _LeftWheel.transform.localPosition = Vector3.zero;
        _LeftWheel.transform.localScale = Vector3.one;
        _LeftWheelJoint.connectedBody = _LeftWheel.rigidbody2D;
        _LeftWheelSpring.connectedBody = _LeftWheel.rigidbody2D;
        m_Wheels[0] = _LeftWheel.rigidbody2D;
        if (_RightWheel)
        {
            Destroy(_RightWheel);
        }
        _RightWheel = Instantiate(_WheelPrefabs[App.MgrData._Car._RightWheelID]) as GameObject;
        _RightWheel.transform.parent = m_Transform;
        _RightWheel.transform.localPosition = Vector3.zero;
        _RightWheel.transform.localScale = Vector3.one;
        _RightWheelJoint.connectedBody = _RightWheel.rigidbody2D;
        _RightWheelSpring.connectedBody = _RightWheel.rigidbody2D;
        m_Wheels[1] = _RightWheel.rigidbody2D;
        foreach (DecorateData rocket in App.MgrData._Car._Rockets)
        {
            GameObject roc = Instantiate(_RocketPrefabs[rocket._ID]) as GameObject;
            roc.transform.parent = m_Transform;
            roc.transform.localPosition = rocket._Pos;
            roc.transform.localRotation = rocket._Rot;
            roc.transform.localScale = Vector3.one;
            roc.GetComponent<SpriteRenderer>().sortingOrder = rocket._Ord;
            // The first child is the flame sprite, drawn one sorting order behind its rocket.
            GameObject fire = roc.transform.GetChild(0).gameObject;
            fire.GetComponent<SpriteRenderer>().sortingOrder = rocket._Ord - 1;
            fire.AddComponent<Fire>();
        }
        foreach (DecorateData smoke in App.MgrData._Car._Smokes)
        {
            GameObject smo = Instantiate(_SmokePrefabs[smoke._ID]) as GameObject;
            smo.transform.parent = m_Transform;
            smo.transform.localPosition = smoke._Pos;
            smo.transform.localRotation = smoke._Rot;
            smo.transform.localScale = Vector3.one;
            smo.GetComponent<SpriteRenderer>().sortingOrder = smoke._Ord;
        }
        foreach (DecorateData prop in App.MgrData._Car._Props)
        {
            GameObject pro = Instantiate(_PropPrefabs[prop._ID]) as GameObject;
            pro.transform.parent = m_Transform;
            pro.transform.localPosition = prop._Pos;
            pro.transform.localRotation = prop._Rot;
            pro.transform.localScale = Vector3.one;
            pro.GetComponent<SpriteRenderer>().sortingOrder = prop._Ord;
        }
        // The flame stays hidden until AccImpulse runs IE_HuoYan.
        _HuoYan.SetActive(false);

    }

    /// <summary>
    /// Projects the touch into the world at the car's depth. If UICamera.currentObject is the car
    /// body or a wheel, the request is Jump. Otherwise a touch left of the car requests Back and
    /// one to the right requests Forward, and a touch at exactly the car's x requests nothing.
    /// </summary>
    void OnFingerDown(FingerEvent fingerEvent)
    {

        float distance = Mathf.Abs(m_Transform.position.z - Camera.main.transform.position.z);
        Vector3 pos = Camera.main.ScreenToWorldPoint(new Vector3(fingerEvent.Position.x, fingerEvent.Position.y, distance));
        GameObject uiObj = UICamera.currentObject;
        if (uiObj == gameObject || uiObj == _LeftWheel || uiObj == _RightWheel)
        {
            _DriveState = DriveState.Jump;
        }
        else
        {
            if (m_Transform.position.x > pos.x)
            {
                _DriveState = DriveState.Back;
            }
            if (m_Transform.position.x < pos.x)
            {
                _DriveState = DriveState.Forward;
            }
        }

    }

    /// <summary>
    /// Releasing the finger requests coasting, which the setter ignores unless the player has
    /// control.
    /// </summary>
    void OnFingerUp(FingerEvent fingerEvent)
    {
        _DriveState = DriveState.Inertia;

    }
    /// <summary>
    /// Starting at -5 lets the first call after start play.
    /// </summary>
    float m_SurpriseTime = -5;
    /// <summary>
    /// Plays Surprise at most once every 5 seconds.
    /// </summary>
    public void Surprise()
    {
        if (Time.time - m_SurpriseTime > 5)
        {
            m_SurpriseTime = Time.time;
            m_DinoAnim.Play("Surprise");
        }

    }
    float m_HappyTime = -5;
    /// <summary>
    /// Shares m_HappyTime with Laugh. The timestamp is set before the Wind/AO check, so a skipped
    /// Happy still blocks both Happy and Laugh for 5 seconds.
    /// </summary>
    public void Happy()
    {
        if (Time.time - m_HappyTime > 5)
        {
            m_HappyTime = Time.time;
            AnimatorStateInfo info = m_DinoAnim.GetCurrentAnimatorStateInfo(0);
            if (info.IsName("Wind") || info.IsName("AO"))
            {
                return;
            }
            m_DinoAnim.Play("Happy");
        }
    }


    /// <summary>
    /// Laugh is skipped only while the dino is in Wind, not in AO.
    /// </summary>
    public void Laugh()
    {
        if (Time.time - m_HappyTime > 5)
        {
            m_HappyTime = Time.time;
            AnimatorStateInfo info = m_DinoAnim.GetCurrentAnimatorStateInfo(0);
            if (info.IsName("Wind"))
            {
                return;
            }
            m_DinoAnim.Play("Laugh");
        }
    }


    public void Wind()
    {
        m_DinoAnim.Play("Wind");
    }
    /// <summary>
    /// Each call adds force for one physics step. The body gets (1,-0.3)*70000*ratio in its local
    /// frame, and each wheel gets 28000*ratio along world right, even while locked.
    /// </summary>
    public void AccForce(float ratio = 1)
    {
        App.MgrAudio.Play("engine_rev", false, 1, 1);
        float forceValue = 70000 * ratio;
        m_Rigidbody.AddRelativeForce(new Vector2(1, -0.3f) * forceValue, ForceMode2D.Force);
        for (int i = 0; i < m_Wheels.Length; ++i)
        {
            m_Wheels[i].AddForce(Vector2.right * forceValue * 0.4f, ForceMode2D.Force);
        }
    }
    /// <summary>
    /// Restarts the flame, then gives the body an impulse of 60000*ratio along its local right.
    /// Each unlocked wheel gets 24000*ratio along world right.
    /// </summary>
    public void AccImpulse(float ratio = 1)
    {
        if (m_HuoJian != null)
        {
            StopCoroutine(m_HuoJian);
        }
        m_HuoJian = StartCoroutine(IE_HuoYan());
        App.MgrAudio.MultPlay("gas_release", 1, 1);
        float forceValue = 60000 * ratio;
        m_Rigidbody.AddRelativeForce(Vector2.right * forceValue, ForceMode2D.Impulse);
        for (int i = 0; i < m_Wheels.Length; ++i)
        {
            if (!m_Wheels[i].rigidbody2D.fixedAngle)
            {
                m_Wheels[i].AddForce(Vector2.right * forceValue * 0.4f, ForceMode2D.Impulse);
            }
        }
    }

    /// <summary>
    /// Grows the flame to 2.5 in 0.1 s and holds it for 2 s. It then squashes x to 0 over 0.15 s,
    /// hides it after 0.2 s, and clears the handle.
    /// </summary>
    IEnumerator IE_HuoYan()
    {
        _HuoYan.SetActive(true);
        TweenScale.Begin(_HuoYan, 0.1f, new Vector3(2.5f, 2.5f, 2.5f));
        yield return new WaitForSeconds(2f);
        TweenScale.Begin(_HuoYan, 0.15f, new Vector3(0f, 1f, 2.5f));
        yield return new WaitForSeconds(0.2f);
        _HuoYan.SetActive(false);
        m_HuoJian = null;
    }

    /// <summary>
    /// SystemControl stops Control from driving and makes the drive setter drop requests while the
    /// target's SpringJoint2D pulls the car.
    /// </summary>
    public void Follow(GameObject target)
    {
        _ControlState = ControlState.SystemControl;
        Surprise();
        target.GetComponent<SpringJoint2D>().connectedBody = m_Rigidbody;
        m_Transform.parent = target.transform;

    }

    /// <summary>
    /// PlayerControl must be restored before the Brake request, otherwise the setter would drop it.
    /// </summary>
    public void StopFollow(GameObject target)
    {
        _ControlState = ControlState.PlayerControl;
        _DriveState = DriveState.Brake;
        target.GetComponent<SpringJoint2D>().connectedBody = null;
        m_Transform.parent = null;
    }

    /// <summary>
    /// Toggles collision between the given collider and the body collider and every collider on
    /// both wheels. Returns early if either object is gone.
    /// </summary>
    public void IgnoreCollider(Collider2D collider, bool ignore = true)
    {

        if (!gameObject || !collider)
        {
            return;
        }
        Physics2D.IgnoreCollision(collider, _BodyCollider.collider2D, ignore);
        var leftColliders = _LeftWheel.GetComponents<Collider2D>();
        for (int i = 0; i < leftColliders.Length; ++i)
        {
            Physics2D.IgnoreCollision(collider, leftColliders[i], ignore);
        }
        var rightColliders = _RightWheel.GetComponents<Collider2D>();
        for (int i = 0; i < rightColliders.Length; ++i)
        {
            Physics2D.IgnoreCollision(collider, rightColliders[i], ignore);
        }
    }

    /// <summary>
    /// Resets rotation to upright and kicks the body and wheels mostly upward with a slight forward
    /// lean.
    /// </summary>
    public void CheckPos()
    {
        m_Transform.rotation = Quaternion.identity;
        m_Rigidbody.AddRelativeForce(new Vector2(0.1f, 1) * 6000f, ForceMode2D.Impulse);
        for (int i = 0; i < m_Wheels.Length; ++i)
        {
            m_Wheels[i].AddForce(new Vector2(0.1f, 1) * 2000f, ForceMode2D.Impulse);
        }
    }

    /// <summary>
    /// With no touches, requests Inertia and also starts its own 1.5 s fade to 0, which runs even
    /// if the setter dropped the request. Otherwise the first touch chooses Back on the left half
    /// of the screen and Forward on the right. A touch exactly at the middle requests nothing.
    /// </summary>
    public void AutoFinger()
    {
        if (FingerGestures.Touches.Count == 0)
        {
            _DriveState = DriveState.Inertia;
            FadeSpeed(m_CurrentSpeed, 0, 1.5f, iTween.EaseType.linear);
            return;
        }
        if (FingerGestures.Touches[0].Position.x < Screen.width * 0.5f)
        {
            _DriveState = DriveState.Back;
        }
        if (FingerGestures.Touches[0].Position.x > Screen.width * 0.5f)
        {
            _DriveState = DriveState.Forward;
        }
    }

}

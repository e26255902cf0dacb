/*
 * Exercises level gameplay. Each test registers a scene named Exp1 with Host that builds a
 * following camera, an MS_Exp with a car prefab assembled in code and the pieces a callback adds.
 * It then loads the scene, runs one frame and keeps the spawned car, its GameObject and its
 * Rigidbody2D. Input is simulated with Finger and Release, contacts with Host.Collide and
 * Host.Trigger, and time with Host.Step. Assertions read the car's drive and control states,
 * velocities, positions, the sounds Host recorded and live AudioSources. Level turns gravity off,
 * so velocities change only through game code.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using CS = Car.ControlState;
using DS = Car.DriveState;

/// <summary>A level (MS_Exp, the car prefab and the pieces a test adds) as its scene file would hold it.</summary>
public class LevelTests : GameTest
{
    /// <summary>
    /// Set by Level, so they are valid only after a test has called it.
    /// </summary>
    Car m_Car;
    GameObject m_Go;
    Rigidbody2D m_Body;

    /// <summary>
    /// Components are added in the order given. CarPrefab relies on that order to tell its first
    /// and second WheelJoint2D and HingeJoint2D apart.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, params Type[] types)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        foreach (Type t in types) go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// A named object with a trigger BoxCollider2D, the shape used for every zone and tripwire
    /// here.
    /// </summary>
    static GameObject Tri(string name, Transform parent = null)
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        return go;
    }

    static GameObject P(GameObject go) => Host.Prefab(go);
    static bool Played(string sound) => Host.Sounds.Any(s => s.Name == sound);
    /// <summary>
    /// Shorthand component types passed to Obj.
    /// </summary>
    static readonly Type SR = typeof(SpriteRenderer), Box2D = typeof(BoxCollider2D), RB = typeof(Rigidbody2D);

    /// <summary>
    /// Builds the car as its prefab would hold it: a heavy rigidbody (mass 2000), two wheel joints
    /// and two hinge springs taken left then right, and decoration prefab lists. Wheel prefab index
    /// n appears as "Wheeln(Clone)", so a saved wheel id picks the prefab at that index. The root
    /// doubles as the body collider, and the ShipPos child is the marker ferry triggers react to.
    /// </summary>
    static GameObject CarPrefab()
    {
        GameObject go = Obj("Car", null, RB, Box2D, typeof(WheelJoint2D), typeof(WheelJoint2D), typeof(HingeJoint2D), typeof(HingeJoint2D));
        go.tag = "Car";
        go.rigidbody2D.mass = 2000;
        go.rigidbody2D.inertia = 1e5f;
        Car car = go.AddComponent<Car>();
        Transform t = go.transform;
        var wj = go.GetComponents<WheelJoint2D>();
        var hj = go.GetComponents<HingeJoint2D>();
        car._LeftWheelJoint = wj[0]; car._RightWheelJoint = wj[1]; car._LeftWheelSpring = hj[0]; car._RightWheelSpring = hj[1];
        car._WheelPrefabs = new[] { P(Obj("Wheel0", null, RB, typeof(CircleCollider2D))), P(Obj("Wheel1", null, RB, typeof(CircleCollider2D))) };
        car._TopLightPrefabs = new[] { P(Obj("Light0", null, SR)) };
        GameObject rocket = Obj("Rocket0", null, SR);
        Obj("Fire", rocket.transform, SR);
        car._RocketPrefabs = new[] { P(rocket) };
        car._SmokePrefabs = new[] { P(Obj("Smoke0", null, SR, typeof(ParticleSystem), typeof(Smoke))) };
        car._PropPrefabs = new[] { P(Obj("Prop0", null, SR)) };
        car._DinoPrefab = P(Obj("Dino", null, typeof(Animator)));
        car._LeftWheel = Obj("LeftWheel", t, RB, typeof(CircleCollider2D));
        car._RightWheel = Obj("RightWheel", t, RB, typeof(CircleCollider2D));
        car._TopLight = Obj("TopLight", t, SR);
        car._TopLightPos = Obj("TopLightPos", t).transform;
        car._GCenter = Obj("GCenter", t);
        car._Body = Obj("Body", t, SR);
        car._BodyCollider = go;
        car._Rocker = Obj("Rocker", t);
        car._HuoYan = Obj("HuoYan", t, SR);
        Obj("ShipPos", t, Box2D).tag = "ShipPos";
        return P(go);
    }

    /// <summary>Loads level Exp1 with the saved car at (-5, 0) and runs its first frame. The ground
    /// would hold the car up (there is no collision solver), so gravity is off.</summary>
    void Level(Action pieces = null, bool free = true, CarData data = null)
    {
        // Physics2D.gravity is global. Tests that turn it on must set it back before code that
        // assumes zero.
        Physics2D.gravity = Vector2.zero;
        App.MgrData._Car = data ?? new CarData(0);
        // The callback runs when Exp1 loads, so the level pieces are built inside the scene, after
        // the camera and MS_Exp.
        Host.Register("Exp1", () =>
        {
            MainCamera().gameObject.AddComponent<CameraFollow>();
            MS_Exp ms = Add<MS_Exp>("MS_Exp");
            ms._CarPrefabs = new[] { CarPrefab() };
            ms._CarPos = Obj("CarPos").transform;
            ms._CarPos.position = new Vector3(-5, 0, 0);
            ms._IsFree = free;
            if (pieces != null) pieces();
        });
        Host.Load("Exp1");
        // One frame lets the scene start and spawn the car before App.MgrScene is read.
        Host.Frame();
        m_Car = ((MS_Exp)App.MgrScene)._Car;
        m_Go = m_Car.gameObject;
        m_Body = m_Car.rigidbody2D;
    }

    /// <summary>A finger put down at a screen x (the camera is over the car, at x 1024), on an object or not.</summary>
    static void Finger(float x, GameObject on = null)
    {
        // The camera sits over the car at screen x 1024, so 1500 is a right-half touch and 500 a
        // left-half touch. Without a target, UICamera.currentObject is cleared so the touch does
        // not count as landing on an object.
        Vector2 p = new Vector2(x, 768);
        Host.TouchDown(p);
        if (on) Host.Press(on, true); else UICamera.currentObject = null;
        Host.Broadcast("OnFingerDown", new FingerEvent { Position = p });
        Host.Frame();
    }

    static void Release()
    {
        Host.TouchUp();
        Host.Broadcast("OnFingerUp", new FingerEvent());
        Host.Frame();
    }

    /// <summary>
    /// The dino is expected under the rocker, spawned from _DinoPrefab.
    /// </summary>
    Animator Dino => m_Car._Rocker.GetComponentInChildren<Animator>();
    /// <summary>
    /// Finds the first AudioSource whose clip name starts with the prefix. First throws if none
    /// matches, which fails the test.
    /// </summary>
    static AudioSource Source(string prefix) => UnityEngine.Object.FindObjectsOfType<AudioSource>().First(a => a.clip != null && a.clip.name.StartsWith(prefix));
    /// <summary>
    /// The left wheel's horizontal velocity, used as the drive speed.
    /// </summary>
    float WheelSpeed => m_Car._LeftWheel.rigidbody2D.velocity.x;

    [Fact]
    public void J17_Drive_SpawnsTheSavedCarAndDrivesItByTouch()
    {
        // An 8-pixel-wide texture is saved so the body sprite width shows the saved image was
        // loaded.
        ES2.SaveImage(new Texture2D(8, 4), "Body1.png");
        // The left wheel is 1 and the right stays 0. Top light 0 is expected to be placed under
        // TopLightPos and to replace the _TopLight placeholder.
        var d = new CarData(0) { _BodyName = "Body1.png", _LeftWheelID = 1, _TopLightID = 0 };
        d._Rockets.Add(new DecorateData { _Pos = new Vector3(1, 1), _Rot = Quaternion.identity, _Ord = 40 });
        d._Smokes.Add(new DecorateData { _Rot = Quaternion.identity, _Ord = 41 });
        d._Props.Add(new DecorateData { _Rot = Quaternion.identity, _Ord = 42 });
        Level(null, true, d);
        Transform t = m_Car.transform;
        Assert.Equal(new Vector3(-5, 0, 0), t.position);
        Assert.Equal(-5, Camera.main.transform.position.x);
        Assert.Equal(8, m_Car._Body.GetComponent<SpriteRenderer>().sprite.texture.width);
        Assert.Equal("Wheel1(Clone)", m_Car._LeftWheel.name);
        Assert.Equal("Wheel0(Clone)", m_Car._RightWheel.name);
        Assert.Same(m_Car._LeftWheel.rigidbody2D, m_Car._LeftWheelJoint.connectedBody);
        Assert.Same(m_Car._RightWheel.rigidbody2D, m_Car._RightWheelSpring.connectedBody);
        Assert.True(m_Car._TopLight == null && m_Car._TopLightPos.childCount == 1);
        Fire fire = m_Car.GetComponentInChildren<Fire>();
        // The fire is expected one order below its rocket (40 - 1 = 39), inside a holder placed at
        // the saved rocket position.
        Assert.Equal(39, fire.GetComponent<SpriteRenderer>().sortingOrder);
        Assert.Equal(new Vector3(1, 1, 0), fire.transform.parent.localPosition);
        Assert.Equal(0.4f, fire.transform.localScale.x, 3);
        Assert.Equal(41, m_Car.GetComponentInChildren<Smoke>().GetComponent<SpriteRenderer>().sortingOrder);
        Assert.Equal(42, t.Cast<Transform>().Single(c => c.name == "Prop0(Clone)").GetComponent<SpriteRenderer>().sortingOrder);
        Assert.NotNull(Dino);
        Assert.False(m_Car._HuoYan.activeSelf);
        AudioSource music = Source("kids_good_time");
        Assert.True(music.isPlaying && music.loop);
        Assert.Equal(0.2f, music.volume);

        // A right-half touch drives forward. The wheel speed is bracketed at 8 to 10 after 0.74 s
        // and must settle at the 15 cap by 1.54 s.
        Finger(1500);
        Assert.Equal(DS.Forward, m_Car._DriveState);
        Assert.True(Played("engine_start") && Dino.GetBool("IsDriving"));
        Host.Step(0.74f);
        Assert.InRange(WheelSpeed, 8, 10);
        Host.Step(0.8f);
        Assert.Equal(15, WheelSpeed, 3);
        // At a body speed of 5 the engine loop volume must be 0.65, and the camera must follow the
        // car's x.
        m_Body.velocity = new Vector2(5, 0);
        Host.Frame();
        Assert.Equal(0.65f, Source("engine_loop_low").volume, 3);
        Assert.Equal(t.position.x, Camera.main.transform.position.x);
        Release();
        Assert.Equal(DS.Inertia, m_Car._DriveState);
        Assert.False(Dino.GetBool("IsDriving"));

        // A left touch while still moving forward brakes and locks the wheels. Only after the body
        // is stopped does a left touch reverse, reaching -15.
        Finger(500);
        Assert.Equal(DS.Brake, m_Car._DriveState);
        Assert.True(m_Car._LeftWheel.rigidbody2D.fixedAngle && Source("digger_brakes").volume == 0.5f);
        Release();
        m_Body.velocity = Vector2.zero;
        Finger(500);
        Assert.Equal(DS.Back, m_Car._DriveState);
        Host.Step(1.6f);
        Assert.Equal(-15, WheelSpeed, 3);
        Release();

        // Touching the right wheel jumps with an upward velocity of 15.
        Finger(1500, m_Car._RightWheel);
        Assert.Equal(DS.Jump, m_Car._DriveState);
        Assert.Equal(15, m_Body.velocity.y, 2);
        Release();

        // An 80-degree tilt must be met by negative angular velocity that rights the car.
        t.rotation = Quaternion.Euler(0, 0, 80);
        Host.Frame();
        Assert.True(m_Body.angularVelocity < 0 && t.eulerAngles.z < 80);
    }
    [Fact]
    public void J18_LevelLock_UnpaidStoreBrakesTheCarAndTakesControlAfter3s()
    {
        // In a level that is not free, control is kept at 2.9 s and lost by 3.1 s. That brackets a
        // 3-second lock, after which the car brakes and ignores new touches.
        Level(null, false);
        Finger(1500);
        Host.Step(2.9f);
        Assert.Equal(CS.PlayerControl, m_Car._ControlState);
        Host.Step(0.2f);
        Assert.Equal(CS.LostControl, m_Car._ControlState);
        Assert.Equal(DS.Brake, m_Car._DriveState);
        Assert.True(m_Car._RightWheel.rigidbody2D.fixedAngle && Played("digger_brakes"));
        Release();
        Finger(1500);
        Assert.Equal(DS.Brake, m_Car._DriveState);
    }

    [Fact]
    public void J19_Finish_ArrivesEndsTheMusicAndLoadsNewCarAfter4s()
    {
        Destnation d = null;
        // The pre-end tripwire slows the car to between 6 and 9 and ignores touches. The
        // destination trigger then stops the music and engine.
        Level(() => { d = Tri("Destnation").AddComponent<Destnation>(); d._PreEndTri = Tri("PreEnd"); });
        Host.Trigger(d._PreEndTri, m_Go);
        Assert.Equal(DS.PreArrived, m_Car._DriveState);
        Host.Step(0.5f);
        Assert.InRange(WheelSpeed, 6, 9);
        Finger(500);
        Assert.Equal(DS.PreArrived, m_Car._DriveState);
        Release();
        Host.Trigger(d.gameObject, m_Go);
        Assert.Equal(DS.Arrived, m_Car._DriveState);
        Assert.True(Played("digger_brakes") && Played("engine_stop") && Played("scene_end"));
        Assert.False(Source("kids_good_time").isPlaying);
        // Timed from arrival, the dino laughs by 1.1 s. NewCar has not loaded at 3.9 s (1.1 + 2.8)
        // but has by 4.4 s.
        Host.Step(1.1f);
        Assert.True(Dino.GetCurrentAnimatorStateInfo(0).IsName("Laugh"));
        Assert.Equal(0, Source("engine_loop_low").volume);
        Finger(1500);
        Assert.Equal(DS.Arrived, m_Car._DriveState);
        Host.Step(2.8f);
        Assert.DoesNotContain("NewCar", Host.Loads);
        Host.Step(0.5f);
        Assert.Equal("NewCar", Host.Loads.Last());
    }

    [Fact]
    public void J20_Boosts_SpeedStripsPushAlongAndRocketsKickThenRest()
    {
        AccObject right = null, left = null;
        Rocket rocket = null;
        Level(() =>
        {
            right = Obj("AccRight", null, Box2D).AddComponent<AccObject>();
            left = Obj("AccLeft", null, Box2D).AddComponent<AccObject>();
            left._Direction = AccObject.AccDirection.Left;
            right._PreAcc = Obj("PreAcc", null, Box2D);
            rocket = Tri("Rocket").AddComponent<Rocket>();
            rocket.gameObject.AddComponent<SpriteRenderer>();
        });
        // The right strip pushes a car moving right (2 → above 2.5) and leaves a car moving left
        // at -2. The left strip pushes leftwards. Its PreAcc object sets a downward velocity of
        // -0.8.
        m_Body.velocity = new Vector2(2, 0);
        Host.Collide(right.gameObject, m_Car._LeftWheel, "Stay");
        Host.Frame();
        Assert.True(m_Body.velocity.x > 2.5f && Played("engine_rev"));
        m_Body.velocity = new Vector2(-2, 0);
        Host.Collide(right.gameObject, m_Car._LeftWheel, "Stay");
        Host.Frame();
        Assert.Equal(-2, m_Body.velocity.x, 3);
        Host.Collide(left.gameObject, m_Car._RightWheel, "Stay");
        Host.Frame();
        Assert.True(m_Body.velocity.x < -2.5f);
        m_Body.velocity = Vector2.zero;
        Host.Collide(right._PreAcc, m_Car._LeftWheel, "Stay");
        Host.Frame();
        Assert.Equal(-0.8f, m_Body.velocity.y, 3);

        // The rocket adds 30 along the direction of travel (3 → 33). A trigger right away returns
        // false. The flame is off by 2.3 s, and by 3.1 s a car going left is kicked from -3 to
        // -33.
        m_Body.velocity = new Vector2(3, 0);
        Host.Trigger(rocket.gameObject, m_Go);
        Assert.Equal(33, m_Body.velocity.x, 3);
        Assert.True(m_Car._HuoYan.activeSelf && Played("gas_release"));
        Assert.False(Host.Trigger(rocket.gameObject, m_Go));
        Host.Step(2.3f);
        Assert.False(m_Car._HuoYan.activeSelf);
        Host.Step(0.8f);
        m_Body.velocity = new Vector2(-3, 0);
        Assert.True(Host.Trigger(rocket.gameObject, m_Go));
        Assert.Equal(-33, m_Body.velocity.x, 3);
    }

    /// <summary>
    /// Checks one gravity zone: entering sets Agravic mode, gravity scale 0 and suspension
    /// frequency 15, and plays the sound. One frame later the x speed has gone from 4 to 4.2.
    /// Leaving, through the exit trigger or through phase "Exit" on the enter trigger, restores
    /// gravity 1 and frequency 7.
    /// </summary>
    void Zone(GameObject enter, GameObject exit, string sound, string phase = "Enter")
    {
        m_Body.velocity = new Vector2(4, 0);
        Host.Trigger(enter, m_Go);
        Assert.True(m_Car._DriveMode == Car.DriveMode.Agravic && m_Body.gravityScale == 0 && Played(sound));
        Assert.Equal(15, m_Car._LeftWheelJoint.suspension.frequency);
        Host.Frame();
        Assert.Equal(4.2f, m_Body.velocity.x, 3);
        Host.Trigger(exit, m_Go, phase);
        Assert.True(m_Car._DriveMode == Car.DriveMode.Default && m_Body.gravityScale == 1);
        Assert.Equal(7, m_Car._RightWheelJoint.suspension.frequency);
    }

    [Fact]
    public void J21_GravityZones_DriveAgravicWithStifferSuspensionAndFloat()
    {
        CiTie ct = null;
        CiTie1 ct1 = null;
        CircleRoad cr = null;
        Floating fl = null;
        Level(() =>
        {
            ct = Tri("CiTie").AddComponent<CiTie>();
            ct._ExitTri = Tri("CiTieExit");
            ct1 = Tri("CiTie1").AddComponent<CiTie1>();
            ct1._ExitTri = Tri("CiTie1Exit");
            ct1._ExitTri2 = Tri("CiTie1Exit2");
            cr = Obj("CircleRoad").AddComponent<CircleRoad>();
            cr._Pole = Obj("Pole", null, Box2D);
            cr._Road = Obj("Road", null, Box2D);
            cr._PoleModeTriLeft = Tri("PoleL"); cr._PoleModeTriRight = Tri("PoleR");
            cr._EnterTrigger = Tri("Enter"); cr._ExitTriLeft = Tri("ExitL"); cr._ExitTriRight = Tri("ExitR");
            cr._PreEnterTriLeft = Tri("PreL"); cr._PreEnterTriRight = Tri("PreR");
            fl = Tri("Floating").AddComponent<Floating>();
        });
        Zone(ct.gameObject, ct._ExitTri, "track_loop");
        // After a normal exit, the zone's looping sound must have stopped.
        Assert.False(Source("track_loop").isPlaying);
        Zone(ct.gameObject, ct.gameObject, "track_loop", "Exit");
        Zone(ct1.gameObject, ct1._ExitTri2, "track_loop");
        // The touch is held, so after the circle road the car still drives Forward. Its collider
        // must ignore the road collider.
        Host.TouchDown(new Vector2(1500, 768));
        Zone(cr._EnterTrigger, cr._ExitTriRight, "big_circle");
        Assert.Equal(DS.Forward, m_Car._DriveState);
        Assert.True(Physics2D.GetIgnoreCollision(m_Go.collider2D, cr._Road.collider2D));
        // The pole must turn to 147 degrees after the left pole-mode trigger, and to 19 after the
        // left pre-enter trigger, each within 0.4 s.
        Host.Trigger(cr._PoleModeTriLeft, m_Go);
        Host.Step(0.4f);
        Assert.Equal(147, cr._Pole.transform.eulerAngles.z, 2);
        Host.Trigger(cr._PreEnterTriLeft, m_Go);
        Host.Step(0.4f);
        Assert.Equal(19, cr._Pole.transform.eulerAngles.z, 2);

        m_Body.velocity = Vector2.zero;
        // The floating zone gives an upward velocity of 0.3 that is kept after the car leaves.
        Host.Trigger(fl.gameObject, m_Go);
        Host.Frame();
        Assert.Equal(0.3f, m_Body.velocity.y, 3);
        Assert.True(Played("alalolo"));
        Host.Trigger(fl.gameObject, m_Go, "Exit");
        Host.Frame();
        Assert.Equal(0.3f, m_Body.velocity.y, 3);
    }
    [Fact]
    public void J22_BridgesAndDoors_LiftDropBounceAndOpen()
    {
        Bridge3 b = null;
        SingleBridge sb = null;
        SpringBridge sp = null;
        DouDoor dd = null;
        Level(() =>
        {
            b = Obj("Bridge3").AddComponent<Bridge3>();
            b._Move = Obj("Move"); b._Left = Obj("Left", null, Box2D); b._Right = Obj("Right", null, Box2D);
            b._UpPos = new Vector3(0, 3, 0); b._Wheels = new[] { Obj("Pulley") };
            sb = Obj("SingleBridge", null, Box2D, RB).AddComponent<SingleBridge>();
            sb._LeftTri = Tri("SingleTri"); sb._Ignore = Obj("Bank", null, Box2D);
            sp = Obj("SpringBridge").AddComponent<SpringBridge>();
            sp._LeftSprings = new[] { Obj("L0").transform, Obj("L1").transform };
            sp._RightSprings = new[] { Obj("R0").transform, Obj("R1").transform };
            sp._EnterTri = Tri("SpringTri"); sp._Bottom = Obj("Bottom").transform;
            sp._Bridge = Obj("Plank", null, RB, SR).transform; sp._Bridge.position = new Vector3(0, 2, 0);
            sp._BridgeSprite = sp._Bridge.GetComponent<SpriteRenderer>(); sp._AddForce = new Vector2(0, 20000);
            dd = Tri("DouDoor").AddComponent<DouDoor>();
            dd._LeftJoint = Obj("LeftLeaf", null, Box2D, typeof(HingeJoint2D)).GetComponent<HingeJoint2D>();
            dd._RightJoint = Obj("RightLeaf", null, Box2D, typeof(HingeJoint2D)).GetComponent<HingeJoint2D>();
            dd._IgnoreColliders = new[] { Obj("Wall", null, Box2D) };
        });
        // Hitting the right end raises the bridge. The car loses control and brakes, is part way
        // up (y 1 to 2 of 3) at 2 s, and is up by 4.6 s with control back. The left end then
        // lowers it within 4.6 s.
        Host.Collide(b._Right, m_Go);
        Assert.True(m_Car._ControlState == CS.LostControl && m_Car._DriveState == DS.Brake && Played("handle_turn"));
        Host.Step(2);
        Assert.InRange(b._Move.transform.localPosition.y, 1, 2);
        Assert.Equal(CS.LostControl, m_Car._ControlState);
        Host.Step(2.6f);
        Assert.Equal(b._UpPos, b._Move.transform.localPosition);
        Assert.True(b._State == Bridge3.State.Up && m_Car._ControlState == CS.PlayerControl && Played("pulley_metal"));
        Host.Collide(b._Left, m_Go);
        Host.Step(4.6f);
        Assert.Equal(Vector3.zero, b._Move.transform.localPosition);
        Assert.Equal(Bridge3.State.Down, b._State);

        // The left tripwire makes the single bridge fall harder (gravity scale 5). A hit while it
        // is tilted plays its sound and stops it colliding with the bank.
        Host.Trigger(sb._LeftTri, m_Go);
        Assert.Equal(5, sb.rigidbody2D.gravityScale);
        sb.transform.rotation = Quaternion.Euler(0, 0, 20);
        Host.Collide(sb.gameObject, m_Go);
        Assert.True(Played("rotate_down") && Physics2D.GetIgnoreCollision(sb.collider2D, sb._Ignore.collider2D));

        // A slow car (1) leaves the plank at mass 300. At speed 3 it drops to 10, goes to 20000
        // after 0.52 s, and 0.12 s later the car is thrown up at 10.
        m_Body.velocity = new Vector2(1, 0);
        Host.Trigger(sp._EnterTri, m_Go);
        Assert.Equal(300, sp._Bridge.rigidbody2D.mass);
        m_Body.velocity = new Vector2(3, 0);
        Host.Trigger(sp._EnterTri, m_Go);
        Assert.Equal(10, sp._Bridge.rigidbody2D.mass);
        Host.Step(0.52f);
        Assert.Equal(20000, sp._Bridge.rigidbody2D.mass);
        Host.Step(0.12f);
        Assert.Equal(10, m_Body.velocity.y, 3);
        Host.SetVisible(sp._Bridge.gameObject, true);
        Host.Frame();
        Assert.Equal(1, sp._LeftSprings[1].position.y, 3);

        // A car at 9 does not open the door. At 3 the Stay event swings the leaves to ±120 limits,
        // and they close again within 6.1 s.
        m_Body.velocity = new Vector2(9, 0);
        Host.Trigger(dd.gameObject, m_Go);
        Assert.Equal(0, dd._LeftJoint.limits.min);
        m_Body.velocity = new Vector2(3, 0);
        Host.Trigger(dd.gameObject, m_Go, "Stay");
        Assert.True(Played("door_open") && dd._LeftJoint.limits.min == 120 && dd._RightJoint.limits.min == -120);
        Assert.True(Physics2D.GetIgnoreCollision(dd._LeftJoint.collider2D, dd._IgnoreColliders[0].collider2D));
        Host.Step(6.1f);
        Assert.Equal(0, dd._RightJoint.limits.min);
    }

    /// <summary>
    /// Water starts raised at y 4 and the gate open at y 3, with raised, middle and gate heights of
    /// 4, 2 and 3.
    /// </summary>
    static ShuiZha Lock()
    {
        ShuiZha sz = Obj("ShuiZha").AddComponent<ShuiZha>();
        sz._Water = Obj("Water");
        sz._Water.transform.position = new Vector3(0, 4, 0);
        sz._WaterTri = Tri("WaterTri", sz._Water.transform);
        sz._UpTri = Tri("UpTri"); sz._DownTri = Tri("DownTri"); sz._MidTri = Tri("MidTri");
        sz._Doors = new[] { Obj("Gate") };
        sz._Doors[0].transform.position = new Vector3(0, 3, 0);
        sz._WaterUpPos = 4; sz._WaterMidPos = 2; sz._DoorUpPos = 3;
        return sz;
    }

    /// <summary>
    /// The ship starts kinematic at (-5, -1) with its left stop at -5. Its triggers are children,
    /// so they move with it.
    /// </summary>
    static Ship Ferry()
    {
        Ship ship = Obj("Ship", null, Box2D, RB).AddComponent<Ship>();
        ship.rigidbody2D.isKinematic = true;
        ship.transform.position = new Vector3(-5, -1, 0);
        ship._CenterTri = Tri("Deck", ship.transform); ship._ExitTri = Tri("Hull", ship.transform);
        ship._MinX = -5; ship._Ignores = new[] { Obj("Pier", null, Box2D) };
        return ship;
    }

    /// <summary>
    /// The bubble's delay of 0.5 s is checked by reactivating it and waiting 0.6 s for its
    /// animator.
    /// </summary>
    static Paopao Bubble()
    {
        Paopao pp = Tri("Paopao").AddComponent<Paopao>();
        pp.gameObject.AddComponent<Animator>(); pp.gameObject.AddComponent<SpringJoint2D>(); pp.gameObject.AddComponent<SpriteRenderer>();
        pp._Delay = 0.5f;
        return pp;
    }

    /// <summary>
    /// Ship triggers are fed this tagged child instead of the car root.
    /// </summary>
    GameObject Marker => m_Car.GetComponentsInChildren<Transform>().First(x => x.tag == "ShipPos").gameObject;

    [Fact]
    public void J23_WaterAndFerry_LockRaisesTheCarShipAndBubbleCarryItPipesSwitchWater()
    {
        ShuiZha sz = null;
        Ship ship = null;
        Paopao pp = null;
        Water water = null;
        GameObject enter = null, exit = null;
        Level(() =>
        {
            sz = Lock(); ship = Ferry(); pp = Bubble();
            water = Obj("Sea", null, typeof(Animator)).AddComponent<Water>();
            enter = Tri("PipeIn"); enter.AddComponent<EnterGuanDao>()._Water = water;
            exit = Tri("PipeOut"); exit.AddComponent<ExitGuanDao>()._Water = water;
        });
        Transform car = m_Car.transform, gate = sz._Doors[0].transform;
        Animator bubble = pp.GetComponent<Animator>();
        Assert.False(bubble.enabled);
        // The down tripwire drops the water to 0 with the gate open. Entering the water closes the
        // gate within 0.6 s and parents the car to the water. It rises to 4 within 5 s, carrying
        // the car to y 4, then releases it and re-enables the water trigger.
        Host.Trigger(sz._DownTri, m_Go);
        Assert.True(sz._Water.transform.localPosition.y == 0 && gate.localPosition.y == 3);
        Host.Trigger(sz._WaterTri, m_Go);
        Host.Step(0.6f);
        Assert.True(gate.localPosition.y == 0 && car.parent == sz._Water.transform && Played("sluices_close"));
        Assert.False(Host.Trigger(sz._WaterTri, m_Go));
        Host.Step(5);
        Assert.Equal(4, sz._Water.transform.localPosition.y);
        Assert.Equal(4, car.position.y, 3);
        Assert.True(car.parent == null && sz._WaterTri.collider2D.enabled);
        Host.Trigger(sz._MidTri, m_Go);
        Assert.True(sz._Water.transform.localPosition.y == 2 && gate.localPosition.y == 3);

        // Boarding takes control and parents the car to the ship. By 1.1 s the ship reaches x 0,
        // the car is released with control back, and the ship ignores the pier.
        car.position = new Vector3(-5, 0, 0);
        Host.Trigger(ship._CenterTri, Marker);
        Assert.True(car.parent == ship.transform && m_Car._ControlState == CS.LostControl);
        Host.Step(1.1f);
        Assert.Equal(0, ship.transform.position.x);
        Assert.Equal(0, car.position.x, 3);
        Assert.True(car.parent == null && m_Car._ControlState == CS.PlayerControl);
        Assert.True(Physics2D.GetIgnoreCollision(ship.collider2D, ship._Ignores[0].collider2D));

        // Reactivating restarts the bubble's delay. Once it has caught the car, the car is under
        // system control and touches only brake. Its End releases the car and unhooks the spring
        // joint.
        pp.gameObject.SetActive(false);
        pp.gameObject.SetActive(true);
        Host.Step(0.6f);
        Assert.True(bubble.enabled);
        Host.Trigger(pp.gameObject, m_Go);
        Assert.True(car.parent == pp.transform && m_Car._ControlState == CS.SystemControl);
        Assert.Single(Host.Sounds, s => s.Name == "bubble_click2");
        Assert.Same(m_Body, pp.GetComponent<SpringJoint2D>().connectedBody);
        Finger(1500);
        Assert.Equal(DS.Brake, m_Car._DriveState);
        Release();
        Host.SetVisible(pp.gameObject, true);
        pp.SendMessage("End");
        Assert.True(car.parent == null && m_Car._ControlState == CS.PlayerControl && Played("big_bubble_pop"));
        Assert.Null(pp.GetComponent<SpringJoint2D>().connectedBody);

        // Entering the pipe switches the sea to animation. Leaving the exit pipe switches it back
        // to interaction with the animator off.
        Host.Trigger(enter, m_Go);
        Assert.True(water._Type == Water.Type.Animation && water.GetComponent<Animator>().enabled);
        Host.Trigger(exit, m_Go, "Exit");
        Assert.True(water._Type == Water.Type.Interaction && !water.GetComponent<Animator>().enabled);
    }
    [Fact]
    public void J24_Scenery_ReactsToTheCar()
    {
        Box box = null;
        BallFly fly = null;
        GameObject mill = null, firework = null;
        Seesaw ss = null;
        Money money = null;
        PuGongYing pg = null;
        Level(() =>
        {
            box = Obj("Box", null, Box2D, SR).AddComponent<Box>();
            fly = Obj("Balloon", null, Box2D, RB, SR).AddComponent<BallFly>();
            fly.rigidbody2D.gravityScale = 0;
            mill = Obj("FengChe", null, Box2D, typeof(FengChe));
            firework = Tri("Firework");
            Obj("Sparks", firework.transform, typeof(ParticleSystem));
            firework.AddComponent<Firework>();
            ss = Obj("Seesaw").AddComponent<Seesaw>();
            ss._EnterTri = Tri("SeesawTri"); ss._Body = Obj("Board", null, Box2D);
            ss._Ball = Obj("Rock", null, Box2D, RB, SR); ss._Ball.transform.position = new Vector3(0, 5, 0);
            money = Tri("Money").AddComponent<Money>();
            money._Money = money.gameObject;
            money.gameObject.AddComponent<Animator>();
            pg = Obj("PuGongYing", null, typeof(Animator), SR).AddComponent<PuGongYing>();
            pg._EnterTri = Tri("WindTri");
        });
        // Gravity is on only for the box and balloon part, and is reset before the pieces that
        // expect zero.
        Physics2D.gravity = new Vector2(0, -9.81f);
        // The box answers one hit, ignores contacts for a while after, and is re-armed by going
        // into view and back out.
        Assert.True(Host.Collide(box.gameObject, m_Go) && Played("hit_box"));
        Host.Step(0.12f);
        Assert.False(Host.Collide(box.gameObject, m_Car._LeftWheel));
        Host.SetVisible(box.gameObject, true);
        Host.SetVisible(box.gameObject, false);
        Assert.True(Host.Collide(box.gameObject, m_Go));

        // The hit balloon rises faster than 9 within 1.02 s and stops colliding with the car. It
        // is destroyed after leaving view.
        Host.Collide(fly.gameObject, m_Go);
        Host.Step(1.02f);
        Assert.True(fly.rigidbody2D.velocity.y > 9 && Physics2D.GetIgnoreCollision(fly.collider2D, m_Go.collider2D));
        Host.SetVisible(fly.gameObject, true);
        Host.SetVisible(fly.gameObject, false);
        Host.Frame();
        Assert.True(fly == null);
        Physics2D.gravity = Vector2.zero;

        Host.Collide(mill, m_Go);
        Assert.Contains(Host.Sounds, x => x.Name.StartsWith("iron_wheel_rotate_"));
        Host.Trigger(firework, m_Go);
        ParticleSystem sparks = firework.GetComponentInChildren<ParticleSystem>();
        Assert.True(sparks.isPlaying && !sparks.loop);
        Assert.Contains(Host.Sounds, x => x.Name.StartsWith("fireworks_"));

        // The ball is placed at the origin first, so a reset to (0,5) is visible. A slow car (1)
        // does not drop it. At speed 3 it drops as a dynamic body, and it rests again, kinematic
        // without collider, after about 2 s.
        Rigidbody2D ball = ss._Ball.rigidbody2D;
        ball.transform.position = Vector3.zero;
        m_Body.velocity = new Vector2(1, 0);
        Host.Trigger(ss._EnterTri, m_Go);
        Assert.Equal(Vector3.zero, ball.transform.position);
        m_Body.velocity = new Vector2(3, 0);
        Host.Trigger(ss._EnterTri, m_Go);
        Assert.True(ball.transform.position == new Vector3(0, 5, 0) && !ball.isKinematic && ball.collider2D.enabled);
        Host.Collide(ss._Body, ss._Ball);
        Host.Step(0.22f);
        Assert.True(Played("rock_impact") && Played("spring_hit"));
        Host.Step(2.1f);
        Assert.True(ball.isKinematic && !ball.collider2D.enabled);

        // The coin is eaten only once, making the dino happy. End destroys it.
        Host.Trigger(money.gameObject, m_Go);
        Assert.True(Played("coin_magic") && Dino.GetCurrentAnimatorStateInfo(0).IsName("Happy"));
        Assert.True(money.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("BeEat"));
        Assert.False(Host.Trigger(money.gameObject, m_Go));
        money.SendMessage("End");
        Host.Frame();
        Assert.True(money == null);

        Animator dandelion = pg.GetComponent<Animator>();
        Assert.False(dandelion.enabled);
        // The dandelion wakes with a fly type from 1 to 5. While it has not reset, a second pass
        // must leave the dino's Drive animation alone. By 3.6 s it is idle, disabled and opaque,
        // and a later pass wakes it again.
        Host.Trigger(pg._EnterTri, m_Go);
        Assert.True(dandelion.enabled && dandelion.GetCurrentAnimatorStateInfo(0).IsName("ReFly"));
        Assert.InRange(dandelion.GetInteger("FlyType"), 1, 5);
        pg.SendMessage("AE_PlayAudio", "dandelion_fly");
        Assert.True(Played("dandelion_fly"));
        pg.SendMessage("End");
        Dino.Play("Drive");
        Host.Trigger(pg._EnterTri, m_Go);
        Assert.True(Dino.GetCurrentAnimatorStateInfo(0).IsName("Drive"));
        Host.Step(3.6f);
        Assert.True(!dandelion.enabled && dandelion.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
        Assert.Equal(1, pg.GetComponent<SpriteRenderer>().color.a);
        Host.Trigger(pg._EnterTri, m_Go);
        Assert.True(dandelion.enabled);
    }

    [Fact]
    public void J24_Scenery_MovesByItself()
    {
        BallFuck bf = null, bf2 = null;
        Fuck fk = null;
        Fish fish = null;
        ChildFish baby = null;
        MoGu mg = null;
        LianZi lz = null;
        GameObject tree = null, flower = null;
        var d = new CarData(0);
        // One smoke decoration is saved so the spawned car carries a Smoke to check.
        d._Smokes.Add(new DecorateData { _Rot = Quaternion.identity });
        Level(() =>
        {
            bf = Obj("BallFuck", null, Box2D).AddComponent<BallFuck>();
            bf._Fucks = new[] { Obj("Ball", bf.transform, Box2D).transform };
            bf2 = Obj("BallFuck2", null, Box2D).AddComponent<BallFuck>();
            bf2._Fucks = new Transform[0];
            fk = Obj("Fuck").AddComponent<Fuck>();
            fk._Fucks = new[] { Obj("Link", fk.transform).transform };
            fish = Obj("Fish", null, SR).AddComponent<Fish>();
            fish._Children = Obj("School");
            baby = Obj("Baby", fish._Children.transform).AddComponent<ChildFish>();
            baby.transform.position = new Vector3(1, 1, 0);
            mg = Obj("MoGu", null, SR, typeof(Animator)).AddComponent<MoGu>();
            mg._Land = Obj("Pad", null, RB); mg._Land.rigidbody2D.isKinematic = true;
            mg._Items = new[] { Obj("Berry", null, RB, SR).rigidbody2D };
            mg._Items[0].isKinematic = true;
            mg._Items[0].transform.position = new Vector3(0, 1, 0);
            lz = Obj("LianZi", null, SR, Box2D).AddComponent<LianZi>();
            lz.tag = "LianZi";
            lz._Alpha = Obj("Marker", lz.transform, SR);
            tree = Obj("Tree", null, SR, typeof(Animator));
            flower = Obj("Flower", null, SR, typeof(Animator));
        }, true, d);
        // Smoke emission starts off and is on after 1 s.
        Smoke smoke = m_Car.GetComponentInChildren<Smoke>();
        Assert.False(smoke.particleSystem.enableEmission);
        Host.Step(1);
        Assert.True(smoke.particleSystem.enableEmission);

        // Both chains are pulled back after one frame, to 1.8 and 0.7. The ball also stops
        // colliding with another BallFuck even though that one has no balls.
        bf._Fucks[0].localPosition = new Vector3(3, 0, 0);
        fk._Fucks[0].localPosition = new Vector3(0, 2, 0);
        Host.Frame();
        Assert.Equal(new Vector3(1.8f, 0, 0), bf._Fucks[0].localPosition);
        Assert.Equal(new Vector3(0, 0.7f, 0), fk._Fucks[0].localPosition);
        Assert.True(Physics2D.GetIgnoreCollision(bf._Fucks[0].GetComponent<Collider2D>(), bf2.collider2D));

        // The fish stays put until it becomes visible. Then it must come within 0.5 of its target
        // inside 2.9 s and pick a new one, while the baby moves and takes a y scale from 0.3 to
        // 0.5.
        Host.Step(2.1f);
        Assert.Equal(Vector3.zero, fish.transform.position);
        Host.SetVisible(fish.gameObject, true);
        Vector3 target = fish._TargetPos;
        Assert.NotEqual(Vector3.zero, target);
        Host.Step(2.9f);
        Assert.True(Vector3.Distance(target, fish.transform.position) < 0.5f && fish._TargetPos != target);
        Assert.NotEqual(new Vector3(1, 1, 0), baby.transform.position);
        Assert.InRange(baby.transform.localScale.y, 0.3f, 0.5f);

        // The mushroom's animator waits for visibility and opens within 5 s. AE_Open throws the
        // pad up at 6 and the berry at 10 or more. By 1.3 s both are back, kinematic, at their
        // start positions.
        Animator cap = mg.GetComponent<Animator>();
        Assert.False(cap.GetCurrentAnimatorStateInfo(0).IsName("Open") || cap.enabled);
        Host.SetVisible(mg.gameObject, true);
        Assert.True(cap.enabled);
        Host.Step(5);
        Assert.True(cap.GetCurrentAnimatorStateInfo(0).IsName("Open"));
        Assert.Contains(Host.Sounds, x => x.Name.StartsWith("cartoon_pop_"));
        mg.SendMessage("AE_Open");
        Assert.Equal(6, mg._Land.rigidbody2D.velocity.y, 3);
        Assert.True(mg._Items[0].velocity.y >= 10 && !mg._Items[0].isKinematic);
        Host.Step(1.3f);
        Assert.True(mg._Land.rigidbody2D.isKinematic && mg._Land.transform.position == Vector3.zero);
        Assert.True(mg._Items[0].isKinematic && mg._Items[0].transform.position == new Vector3(0, 1, 0));

        // The chain piece starts inactive, with its marker detached so it can still report
        // visibility. It switches on and off with the marker.
        Assert.False(lz.gameObject.activeSelf);
        Assert.Null(lz._Alpha.transform.parent);
        Host.SetVisible(lz._Alpha, true);
        Assert.True(lz.gameObject.activeSelf);
        Host.Trigger(lz.gameObject, m_Go);
        Assert.Contains(Host.Sounds, x => x.Name.StartsWith("chain_"));
        Host.SetVisible(lz._Alpha, false);
        Assert.False(lz.gameObject.activeSelf);

        // The tree's animator follows its visibility. The flower, with no script on it, keeps its
        // animator enabled.
        Animator ta = tree.GetComponent<Animator>();
        Assert.True(!ta.enabled && flower.GetComponent<Animator>().enabled);
        Host.SetVisible(tree, true);
        Assert.True(ta.enabled);
        Host.SetVisible(tree, false);
        Assert.False(ta.enabled);

        // The garage scene object is inactive so its own start-up does not run. A smoke copy made
        // while it is the current scene is expected to be gone after one frame.
        GameObject garage = Obj("MS_NewCar");
        garage.SetActive(false);
        App.MgrScene = garage.AddComponent<MS_NewCar>();
        GameObject copy = (GameObject)UnityEngine.Object.Instantiate(m_Car._SmokePrefabs[0]);
        Host.Frame();
        Assert.True(copy == null);
    }
    [Fact]
    public void Lock_FreeLevelsNeverAskAndAPaidAnswerGivesControlBack()
    {
        // A free level keeps control and stays Inertia past the 3-second mark. After a fresh reset
        // with purchase marked paid, a level that is not free keeps control too.
        Level();
        Host.Step(3.2f);
        Assert.True(m_Car._ControlState == CS.PlayerControl && m_Car._DriveState == DS.Inertia);
        Host.Reset(m_Data);
        Store.SetPaidForTest(true);
        Level(null, false);
        Host.Step(3.1f);
        Assert.Equal(CS.PlayerControl, m_Car._ControlState);
        Finger(1500);
        Assert.Equal(DS.Forward, m_Car._DriveState);
    }

    [Fact]
    public void Car_GroundContactGatesJumpsLandingSoundsAndTiltCorrection()
    {
        GameObject ground = null, spring = null;
        Level(() => { ground = Obj("Ground", null, Box2D); spring = Obj("Spring", null, Box2D); spring.tag = "Fuck"; });
        // The left wheel leaves the ground and touches only the spring object. That is not enough
        // ground to jump, so touching the body leaves the car in Inertia.
        Host.Collide(m_Car._LeftWheel, ground, "Exit");
        Host.Collide(m_Car._LeftWheel, spring, "Stay");
        Finger(1500, m_Go);
        Assert.True(m_Car._DriveState == DS.Inertia && m_Body.velocity.y == 0);
        Release();
        m_Car.transform.rotation = Quaternion.Euler(0, 0, 30);
        Host.Frame();
        Assert.True(m_Body.angularVelocity < 0);
        m_Body.velocity = new Vector2(0, -5);
        // Landing on the spring is silent and landing on the ground plays the hit. With the wheel
        // on the ground, tilt correction stays off and a body touch jumps.
        Host.Collide(m_Car._RightWheel, spring);
        Assert.False(Played("car_falldown_hit"));
        Host.Collide(m_Car._RightWheel, ground);
        Assert.True(Played("car_falldown_hit"));
        Host.Collide(m_Car._RightWheel, ground, "Stay");
        m_Body.angularVelocity = 0;
        Host.Frame();
        Assert.Equal(0, m_Body.angularVelocity);
        Finger(1500, m_Go);
        Assert.Equal(DS.Jump, m_Car._DriveState);
    }

    [Fact]
    public void Car_BrakesBeforeGoingForwardWhileRollingBackAndAgravicIgnoresTouches()
    {
        CiTie ct = null;
        Level(() => { ct = Tri("CiTie").AddComponent<CiTie>(); ct._ExitTri = Tri("Exit"); });
        // Rolling back at -3, a forward touch brakes first. Inside a gravity zone touches are
        // ignored and the car speeds up along its way (below -3.9 within 0.1 s). Leaving with the
        // touch still down brakes again.
        m_Body.velocity = new Vector2(-3, 0);
        Finger(1500);
        Assert.Equal(DS.Brake, m_Car._DriveState);
        Release();
        Host.Trigger(ct.gameObject, m_Go);
        Finger(1500);
        Assert.Equal(DS.Inertia, m_Car._DriveState);
        Host.Step(0.1f);
        Assert.True(m_Body.velocity.x < -3.9f);
        Host.Trigger(ct._ExitTri, m_Go);
        Assert.Equal(DS.Brake, m_Car._DriveState);
    }

    [Fact]
    public void Rocket_OneWayFiresOnlyForACarGoingItsWay()
    {
        Rocket r = null;
        // With one direction only, a car going left passes with the trigger still enabled. A
        // stopped car is kicked to 30 and the trigger is turned off.
        Level(() => { r = Tri("Rocket").AddComponent<Rocket>(); r.gameObject.AddComponent<SpriteRenderer>(); r._DoubleDir = false; });
        m_Body.velocity = new Vector2(-3, 0);
        Host.Trigger(r.gameObject, m_Go);
        Assert.True(m_Body.velocity.x == -3 && r.collider2D.enabled);
        m_Body.velocity = Vector2.zero;
        Host.Trigger(r.gameObject, m_Go);
        Assert.True(m_Body.velocity.x == 30 && !r.collider2D.enabled);
    }

    [Fact]
    public void ShuiZha_UpTriRaisesAtOnceAndTriggersWaitForTheRise()
    {
        ShuiZha sz = null;
        Level(() => sz = Lock());
        Transform water = sz._Water.transform, gate = sz._Doors[0].transform;
        // The up tripwire raises the water at once with the gate shut, so entering the water then
        // plays no closing sound. During a later rise, down and middle triggers wait: the gate
        // stays shut and the water keeps rising to 4.
        Host.Trigger(sz._DownTri, m_Go);
        Host.Trigger(sz._UpTri, m_Go);
        Assert.True(water.localPosition.y == 4 && gate.localPosition.y == 0);
        Host.Trigger(sz._WaterTri, m_Go);
        Host.Step(0.6f);
        Assert.False(Played("sluices_close"));
        Host.Trigger(sz._DownTri, m_Go);
        Host.Trigger(sz._WaterTri, m_Go);
        Host.Step(1);
        Host.Trigger(sz._DownTri, m_Go);
        Host.Trigger(sz._MidTri, m_Go);
        Assert.True(gate.localPosition.y == 0 && water.localPosition.y > 0.3f);
        Host.Step(5);
        Assert.Equal(4, water.localPosition.y);
        Assert.Null(m_Car.transform.parent);
    }

    [Fact]
    public void Ship_SteersByTouchAndStopsAtAnEndOrWhenTheCarLeaves()
    {
        Ship ship = null;
        Level(() => ship = Ferry());
        // With a right end at 5 the ship sails off after boarding. A left touch brings it back to
        // -5, where it waits and gives control back. Leaving through the hull while sailing stops
        // it dead and frees the car.
        ship._MaxX = 5;
        Host.Trigger(ship._CenterTri, Marker);
        Host.Step(0.3f);
        Assert.True(ship.transform.position.x > -5);
        Finger(500);
        Host.Step(1);
        Assert.True(ship.transform.position.x == -5 && ship._State == Ship.State.Wait && m_Car._ControlState == CS.PlayerControl);
        Release();
        Host.Trigger(ship._CenterTri, Marker);
        Host.Step(0.2f);
        Host.Trigger(ship._ExitTri, Marker, "Exit");
        Assert.True(ship.rigidbody2D.isKinematic && ship.rigidbody2D.velocity == Vector2.zero && m_Car.transform.parent == null);
    }

    [Fact]
    public void SpringBridge_ThirdBounceForALandingCarAndA3sRest()
    {
        SpringBridge sp = null;
        Level(() =>
        {
            sp = Obj("SpringBridge").AddComponent<SpringBridge>();
            sp._LeftSprings = sp._RightSprings = new[] { Obj("S0").transform, Obj("S1").transform };
            sp._EnterTri = Tri("SpringTri"); sp._Bridge = Obj("Plank", null, RB, SR).transform; sp._BridgeSprite = sp._Bridge.GetComponent<SpriteRenderer>();
            sp._AddForce = new Vector2(0, 20000); sp._DownTri = true;
        });
        // The 3 s step lets the spring bridge settle. A car landing at -5 is expected to move at
        // -2 vertically 0.64 s later. A car at 5 across is then treated as a slow pass (mass 300).
        Host.Step(3);
        m_Body.velocity = new Vector2(0, -5);
        Host.Trigger(sp._EnterTri, m_Go);
        Host.Step(0.64f);
        Assert.Equal(-2, m_Body.velocity.y, 3);
        m_Body.velocity = new Vector2(5, 0);
        Host.Trigger(sp._EnterTri, m_Go);
        Assert.Equal(300, sp._Bridge.rigidbody2D.mass);
    }

    [Fact]
    public void Paopao_MovedBubbleCatchesNothingAndPopsSoftly()
    {
        Paopao pp = null;
        Level(() => pp = Bubble());
        // Moved off its start, the bubble does not catch the car. Its pop plays at half volume and
        // leaves the drive state alone.
        pp.transform.position = new Vector3(1, 0, 0);
        Host.Trigger(pp.gameObject, m_Go);
        Assert.True(m_Car.transform.parent == null && m_Car._ControlState == CS.PlayerControl);
        Host.SetVisible(pp.gameObject, true);
        pp.SendMessage("End");
        Assert.Equal(0.5f, Source("big_bubble_pop").volume);
        Assert.Equal(DS.Inertia, m_Car._DriveState);
    }

    [Fact]
    public void Bridge3_EndsAnswerOnlyInTheirRestingState()
    {
        Bridge3 b = null;
        Level(() =>
        {
            b = Obj("Bridge3").AddComponent<Bridge3>();
            b._Move = Obj("Move"); b._Left = Obj("Left", null, Box2D); b._Right = Obj("Right", null, Box2D);
            b._UpPos = new Vector3(0, 3, 0); b._Wheels = new GameObject[0];
        });
        // While down, the left end is ignored. Once the bridge is moving up, neither end answers,
        // so only one handle sound plays.
        Host.Collide(b._Left, m_Go);
        Assert.True(b._State == Bridge3.State.Down && !Played("handle_turn"));
        Host.Collide(b._Right, m_Go);
        Host.Step(1);
        Host.Collide(b._Left, m_Go);
        Host.Collide(b._Right, m_Go);
        Assert.Equal(Bridge3.State.MoveUp, b._State);
        Assert.Single(Host.Sounds, x => x.Name == "handle_turn");
    }
}

/*
 * Builds the Builder scene from code for BuilderTest's tests and gives them helpers to drive it.
 * Open registers BuildScene with Host, loads the scene, steps 0.6 s and then looks up the
 * MS_Builder. BuildScene fills the protected fields that tests press, drag and check. Scr and Px
 * turn world points and paint pixels into screen points. Stroke, Station and Take play input
 * sequences with a frame or time step between events.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The Builder scene as its scene file would hold it: car model prefabs (CarBody box on
/// layer 8, a 400x200 paint template whose top band y >= 150 is transparent, 100 px = 1 unit),
/// brush buttons, colour bar, and the carry with its four stations 20 units apart.</summary>
public abstract class BuilderTest : GameTest
{
    /// <summary>
    /// Set by Open once the scene has loaded.
    /// </summary>
    protected MS_Builder S;
    protected BrushButton[] Brushes;
    protected GameObject[] Swatches, Strip;
    protected GameObject Carry, LeftB, RightB, Next, Wall, BG1, BG2, Sticker;
    protected Transform[] WheelPoses, DecoPoses;
    /// <summary>
    /// Listed in the colour bar's order, so swatch index i picks _Colors[i].
    /// </summary>
    protected static readonly Color32 Red = new Color32(255, 0, 0, 255), Blue = new Color32(0, 0, 255, 255), Green = new Color32(0, 200, 0, 255);
    /// <summary>
    /// Each colour's SubColor uses these same two colours.
    /// </summary>
    protected static readonly Color32[] Subs = { new Color32(10, 20, 30, 255), new Color32(40, 50, 60, 255) };

    /// <summary>
    /// Read through S on each use, so a test sees the car model the scene currently holds.
    /// </summary>
    protected CarModel Car => S._CarModel;
    protected Texture2D Paint => S._AreaPaint.GetPaintTexture();

    protected static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0)
    {
        // Setting the parent before localPosition makes x and y relative to the parent, or world
        // coordinates when there is none.
        var g = new GameObject(name);
        g.transform.parent = parent;
        g.transform.localPosition = new Vector3(x, y, 0);
        return g;
    }

    protected static Texture2D Tex(int w, int h, Color32 c, int clearFromY = int.MaxValue)
    {
        var t = new Texture2D(w, h);
        // Row i / w is y, with y = 0 at the bottom. For Tex(400, 200, c, 150), rows 150 to 199 are
        // transparent black. The default of int.MaxValue leaves no row clear.
        t.SetPixels32(Enumerable.Range(0, w * h).Select(i => i / w >= clearFromY ? new Color32(0, 0, 0, 0) : c).ToArray());
        return t;
    }

    /// <summary>Screen point of a world point; Px gives the screen point over paint pixel (x, y).</summary>
    protected static Vector2 Scr(Vector3 w) => new Vector2(1024 + w.x * 100, 768 + w.y * 100);
    /// <summary>
    /// The 400x200 paint spans screen 824 to 1224 and 668 to 868 when it covers the 4x2-unit body
    /// centred on the screen. The extra 0.5 hits a pixel's centre, so Px(0, 0) is (824.5, 668.5).
    /// </summary>
    protected static Vector2 Px(int x, int y) => new Vector2(824.5f + x, 668.5f + y);
    /// <summary>
    /// Allows 0.001 units of difference and prints both vectors on failure.
    /// </summary>
    protected static void Near(Vector3 a, Vector3 b) => Assert.True(Vector3.Distance(a, b) < 1e-3, a + " vs " + b);
    /// <summary>
    /// Drags by the screen offset from the object's current position. For an object at world (1,
    /// 0), DragTo(go, Vector3.zero) drags by (-100, 0).
    /// </summary>
    protected static void DragTo(GameObject go, Vector3 world) => Host.Drag(go, Scr(world) - Scr(go.transform.position));

    protected void Open(CarData car)
    {
        // The car data is set before loading so the scene can read it as it starts.
        App.MgrData._Car = car;
        Host.Register("Builder", BuildScene);
        Host.Load("Builder");
        Host.Step(0.6f);
        S = Object.FindObjectOfType<MS_Builder>();
    }

    protected void Station(int clicks)
    {
        // Each click is followed by 0.8 s. Counting from station 0, Station(n) reaches station n.
        for (int i = 0; i < clicks; i++)
        {
            Host.Click(RightB);
            Host.Step(0.8f);
        }
    }

    protected void Stroke(params (int x, int y)[] pts)
    {
        // A frame follows every touch event, so each given point is handled on its own and no
        // points in between are sampled. The gap test in the rules depends on this. At least one
        // point is needed.
        Host.TouchDown(Px(pts[0].x, pts[0].y));
        Host.Frame();
        foreach (var p in pts.Skip(1))
        {
            Host.TouchMove(Px(p.x, p.y));
            Host.Frame();
        }
        Host.TouchUp();
        Host.Frame();
    }

    /// <summary>
    /// Gives null when the pose holds no decoration.
    /// </summary>
    protected Decorate Offered(int pose) => DecoPoses[pose].GetComponentInChildren<Decorate>();

    protected Decorate Take(int pose, Vector3 to, bool overBody, bool rangeOverBody)
    {
        var d = Offered(pose);
        Host.Press(d.gameObject, true);
        DragTo(d.gameObject, to);
        // Triggers are sent after the drag and before the release, so the decoration counts as
        // touching the body when it is let go.
        if (overBody) Host.Trigger(d._RecPos, Car._Body);
        if (rangeOverBody) Host.Trigger(d._RecRange, Car._Body);
        Host.Press(d.gameObject, false);
        return d;
    }

    static GameObject Deco(string name, Decorate.Type type, int id)
    {
        var g = Go(name);
        g.AddComponent<SpriteRenderer>();
        g.AddComponent<Rigidbody2D>();
        var d = g.AddComponent<Decorate>();
        // Mask 1 << 8 matches the car body, which CarPrefab puts on layer 8.
        d._Type = type; d._ID = id; d._IsFree = true; d._LayerMask = 1 << 8;
        d._RecPos = Go("RecPos", g.transform);
        // RecPos is a small 0.2-unit box, while RecRange is a wider 1.5-unit box around the
        // decoration.
        d._RecPos.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
        d._RecRange = Go("RecRange", g.transform);
        d._RecRange.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
        d._Lock = Go("Lock", g.transform);
        d._Lock.AddComponent<SpriteRenderer>();
        if (type == Decorate.Type.Rocket)
        {
            // Only rockets get this Fire child with an Animator, 0.4 units below.
            var fire = Go("Fire", g.transform, 0, -0.4f);
            fire.AddComponent<SpriteRenderer>();
            fire.AddComponent<Animator>();
        }
        return Host.Prefab(g);
    }

    static GameObject WheelPrefab(int id)
    {
        var g = Go("Wheel" + id);
        var w = Go("Wheel", g.transform);
        w.AddComponent<SpriteRenderer>();
        w.AddComponent<CircleCollider2D>().isTrigger = true;
        w.AddComponent<Rigidbody2D>().isKinematic = true;
        var c = w.AddComponent<Wheel>();
        // Wheels 0 and 1 are free and wheel 2 is locked.
        c._ID = id; c._IsFree = id < 2;
        // Bottom hangs off the prefab root, not off the child that carries the Wheel component.
        c._Bottom = Go("Bottom", g.transform, 0, -0.7f);
        c._Lock = Go("Lock", w.transform);
        c._Lock.AddComponent<SpriteRenderer>();
        return Host.Prefab(g);
    }

    static GameObject CarPrefab(int id, Texture2D template, GameObject dino)
    {
        var g = Go("Car" + id);
        g.AddComponent<Rigidbody2D>();
        var m = g.AddComponent<CarModel>();
        // The body box is 4x2 units, which is 400x200 paint pixels at 100 pixels per unit.
        m._Body = Go("CarBody", g.transform);
        m._Body.layer = 8;
        m._Body.AddComponent<BoxCollider2D>().size = new Vector2(4, 2);
        var p = Go("AreaPaint", g.transform);
        p.AddComponent<MeshFilter>(); p.AddComponent<MeshRenderer>(); p.AddComponent<MeshCollider>();
        m._AreaPaint = p.AddComponent<AreaPaint>();
        // All three car prefabs share this one template texture.
        m._AreaPaint._PaintTex = template;
        m._AreaPaint._LayerMask = 1;
        m._LeftWheel = Go("LW", g.transform, -1.5f, -1.2f).AddComponent<Wheel>();
        m._RightWheel = Go("RW", g.transform, 1.5f, -1.2f).AddComponent<Wheel>();
        m._LeftWheel._IsFree = m._RightWheel._IsFree = true;
        m._LeftWheelJoint = g.AddComponent<WheelJoint2D>(); m._RightWheelJoint = g.AddComponent<WheelJoint2D>();
        m._LeftSpring = g.AddComponent<HingeJoint2D>(); m._RightSpring = g.AddComponent<HingeJoint2D>();
        m._GCenter = Go("GCenter", g.transform, 0, -0.3f).transform;
        m._TopLightPos = Go("TopLightPos", g.transform, 0, 1.3f).transform;
        m._TopLightHint = Go("TopLightHint", g.transform);
        m._Rocker = Go("Rocker", g.transform);
        m._DinoPrefab = dino;
        // Car 2 gets no default light, which the first rules test depends on.
        if (id != 2)
        {
            var light = Go("DefaultLight", m._TopLightPos);
            light.AddComponent<SpriteRenderer>();
            m._TopLight = light.AddComponent<Decorate>();
            m._TopLight._Type = Decorate.Type.Toplight; m._TopLight._IsFree = true;
        }
        return Host.Prefab(g);
    }

    void BuildScene()
    {
        Physics2D.gravity = Vector2.zero; // the car stands on the carry; there is no contact solver
        MainCamera();
        var brushTex = Tex(8, 8, new Color32(255, 255, 255, 255));
        // Indices 0 to 3 are Pencil, Brush, Spray and Scatter. Only Scatter has _IsFree false.
        Brushes = new[] { DrawMode.Pencil, DrawMode.Brush, DrawMode.Spray, DrawMode.Scatter }.Select((mode, i) =>
        {
            var b = Go(mode + "Button", null, -8, i).AddComponent<BrushButton>();
            b._DrawMode = mode; b._Brush = brushTex; b._IsFree = i < 3;
            b._ColorSprites = new[] { Go("Line", b.transform).AddComponent<SpriteRenderer>() };
            b._Lock = Go("Lock", b.transform); b._Shadow = Go("Shadow", b.transform);
            return b;
        }).ToArray();
        var bar = Go("ColorBar", null, 8, 0).AddComponent<ColorBar>();
        bar._Colors = new[] { Red, Blue, Green };
        // Every colour gets the same two sub-colours.
        bar._SubColors = bar._Colors.Select(c => new SubColor { _Colors = Subs }).ToArray();
        // One array serves as both Swatches and _ColoItems, so indices match _Colors.
        Swatches = bar._ColoItems = bar._Colors.Select((c, i) => Go("Color " + i, bar.transform, 0, i)).ToArray();
        bar._CurrentItem = Go("Indicator", bar.transform);

        // The carry starts at y -5.8, and the tests expect it back there at station 0.
        Carry = Go("Carry", null, 0, -5.8f);
        // Station centres are at x 0, 20, 40 and 60 under the carry.
        var centers = Enumerable.Range(0, 4).Select(i => Go("Center" + i, Carry.transform, 20 * i, 0).transform).ToArray();
        var wheels = Enumerable.Range(0, 3).Select(WheelPrefab).ToArray();
        WheelPoses = Enumerable.Range(0, 3).Select(i =>
        {
            // Shelf poses are at x 18, 20 and 22, around station 1's centre.
            var pose = Go("WheelPose" + i, Carry.transform, 18 + 2 * i, 1.5f).transform;
            ((GameObject)Object.Instantiate(wheels[i])).transform.parent = pose;
            // Puts the new wheel exactly on its pose.
            pose.GetChild(0).localPosition = Vector3.zero;
            return pose;
        }).ToArray();
        // The sticker sits at x 40, station 2's centre.
        Sticker = Go("Sticker", Carry.transform, 40, 2);
        Sticker.AddComponent<SpriteRenderer>();
        Sticker.AddComponent<BoxCollider2D>();
        Sticker.AddComponent<Paster>()._Texture = Tex(10, 10, Green);
        // The disabled grid at x 57 holds four poses 2 units apart, near station 3's centre at 60.
        var grid = Go("DecorateGrid", Carry.transform, 57, 2.5f).AddComponent<UIGrid>();
        grid.enabled = false;
        grid.cellWidth = 2;
        DecoPoses = Enumerable.Range(0, 4).Select(i => Go("DecoratePose" + i, grid.transform, 2 * i, 0).transform).ToArray();

        Wall = Go("Wall"); BG1 = Go("BG1"); BG2 = Go("BG2");
        var strip = Go("WheelStrip");
        Strip = new[] { Go("W0", strip.transform), Go("W1", strip.transform, 2, 0) };
        // Each button has a SpriteRenderer so its alpha can fade, and a BoxCollider2D so it can be
        // clicked.
        GameObject Button(string name, float x)
        {
            var b = Go(name, null, x, 5);
            b.AddComponent<SpriteRenderer>();
            b.AddComponent<BoxCollider2D>();
            return b;
        }
        LeftB = Button("Left", -9); RightB = Button("Right", 9); Next = Button("NextLevel", 0);
        // The left button starts unclickable, matching the tests' check at station 0.
        LeftB.collider2D.enabled = false;

        var dino = Go("Dino");
        dino.AddComponent<Animator>();
        // One dino prefab is handed to every car.
        Host.Prefab(dino);
        var template = Tex(400, 200, new Color32(255, 255, 255, 255), 150);
        var b2 = Go("Builder").AddComponent<MS_Builder>();
        b2._ModeCenters = centers;
        b2._LeftModeButton = LeftB; b2._RightModeButton = RightB; b2._NextLevel = Next;
        b2._Carry = Carry; b2._Wall = Wall; b2._BG1 = BG1; b2._BG2 = BG2; b2._Wheel = strip; b2._Light = Go("Light");
        b2._PaintDrag = Go("PaintDrag").AddComponent<DragRangeObject>();
        b2._ColorBar = bar;
        b2._BrushButtons = Brushes;
        b2._WheelPoses = WheelPoses;
        b2._WheelPrefabs = wheels;
        b2._DecoratePoses = DecoPoses;
        // Car i is built with id i, so only car 2 lacks the default light.
        b2._CarModelsPrefabs = Enumerable.Range(0, 3).Select(i => CarPrefab(i, template, dino)).ToArray();
        b2._RocketsPrefabs = new[] { Deco("Rocket0", Decorate.Type.Rocket, 0), Deco("Rocket1", Decorate.Type.Rocket, 1) };
        b2._SmokesPrefabs = new[] { Deco("Smoke0", Decorate.Type.Smoke, 0) };
        b2._PropsPrefabs = new[] { Deco("Prop0", Decorate.Type.prop, 0) };
        b2._TopLightsPrefabs = new[] { Deco("Light0", Decorate.Type.Toplight, 0), Deco("Light1", Decorate.Type.Toplight, 1) };
    }
}

/*
 * Builds in code the objects that the menu scenes' behaviours expect to find wired up, so tests
 * can load those scenes through Host without scene files. Small helpers make named objects,
 * sprites with optional colliders and solid-colour textures. Data and Save prepare the App's car
 * list and store cars through MgrData.SaveCar. RegisterNewCar registers a NewCar builder that
 * makes wheel, light and rocket prefabs and two car-button prefabs, and Garage saves cars before
 * loading that scene and letting it run. CarButton and ExpButton make single picker buttons for
 * the SelectCar and SelectExp scenes.
 */
using System.Linq;
using UnityEngine;

/// <summary>The menu scenes' objects as their scene files would hold them, and saved cars.</summary>
public abstract class MenusTest : GameTest
{
    /// <summary>
    /// Makes a named object, optionally under a parent and optionally inactive. The other builders
    /// here start from it, and a null parent leaves the object at the scene root.
    /// </summary>
    protected static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Adds a SpriteRenderer with no sprite assigned. collider adds a BoxCollider2D, which the
    /// buttons, masks and delete marks built here ask for.
    /// </summary>
    protected static GameObject Sprite(string name, Transform parent = null, bool collider = false)
    {
        GameObject go = Go(name, parent);
        go.AddComponent<SpriteRenderer>();
        if (collider) go.AddComponent<BoxCollider2D>();
        return go;
    }

    protected static Texture2D Tex(int w, int h, Color c)
    {
        Texture2D t = new Texture2D(w, h);
        // Walks all w*h pixels in row order: index i maps to column i % w and row i / w, so for w
        // = 4, i = 5 sets pixel (1, 1).
        for (int i = 0; i < w * h; i++) t.SetPixel(i % w, i / w, c);
        return t;
    }

    /// <summary>
    /// Counts how often a level name appears in Host.Loads, so a test can tell a single load from a
    /// repeated one after double taps.
    /// </summary>
    protected static int Loaded(string level) => Host.Loads.Count(l => l == level);
    protected static bool Played(string sound) => Host.Sounds.Any(s => s.Name == sound);

    /// <summary>The App as an earlier scene leaves it: made, and its car list loaded.</summary>
    protected static MgrData Data()
    {
        // Only while _CarDatas is still null does this run a Host.Frame, so later calls return at
        // once without advancing time.
        MgrData data = App.MgrData;
        if (data._CarDatas == null) Host.Frame();
        return data;
    }

    protected static CarData Save(CarData car, int width = 4)
    {
        // The car goes into MgrData._Car, which SaveCar then stores with a red texture of width×2.
        // The width lets tests tell saved bodies apart afterwards.
        Data()._Car = car;
        App.MgrData.SaveCar(Tex(width, 2, Color.red));
        return car;
    }

    // ---- NewCar: a 2x2 Grid, its dots, Add and Delete, thumbnail prefabs by car ID ----

    static GameObject Prefab(GameObject go) => Host.Prefab(go);

    /// <summary>
    /// Makes count prefabs named name0, name1 and so on, with gravityScale 0 so they don't fall
    /// while time is stepped. image adds a child sprite called Image. The index in the name is what
    /// tests read back to see which ID was used, e.g. Wheel1(Clone) for wheel ID 1.
    /// </summary>
    static GameObject[] Prefabs(string name, int count, bool image = false) => Enumerable.Range(0, count).Select(i =>
    {
        GameObject go = Sprite(name + i);
        go.AddComponent<Rigidbody2D>().gravityScale = 0;
        if (image) Sprite("Image", go.transform);
        return Prefab(go);
    }).ToArray();

    /// <summary>
    /// One car-button prefab: a root named CarButton plus id that holds a Car object with a
    /// PhotoCar, plus Mask and Delete sprites. Both wheel joints and both springs are components on
    /// the Car object itself, and the Delete mark starts hidden.
    /// </summary>
    static GameObject CarPrefab(int id, GameObject[] wheels, GameObject[] lights, GameObject[] rockets)
    {
        GameObject root = Go("CarButton" + id);
        GameObject car = Go("Car", root.transform);
        car.AddComponent<Rigidbody2D>().gravityScale = 0;
        car.AddComponent<BoxCollider2D>();
        PhotoCar pc = car.AddComponent<PhotoCar>();
        pc._WheelPrefabs = wheels;
        pc._TopLightPrefabs = lights;
        pc._RocketPrefabs = rockets;
        // Smoke and prop lists share one empty array instead of being left null.
        pc._SmokePrefabs = pc._PropPrefabs = new GameObject[0];
        pc._GCenter = Go("GCenter", car.transform);
        pc._Body = Sprite("Body", car.transform);
        pc._LeftWheelJoint = car.AddComponent<WheelJoint2D>();
        pc._RightWheelJoint = car.AddComponent<WheelJoint2D>();
        pc._LeftWheelSpring = car.AddComponent<HingeJoint2D>();
        pc._RightWheelSpring = car.AddComponent<HingeJoint2D>();
        pc._LeftWheel = Go("LeftWheel", car.transform);
        pc._RightWheel = Go("RightWheel", car.transform);
        pc._TopLightPos = Go("TopLightPos", car.transform).transform;
        pc._Mask = Sprite("Mask", root.transform, true);
        pc._Delete = Sprite("Delete", root.transform, true);
        pc._Delete.SetActive(false);
        return Prefab(root);
    }

    protected static void RegisterNewCar() => Host.Register("NewCar", () =>
    {
        MainCamera();
        // Two wheels, one light and one rocket with an Image child, so the saved cars in these
        // tests use wheel IDs 0 and 1 and light and rocket ID 0.
        GameObject[] wheels = Prefabs("Wheel", 2), lights = Prefabs("Light", 1), rockets = Prefabs("Rocket", 1, true);
        Grid grid = Go("Grid").AddComponent<Grid>();
        GameObject points = Go("Points");
        points.AddComponent<UIGrid>();
        GameObject dot = Sprite("Point");
        // The page-dot prefab starts with its renderer off; tests read enabled on each dot to see
        // which page is current.
        dot.renderer.enabled = false;
        points.AddComponent<Points>()._Point = Prefab(dot);
        GameObject delete = Sprite("DeleteButton", null, true);
        delete.renderer.enabled = false;
        MS_NewCar ms = Go("NewCar").AddComponent<MS_NewCar>();
        ms._AddButton = Sprite("AddButton", null, true);
        ms._Grid = grid;
        ms._Points = points.GetComponent<Points>();
        ms._DeleteButton = delete.renderer;
        // The garage test expects the prefab at index n to be used for car ID n.
        ms._CarButtonPrefabs = new[] { CarPrefab(0, wheels, lights, rockets), CarPrefab(1, wheels, lights, rockets) };
    });

    /// <summary>Saves count cars (IDs 0/1 alternately, body widths 10, 11, ...), opens the garage.</summary>
    protected static MS_NewCar Garage(int count)
    {
        // The left wheel ID follows the car ID, so car 1 gets wheel 1 and car 2 gets wheel 0.
        for (int i = 0; i < count; i++) Save(new CarData(i % 2) { _BodyName = "Car" + i + ".png", _LeftWheelID = i % 2 }, 10 + i);
        RegisterNewCar();
        Host.Load("NewCar");
        // The scene runs 0.2 s before the caller reads App.MgrScene and the grid.
        Host.Step(0.2f);
        return (MS_NewCar)App.MgrScene;
    }

    /// <summary>
    /// Reads the grid's children in order, one PhotoCar per thumbnail. The garage test shows index
    /// 0 is the newest save.
    /// </summary>
    protected static PhotoCar[] Photos(MS_NewCar ms) =>
        Enumerable.Range(0, ms._Grid.transform.childCount).Select(i => ms._Grid.transform.GetChild(i).GetComponentInChildren<PhotoCar>()).ToArray();

    // ---- SelectCar and SelectExp ----

    protected static CarButton CarButton(int id, bool free)
    {
        // The sound name is car plus the ID, which the picker test expects on a tap. The button's
        // own renderer is the only entry in _Sprites, the one the test expects greyed when locked.
        GameObject go = Sprite("Car" + id, null, true);
        CarButton bt = go.AddComponent<CarButton>();
        bt._ID = id;
        bt._IsFree = free;
        bt._AudioName = "car" + id;
        bt._Lock = Sprite("Lock", go.transform);
        bt._Lock.SetActive(false);
        bt._Sprites = new[] { go.GetComponent<SpriteRenderer>() };
        return bt;
    }

    protected static ExpButton ExpButton(string level, bool free)
    {
        // The button sits under a root named level plus Root, which the level test checks for a
        // nonzero z rotation. The Picture child at order 3 is expected to rise by 50 to 53 when
        // tapped, as the button itself goes from 0 to 50.
        GameObject go = Sprite(level, Go(level + "Root").transform, true);
        Sprite("Picture", go.transform).GetComponent<SpriteRenderer>().sortingOrder = 3;
        ExpButton bt = go.AddComponent<ExpButton>();
        bt._ExpName = level;
        bt._IsFree = free;
        bt._Lock = Sprite("Lock", go.transform);
        bt._Lock.SetActive(false);
        return bt;
    }
}

/*
 * Exercises the car-builder scene through the BuilderTest base. Each test opens the builder with a
 * CarData through Open, then drives it with Host clicks, presses, drags, triggers, strokes and
 * time steps. It checks the rebuilt car, the paint texture, the trays, the sounds and scene loads
 * Host records, and the data left in App.MgrData and ES2. The saved-car test writes its body image
 * with ES2 before Open, because the builder is expected to load it while opening.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BuilderTests : BuilderTest
{
    [Fact]
    public void J10_BuilderStart_RebuildsTheSavedCarAndOffersTheTrays()
    {
        var body = Tex(400, 200, new Color32(255, 255, 255, 255), 150);
        // One blue pixel marks the saved picture, so reading it back from Paint proves the saved
        // image, not a blank one, became the paint texture.
        body.SetPixel(30, 40, Blue);
        ES2.SaveImage(body, "Body1.png");
        // Car id 1 is expected to pick the prefab that appears as Car1(Clone). Wheel ids 1 and 0
        // must come back on the matching sides.
        var car = new CarData(1) { _BodyName = "Body1.png", _LeftWheelID = 1, _RightWheelID = 0, _TopLightID = 1 };
        car._Rockets.Add(new DecorateData { _ID = 0, _Pos = new Vector3(1, 0.5f, 0), _Rot = Quaternion.identity, _Ord = 40 });
        Open(car);

        Assert.Equal("Car1(Clone)", Car.name);
        Assert.Equal(Blue, (Color32)Paint.GetPixel(30, 40));
        Assert.Equal(new[] { 1, 0 }, new[] { Car._LeftWheel._ID, Car._RightWheel._ID });
        Assert.All(new[] { Car._LeftWheel, Car._RightWheel }, w => Assert.Equal(Wheel.State.Binding, w._State));
        // Both car wheels are Binding, yet only one Binding wheel with ID 1 may exist. So any
        // shelf copy of wheel 1 must stay out of the Binding state.
        Assert.Single(Object.FindObjectsOfType<Wheel>(), w => w._State == Wheel.State.Binding && w._ID == 1);
        Assert.Equal(1, Car._TopLightPos.childCount);
        Assert.Equal(1, Car._TopLightPos.GetChild(0).GetComponent<Decorate>()._ID);
        Assert.Equal(Decorate.State.Binding, Car._TopLight._State);
        var rocket = Assert.Single(Car.GetComponentsInChildren<Decorate>(), d => d._Type == Decorate.Type.Rocket);
        Assert.Equal(Decorate.State.Binding, rocket._State);
        Assert.Equal(0.9f, rocket.transform.localScale.x, 3);
        Near(new Vector3(1, 0.5f, 0), rocket.transform.localPosition);
        Assert.Equal(new[] { 1, 0, 0, 0 }, Enumerable.Range(0, 4).Select(i => Offered(i)._ID));
        Assert.Contains(Host.Sounds, s => s.Name == "kids_good_time_34loop");
    }

    /// <summary>
    /// Fully transparent pixels mark the area outside the body shape. Requiring their RGB to stay
    /// zero catches paint leaking past the outline.
    /// </summary>
    void AssertClearPixelsUnpainted() =>
        Assert.All(Paint.GetPixels32().Where(c => c.a == 0), c => Assert.Equal(0, c.r + c.g + c.b));

    [Fact]
    public void J11_Paint_PencilPaintsTheChosenColourWhereTheTouchMoves()
    {
        // The colour id is stored before Open so the colour bar starts on it. The strokes below
        // are expected to paint Blue.
        PlayerPrefs.SetInt("ColorBar_ColorID", 1);
        Open(new CarData(0));
        // The stroke runs right from (50,100) to (150,100), then up to (150,190). The checked
        // points include (100,100) and (150,140), which lie between touch samples, so the pencil
        // must fill the path rather than dot the samples. (100,120), off the path, stays white.
        Stroke((50, 100), (150, 100), (150, 190));

        Assert.All(new[] { (50, 100), (100, 100), (150, 100), (150, 140) }, p => Assert.Equal(Blue, (Color32)Paint.GetPixel(p.Item1, p.Item2)));
        Assert.Equal(new Color32(255, 255, 255, 255), (Color32)Paint.GetPixel(100, 120));
        AssertClearPixelsUnpainted();
        Assert.Equal(315, Brushes[0].transform.eulerAngles.z, 1);
        Assert.Equal(0, Brushes[1].transform.eulerAngles.z, 1);

        // Mouse input is switched on, and a second stroke at y 60 must still paint.
        Host.Mouse = true;
        Stroke((50, 60), (150, 60));
        Assert.Equal(Blue, (Color32)Paint.GetPixel(100, 60));
    }

    [Fact]
    public void J12_Stations_RightMovesTheCarryAndNextLoadsSelectExpWithTheSignedIncline()
    {
        Open(new CarData(0));
        // Two right clicks 0.2 s apart, then Next. After 0.6 s the builder is in Wheel mode, with
        // the carry and the background layers shifted by their own amounts.
        Host.Click(RightB);
        Host.Step(0.2f);
        Host.Click(RightB);
        Host.Click(Next);
        Host.Step(0.6f);
        Assert.Equal(BuilderMode.Wheel, S._BuilderMode);
        Near(new Vector3(-20, -5.8f, 0), Carry.transform.position);
        Assert.Equal(new[] { -1f, -2f, -4f }, new[] { Wall, BG1, BG2 }.Select(g => (float)System.Math.Round(g.transform.position.x, 3)));
        // The strip's angle is sampled after the move and again 0.2 s later. It must have turned,
        // then stopped once the carry arrived.
        float spun = Strip[0].transform.eulerAngles.z;
        Host.Step(0.2f);
        Assert.NotEqual(0, spun, 1);
        Assert.Equal(spun, Strip[0].transform.eulerAngles.z);

        // Tilting the car by -10 degrees before leaving must store a signed incline of -10, and
        // SelectExp must load exactly once.
        Car.transform.rotation = Quaternion.Euler(0, 0, -10);
        Host.Click(Next);
        Host.Step(1);
        Assert.Equal(-10, App.MgrData._Incline, 2);
        Assert.Equal("SelectExp", Host.Loads.Last());
        Assert.Single(Host.Loads, "SelectExp");
    }

    /// <summary>
    /// Takes the last Wheel under the pose, so it returns the newest shelf copy, including one
    /// refilled after a drag.
    /// </summary>
    Wheel Shelf(int id) => WheelPoses[id].GetComponentsInChildren<Wheel>().Last();

    [Fact]
    public void J13_Wheels_AShelfWheelDroppedOnTheCarWheelReplacesIt()
    {
        Open(new CarData(0));
        Station(1);
        var old = Car._LeftWheel;
        var w = Shelf(1);
        Host.Press(w.gameObject, true);
        // The drop point is half a unit off the old wheel in x and y, close enough to count as a
        // drop on it.
        DragTo(w.gameObject, old.transform.position + new Vector3(0.5f, 0.5f, 0));
        Host.Press(w.gameObject, false);
        // The saved wheel id changes on release, before the 0.8 s settling step.
        Assert.Equal(1, App.MgrData._Car._LeftWheelID);
        Host.Step(0.8f);

        Assert.Same(w, Car._LeftWheel);
        Assert.Equal(Wheel.State.Binding, w._State);
        Near(old.transform.position, w.transform.position);
        Assert.Same(Car.transform, w.transform.parent);
        // Unity's bool conversion on a destroyed object is false, so this checks that the replaced
        // wheel was destroyed.
        Assert.False(old);
        Assert.Contains(Host.Sounds, s => s.Name == "confirm_studio");
        // After the swap the shelf must hold a fresh Carry wheel at its pose.
        Near(Vector3.zero, Shelf(1).transform.parent.localPosition);
        Assert.Equal(Wheel.State.Carry, Shelf(1)._State);
    }

    [Fact]
    public void J14_Stickers_AStickerReleasedOverTheBodyStampsItsTexture()
    {
        Open(new CarData(0));
        Station(2);
        Host.Press(Sticker, true);
        DragTo(Sticker, new Vector3(0.5f, 0, 0));
        // The sticker touches the body before it is released. The stamp is expected centred near
        // pixel (250,100), and the sticker goes back to its tray spot.
        Host.Trigger(Sticker, Car._Body);
        Host.Press(Sticker, false);
        Host.Step(0.5f);

        Assert.All(new[] { (250, 100), (246, 96), (253, 103) }, p => Assert.Equal(Green, (Color32)Paint.GetPixel(p.Item1, p.Item2)));
        Assert.Equal(new Color32(255, 255, 255, 255), (Color32)Paint.GetPixel(260, 100));
        Near(new Vector3(40, 2, 0), Sticker.transform.localPosition);
    }

    [Fact]
    public void J15_Decorations_ARocketReleasedOverTheBodyBindsAndTheTrayOffersTheNext()
    {
        Open(new CarData(0));
        Station(3);
        // The rocket is expected to bind at the drop point with sorting order 35. Its animated
        // child sits one order below at 34, and the tray moves on to decoration 1.
        var rocket = Take(0, new Vector3(-1, 0.2f, 0), true, true);
        Host.Step(0.6f);

        Assert.Equal(Decorate.State.Binding, rocket._State);
        Assert.Same(Car.transform, rocket.transform.parent);
        Near(new Vector3(-1, 0.2f, 0), rocket.transform.position);
        Assert.Equal(35, rocket.GetComponent<SpriteRenderer>().sortingOrder);
        Assert.Equal(34, rocket.GetComponentInChildren<Animator>().GetComponent<SpriteRenderer>().sortingOrder);
        Assert.Equal(1, Offered(0)._ID);
    }

    [Fact]
    public void J16_SaveOnLeaving_TheCarGetsItsDecorationsAndTextureOnce()
    {
        Open(new CarData(0));
        // A default-colour stroke at y 60 must show up as Red in the saved body image.
        Stroke((100, 60), (200, 60));
        Station(3);
        Take(0, new Vector3(-1, 0.2f, 0), true, true);
        Host.Step(0.6f);
        Host.Click(Next);
        Host.Step(1);

        var car = App.MgrData._Car;
        // Leaving must store one car, the same instance as the current car. The saved list must
        // hold only that car's body name.
        Assert.Same(car, Assert.Single(App.MgrData._CarDatas));
        var d = Assert.Single(car._Rockets);
        Assert.Equal((0, 35), (d._ID, d._Ord));
        Near(new Vector3(-1, 0.2f, 0), d._Pos);
        Assert.Empty(car._Smokes);
        Assert.Equal(Red, (Color32)ES2.LoadImage(car._BodyName).GetPixel(150, 60));
        Assert.Equal(new[] { car._BodyName }, ES2.LoadList<CarData>("CarDatas").Select(c => c._BodyName));

        // The body file is deleted before going to Title. It must not reappear, so the texture is
        // written only when leaving the builder, not again later.
        File.Delete(Path.Combine(m_Data, car._BodyName));
        App.MgrLevel.Load("Title", 0, LoadType.StreamAsync);
        Host.Step(0.1f);
        Assert.False(ES2.Exists(car._BodyName));
    }
}

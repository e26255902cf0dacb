/*
 * Checks the rules of the Builder scene that BuilderTest sets up. Each test opens a car, drives
 * input through Host (presses, drags over objects, touch strokes given in paint-pixel coordinates,
 * trigger enters and exits, stepped time), then asserts on the live paint texture, component
 * state, sorting orders and the car data in App.MgrData. Stations are reached with Station, and
 * Store.SetPaidForTest switches between the unpaid and paid answers for locked items.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BuilderRulesTests : BuilderTest
{
    static readonly Color32 White = new Color32(255, 255, 255, 255);

    /// <summary>
    /// Reads the paint texture anew on each call, because Paint fetches it again through
    /// S._AreaPaint.
    /// </summary>
    Color32 At(int x, int y) => Paint.GetPixel(x, y);
    /// <summary>
    /// Counts exact matches over every pixel of the painted copy, so a colour only near the given
    /// one does not count.
    /// </summary>
    int Count(Color32 c) => Paint.GetPixels32().Count(p => p.Equals(c));

    [Fact]
    public void Start_Car2LosesTheTopLightPose_ANewCarPaintsACopyOfTheTemplate()
    {
        // Car prefab 2 is built without a default top light, unlike cars 0 and 1.
        Open(new CarData(2));
        var template = S._CarModelsPrefabs[2].GetComponentInChildren<AreaPaint>()._PaintTex;
        // Same pixels but a different object shows the car paints a copy, and the shared template
        // stays white where the stroke went.
        Assert.NotSame(template, Paint);
        Assert.Equal(template.GetPixels32(), Paint.GetPixels32());
        Stroke((20, 20), (60, 20));
        Host.Step(0.6f);

        Assert.Equal(Red, At(40, 20));
        Assert.Equal(White, (Color32)template.GetPixel(40, 20));
        // A destroyed Transform compares as false, so the fourth decorate pose is gone.
        Assert.False(DecoPoses[3]);
        Assert.DoesNotContain(Object.FindObjectsOfType<Decorate>(), d => d._Type == Decorate.Type.Toplight);
        // BuildScene places the poses at x 0, 2, 4 and 6, so the expected 0, 4, 8 shows the
        // remaining three were laid out again further apart.
        Assert.Equal(new[] { 0f, 4f, 8f }, DecoPoses.Take(3).Select(p => p.localPosition.x));
    }

    [Fact]
    public void ColorBar_PressAndDragOverPickTheColour_UntilReleaseOrTheBody()
    {
        Open(new CarData(0));
        // Swatch i stands for _Colors[i]: 0 red, 1 blue, 2 green.
        Host.Press(Swatches[2], true);
        Assert.Equal(Green, S._ColorBar._CurrentColor);
        Assert.Equal((Color)Green, S._BrushButtons[1]._ColorSprites[0].color);
        Host.DragOver(Swatches[1]);
        Assert.Equal(1, PlayerPrefs.GetInt("ColorBar_ColorID"));
        // Passing over the body ends the colour pick, so swatch 0 afterwards does not select red.
        Host.DragOver(Car._Body);
        Host.DragOver(Swatches[0]);
        Host.Press(Swatches[1], false);
        // This drag comes after the release, so green is not picked either, and blue from swatch 1
        // remains.
        Host.DragOver(Swatches[2]);
        Stroke((20, 20), (60, 20));

        Assert.Equal(Blue, S._ColorBar._CurrentColor);
        Assert.Equal(1, PlayerPrefs.GetInt("ColorBar_ColorID"));
        Assert.Equal(Blue, At(40, 20));
    }

    [Fact]
    public void Paint_LeavingTheBodyDoesNotJoinTheExitAndReentryPoints()
    {
        Open(new CarData(0));
        // Only these three points are sampled. Paint pixel 450 lies at world x 2.505, past the
        // 2-unit half-width of the body, so the last point on the body before leaving is (50, 50)
        // and the re-entry point is (50, 120). A joined line would cross (50, 85) halfway between
        // them.
        Stroke((50, 50), (450, 50), (50, 120));
        Assert.Equal(Red, At(50, 50));
        Assert.Equal(Red, At(50, 120));
        Assert.Equal(White, At(50, 85));
    }

    [Fact]
    public void Brushes_BrushAndSprayPaint_TheLockedScatterPausesPaintingUntilTheStoreAnswers()
    {
        Open(new CarData(0));
        Host.Press(Brushes[1].gameObject, true);
        Stroke((20, 20), (80, 20));
        Assert.Equal(Red, At(50, 20));
        Host.Press(Brushes[2].gameObject, true);
        Stroke((20, 80), (120, 80), (220, 80));
        // Spray covers only part of the row, so at least 20 of the 200 pixels are expected red
        // rather than all of them.
        Assert.InRange(Enumerable.Range(0, 200).Count(x => At(x, 80).Equals(Red)), 20, 200);

        // Brush 3 (Scatter) is the locked one, so pressing it turns painting off until the store
        // answers.
        Host.Press(Brushes[3].gameObject, true);
        Assert.False(S._AreaPaint._CanPaint);
        Host.TouchDown(Px(300, 50));
        Host.Frame();
        // While unpaid, the touch leaves the pixel white and painting is turned back on; after
        // release the previous brush stays selected and the lock is still shown.
        Assert.Equal(White, At(300, 50));
        Assert.True(S._AreaPaint._CanPaint);
        Host.TouchUp();
        Host.Frame();
        Assert.Same(Brushes[2], S._CurrentBrush);
        Assert.True(Brushes[3]._Lock.activeSelf);

        Store.SetPaidForTest(true);
        Host.Press(Brushes[3].gameObject, true);
        Host.Frame();
        Assert.False(Brushes[3]._Lock.activeSelf);
        Assert.Same(Brushes[3], S._CurrentBrush);
        Stroke((200, 120), (300, 120), (380, 120));
        // Every colour's sub-colours are Subs, so scatter paints one of these two whatever the
        // current colour.
        Assert.True(Count(Subs[0]) + Count(Subs[1]) > 0);
        Host.Step(0.2f);
        // Compares to one decimal place, against the 0..360 range that eulerAngles reports.
        Assert.Equal(315, Brushes[3].transform.eulerAngles.z, 1);
    }

    [Fact]
    public void Stations_WalkToDecorateAndBack_TheWheelStationStopsPaintingAndPaintReselectsTheBrush()
    {
        Open(new CarData(0));
        Host.Press(Brushes[1].gameObject, true);
        // Two clicks from station 0 reach station 2, where the Next button is checked at half
        // scale.
        Station(2);
        Host.Step(0.3f);
        Near(new Vector3(-1.5f, 6.6f, 0), Next.transform.localPosition);
        Assert.Equal(0.5f, Next.transform.localScale.x, 3);
        Station(1);
        Host.Step(0.3f);
        // At the last station the right button is faded out, so the click below does not move the
        // carry, and the two left clicks land on station 1, the wheel station.
        Assert.Equal(0, RightB.GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(1, Next.transform.localScale.x, 3);

        Host.Click(RightB);
        Host.Click(LeftB); Host.Step(0.8f);
        Host.Click(LeftB); Host.Step(0.8f);
        Assert.Equal(BuilderMode.Wheel, S._BuilderMode);
        Assert.True(LeftB.collider2D.enabled);
        Stroke((20, 20), (80, 20));
        Assert.Equal(White, At(50, 20));
        Host.Click(LeftB); Host.Step(0.8f);
        // Back at station 0 the carry is at its start point from BuildScene, and the left button's
        // collider is off again as it was at the start.
        Near(new Vector3(0, -5.8f, 0), Carry.transform.position);
        Assert.False(LeftB.collider2D.enabled);
        Assert.Equal(DrawMode.Brush, S._AreaPaint._DrawMode);
        Stroke((20, 20), (80, 20));
        Assert.Equal(Red, At(50, 20));
    }

    [Fact]
    public void Wheels_AShortDragReturnsToTheShelf_AFarOneFallsAndGoes()
    {
        Open(new CarData(0));
        Station(1);
        var w = WheelPoses[0].GetComponentInChildren<Wheel>();
        Host.Press(w.gameObject, true);
        // A move of one unit up and right, which the assertions expect to send the wheel back to
        // its shelf pose.
        DragTo(w.gameObject, w.transform.position + new Vector3(1, 1, 0));
        Host.Press(w.gameObject, false);
        Host.Step(0.4f);
        Assert.Equal(Wheel.State.Carry, w._State);
        Near(Vector3.zero, w.transform.localPosition);
        Assert.Equal(0, w.GetComponent<SpriteRenderer>().sortingOrder);

        Host.Press(w.gameObject, true);
        DragTo(w.gameObject, new Vector3(-4, 3, 0));
        // BuildScene sets gravity to zero, so it is set here before the release for the wheel to
        // be seen falling below y 0.
        Physics2D.gravity = new Vector2(0, -9.81f);
        Host.Press(w.gameObject, false);
        Host.Step(1);
        Assert.Equal(Wheel.State.Drop, w._State);
        Assert.True(w.transform.position.y < 0);
        Host.Step(1.1f);
        Assert.False(w);
        // The dropped wheel leaves the car's saved left-wheel id at 0.
        Assert.Equal(0, App.MgrData._Car._LeftWheelID);
    }

    [Fact]
    public void Wheels_ALockedWheelAsksTheStore_UnpaidItDrops_PaidItBinds()
    {
        Open(new CarData(0));
        Station(1);
        for (int paid = 0; paid < 2; paid++)
        {
            Store.SetPaidForTest(paid == 1);
            // Wheel prefab 2 is locked (_IsFree needs an id below 2). Last takes the last wheel
            // found under that pose on each round.
            var w = WheelPoses[2].GetComponentsInChildren<Wheel>().Last();
            var right = Car._RightWheel;
            Host.Press(w.gameObject, true);
            DragTo(w.gameObject, right.transform.position);
            Host.Press(w.gameObject, false);
            Host.Step(1);
            // Unpaid, the wheel drops and the car keeps its right wheel and id 0. Paid, the new
            // wheel binds and id 2 is saved. The old wheel stays fully opaque in both rounds.
            Assert.Equal(paid == 1 ? Wheel.State.Binding : Wheel.State.Drop, w._State);
            Assert.Equal(1, Car._RightWheel.GetComponent<SpriteRenderer>().color.a);
            Assert.Equal(paid == 1 ? 2 : 0, App.MgrData._Car._RightWheelID);
            Assert.Same(paid == 1 ? w : right, Car._RightWheel);
            // Lets the drop or bind finish before the next round starts.
            Host.Step(1.2f);
        }
    }

    [Fact]
    public void Sticker_LeavingTheBodyBeforeReleaseReturnsItWithoutStamping()
    {
        Open(new CarData(0));
        Station(2);
        Host.Press(Sticker, true);
        DragTo(Sticker, Vector3.zero);
        Host.Trigger(Sticker, Car._Body);
        DragTo(Sticker, new Vector3(5, 0, 0));
        Host.Trigger(Sticker, Car._Body, "Exit");
        Host.Press(Sticker, false);
        Host.Step(0.5f);
        Assert.Equal(0, Count(Green));
        // The sticker returns to x 40, y 2 under the carry, where BuildScene placed it, and stamps
        // no green pixels from its 10x10 texture.
        Near(new Vector3(40, 2, 0), Sticker.transform.localPosition);
    }

    [Fact]
    public void Decorations_TheRangeOnlySnapsToTheBodyEdge_BoundOnesSortByHeight()
    {
        Open(new CarData(0));
        Station(3);
        var top = Take(0, new Vector3(0, 1.6f, 0), false, true);
        Host.Step(0.6f);
        // Only this decoration's RecPos touches the body, so the top one snaps with its range
        // alone.
        var low = Take(0, new Vector3(1, 0.2f, 0), true, true);
        Host.Step(0.6f);

        Assert.Equal(Decorate.State.Binding, top._State);
        Near(new Vector3(0, 0.9f, 0), top._RecPos.transform.position);
        // The lower decoration sorts above the higher one, and its Fire child sorts one below its
        // own order.
        Assert.Equal(new[] { 35, 36 }, new[] { top, low }.Select(d => d.GetComponent<SpriteRenderer>().sortingOrder));
        Assert.Equal(35, low.GetComponentInChildren<Animator>().GetComponent<SpriteRenderer>().sortingOrder);
    }

    [Fact]
    public void Decorations_ADroppedOneGoesBackOnOffer_ABoundOneDraggedOffPausesPainting()
    {
        Open(new CarData(0));
        Station(3);
        var bound = Take(0, new Vector3(-1, 0.2f, 0), true, true);
        Host.Step(0.6f);
        var dropped = Take(0, new Vector3(-4, 3, 0), false, false);
        Host.Step(0.6f);
        // The pose stays empty while the dropped decoration falls. Afterwards pose 0 offers one
        // with _ID 1.
        Assert.Null(Offered(0));
        Host.Step(1);
        Assert.False(dropped);
        Assert.Equal(1, Offered(0)._ID);

        Host.Press(bound.gameObject, true);
        Assert.False(S._AreaPaint._CanPaint);
        DragTo(bound.gameObject, new Vector3(-4, 3, 0));
        Host.Trigger(bound._RecPos, Car._Body, "Exit");
        Host.Trigger(bound._RecRange, Car._Body, "Exit");
        Host.Press(bound.gameObject, false);
        // Dragging a bound decoration off turns painting off while held, and turns it on again
        // after release.
        Assert.True(S._AreaPaint._CanPaint);
        Host.Step(1.2f);
        Host.Click(Next);
        Host.Step(1);
        // After the bound rocket is dragged off the body and Next is clicked, the saved car lists
        // no rockets.
        Assert.Empty(App.MgrData._Car._Rockets);
    }

    [Fact]
    public void TopLight_SnapsOntoItsSlotReplacingTheOldOne()
    {
        Open(new CarData(0));
        Station(3);
        var old = Car._TopLight;
        // Pose 3 offers a top light, and pressing it shows the hint over the slot.
        var light = Offered(3);
        Host.Press(light.gameObject, true);
        Assert.True(Car._TopLightHint.activeSelf);
        // Half a unit off in x and y is still close enough for the light to snap onto the slot.
        DragTo(light.gameObject, Car._TopLightPos.position + new Vector3(0.5f, 0.5f, 0));
        Host.Press(light.gameObject, false);
        Host.Step(0.5f);

        Assert.Same(light, Car._TopLight);
        Assert.Same(Car._TopLightPos, light.transform.parent);
        Near(Car._TopLightPos.position, light.transform.position);
        Assert.Equal(34, light.GetComponent<SpriteRenderer>().sortingOrder);
        Assert.Equal(0, App.MgrData._Car._TopLightID);
        Assert.False(old);
        Assert.False(Car._TopLightHint.activeSelf);
    }

    [Fact]
    public void SaveOnLeaving_AReopenedCarKeepsItsDecorationsAndBodyName()
    {
        // A white 400x200 body with rows 150 and up left transparent, like the template.
        var body = Tex(400, 200, White, 150);
        ES2.SaveImage(body, "Body7.png");
        var car = new CarData(1) { _BodyName = "Body7.png" };
        car._Smokes.Add(new DecorateData { _ID = 0, _Pos = new Vector3(-1, 0.5f, 0), _Rot = Quaternion.identity, _Ord = 35 });
        Open(car);
        // Loading another scene is what triggers the save being checked here.
        App.MgrLevel.Load("SelectExp", 0, LoadType.StreamAsync);
        Host.Step(0.1f);

        Assert.Equal("Body7.png", car._BodyName);
        var d = Assert.Single(car._Smokes);
        Near(new Vector3(-1, 0.5f, 0), d._Pos);
        // The loaded car is saved in place, so the list holds this same object once.
        Assert.Same(car, Assert.Single(App.MgrData._CarDatas));
    }
}

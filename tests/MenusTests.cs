/*
 * Exercises the menu scenes in order of play: the first use of App and its saved-car load, the
 * Logo's timed sounds, the Title's language variants and page leapfrogging, and the garage's
 * paging, opening and deleting. It also covers the car and level pickers, unlocking with the
 * store's answer, and saving and reloading cars. Each test registers a scene builder with Host or
 * uses the shared ones from MenusTest, loads the scene, then drives it with clicks, broadcasts and
 * timed steps. It asserts on Host's recorded loads and sounds, on the App managers' state and on
 * data stored through ES2. Repeated clicks before a step check that a scene loads its next level
 * only once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenusTests : MenusTest
{
    [Fact]
    public void J1_Start_FirstUseOfAppMakesOnePersistentAppThatLoadsTheSavedCars()
    {
        // The list is written before anything touches App, so the App made below finds it. The
        // type table is then cleared so the later assert shows that making the App registers
        // CarData again.
        ES2Init.Init();
        ES2.Save(new List<CarData> { new CarData(3) { _BodyName = "B.png" } }, "CarDatas");
        ES2TypeManager.types = null;
        // Reading App.MgrTool is the first use of App in this test; the object it belongs to must
        // carry all four managers.
        GameObject app = App.MgrTool.gameObject;
        Assert.True(app.GetComponent<MgrLevel>() && app.GetComponent<MgrAudio>() && app.GetComponent<MgrData>() && app.GetComponent<MgrUnlock>());
        Assert.True(ES2TypeManager.types.ContainsKey(typeof(CarData)));
        // The saved list is only expected after one frame has run.
        Host.Frame();
        Assert.Equal("B.png", App.MgrData._CarDatas.Single()._BodyName);
        // Loading another scene must leave the same object alive. A single MgrData found
        // afterwards shows that no second App was made.
        Host.Load("Other");
        Assert.True(app);
        Assert.Same(app, App.MgrUnlock.gameObject);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<MgrData>());
    }

    static void RegisterLogo() => Host.Register("Logo", () =>
    {
        MainCamera();
        Go("Logo").AddComponent<BoxCollider2D>().gameObject.AddComponent<MS_Logo>();
    });

    [Fact]
    public void J2_Logo_PlaysTheTimedSoundsAndLoadsTitleOnce()
    {
        RegisterLogo();
        Host.Load("Logo");
        // At 4.9 s the Logo is still loaded. The next 1.5 s passes the point where Title loads,
        // after the last sound at 4 s.
        Host.Step(4.9f);
        Assert.Equal("Logo", Application.loadedLevelName);
        Host.Step(1.5f);
        Assert.Equal(new[] { "truck_select", "spary_logo", "car_jump", "old_car", "truck_off" }, Host.Sounds.Select(s => s.Name));
        float[] at = { 0.5f, 1.9f, 2.6f, 3.6f, 4f };
        // Each sound may lag its expected time by up to 0.05 s but never lead it, e.g. the third
        // must start between 2.6 and 2.65 s.
        for (int i = 0; i < at.Length; i++) Assert.InRange(Host.Sounds[i].Time - at[i], 0, 0.05f);
        Assert.Equal(new[] { "Logo", "Title" }, Host.Loads);
    }

    [Fact]
    public void J2_Logo_IgnoresTapsBeforeHalfASecondAndLoadsTitleOnceOnALaterTap()
    {
        RegisterLogo();
        Host.Load("Logo");
        GameObject logo = App.MgrScene.gameObject;
        // A tap at 0.3 s is ignored and only Logo is loaded by 0.6 s. The later double tap, plus
        // the timer running out during the 6 s step, must still give a single Title load.
        Host.Step(0.3f);
        Host.Click(logo);
        Host.Step(0.3f);
        Assert.Equal(new[] { "Logo" }, Host.Loads);
        Host.Click(logo);
        Host.Click(logo);
        Host.Step(6);
        Assert.Equal(new[] { "Logo", "Title" }, Host.Loads);
    }

    static Title LoadTitle(SystemLanguage language)
    {
        // Set before the load, so the scene starts under that language.
        Host.Language = language;
        Host.Register("Title", () =>
        {
            GameObject play = Sprite("Play", null, true);
            play.AddComponent<TweenScale>();
            Title t = Go("Title").AddComponent<Title>();
            t._Page1 = Go("Page1").transform;
            t._Page2 = Go("Page2").transform;
            // Page2 starts one page width, 109, right of Page1 at 0; the leapfrog asserts count in
            // that width.
            t._Page2.position = new Vector3(109, 0, 0);
            t._Car = Go("Car").transform;
            t._Play = play;
            t._Dino = Go("Dino").AddComponent<Animator>();
            t._Title_EN = Go("EN");
            // The Chinese titles and the shadow start inactive; only the English title starts on.
            t._Title_CN = Go("CN", null, false);
            t._Title_CN2 = Go("CN2", null, false);
            t._Shadow = Go("Shadow", null, false);
        });
        Host.Load("Title");
        Host.Frame();
        return (Title)App.MgrScene;
    }

    [Fact]
    public void J3_Title_ShowsTheChineseTitleInStepsLeapfrogsPagesAndPlayLoadsNewCarOnceAfter3s()
    {
        Title t = LoadTitle(SystemLanguage.Chinese);
        Assert.True(t._Title_CN.activeSelf && !t._Title_EN.activeSelf && !t._Title_CN2.activeSelf);
        // At 1.05 s the second Chinese title is on but not the shadow; by 1.55 s the shadow shows
        // too.
        Host.Step(1.05f);
        Assert.True(t._Title_CN2.activeSelf && !t._Shadow.activeSelf);
        Host.Step(0.5f);
        Assert.True(t._Shadow.activeSelf);
        Assert.True(UnityEngine.Object.FindObjectsOfType<AudioSource>().Single(a => a.name == "index_loop5_kids-having-a-good-time").loop);
        Assert.True(t._Dino.GetBool("IsDriving"));
        // With the car at 161, Page1 moves ahead of Page2 to 0 + 2×109 = 218. At 270, Page2 moves
        // from 109 to 327, again two widths on.
        t._Car.position = new Vector3(161, 0, 0);
        Host.Frame();
        Assert.Equal(new[] { 218f, 109f }, new[] { t._Page1.position.x, t._Page2.position.x });
        t._Car.position = new Vector3(270, 0, 0);
        Host.Frame();
        Assert.Equal(new[] { 218f, 327f }, new[] { t._Page1.position.x, t._Page2.position.x });
        // One click, then 1.4 s with no NewCar load, then two more clicks. Within one more second
        // NewCar loads once and the press sound has played.
        Host.Click(t._Play);
        Host.Step(1.4f);
        Assert.Equal(0, Loaded("NewCar"));
        Host.Click(t._Play);
        Host.Click(t._Play);
        Host.Step(1);
        Assert.True(Played("index_truck_press"));
        Assert.Equal(1, Loaded("NewCar"));
    }

    [Fact]
    public void J3_Title_OtherLanguagesShowOnlyTheEnglishTitle()
    {
        Title t = LoadTitle(SystemLanguage.English);
        // After 2 s, when the Chinese title would have shown its later steps, the English title
        // stays the only one on.
        Host.Step(2);
        Assert.True(t._Title_EN.activeSelf && !t._Title_CN.activeSelf && !t._Title_CN2.activeSelf && !t._Shadow.activeSelf);
    }

    [Fact]
    public void J4_Garage_ShowsSavedCarsInPagesTurnsPagesAndOpensACarInBuilder()
    {
        // Data runs first so that the lit car is saved before the four Garage cars, making it the
        // oldest entry.
        Data();
        CarData lit = new CarData(1) { _BodyName = "Lit.png", _TopLightID = 0, _RightWheelID = 1 };
        // Rocket ID 0 at (1, 2) with sorting order 40; its Image child is later expected one
        // below, at 39.
        lit._Rockets.Add(new DecorateData { _ID = 0, _Pos = new Vector3(1, 2, 0), _Rot = Quaternion.identity, _Ord = 40 });
        Save(lit, 20);
        MS_NewCar ms = Garage(4);
        PhotoCar[] cars = Photos(ms);
        // Thumbnails run newest first: widths 13, 12, 11 and 10 are Garage's cars 3 to 0, and 20
        // is the lit car. Car 3 has ID 1 and car 2 has ID 0, hence CarButton1 then CarButton0,
        // each with its matching left wheel.
        Assert.Equal(new[] { 13, 12, 11, 10, 20 }, cars.Select(c => c._Body.GetComponent<SpriteRenderer>().sprite.texture.width));
        Assert.Equal(new[] { "CarButton1(Clone)", "CarButton0(Clone)" }, cars.Take(2).Select(c => c.transform.parent.name));
        Assert.Equal(new[] { "Wheel1(Clone)", "Wheel0(Clone)" }, cars.Take(2).Select(c => c._LeftWheel.name));
        PhotoCar last = cars[4];
        Assert.Equal("Wheel1(Clone)", last._RightWheel.name);
        Assert.Equal("Light0(Clone)", last._TopLightPos.GetChild(0).name);
        GameObject rocket = last.transform.Cast<Transform>().Single(c => c.name == "Rocket0(Clone)").gameObject;
        Assert.True(rocket.transform.localPosition == new Vector3(1, 2, 0));
        Assert.Equal(new[] { 40, 39 }, rocket.GetComponentsInChildren<SpriteRenderer>().Select(r => r.sortingOrder));
        Transform grid = ms._Grid.transform;
        // The fifth thumbnail starts page two. With four to a page it takes the first slot, (-1.5,
        // 1), shifted by one page width of 20.48.
        Assert.True(grid.GetChild(4).localPosition == new Vector3(-1.5f + 20.48f, 1, 0));
        // Five cars at four per page make two pages, so two dots.
        Assert.Equal(2, ms._Points.transform.childCount);

        Func<bool[]> dots = () => ms._Points.transform.Cast<Transform>().Select(p => p.GetComponent<Renderer>().enabled).ToArray();
        // Sets the grid's offset directly, broadcasts the end of a drag and gives the grid 0.4 s
        // to settle.
        Action<float> swipe = x =>
        {
            grid.localPosition = new Vector3(x, 0, 0);
            Host.Broadcast("OnDrag", new DragGesture { Phase = ContinuousGesturePhase.Ended });
            Host.Step(0.4f);
        };
        Assert.Equal(new[] { true, false }, dots());
        // An offset of -3 falls back to page one at 0, and -5 moves on to page two at -20.48.
        // Going to -30, past the last page, settles back at -20.48. Only the one page change plays
        // card_flip.
        swipe(-3);
        Assert.Equal(0, grid.localPosition.x, 3);
        swipe(-5);
        Assert.Equal(-20.48f, grid.localPosition.x, 3);
        Assert.Equal(new[] { false, true }, dots());
        swipe(-30);
        Assert.Equal(-20.48f, grid.localPosition.x, 3);
        Assert.Single(Host.Sounds, s => s.Name == "card_flip");

        // Two taps on the third thumbnail load Builder once, and the car handed over is
        // _CarDatas[2] itself, not a copy.
        Host.Click(cars[2]._Mask);
        Host.Click(cars[2]._Mask);
        Host.Step(1);
        Assert.Equal(1, Loaded("Builder"));
        Assert.Same(App.MgrData._CarDatas[2], App.MgrData._Car);

        // Back in the garage, two taps on Add load SelectCar once.
        Host.Load("NewCar");
        Host.Step(0.2f);
        ms = (MS_NewCar)App.MgrScene;
        Host.Click(ms._AddButton);
        Host.Click(ms._AddButton);
        Host.Step(1);
        Assert.Equal(1, Loaded("SelectCar"));
    }

    [Fact]
    public void J5_DeleteCars_TheSecondTapRemovesTheCarFromGridListAndDisk()
    {
        // With five cars, removing the second leaves four on one page. The last one moves into
        // slot (1.5, -1), one dot remains, and the entry, its body image and its stored list row
        // are all gone.
        MS_NewCar ms = Garage(5);
        PhotoCar[] cars = Photos(ms);
        CarData gone = App.MgrData._CarDatas[1];
        Host.Click(ms._DeleteButton.gameObject);
        Assert.All(cars, c => Assert.True(c._Delete.activeSelf));
        // The first tap on a Delete mark arms it and the second deletes.
        Host.Click(cars[1]._Delete);
        Host.Click(cars[1]._Delete);
        Host.Step(0.4f);
        Transform grid = ms._Grid.transform;
        Assert.Equal(4, grid.childCount);
        Assert.True(grid.GetChild(3).localPosition == new Vector3(1.5f, -1, 0));
        Assert.Equal(1, ms._Points.transform.childCount);
        Assert.DoesNotContain(gone, App.MgrData._CarDatas);
        Assert.False(File.Exists(Path.Combine(m_Data, gone._BodyName)));
        Assert.Equal(4, ES2.LoadList<CarData>("CarDatas").Count);
    }

    [Fact]
    public void J5_Delete_IsArmedByTheFirstTapOnlyAndDeleteModeOffDisarmsIt()
    {
        MS_NewCar ms = Garage(3);
        PhotoCar[] cars = Photos(ms);
        GameObject button = ms._DeleteButton.gameObject;
        // In delete mode, single taps on two marks and a tap on a mask load nothing and delete
        // nothing.
        Host.Click(button);
        Host.Click(cars[0]._Delete);
        Host.Click(cars[1]._Delete);
        Host.Click(cars[2]._Mask);
        Host.Step(1);
        Assert.Equal(0, Loaded("Builder"));
        // Turning delete mode off hides the marks and drops the armed state. After turning it on
        // again, the next tap on cars[0] only arms it and the one after deletes it.
        Host.Click(button);
        Assert.False(ms._CanDelete);
        Assert.False(cars[0]._Delete.activeSelf);
        Host.Click(button);
        Host.Click(cars[0]._Delete);
        Host.Step(0.4f);
        Assert.Equal(3, ms._Grid.transform.childCount);
        Assert.Equal(3, App.MgrData._CarDatas.Count);
        Host.Click(cars[0]._Delete);
        Host.Step(0.4f);
        Assert.Equal(2, ms._Grid.transform.childCount);
        Assert.Equal(2, App.MgrData._CarDatas.Count);

        // Deleting the other two empties the grid, and both the page index and the grid's offset
        // return to 0.
        foreach (PhotoCar car in cars.Skip(1)) { Host.Click(car._Delete); Host.Click(car._Delete); }
        Host.Step(0.4f);
        Assert.Equal(0, ms._Grid._CurrentPage);
        Assert.Equal(0, ms._Grid.transform.localPosition.x);
    }

    static void LoadSelectCar(out CarButton free, out CarButton locked)
    {
        // The builder fills this array only when the scene loads, so the out values are read after
        // Host.Load and a frame.
        CarButton[] bts = new CarButton[2];
        Host.Register("SelectCar", () =>
        {
            bts[0] = CarButton(0, true);
            bts[1] = CarButton(1, false);
            Go("SelectCar").AddComponent<MS_SC>();
        });
        Data();
        Host.Load("SelectCar");
        Host.Frame();
        free = bts[0];
        locked = bts[1];
    }

    [Fact]
    public void J6_CarPicker_FreeCarOpensBuilderWithANewCarAndALockedOneStopsUnpaid()
    {
        // The locked car starts greyed with its lock shown. Tapping it plays its sound, but with
        // the store unpaid it keeps its lock and Builder never loads.
        LoadSelectCar(out CarButton free, out CarButton locked);
        Assert.True(locked._Lock.activeSelf && locked._Sprites[0].color == Color.gray);
        Assert.False(free._Lock.activeSelf);
        Host.Click(locked.gameObject);
        Host.Step(1.5f);
        Assert.True(Played("car1"));
        Assert.Equal(0, Loaded("Builder"));
        Assert.True(locked._Lock.activeSelf);
        // Two taps on the free car load Builder once with a fresh CarData of ID 0 and no body name
        // yet.
        Host.Click(free.gameObject);
        Host.Click(free.gameObject);
        Host.Step(1.5f);
        Assert.Equal(1, Loaded("Builder"));
        Assert.Equal(0, App.MgrData._Car._ID);
        Assert.Null(App.MgrData._Car._BodyName);
    }

    static ExpButton[] LoadSelectExp()
    {
        // As with SelectCar, the array is filled by the builder when the scene loads.
        ExpButton[] bts = new ExpButton[2];
        Host.Register("SelectExp", () =>
        {
            bts[0] = ExpButton("Exp1", true);
            bts[1] = ExpButton("Exp2", false);
            Go("SelectExp").AddComponent<MS_SE>();
        });
        Data();
        Host.Load("SelectExp");
        Host.Frame();
        return bts;
    }

    [Fact]
    public void J7_LevelPicker_ATapRaisesShakesAndLoadsThatLevelOnce()
    {
        ExpButton[] bts = LoadSelectExp();
        // The only AudioSource is the picker's looping music at volume 0.2.
        AudioSource music = UnityEngine.Object.FindObjectsOfType<AudioSource>().Single();
        Assert.True(music.loop && music.volume == 0.2f && music.name == "90_loop4_kids-having-a-good-time_0014");
        Assert.True(bts[1]._Lock.activeSelf && bts[1].GetComponent<SpriteRenderer>().color == Color.grey);
        Assert.False(bts[0]._Lock.activeSelf);
        // Two taps on the free level raise its sprites by 50, from 0 and 3 to 50 and 53, and play
        // touch_blinking. Its root is tilted within 0.1 s, and Exp1 loads once within 1.6 s.
        Host.Click(bts[0].gameObject);
        Host.Click(bts[0].gameObject);
        Assert.Equal(new[] { 50, 53 }, bts[0].GetComponentsInChildren<SpriteRenderer>().Select(s => s.sortingOrder));
        Assert.True(Played("touch_blinking"));
        Host.Step(0.1f);
        Assert.NotEqual(0, bts[0].transform.parent.localEulerAngles.z);
        Host.Step(1.5f);
        Assert.Equal(1, Loaded("Exp1"));
    }

    [Fact]
    public void J8_Unlock_UnpaidStoreKeepsItemsLockedAndOnlyAPaidAnswerUnlocks()
    {
        ExpButton locked = LoadSelectExp()[1];
        List<string> calls = new List<string>();
        // Unpaid, CheckUnlock returns false, a step later calls only the fail callback, and the
        // lock stays.
        Assert.False(App.MgrUnlock.CheckUnlock(() => calls.Add("ok"), () => calls.Add("fail")));
        Host.Step(0.1f);
        Assert.Equal(new[] { "fail" }, calls);
        Assert.True(locked._Lock.activeSelf);
        // Once the store reports paid, a call without callbacks still returns false and leaves the
        // lock on after that step. The next call with callbacks gets ok, clears the lock and turns
        // the button white, and after that CheckUnlock returns true.
        Store.SetPaidForTest(true);
        Assert.False(App.MgrUnlock.CheckUnlock());
        Host.Step(0.1f);
        Assert.True(locked._Lock.activeSelf);
        App.MgrUnlock.CheckUnlock(() => calls.Add("ok"), () => calls.Add("fail"));
        Host.Step(0.1f);
        Assert.Equal(new[] { "fail", "ok" }, calls);
        Assert.False(locked._Lock.activeSelf);
        Assert.True(locked.GetComponent<SpriteRenderer>().color == Color.white);
        Assert.True(App.MgrUnlock.CheckUnlock());
        // A freshly loaded SelectCar then shows its paid car unlocked.
        LoadSelectCar(out CarButton free, out CarButton car);
        Assert.False(car._Lock.activeSelf);
    }

    [Fact]
    public void J8_Unlock_PaidFromALockedCarUnlocksEveryCarButStopsThatClick()
    {
        CarButton[] bts = new CarButton[3];
        Host.Register("SelectCar", () =>
        {
            bts[0] = CarButton(1, false);
            bts[1] = CarButton(2, false);
            Go("SelectCar").AddComponent<MS_SC>();
        });
        Data();
        Host.Load("SelectCar");
        Host.Frame();
        // Paid before the first tap: tapping car 1 clears both locks but loads no Builder. The
        // next tap, on car 2, picks that car.
        Store.SetPaidForTest(true);
        Host.Click(bts[0].gameObject);
        Host.Step(1.5f);
        Assert.False(bts[0]._Lock.activeSelf || bts[1]._Lock.activeSelf);
        Assert.Equal(0, Loaded("Builder"));
        Host.Click(bts[1].gameObject);
        Host.Step(1.5f);
        Assert.Equal(2, App.MgrData._Car._ID);
    }

    [Fact]
    public void J9_Saving_StoresTheBodyImageAndCarListThatLoadAgainInALaterRun()
    {
        CarData car = new CarData(1) { _LeftWheelID = 2, _RightWheelID = 3, _TopLightID = 1 };
        car._Smokes.Add(new DecorateData { _ID = 2, _Pos = new Vector3(1, 2, 0), _Rot = Quaternion.Euler(0, 0, 30), _Ord = 36 });
        Save(car, 6);
        string name = car._BodyName;
        // A car saved with no body name gets one from SaveCar: Body, fourteen digits and .png.
        Assert.Matches(@"^Body\d{14}\.png$", name);
        Save(new CarData(0) { _BodyName = "Other.png" });
        // Re-saving the first car keeps its name but moves it back to the front, ahead of
        // Other.png, which was saved after it.
        App.MgrData._Car = car;
        App.MgrData.SaveCar(Tex(6, 4, Color.green));
        Assert.Equal(name, car._BodyName);
        Assert.Equal(new[] { name, "Other.png" }, App.MgrData._CarDatas.Select(c => c._BodyName));

        // Resetting Host on m_Data and clearing the type table stand for a later run that reads
        // everything back from storage.
        Host.Reset(m_Data);
        ES2TypeManager.types = null;
        CarData back = Data()._CarDatas[0];
        Assert.Equal(2, App.MgrData._CarDatas.Count);
        Assert.Equal(new[] { 1, 2, 3, 1 }, new[] { back._ID, back._LeftWheelID, back._RightWheelID, back._TopLightID });
        Assert.Equal(name, back._BodyName);
        DecorateData d = back._Smokes.Single();
        Assert.True(d._ID == 2 && d._Ord == 36 && d._Pos == new Vector3(1, 2, 0) && Mathf.Abs(d._Rot.eulerAngles.z - 30) < 0.01f);
        Assert.Empty(back._Rockets);
        // The image read back is the second, 6×4 green one, so re-saving replaced the body file
        // under the same name.
        Texture2D tex = ES2.LoadImage(name);
        Assert.Equal(new[] { 6, 4 }, new[] { tex.width, tex.height });
        Assert.Equal((Color32)Color.green, (Color32)tex.GetPixel(5, 3));

        // A sprite stored in a list must come back with its rect, pixels per unit, name and pivot,
        // and with its whole 8-pixel-wide texture, not only the 4×4 rect cut from it.
        Sprite s = UnityEngine.Sprite.Create(Tex(8, 4, Color.red), new Rect(2, 0, 4, 4), new Vector2(0.25f, 1), 50);
        s.name = "Star";
        ES2.Save(new List<Sprite> { s }, "Sprite");
        Sprite r = ES2.LoadList<Sprite>("Sprite")[0];
        Assert.Equal(new object[] { s.rect, 50f, "Star", 8 }, new object[] { r.rect, r.pixelsPerUnit, r.name, r.texture.width });
        Assert.True(r.pivot == s.pivot);
    }

    [Fact]
    public void J9_SaveCar_At28CarsDropsTheOldestWithItsImageButAReSaveDropsNone()
    {
        // Twenty-seven saves fill the list. The 28th drops the oldest, Car0, along with its image,
        // leaving Car1 last at index 26 and 27 rows stored.
        for (int i = 0; i < 27; i++) Save(new CarData(0) { _BodyName = "Car" + i + ".png" });
        Assert.Equal(27, App.MgrData._CarDatas.Count);
        Save(new CarData(0) { _BodyName = "Car27.png" });
        Assert.Equal(27, App.MgrData._CarDatas.Count);
        Assert.Equal("Car1.png", App.MgrData._CarDatas[26]._BodyName);
        Assert.False(ES2.Exists("Car0.png"));
        Assert.Equal(27, ES2.LoadList<CarData>("CarDatas").Count);
        // Re-saving an entry already listed, Car17 at index 10, moves it to the front and drops
        // nothing, so Car1's image remains.
        Save(App.MgrData._CarDatas[10]);
        Assert.Equal(27, App.MgrData._CarDatas.Count);
        Assert.Equal("Car17.png", App.MgrData._CarDatas[0]._BodyName);
        Assert.True(ES2.Exists("Car1.png"));
    }
}

// The game's scenes built in code, as their scene files would hold them: 0 = "UITest", the menu, then one
// race scene per track. The cars, tracks and game modes are ScriptableObjects made here; the prefabs the
// scripts instantiate (the race UI and the car parts) sleep under one inactive holder kept across scenes.
// Art is blank placeholders and sounds are silent clips of set lengths.
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds every scene from code. The static fields below carry the data and prefabs that BuildData
/// makes once into the menu and race builders, so BuildData has to run before any scene builder is
/// called.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The root of all prefabs, kept inactive and carried across scene loads. Register tests it
    /// against null, which Unity's equality also reports for a destroyed object, to decide whether
    /// to build the data again.
    /// </summary>
    static GameObject holder;
    /// <summary>
    /// The race interface prefab under the holder, handed to the menu's GameCreator on every menu
    /// build.
    /// </summary>
    static GameObject gameUI;
    static CarDataContainer cars;
    static RaceTrackContainer tracks;
    static GameModesContainer modes;

    /// <summary>Makes the data and prefabs (again after Engine.Reset) and registers the scenes in build order.</summary>
    public static void Register()
    {
        // BuildData has to run before the loop below because the loop reads tracks. While the
        // holder still exists, the earlier data and prefabs are reused.
        if (holder == null) BuildData();
        // Registered first, so the menu is scene 0, the one Program loads at start. The races
        // follow in track order.
        Engine.RegisterScene("UITest", BuildMenu);
        for (int i = 0; i < tracks.tracksList.Count; i++)
        {
            // A fresh local on each pass, so each lambda keeps its own length: track 0 gets a
            // straight of 6, track 1 a straight of 12.
            float straight = 6 + 6 * i;
            Engine.RegisterScene(tracks.tracksList[i].sceneName, () => BuildRace(straight));
        }
    }

    static void BuildData()
    {
        holder = new GameObject("Prefabs");
        // Made inactive before any child exists, so the scripts that Make adds under it stay
        // asleep.
        holder.SetActive(false);
        // Kept when a new scene loads, since later scene builds reuse these prefabs.
        Object.DontDestroyOnLoad(holder);
        // Needs the holder to exist, as the race interface is parented under it.
        gameUI = BuildGameUI();

        GameObject motor = Make("CarMotor", holder.transform, typeof(Rigidbody), typeof(MotorController_2));
        // Kinematic, so physics does not move the motor prefab's body.
        motor.GetComponent<Rigidbody>().isKinematic = true;
        GameObject model = Make("CarModel", holder.transform, typeof(WheelsController));
        // Two wheel children, front then rear, in the order WheelsController receives them.
        model.GetComponent<WheelsController>().wheels = new[] { Make("FrontWheels", model.transform).transform, Make("RearWheels", model.transform).transform };
        GameObject body = Make("CarBody", holder.transform, typeof(Rigidbody), typeof(Collider), typeof(CarBody_2));
        CarBody_2 carBody = body.GetComponent<CarBody_2>();
        carBody.motorIdleAudio = body.AddComponent<AudioSource>();
        carBody.motorWorkAudio = body.AddComponent<AudioSource>();
        // The body prefab gets its own copy of the model as a child, while the model itself is
        // also kept as bodyData.body.
        Object.Instantiate(model, body.transform);
        // One CarBodyData is shared by all three cars, with an empty object under the holder as
        // the ghost prefab.
        CarBodyData bodyData = new CarBodyData { mass = 1, deltaRotationValue = 1.8f, tiltAngleDelta = 1, body = model, carBody = body, ghost = Make("CarGhost", holder.transform) };

        string[] names = { "Rookie", "Racer", "Rocket" };
        // Unlock prices by car index: the first car costs 0 and starts unlocked, the others cost 1
        // and 3 and start locked.
        int[] prices = { 0, 1, 3 };
        UpgradableCarData[] carList = new UpgradableCarData[names.Length];
        for (int i = 0; i < carList.Length; i++)
        {
            UpgradableCarData car = carList[i] = ScriptableObject.CreateInstance<UpgradableCarData>();
            car.id = i;
            car.carName = names[i];
            car.locked = i > 0;
            car.unlockValue = prices[i];
            // The shown stats grow by one per car: car 2 shows acceleration 5 and velocity 4, and
            // every car shows mass 3.
            car.viewAcc = 3 + i;
            car.viewVel = 2 + i;
            car.viewMass = 3;
            // Each car gets its own motor data and two 2-second clips over the shared motor
            // prefab; car 2 accelerates at 12 with a top speed of 28.
            MotorData motorData = new MotorData { acceleration = 8 + 2 * i, maxVelocity = 22 + 3 * i, motorPrefab = motor, motorIdleSound = Clip("idle", 2), motorRaceSound = Clip("race", 2) };
            // Reflection goes through typeof(CarData) because these fields are private there, and
            // GetField on the derived type does not return a base class's private fields.
            Set(typeof(CarData), car, "_motorData", motorData);
            Set(typeof(CarData), car, "_bodyData", bodyData);
        }
        cars = ScriptableObject.CreateInstance<CarDataContainer>();
        // The car list also goes into a private field, with each array index matching the car's
        // id.
        Set(typeof(CarDataContainer), cars, "cars", carList);

        tracks = ScriptableObject.CreateInstance<RaceTrackContainer>();
        // Two tracks. This count drives how many race scenes Register adds and how many thumbnails
        // the menu makes.
        for (int i = 0; i < 2; i++)
        {
            RaceTrackData track = ScriptableObject.CreateInstance<RaceTrackData>();
            track.trackID = i;
            track.sceneName = "Race" + i;
            track.trackName = i == 0 ? "Kidney" : "Long Kidney";
            // Track 0 is free and open; track 1 starts locked at a price of 2.
            track.locked = i > 0;
            track.unlockValue = 2 * i;
            // Three time goals per track, largest first: track 0 has 20, 15 and 12.5, track 1 has
            // 23, 17 and 14.
            track.trackTimes = new[] { 20f + 3 * i, 15f + 2 * i, 12.5f + 1.5f * i };
            track.chaseLapLimit = new[] { 3, 2, 1 };
            tracks.tracksList.Add(track);
        }

        modes = ScriptableObject.CreateInstance<GameModesContainer>();
        // One mode asset per GameType value, in the enum's order.
        foreach (GameType type in Enum.GetValues(typeof(GameType)))
        {
            UniversalGameData mode = ScriptableObject.CreateInstance<UniversalGameData>();
            mode.gameType = type;
            modes.gameModesList.Add(mode);
        }
    }

    static void BuildMenu()
    {
        GameObject app = Make("AppController", null, typeof(AppController));
        AppController controller = app.GetComponent<AppController>();
        // GameCreator is looked up on the app object rather than added here, and it receives the
        // inactive race interface prefab.
        app.GetComponent<GameCreator>().gameUI = gameUI;
        controller.playerCars = cars;
        controller.trackContainer = tracks;
        controller.gamesContainer = modes;
        // An infinite break force keeps joints made from this data from ever breaking.
        controller.defaultConfigurableJointData = new ConfigurableJoinData { breakForce = float.PositiveInfinity };
        // Fills every public AudioClip field of AppController with a half-second clip named after
        // the field, so no clip field needs a line of its own here.
        foreach (FieldInfo field in typeof(AppController).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
        {
            field.SetValue(controller, Clip(field.Name, 0.5f));
        }
        for (int i = 0; i < 5; i++)
        {
            Make("Sfx", app.transform, typeof(AudioSource));
        }
        Make("Popups", app.transform, typeof(PopupController));

        // Both popups start invisible and closed to clicks through Hidden, with their boxes scaled
        // to zero by Box, so PrintScreen's Showing skips their texts.
        RateUsPopup rate = Hidden(Add<RateUsPopup>("RateUs", app.transform), out CanvasGroup rateGroup);
        rate.myCG = rateGroup;
        rate.firstBox = Box("RateBox", rate.transform);
        rate.neverAskButton = Press("RateNever", rate.firstBox);
        rate.rateButton = Press("RateNow", rate.firstBox);
        rate.laterButton = Press("RateLater", rate.firstBox);
        rate.secondBox = Box("RateThanks", rate.transform);
        rate.continueButton = Press("RateContinue", rate.secondBox);

        // The chained assignment also makes the social popup the controller's popup field.
        SocialPopupManager social = controller.popup = Hidden(Add<SocialPopupManager>("SocialPopup", app.transform), out CanvasGroup socialGroup);
        social.cg = socialGroup;
        social.box = Box("SocialBox", social.transform);
        social.noButton = Press("SocialNo", social.box);
        social.rateButton = Press("SocialRate", social.box);
        social.laterButton = Press("SocialLater", social.box);
        social.box2 = Box("SocialThanks", social.transform);
        social.continueButton = Press("SocialContinue", social.box2);

        // Each scene gets its own curtain; the race builder makes one too.
        Curtain();
        Blackout blackout = Add<Blackout>("Blackout", null);
        blackout.blackoutImage = Add<Image>("BlackoutImage", blackout.transform);
        Make("MenuMusic", null, typeof(AudioSource), typeof(MenuAudioController)).GetComponent<MenuAudioController>().titleScreenAudio = Clip("title", 60);
        TesterCubes cubes = Make("TesterCubes", null, typeof(TesterCubes)).GetComponent<TesterCubes>();
        cubes.Cube1 = Make("Cube1", cubes.transform, typeof(MeshRenderer));
        cubes.Cube2 = Make("Cube2", cubes.transform, typeof(MeshRenderer));

        // One canvas carries the screen manager and the back, title-text and title-image handlers,
        // and c parents most of the menu's interface.
        GameObject canvas = Make("Canvas", null, typeof(RectTransform), typeof(CanvasGroup), typeof(AnimatedUIManager), typeof(BackButtonHandler), typeof(ScreenChangeStringHandler), typeof(ScreenChangeHandlerImage));
        Transform c = canvas.transform;
        AnimatedUIManager ui = canvas.GetComponent<AnimatedUIManager>();
        ui.defaultScreen = ScreenID.MAIN_MENU;
        ui.mainCanvasGroup = canvas.GetComponent<CanvasGroup>();
        ScreenChangeStringHandler title = canvas.GetComponent<ScreenChangeStringHandler>();
        title.textArea = Label("Title", c);
        string[] titles = { "Choose a mode", "Choose a track", "Main menu", "Garage", "Options" };
        ScreenChangeHandlerImage titleImage = canvas.GetComponent<ScreenChangeHandlerImage>();
        titleImage.target = Add<Image>("TitleImage", c);
        // Title i goes to (ScreenID)i, so this list has to follow ScreenID's numeric order for
        // values 0 to 4; the third entry, Main menu, goes to value 2.
        for (int i = 0; i < titles.Length; i++)
        {
            title.screenMessages[(ScreenID)i] = titles[i];
            titleImage.screenData[(ScreenID)i] = Art(titles[i]);
        }
        UIName playerName = Make("PlayerName", c, typeof(RectTransform), typeof(TextMeshProUGUI), typeof(UIName)).GetComponent<UIName>();
        playerName.targetText = playerName.GetComponent<TextMeshProUGUI>();
        UICoins coins = Make("Coins", c, typeof(RectTransform), typeof(TextMeshProUGUI), typeof(UICoins)).GetComponent<UICoins>();
        coins.targetText = coins.GetComponent<TextMeshProUGUI>();

        GameObject info = Make("CarTrackInfo", c, typeof(RectTransform), typeof(CanvasGroup), typeof(ScreenInfoChangeLock), typeof(ScreenInfoChangeStringHandler));
        Image lockImage = info.GetComponent<ScreenInfoChangeLock>().lockImage = Add<Image>("Lock", info.transform);
        Label("LockIcon", lockImage.transform).text = "LOCKED";
        // The lock starts hidden, and its LOCKED label is a child, so it hides with it.
        lockImage.gameObject.SetActive(false);
        info.GetComponent<ScreenInfoChangeStringHandler>().textArea = Label("InfoName", info.transform);

        // One back element shared by the four screens other than the main menu. Its Back link
        // always leads to the main menu, and the BackButtonHandler uses the same button.
        AnimatedElement backElement = Element("BackElement", c, out Transform panel);
        BackButtonHandler back = canvas.GetComponent<BackButtonHandler>();
        back.uiManager = ui;
        back.button = Link("Back", panel, ScreenID.MAIN_MENU).GetComponent<AnimatedUIButton>();

        AnimatedElement main = Element("MainElement", c, out panel);
        Link("Play", panel, ScreenID.SELECT_GAME);
        Button twitter = Press("Twitter", panel, typeof(SocialController));
        // The SocialController points back at the button it sits on.
        twitter.GetComponent<SocialController>().twitter = twitter;

        AnimatedElement modeElement = Element("ModeElement", c, out panel);
        foreach (GameType type in Enum.GetValues(typeof(GameType)))
        {
            string name = type.ToString();
            // Button names come from the enum value, with the first letter kept and the rest
            // lowered, so a value ABC becomes Abc. Each leads to the garage and sets its game
            // type.
            Link(name[0] + name.Substring(1).ToLower(), panel, ScreenID.GARAGE, typeof(AnimatedUIGameSelect)).GetComponent<AnimatedUIGameSelect>().gameType = type;
        }
        // Options is reached from the mode panel, not the main one.
        Link("Options", panel, ScreenID.OPTIONS);

        AnimatedElement garageElement = Element("GarageElement", c, out panel);
        // The garage object sits at the scene root; only its buttons and stat bars live in the
        // garage panel.
        PlayerGarage garage = Make("Garage", null, typeof(PlayerGarage)).GetComponent<PlayerGarage>();
        garage.rotationSpeed = 720;
        garage.nextButton = Press("NextCar", panel);
        garage.previousButton = Press("PreviousCar", panel);
        garage.selectButton = Press("SelectCar", panel);
        // One bar per CarUpgrades value, named after the value plus Bar, each with its own fill
        // image.
        foreach (CarUpgrades stat in Enum.GetValues(typeof(CarUpgrades)))
        {
            PlayerGarageCarStat bar = Make(stat + "Bar", panel, typeof(RectTransform), typeof(PlayerGarageSlider), typeof(PlayerGarageCarStat)).GetComponent<PlayerGarageCarStat>();
            bar.upgradeType = stat;
            bar.slider = bar.GetComponent<PlayerGarageSlider>();
            bar.slider.fillImage = Add<Image>("Fill", bar.transform);
        }

        // The track element carries both the selector and the info display that reads from it.
        AnimatedElement trackElement = Element("TrackElement", c, out panel, typeof(PlayerTrackSelect), typeof(PlayerTrackInfo));
        PlayerTrackSelect select = trackElement.GetComponent<PlayerTrackSelect>();
        select.nextButton = Press("NextTrack", panel);
        select.previousButton = Press("PreviousTrack", panel);
        select.selectButton = Press("SelectTrack", panel);
        // Thumbnails sit directly under the canvas, outside the track panel.
        Transform thumbnails = Make("Thumbnails", c, typeof(RectTransform)).transform;
        for (int i = 0; i < tracks.tracksList.Count; i++)
        {
            GifFaker thumb = Add<GifFaker>("Thumbnail" + i, thumbnails);
            Add<Image>("Frame", thumb.transform);
            select.imageBox.Add(thumb);
            // Track i fills the i-th of the five frame lists with three frames: track 0 uses
            // track0_1 and track 1 uses track0.
            new[] { select.track0_1, select.track0, select.track1, select.track2, select.track3 }[i].AddRange(new[] { Art("frame0"), Art("frame1"), Art("frame2") });
        }
        PlayerTrackInfo trackInfo = trackElement.GetComponent<PlayerTrackInfo>();
        trackInfo.trackSelect = select;
        trackInfo.textMesh = Label("TrackRecord", panel);
        // Three star goal texts, StarGoal1 to StarGoal3, each with its own CanvasGroup.
        trackInfo.starGoals = new[] { 1, 2, 3 }.Select(i => Make("StarGoal" + i, panel, typeof(RectTransform), typeof(CanvasGroup), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>()).ToArray();
        trackInfo.starsController = Stars("TrackStars", panel);

        AnimatedElement optionsElement = Element("OptionsElement", c, out panel, typeof(OptionsControl));
        OptionsControl options = optionsElement.GetComponent<OptionsControl>();
        // Program's Slide looks the sliders up by these object names.
        options.SFXslider = Add<Slider>("EffectsVolume", panel);
        options.MusicSlider = Add<Slider>("MusicVolume", panel);
        Press("EraseData", panel, typeof(EraseData));

        // Each screen lists its elements, and one element can belong to several screens, as the
        // back element does.
        AddScreen(c, ScreenID.MAIN_MENU, main);
        AddScreen(c, ScreenID.SELECT_GAME, backElement, modeElement);
        AddScreen(c, ScreenID.GARAGE, backElement, garageElement);
        AddScreen(c, ScreenID.SELECT_TRACK, backElement, trackElement);
        AddScreen(c, ScreenID.OPTIONS, backElement, optionsElement);
    }

    static GameObject BuildGameUI()
    {
        // Built under the inactive holder, so the race interface stays asleep as a prefab; it
        // opens on the GAME screen.
        GameObject root = Make("GameUI", holder.transform, typeof(RectTransform), typeof(CanvasGroup), typeof(AnimatedUIManager), typeof(AnimatedGUIController));
        Transform t = root.transform;
        AnimatedUIManager ui = root.GetComponent<AnimatedUIManager>();
        ui.defaultScreen = ScreenID.GAME;
        ui.mainCanvasGroup = root.GetComponent<CanvasGroup>();
        AnimatedGUIController gui = root.GetComponent<AnimatedGUIController>();

        AnimatedCountdown countdown = gui.countdown = Add<AnimatedCountdown>("Countdown", t);
        countdown.countdownImage = Add<Image>("CountdownImage", countdown.transform);
        // Countdown frames in showing order: 3, 2, 1, Go.
        countdown.countdownImages.AddRange(new[] { Art("3"), Art("2"), Art("1"), Art("Go") });

        AnimatedElement game = Element("GameElement", t, out Transform panel, typeof(AnimatedRaceInfoController));
        // The pause link is both a countdown field and a game-method button leading to the pause
        // screen.
        countdown.pauseButton = Link("Pause", panel, ScreenID.PAUSE, typeof(AnimatedUIButtonGameMethod));
        Press("Finish", panel, typeof(AnimatedUIButtonFinishEndless));
        AnimatedRaceInfoController info = game.GetComponent<AnimatedRaceInfoController>();
        info.gameModeInfo = Label("ModeInfo", panel);
        info.gameModeValue = Label("ModeValue", panel);
        info.LapParent = Make("LapParent", panel, typeof(RectTransform), typeof(CanvasGroup));
        info.currentLapValue = Label("Lap", info.LapParent.transform);
        info.maxLapValue = Label("LapCount", info.LapParent.transform);
        info.remainingParent = Make("RemainingParent", panel, typeof(RectTransform));
        info.remainingInfo = Label("RemainingInfo", info.remainingParent.transform);
        info.remainingValue = Label("RemainingValue", info.remainingParent.transform);
        info.starsController = Stars("RaceStars", info.remainingParent.transform);

        AnimatedElement pause = Element("PauseElement", t, out panel);
        // Resume is the only pause button that is a screen link; Restart and Menu carry no
        // AnimatedUIButton.
        Link("Resume", panel, ScreenID.GAME, typeof(AnimatedUIButtonGameMethod)).GetComponent<AnimatedUIButtonGameMethod>().method = GameMethod.RESUME;
        Press("PauseRestart", panel, typeof(AnimatedUIButtonGameMethod)).GetComponent<AnimatedUIButtonGameMethod>().method = GameMethod.RESTART;
        Press("PauseMenu", panel, typeof(AnimatedUIButtonSceneChange));

        AnimatedElement end = Element("ResultsElement", t, out panel, typeof(AnimatedRaceResultsController));
        AnimatedRaceResultsController results = end.GetComponent<AnimatedRaceResultsController>();
        results.modeParent = Make("ModeResult", panel, typeof(RectTransform));
        results.modeInfoText = Label("ModeResultInfo", results.modeParent.transform);
        results.modeInfoValue = Label("ModeResultValue", results.modeParent.transform);
        results.modeCrossImage = Add<Image>("ModeCross", results.modeParent.transform);
        results.modeMedalImage = Add<Image>("ModeMedal", results.modeParent.transform);
        results.lapInfoText = Label("LapResultInfo", panel);
        results.lapInfoValue = Label("LapResultValue", panel);
        results.lapCrossImage = Add<Image>("LapCross", panel);
        results.lapMedalImage = Add<Image>("LapMedal", panel);
        results.resultsText = Label("ResultsText", panel);
        results.resultsImage = Add<Image>("ResultsImage", panel);
        results.modeTypeImage = Add<Image>("ModeType", panel);
        results.starsController = Stars("ResultStars", panel);
        results.starsObject = results.starsController.gameObject;
        results.motivationalText = Label("Motivation", panel);
        // The result text belongs to the GUI controller, though it sits in the results panel.
        gui.resultText = Label("ResultText", panel);
        // Results buttons in order: menu first, then restart.
        results.resultsButtons.Add(Press("ResultsMenu", panel, typeof(AnimatedUIButtonSceneChange)));
        Button restart = Press("ResultsRestart", panel, typeof(AnimatedUIButtonGameMethod));
        restart.GetComponent<AnimatedUIButtonGameMethod>().method = GameMethod.RESTART;
        results.resultsButtons.Add(restart);

        // The unlock popup's texts and image sit under a background child, while its close button
        // is a direct child.
        UnlockedPopupController unlock = Add<UnlockedPopupController>("UnlockPopup", t);
        unlock.background = Make("UnlockBackground", unlock.transform, typeof(RectTransform)).transform;
        unlock.unlockInfo = Label("UnlockInfo", unlock.background);
        unlock.nameText = Label("UnlockName", unlock.background);
        unlock.unlockImage = Add<Image>("UnlockImage", unlock.background);
        unlock.closeButton = Press("CloseUnlock", unlock.transform);

        AddScreen(t, ScreenID.GAME, game);
        AddScreen(t, ScreenID.PAUSE, pause);
        AddScreen(t, ScreenID.END_RESULTS, end);
        return root;
    }

    static void BuildRace(float straight)
    {
        // A race scene holds a curtain, an event manager, a camera with a listener child, and the
        // road built for this track's straight.
        Curtain();
        Make("EventManager", null, typeof(EventManager));
        GameObject camera = Make("Main Camera", null, typeof(Camera), typeof(AudioSource), typeof(CameraCarFollow));
        camera.GetComponent<CameraCarFollow>().listener = Make("Listener", camera.transform, typeof(AudioListener)).transform;
        BuildTrack(straight);
    }

    /// <summary>
    /// A closed two-lane track (lanes 1 apart, curves of radius 4) through PolylineBuilder: a straight, right
    /// curves, a left one, a crest, and a last straight where the lanes cross, so each lap ends in the other
    /// lane. Waypoints are 0.25 apart, each facing along its lane.
    /// </summary>
    static void BuildTrack(float b)
    {
        const float r = 4, step = 0.25f;
        // A quarter curve is π·4/2 ≈ 6.28 long. Setting rise = 8 + b makes the two crest halves
        // span exactly the run back toward the start, so with b = 6 each half is 7 long.
        float arc = Mathf.PI * r / 2, half = r + 3, rise = 2 * r + b;
        // Five right quarter turns and one left one make one full turn. With b = 6 the piece ends
        // run (0,7), (4,11), (10,11), (14,7), (18,3), (22,-1), (22,-7), (18,-11), (11,-11),
        // (4,-11), (0,-7) and back to the origin, as (x,z).
        var pieces = new (RouteFlag flag, float length, int turn)[]
        {
            (RouteFlag.Straight, half, 0), (RouteFlag.CurveRight, arc, 1), (RouteFlag.Straight, b, 0), (RouteFlag.CurveRight, arc, 1),
            (RouteFlag.CurveLeft, arc, -1), (RouteFlag.CurveRight, arc, 1), (RouteFlag.Straight, 6, 0), (RouteFlag.CurveRight, arc, 1),
            (RouteFlag.ElevationUp, rise / 2, 0), (RouteFlag.ElevationDown, rise / 2, 0), (RouteFlag.CurveRight, arc, 1), (RouteFlag.Straight, half, 0)
        };
        int n = pieces.Length;
        Vector3[] start = new Vector3[n];
        // yaw holds each piece's starting heading in degrees, and s0 holds the distance along the
        // track where each piece starts, with s0[n] as the full lap length.
        float[] yaw = new float[n], s0 = new float[n + 1];

        // Heading 0 faces +z and 90 faces +x, so adding 90 points to the right.
        Vector3 Dir(float degrees) => new Vector3(Mathf.Sin(degrees * Mathf.Deg2Rad), 0, Mathf.Cos(degrees * Mathf.Deg2Rad));
        Vector3 Centre(int i, float u, out float heading)
        {
            int turn = pieces[i].turn;
            // The heading turns by u/r radians: a full quarter curve, u = 2π, gives 90 degrees, to
            // the right for turn 1 and to the left for -1.
            heading = yaw[i] + turn * u / r * Mathf.Rad2Deg;
            if (turn == 0) return start[i] + Dir(yaw[i]) * u;
            // A point on the circle lies r·sin(u/r) ahead and r·(1 − cos(u/r)) toward the turn; at
            // u = 2π that is 4 ahead and 4 aside.
            return start[i] + r * (Mathf.Sin(u / r) * Dir(yaw[i]) + turn * (1 - Mathf.Cos(u / r)) * Dir(yaw[i] + 90));
        }
        Vector3 Lane(int lane, float s)
        {
            // Walks back from the last piece to find the one holding s. A point exactly on a
            // border goes to the later piece, and s = 0 stops at piece 0 because s0[0] is 0.
            int i = n - 1;
            while (s < s0[i]) i--;
            float u = s - s0[i];
            Vector3 p = Centre(i, u, out float heading);
            // Lane 0 sits 0.5 left of the centre line and lane 1 sits 0.5 right. On the last piece
            // the factor cos(πu/length) runs from 1 to −1, so the lanes meet at its middle and
            // swap sides by its end.
            float offset = (lane - 0.5f) * (i == n - 1 ? Mathf.Cos(Mathf.PI * u / pieces[i].length) : 1);
            // w runs from 0 to 0.5 over the climb and from 0.5 to 1 over the descent, and stays 0
            // elsewhere.
            float w = pieces[i].flag == RouteFlag.ElevationUp ? u / rise : pieces[i].flag == RouteFlag.ElevationDown ? 0.5f + u / rise : 0;
            // Height is rise²/144 times (1 − cos 2πw)/2: it is 0 at both ends of the crest and
            // greatest at the top, where b = 6 gives 196/144 ≈ 1.36.
            return p + Dir(heading + 90) * offset + Vector3.up * (rise * rise / 144 * (1 - Mathf.Cos(2 * Mathf.PI * w)) / 2);
        }

        for (int i = 0; i < n; i++)
        {
            // s0 is complete before Lane runs below. start[0] and yaw[0] keep their defaults, the
            // origin facing +z.
            s0[i + 1] = s0[i] + pieces[i].length;
            if (i + 1 < n)
            {
                // Each piece starts where the one before it ends, heading included.
                start[i + 1] = Centre(i, pieces[i].length, out yaw[i + 1]);
            }
        }

        PolylineBuilder road = Make("Road", null, typeof(PolylineBuilder)).GetComponent<PolylineBuilder>();
        for (int i = 0; i < n; i++)
        {
            Segment segment = Make("Segment" + i, road.transform, typeof(Segment)).GetComponent<Segment>();
            segment.flag = pieces[i].flag;
            // Each piece gets at least one interval: a 7-long straight gets 28, and a quarter
            // curve gets 6.28 / 0.25 ≈ 25.
            int count = Math.Max(1, (int)Math.Round(pieces[i].length / step));
            for (int lane = 0; lane < 2; lane++)
            {
                // One SlotSegment child per lane holds that lane's count + 1 waypoints in driving
                // order, both ends included.
                Transform slot = Make("Slot" + lane, segment.transform, typeof(SlotSegment)).transform;
                for (int k = 0; k <= count; k++)
                {
                    float s = s0[i] + pieces[i].length * k / count;
                    Transform waypoint = Make("Waypoint", slot).transform;
                    waypoint.position = Lane(lane, s);
                    // Faces along the lane by taking a difference over ±0.05, clamped to the
                    // track's ends, so the pitch on the crest is kept too.
                    waypoint.rotation = Quaternion.LookRotation(Lane(lane, Mathf.Min(s + 0.05f, s0[n])) - Lane(lane, Mathf.Max(s - 0.05f, 0)));
                }
            }
        }
        // Called once every segment and waypoint is under Road, with GetSegments before
        // CreatePolylines.
        road.GetSegments();
        road.CreatePolylines();
    }

    static void Curtain()
    {
        FadeCurtainGUI curtain = Make("Curtain", null, typeof(RectTransform), typeof(CanvasGroup), typeof(FadeCurtainGUI)).GetComponent<FadeCurtainGUI>();
        curtain.group = curtain.GetComponent<CanvasGroup>();
        curtain.background = Add<Image>("CurtainBackground", curtain.transform);
        curtain.logo = Add<Image>("CurtainLogo", curtain.transform);
        curtain.fadeImg = Add<Image>("CurtainFade", curtain.transform);
    }

    static PlayerStars Stars(string name, Transform parent)
    {
        // Three stars, each under its own StarSlot with a Fill image, added to starsList in order.
        PlayerStars stars = Add<PlayerStars>(name, parent);
        for (int i = 0; i < 3; i++)
        {
            Star star = Add<Star>("Star", Make("StarSlot", stars.transform, typeof(RectTransform)).transform);
            star.starFilling = Add<Image>("Fill", star.transform);
            stars.starsList.Add(star);
        }
        return stars;
    }

    static AnimatedElement Element(string name, Transform parent, out Transform panel, params Type[] scripts)
    {
        // Extra scripts follow the RectTransform and AnimatedElement. The Panel child is what the
        // element animates and where callers put its content.
        AnimatedElement element = Make(name, parent, new[] { typeof(RectTransform), typeof(AnimatedElement) }.Concat(scripts).ToArray()).GetComponent<AnimatedElement>();
        panel = Make("Panel", element.transform, typeof(RectTransform)).transform;
        element.objectsToAnimate.Add(panel);
        return element;
    }

    static void AddScreen(Transform parent, ScreenID id, params AnimatedElement[] elements)
    {
        // Named after the id, for example GARAGEScreen, and lists the elements it shows.
        AnimatedScreen screen = Add<AnimatedScreen>(id + "Screen", parent);
        screen.ID = id;
        screen.animatedElements.AddRange(elements);
    }

    static Button Press(string name, Transform parent, params Type[] scripts)
    {
        // Program's Touch looks buttons up by this object name.
        return Make(name, parent, new[] { typeof(RectTransform), typeof(Button) }.Concat(scripts).ToArray()).GetComponent<Button>();
    }

    static Button Link(string name, Transform parent, ScreenID target, params Type[] scripts)
    {
        // AnimatedUIButton is added after any extra scripts and is then given its target screen.
        Button button = Press(name, parent, scripts.Append(typeof(AnimatedUIButton)).ToArray());
        button.GetComponent<AnimatedUIButton>().targetScreen = target;
        return button;
    }

    static Transform Box(string name, Transform parent)
    {
        Transform box = Make(name, parent, typeof(RectTransform)).transform;
        // Scaled to zero, so the box starts collapsed.
        box.localScale = Vector3.zero;
        return box;
    }

    static T Hidden<T>(T popup, out CanvasGroup group) where T : Component
    {
        // The group stays invisible and closed to clicks and raycasts until something raises it.
        group = popup.gameObject.AddComponent<CanvasGroup>();
        group.alpha = 0;
        group.interactable = group.blocksRaycasts = false;
        return popup;
    }

    static TextMeshProUGUI Label(string name, Transform parent)
    {
        return Add<TextMeshProUGUI>(name, parent);
    }

    static T Add<T>(string name, Transform parent) where T : Component
    {
        // Always a UI object: the RectTransform first, then the one component.
        return Make(name, parent, typeof(RectTransform), typeof(T)).GetComponent<T>();
    }

    /// <summary>A new object under its parent first, so scripts under the inactive holder stay asleep.</summary>
    static GameObject Make(string name, Transform parent, params Type[] types)
    {
        // A RectTransform has to be given when the object is created so that it replaces the plain
        // Transform; the loop below then skips it, so it is not added twice.
        GameObject go = types.Contains(typeof(RectTransform)) ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // Parented before any component is added, keeping local values; a null parent leaves the
        // object at the scene root.
        go.transform.SetParent(parent, false);
        foreach (Type type in types.Where(t => t != typeof(RectTransform)))
        {
            go.AddComponent(type);
        }
        return go;
    }

    static Sprite Art(string name)
    {
        // A blank sprite that carries only a name.
        return new Sprite { name = name };
    }

    static AudioClip Clip(string name, float seconds)
    {
        // Mono at 8000 Hz: 0.5 seconds is 4000 samples and 60 seconds is 480000.
        return AudioClip.Create(name, (int)(seconds * 8000), 1, 8000, false);
    }

    static void Set(Type type, object target, string field, object value)
    {
        // Looks up a private instance field declared on exactly that type. A wrong name gives a
        // null field and so an exception on SetValue.
        type.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }
}

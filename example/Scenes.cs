/*
 * Registers the game's content with EngineHost: an audio mixer with four snapshots, two fonts,
 * four input axes, six vehicle prefabs, the scoreboard row prefab and one builder per scene. Each
 * scene's objects are built only when that scene loads, just after the sceneLoaded callback runs.
 * Register has to run before any load, because the builders read the mixer, snapshots, fonts and
 * row prefab it stores in static fields. Persistent publishes its notification panel and texts
 * through the static properties, which Program polls every frame. MainMenu and Track both use
 * WireGameMenus for the fields their GameMenus share.
 */
using System;
using System.Linq;
using Battlehub.MeshDeformer2;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The game's scenes and prefabs, built in code and registered in build order, with the input
/// axes and the project's audio mixer.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Created once in Register and passed to every GameMenus by WireGameMenus.
    /// </summary>
    static AudioMixer mixer;
    static AudioMixerSnapshot[] snapshots;
    /// <summary>
    /// Both fonts go to the GameManager built in Persistent.
    /// </summary>
    static Font defaultFont, dyslexicFont;
    /// <summary>
    /// The row prefab, registered once, is given to each track's RaceManager as RS_ElementPrefab.
    /// </summary>
    static RealtimeScoreboardElement scoreboardRow;

    /// <summary>The notification panel of the loaded Persistent scene.</summary>
    public static GameObject NotificationPanel { get; private set; }
    /// <summary>
    /// These stay null until the Persistent scene has loaded, and Program checks the panel for null
    /// before reading them.
    /// </summary>
    public static Text BigNotification { get; private set; }
    public static Text SmallNotification { get; private set; }

    public static void Register(Action<string> sceneLoaded = null)
    {
        // The snapshots are named Menu, Race, Pause and Finish, all bound to the one mixer.
        // GameMenus receives them as "snaps" in this order.
        mixer = new AudioMixer { name = "Mixer" };
        snapshots = new[] { "Menu", "Race", "Pause", "Finish" }.Select(n => new AudioMixerSnapshot { name = n, audioMixer = mixer }).ToArray();
        defaultFont = new Font { name = "Default" };
        dyslexicFont = new Font { name = "OpenDyslexic" };
        // Accelerate and Vertical take the same four keys, as do Steer and Horizontal, so driving
        // and menu navigation respond to both the arrows and WASD.
        EngineHost.DefineAxis("Accelerate", KeyCode.DownArrow, KeyCode.UpArrow, KeyCode.S, KeyCode.W);
        EngineHost.DefineAxis("Steer", KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.A, KeyCode.D);
        EngineHost.DefineAxis("Horizontal", KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.A, KeyCode.D);
        EngineHost.DefineAxis("Vertical", KeyCode.DownArrow, KeyCode.UpArrow, KeyCode.S, KeyCode.W);
        // Three cars and three motorbikes are registered with their costs. Each call runs
        // Build.Vehicle, which hands its builder to RegisterPrefab.
        Vehicle("NissanGTR", false, 40000);
        Vehicle("Saetta", false, 30000);
        Vehicle("Uragano", false, 200000);
        Vehicle("DucatiPanigale1198", true, 35000);
        Vehicle("Zanzara", true, 20000);
        Vehicle("Fulmine", true, 150000);
        scoreboardRow = ScoreboardRow();

        // The local Scene wraps each builder so the callback reports the scene name before any of
        // its objects exist. Scenes are registered in the order of these calls, so IntroLorlevel
        // comes first and is what Program loads at index 0.
        void Scene(string name, Action build) => EngineHost.RegisterScene(name, () =>
        {
            sceneLoaded?.Invoke(name);
            build();
        });
        Scene("IntroLorlevel", Intro);
        Scene("Persistent", Persistent);
        Scene("MainMenu", MainMenu);
        Scene("PreRaceSelectors", Selectors);
        // Every Track asset under Resources/Tracks gets a scene named after it, and all of them,
        // like the two fixed circuits, use the same Track layout.
        foreach (var track in Resources.LoadAll<Track>("Tracks")) Scene(track.name, Track);
        Scene("MugelloCircuit", Track);
        Scene("DubaiAutodrome", Track);
        Scene("Credits", Credits);
    }

    /// <summary>
    /// The intro has its own camera and listener. LorlevelIntro is given 6 seconds and "MainMenu"
    /// as the scene to load.
    /// </summary>
    static void Intro()
    {
        var camera = Node("IntroCamera");
        camera.Add<Camera>();
        camera.Add<AudioListener>();
        var intro = Node("Intro");
        // Made with Add rather than Sound, so this source's playOnAwake is not set here, and its
        // clip lasts 3 seconds.
        var presenta = Node("PresentaAudio", intro.transform).Add<AudioSource>("clip", Clip("lorlevel_presenta", 3));
        intro.Add<LorlevelIntro>("seconds", 6, "sceneToLoad", "MainMenu", "lorlevelPresentaAudio", presenta,
            "caricamentoInCorsoAudio", Sound("CaricamentoAudio", intro.transform, "caricamento_in_corso"), "myCam", camera.GetComponent<Camera>());
    }

    /// <summary>
    /// Under GameManager, the Notificator's canvas holds the Notifications panel with Big and Small
    /// children, each containing a Text named "Text".
    /// </summary>
    static void Persistent()
    {
        var manager = Node("GameManager");
        var notificatorObject = Node("Notificator", manager.transform);
        var canvas = Node("NotificationsCanvas", notificatorObject.transform, true).Add<Canvas>();
        var panel = Node("Notifications", canvas.transform, true);
        var big = Node("Big", panel.transform, true);
        var small = Node("Small", panel.transform, true);
        var sfx = Node("SFX", notificatorObject.transform);
        // The panel and both texts are published before the Notificator is added, so Program can
        // track what it shows.
        NotificationPanel = panel;
        BigNotification = Label("Text", big.transform);
        SmallNotification = Label("Text", small.transform);
        // The Notificator speaks through the Voice source, with useVoice on, and is then passed to
        // GameManager.
        var notificator = notificatorObject.Add<Notificator>("uiCanvas", canvas, "notificatorsParent", panel.transform,
            "bigNotificationParent", big.transform, "bigNotificationText", BigNotification,
            "smallNotificationParent", small.transform, "smallNotificationText", SmallNotification,
            "SFXsParent", sfx.transform, "voiceAudioSource", Sound("Voice", sfx.transform), "useVoice", true);
        // The voice table is the full expanded list from Build.VoiceTable, three variants per
        // code.
        manager.Add<VoiceElementsContainer>("voiceElements", VoiceTable());
        manager.Add<GameManager>("defaultFont", defaultFont, "dislexicFont", dyslexicFont, "notificator", notificator);
        // The EventSystem and StandaloneInputModule give the UI buttons their selection and submit
        // input.
        var events = Node("EventSystem", manager.transform);
        events.Add<EventSystem>();
        events.Add<StandaloneInputModule>();
    }

    /// <summary>
    /// One UI root carries GameMenus and MainMenu plus seven panels. Only MainPanel starts active,
    /// and the other six are built inactive and switched to by buttons.
    /// </summary>
    static void MainMenu()
    {
        var camera = Node("MenuCamera");
        camera.Add<Camera>();
        camera.Add<AudioListener>();
        var root = Node("Menus", null, true);
        var gameMenus = root.Add<GameMenus>();
        var mainMenu = root.Add<MainMenu>("gameMenus", gameMenus);

        var main = Menu("MainPanel", root.transform);
        var career = Menu("CareerPanel", root.transform, false);
        var championships = Menu("ChampionshipsPanel", root.transform, false);
        var freeRace = Menu("FreeRacePanel", root.transform, false);
        var settings = Menu("SettingsPanel", root.transform, false);
        var difficulty = Menu("DifficultyPanel", root.transform, false);
        var graphics = Menu("GraphicsPanel", root.transform, false);

        // menuToSwitchWhenClicked moves from this panel to the given one. careerButton is kept for
        // MainMenu's fields further down.
        var careerButton = Button(main, "CARRIERA", "carriera", null, "menuToSwitchWhenClicked", career);
        Button(main, "GARA LIBERA", "garalibera", null, "menuToSwitchWhenClicked", freeRace);
        Button(main, "IMPOSTAZIONI", "impostazioni", null, "menuToSwitchWhenClicked", settings);
        // Loaded over the menu, as the scene to unload is not always the active one; credits end in a single load.
        Button(main, "CREDITI", "crediti", () => main.LoadNewScene("Credits"), "objectsToDeactivateWhenClick", new[] { main.gameObject });
        // The quick-race buttons call GameMenus directly and switch no panel.
        Button(main, "GARA VELOCE AUTO", "garaveloceauto", gameMenus.TEMP_PlayCar);
        Button(main, "GARA VELOCE MOTO", "garavelocemoto", gameMenus.TEMP_PlayBike);
        // The exit button plays its own clip when selected in place of the usual voice.
        Button(main, "ESCI", "esci", mainMenu.Exit, "clipToOverrideWhenSelected", Clip("esci_suono"));

        Button(career, "NUOVA PARTITA", "nuovapartita", gameMenus.NewGame);
        Button(career, "CAMPIONATI", "campionati", mainMenu.EnterChampionshipsBigSelection, "menuToSwitchWhenClicked", championships);
        // Back buttons carry no handler and return to their parent menu through the element flag.
        Button(career, "INDIETRO", "indietro", null, "returnToFatherMenuWhenClicked", true);

        // Index 0 is the car championship and 1 the bike one, matching the order in which
        // WireGameMenus loads the championships.
        var carChampionship = Button(championships, "CAMPIONATO AUTO", "campionatoauto", () => gameMenus.ContinueChampionship(0));
        var bikeChampionship = Button(championships, "CAMPIONATO MOTO", "campionatomoto", () => gameMenus.ContinueChampionship(1));
        Button(championships, "INDIETRO", "indietro", null, "returnToFatherMenuWhenClicked", true);
        // The two "completed" panels start inactive inside the championships panel and are handed
        // to MainMenu.
        var carFinished = Node("CarFinishedPanel", championships.transform, true).Inactive();
        Label("Text", carFinished.transform, "CAMPIONATO AUTO COMPLETATO");
        var bikeFinished = Node("BikeFinishedPanel", championships.transform, true).Inactive();
        Label("Text", bikeFinished.transform, "CAMPIONATO MOTO COMPLETATO");

        // 0 and 1 match the car-then-bike order of freeRaceSelections.
        Button(freeRace, "AUTO", "auto", () => gameMenus.GoToFreeRace(0));
        Button(freeRace, "MOTO", "moto", () => gameMenus.GoToFreeRace(1));
        Button(freeRace, "INDIETRO", "indietro", null, "returnToFatherMenuWhenClicked", true);

        // Each toggle carries the PlayerPrefs key whose on or off state it speaks. Its label is
        // found later by LabelOf and given to MainMenu and GameMenus.
        var audiogame = Button(settings, "AUDIOGAME MODE", "audiogame", gameMenus.ToggleAudiogameMode, "playerPrefsBoolToSpeakOnOff", "AudiogameMode");
        var deaf = Button(settings, "NON UDENTI", "nonudenti", gameMenus.ToggleDeafMode, "playerPrefsBoolToSpeakOnOff", "DeafMode");
        var dyslexia = Button(settings, "SUPPORTO DISLESSIA", "dislessia", gameMenus.ToggleDislexicSupport, "playerPrefsBoolToSpeakOnOff", "DislexicSupport");
        Button(settings, "DIFFICOLTA", "difficolta", null, "menuToSwitchWhenClicked", difficulty);
        var audio = Button(settings, "AUDIO", "audio", gameMenus.ToggleAudio, "playerPrefsBoolToSpeakOnOff", "Audio");
        var music = Button(settings, "MUSICA", "musica", gameMenus.ToggleMusic, "playerPrefsBoolToSpeakOnOff", "Music");
        Button(settings, "GRAFICA", "grafica", null, "menuToSwitchWhenClicked", graphics);
        Button(settings, "TUTORIAL", "tutorial", gameMenus.TEMP_ShowTutorial, "objectsToDeactivateWhenClick", new[] { settings.gameObject });
        Button(settings, "INDIETRO", "indietro", null, "returnToFatherMenuWhenClicked", true);

        // Difficulties are passed by their index, from 0 for facilissimo to 4 for difficilissimo.
        var levels = new[] { "facilissimo", "facile", "medio", "difficile", "difficilissimo" };
        for (int i = 0; i < levels.Length; i++)
        {
            // level is copied each pass so every lambda keeps its own value. Capturing i itself
            // would leave all five buttons passing 5, its value after the loop.
            int level = i;
            Button(difficulty, levels[i].ToUpper(), levels[i], () => gameMenus.SwitchDifficult(level), "returnToFatherMenuWhenClicked", true);
        }
        // The three quality buttons pass 0, 2 and 5; each foreach pass deconstructs a new quality,
        // so each lambda keeps its own.
        foreach (var (label, quality) in new[] { ("bassa", 0), ("media", 2), ("alta", 5) })
            Button(graphics, label.ToUpper(), label, () => gameMenus.SwitchGraphic(quality), "returnToFatherMenuWhenClicked", true);

        // The tutorial sits outside the Menus root, and its panel and three step texts all start
        // inactive.
        var tutorial = Node("Tutorial");
        var tutorialPanel = Node("TutorialPanel", tutorial.transform, true).Inactive();
        // Select's index names the texts Step1 to Step3 in the order of the three sentences.
        var texts = new[] { "Accendi il sensore: parte la musica", "La gara sta per cominciare", "Mettiti in pole position e indossa le cuffie" }
            .Select((text, i) => Label("Step" + (i + 1), tutorialPanel.transform, text).gameObject.Inactive()).ToArray();
        // TmpIntro gets each step's source and text in matching pairs. Skipping reactivates the
        // settings panel that the TUTORIAL button deactivated.
        var tmpIntro = tutorial.Add<TmpIntro>("introParent", tutorialPanel,
            "as1", Sound("Step1Audio", tutorialPanel.transform, "tutorial_passo_1", 2), "as2", Sound("Step2Audio", tutorialPanel.transform, "tutorial_passo_2", 2),
            "as3", Sound("Step3Audio", tutorialPanel.transform, "tutorial_passo_3", 2), "txt1", texts[0], "txt2", texts[1], "txt3", texts[2],
            "useSkipOption", true, "objToActivateWhenSkip", settings.gameObject);

        // The search includes inactive children, which is needed because the settings panel
        // holding these buttons is inactive when this runs. The first Text found is the button's
        // Label child.
        Text LabelOf(AccessibleElement element) => element.GetComponentInChildren<Text>(true);
        // MainMenu is wired after all the buttons and panels it points to exist.
        mainMenu.With("audiogameBtnText", LabelOf(audiogame), "deafModeBtnText", LabelOf(deaf), "dislexicModeBtnText", LabelOf(dyslexia),
            "careerButton", careerButton, "carchampButton", carChampionship, "bikechampButton", bikeChampionship,
            "carFinishedPanel", carFinished, "bikeFinishedPanel", bikeFinished);
        // The menu has no pause object, so null is passed for it.
        WireGameMenus(gameMenus, null, "AudiogameModeText", LabelOf(audiogame), "DeafModeText", LabelOf(deaf),
            "DislexicSupportText", LabelOf(dyslexia), "AudioText", LabelOf(audio), "MusicText", LabelOf(music), "tempTutRef", tmpIntro);
        // TmpNextRace receives the same two championship buttons that MainMenu does.
        root.Add<TmpNextRace>("carChamp", carChampionship, "bikeChamp", bikeChampionship);
    }

    /// <summary>
    /// The assets are loaded from Resources in car-then-bike order, and the button indices depend
    /// on that order. Resources.Load gives null for a missing asset, which leaves a null entry. The
    /// caller's own pairs are applied after the shared ones.
    /// </summary>
    static void WireGameMenus(GameMenus gameMenus, GameObject pause, params object[] fields)
    {
        gameMenus.With(
            "championships", new[] { "CarChampionship", "BikeChampionship" }.Select(n => Resources.Load<Championship>("Championships/" + n)).ToArray(),
            "vehicleSelections", new[] { "CarGarage", "BikeGarage" }.Select(n => Resources.Load<VehicleSelection>("VehicleSelections/" + n)).ToArray(),
            "freeRaceSelections", new[] { "CarFreeRaces", "BikeFreeRaces" }.Select(n => Resources.Load<FreeRaceSelection>("FreeRaceSelections/" + n)).ToArray(),
            "pauseObject", pause, "audioMixer", mixer, "snaps", snapshots, "onClip", Clip("on", 0.5f), "offClip", Clip("off", 0.5f)).With(fields);
    }

    /// <summary>
    /// The Garage menu starts active and the FreeRace menu inactive; its INDIETRO button swaps them
    /// back.
    /// </summary>
    static void Selectors()
    {
        var root = Node("Selectors", null, true);
        var garage = Menu("Garage", root.transform);
        // The race choice announces its first track before its menu selects a button.
        var freeObject = Node("FreeRace", root.transform, true).Inactive();
        var freeSelector = freeObject.Add<FreeRaceSelector>();
        var free = freeObject.Add<AccessibleMenu>();
        // The VehicleSelector goes on the garage object and holds the race selector that it hands
        // over to when done.
        var selector = garage.gameObject.Add<VehicleSelector>("freeRaceSelector", freeSelector);

        // true goes to the previous vehicle and false to the next.
        Button(garage, "PRECEDENTE", "precedente", () => selector.SwitchVehicle(true));
        Button(garage, "SUCCESSIVO", "successivo", () => selector.SwitchVehicle(false));
        var buy = Button(garage, "COMPRA", "compra", selector.TryToBuyCurrentVehicle);
        Button(garage, "FATTO", "fatto", selector.Done);
        Button(garage, "INDIETRO", "indietro", selector.Back);
        var stats = new[] { "yourCredits", "curVehicleName", "curVehicleCost", "curVehicleLevel", "curVehicleSpeed",
            "curVehicleAcceleration", "curVehicleManuvrability", "curVehicleBrake" };
        // One label per statistic, named after the selector field it fills.
        foreach (var stat in stats) EngineHost.Set(selector, stat, Label(stat, garage.transform));
        // The show point is 10 units along +Z and turned 180 degrees to face back toward the
        // origin. buyButton takes the Button that the element selects.
        selector.With("vehicleShowPoint", Node("ShowPoint").Place(new Vector3(0, 0, 10), 180).transform, "buyButton", buy.ButtonToSelect,
            "lowCreditsAudio", Sound("LowCredits", garage.transform, "crediti_insufficienti"));

        Button(free, "PRECEDENTE", "precedente", () => freeSelector.SwitchFreeRace(true));
        Button(free, "SUCCESSIVO", "successivo", () => freeSelector.SwitchFreeRace(false));
        Button(free, "FATTO", "fatto", freeSelector.Done);
        // Going back from the race choice reactivates the garage and deactivates this menu.
        Button(free, "INDIETRO", "indietro", freeSelector.Back,
            "objectsToActivateWhenClick", new[] { garage.gameObject }, "objectsToDeactivateWhenClick", new[] { free.gameObject });
        // The preview image sits under the race menu.
        freeSelector.With("trackImagePreview", Node("Preview", free.transform, true).Add<Image>());
    }

    /// <summary>
    /// A ring 60 units wide and 100 long with corners of radius 25, its road 16 wide, driven
    /// clockwise from the finish line: the track manager with its grid, blocks, spline and road,
    /// the race manager with its interface, the pause and results menus, and the scenery.
    /// </summary>
    static void Track()
    {
        // The manager sits on the finish line at x -30, the middle of the left straight. Its
        // trigger is 24 wide, 4 high and 1 deep.
        var manager = Node("TrackManager").Place(new Vector3(-30, 0, 0));
        manager.Add<BoxCollider>("isTrigger", true, "size", new Vector3(24, 4, 1), "center", new Vector3(0, 2, 0));
        // The spline opens with a point on the finish line, followed by 5 points for each of the
        // four corners, 21 in all.
        var spline = Node("Spline", manager.transform).Add<SplineBase>();
        var blocks = Node("TrackBlocks", manager.transform);
        Node("Point", spline.transform).Place(new Vector3(-30, 0, 0));
        // Each corner sweeps 90 degrees about its centre, decreasing by 22.5 per step. The first
        // corner starts at 180 degrees, point (-30, 0, 25), and ends at 90 degrees, point (-5, 0,
        // 50); the next one then continues from (5, 0, 50), so the points run clockwise seen from
        // above.
        foreach (var (x, z, from) in new[] { (-5, 25, 180), (5, 25, 90), (5, -25, 0), (-5, -25, -90) })
            for (int step = 0; step <= 4; step++)
            {
                float angle = (from - 22.5f * step) * Mathf.Deg2Rad, cos = (float)Math.Cos(angle), sin = (float)Math.Sin(angle);
                var at = new Vector3(x + 25 * cos, 0, z + 25 * sin);
                Node("Point", spline.transform).Place(at);
                // Only steps 1 and 3 get a block, 22.5 and 67.5 degrees into each corner, which
                // gives eight blocks.
                if (step % 2 == 0) continue;
                // atan2(sin, -cos) turns the block along the direction of travel. At 157.5
                // degrees, sin is 0.383 and cos is -0.924, giving a yaw of 22.5 that points mostly
                // +Z.
                var block = Node("TrackBlock", blocks.transform).Place(at, (float)(Math.Atan2(sin, -cos) * Mathf.Rad2Deg));
                Node("Marker", block.transform);
                // The trigger is 16 wide to match the road, 4 high and 3 deep.
                block.Add<BoxCollider>("isTrigger", true, "size", new Vector3(16, 4, 3), "center", new Vector3(0, 2, 0));
                block.Add<AudioSource>("playOnAwake", false);
                // The sound indicator reacts only to objects tagged "Player".
                block.Add<SoundIndicator>("useNotificator", true, "useTextsToGetClips", true, "forceToStop", true, "stopWithTriggerExit", false,
                    "useAcceptedTag", true, "acceptedTags", new System.Collections.Generic.List<string> { "Player" });
                // Step 1, where the corner begins, announces a hard right curve; step 3 announces
                // acceleration.
                block.Add<TrackBlock>("type", step == 1 ? TrackBlock.trackBlockType.RightCurveHard : TrackBlock.trackBlockType.Accelerate,
                    "acceleratePhrases", new[] { "accelera" }, "RightCurveHardPhrases", new[] { "curvadestra" });
            }
        var grid = Node("Grid", manager.transform);
        // Slots alternate 3 units either side of the line, x -33 and -27, and drop back 4 each: z
        // -5, -9 and so on to -25 for the sixth.
        for (int i = 0; i < 6; i++) Node("Slot" + (i + 1), grid.transform).Place(new Vector3(i % 2 == 0 ? -33 : -27, 0, -5 - 4 * i));
        var surface = Node("Surface", manager.transform);
        // Each road box is 1 thick and centred at -0.5, so its top is at y 0. The straights are
        // 116 long and the cross pieces 76 wide, so they overlap at the corners.
        foreach (var (center, size) in new[] { (new Vector3(-30, -0.5f, 0), new Vector3(16, 1, 116)), (new Vector3(0, -0.5f, 50), new Vector3(76, 1, 16)),
                                               (new Vector3(30, -0.5f, 0), new Vector3(16, 1, 116)), (new Vector3(0, -0.5f, -50), new Vector3(76, 1, 16)) })
            Node("Road", surface.transform).Place(center).Add<BoxCollider>("size", size);
        // averageTrackWidth matches the 16-wide road and the block triggers.
        manager.Add<TrackManager>("averageTrackWidth", 16, "gridsParent", grid.transform, "trackBlocksParent", blocks.transform);
        // The ground is 200 by 200 with its top at y -1, one unit below the road.
        Node("Ground").Place(new Vector3(0, -1.5f, 0)).Add<BoxCollider>("size", new Vector3(200, 1, 200));

        // The race canvas holds the in-race UI and the results panel, both inactive, plus the
        // pause menu, which is also inactive.
        var race = Node("Race");
        var canvas = Node("Canvas", race.transform, true);
        var inRace = Node("InRaceUI", canvas.transform, true).Inactive();
        var scoreboard = Node("Scoreboard", inRace.transform, true).Add<VerticalLayoutGroup>();
        var results = Node("RaceFinishedPanel", canvas.transform, true).Inactive();
        var pause = Menu("PausePanel", canvas.transform, false);
        var gameMenus = Node("GameMenus", race.transform).Add<GameMenus>();
        // Unlike in the main menu, this GameMenus gets a pause object.
        WireGameMenus(gameMenus, pause.gameObject);
        Button(pause, "RIPRENDI", "riprendi", gameMenus.Resume);
        Button(pause, "RICOMINCIA", "ricomincia", gameMenus.Restart);
        Button(pause, "MENU PRINCIPALE", "menuprincipale", gameMenus.MainMenu);

        // Preparation lasts 3 seconds and speaks "prepara"; the 3-second countdown speaks the four
        // codes in order. The UI fields point at labels under InRaceUI, and scoreboard rows are
        // created from the registered row prefab.
        var raceManager = Node("RaceManager", race.transform).Add<RaceManager>(
            "secondsPrepareToRace", 3, "prepareToRaceNotificationsQueue", new[] { "prepara" },
            "preparingForRaceAudio", Sound("PreparingAudio", race.transform, "musica_preparazione", 3),
            "countdownSeconds", 3, "countdownNotificationsQueue", new[] { "tre", "due", "uno", "via" },
            "countdownAudio", Sound("CountdownAudio", race.transform, "conto_alla_rovescia", 3),
            "duringRaceAudio", Sound("RaceMusic", race.transform, "musica_gara", 60),
            "raceFinishedAudio", Sound("FinishAudio", race.transform, "traguardo", 2),
            "InRaceUI", inRace, "speedText", Label("Speed", inRace.transform), "gearText", Label("Gear", inRace.transform),
            "lancettaPivot", Node("Needle", inRace.transform, true).transform, "gearBarImage", Node("GearBar", inRace.transform, true).Add<Image>(),
            "totalTimeText", Label("TotalTime", inRace.transform), "bestTimeText", Label("BestTime", inRace.transform),
            "curTimeText", Label("LapTime", inRace.transform), "curPositionText", Label("Position", inRace.transform),
            "curLapText", Label("Lap", inRace.transform), "RS_Parent", scoreboard, "RS_ElementPrefab", scoreboardRow);

        // StdPanel holds MAIN MENU now; CONTINUA and RICOMINCIA are added to the same menu while
        // the With arguments are built.
        var menu = Menu("StdPanel", results.transform);
        Button(menu, "MENU PRINCIPALE", "menuprincipale", gameMenus.MainMenu);
        var finished = results.Add<RaceFinished>();
        // Each panel is a UI child of the results panel.
        Transform Panel(string name) => Node(name, results.transform, true).transform;
        Transform raceRewards = Panel("RaceRewards"), champRewards = Panel("ChampionshipRewards");
        Transform champFinished = Panel("ChampionshipFinished"), gameFinished = Panel("GameFinished");
        // Six position clips, posizione_1 to posizione_6, one for each grid slot.
        finished.With(
            "stdPanel", menu.gameObject,
            "continueChampionshipButton", Button(menu, "CONTINUA", "continua", finished.ContinueChampionship).gameObject,
            "restartRaceButton", Button(menu, "RICOMINCIA", "ricomincia", gameMenus.Restart).gameObject,
            "gameFinishedAudio", Sound("FinishedAudio", results.transform, "gara_terminata"),
            "positionsAudio", Sound("PositionAudio", results.transform),
            "positionsClips", Enumerable.Range(1, 6).Select(p => Clip("posizione_" + p)).ToArray(),
            "raceRewards", raceRewards.gameObject, "champRewardsPanel", champRewards.gameObject,
            "championshipFinishedPanel", champFinished.gameObject, "gameFinishedPanel", gameFinished.gameObject,
            "positionText", Label("Position", raceRewards), "creditsText", Label("Credits", raceRewards), "totCreditsText", Label("TotalCredits", raceRewards),
            "racePointsText", Label("Points", champRewards), "champPointsText", Label("ChampionshipPoints", champRewards),
            "champPositionText", Label("ChampionshipPosition", champRewards),
            "finishedChampResultText", Label("Result", champFinished), "finishedGameResultText", Label("Result", gameFinished),
            "championshipWinAudio", Sound("ChampionshipWin", results.transform, "campionato_vinto"),
            "championshipLoseAudio", Sound("ChampionshipLose", results.transform, "campionato_perso"),
            "gameWinAudio", Sound("GameWin", results.transform, "gioco_vinto"), "gameLoseAudio", Sound("GameLose", results.transform, "gioco_perso"));
        // The results component is linked to the race manager only after all its fields are set.
        raceManager.With("raceFinishedPanel", finished);

        // The cycle length is 120, and each gradient runs between two colour keys.
        var dayNight = Node("DayNight");
        dayNight.Add<DayNightCycle>("dayLength", 120);
        var moonColor = new Gradient { colorKeys = new[] { new GradientColorKey(new Color(0.2f, 0.2f, 0.4f), 0), new GradientColorKey(new Color(0.8f, 0.8f, 1f), 1) } };
        dayNight.Add<MoonModule>("moon", Node("Moon", dayNight.transform).Add<Light>(), "moonColor", moonColor, "baseIntensity", 1);
        dayNight.Add<SkyboxModule>("skyColor", new Gradient { colorKeys = new[] { new GradientColorKey(Color.black, 0), new GradientColorKey(new Color(0.4f, 0.6f, 1f), 1) } },
            "horizonColor", new Gradient { colorKeys = new[] { new GradientColorKey(new Color(0.1f, 0.1f, 0.2f), 0), new GradientColorKey(new Color(0.9f, 0.8f, 0.6f), 1) } });
        // The fog transform is a separate root object, not a child of the tumbleweed.
        Node("Tumbleweed").Place(new Vector3(20, 0, 0)).Add<FogTumbleweedMove>("fog", Node("Fog").transform);
        Node("Scenario").Add<ScenarioManager>();
    }

    /// <summary>
    /// The credits have their own camera and listener, and opening and closing clips of 3 seconds
    /// each.
    /// </summary>
    static void Credits()
    {
        var camera = Node("CreditsCamera");
        camera.Add<Camera>();
        camera.Add<AudioListener>();
        var credits = Node("Credits");
        credits.Add<TmpCredits>("as1", Sound("Opening", credits.transform, "crediti_inizio", 3), "as2", Sound("Closing", credits.transform, "crediti_fine", 3));
        // One inactive group each for cars, bikes and tracks, titled with the group name in upper
        // case.
        var groups = new[] { "Auto", "Moto", "Piste" }.Select(g =>
        {
            var group = Node(g, credits.transform, true).Inactive();
            Label("Title", group.transform, "MODELLI: " + g.ToUpper());
            return group;
        }).ToArray();
        credits.Add<DemonstrationOfModels>("groups", groups);
        // Counting the registrations in Register from zero, index 2 is MainMenu.
        credits.Add<TransitionToAnotherScene>("nextScene", 2);
    }
}

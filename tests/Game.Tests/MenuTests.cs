/*
 * Plays the menu scenes end to end: each test shapes the save data through SaveDataManager, loads
 * or boots into the menu, drives it with named choices, key presses and runs of time, then checks
 * what was saved, the clips and codes played, the scenes loaded and the UI found active. Tests
 * that open MainMenu directly call SetFirstOpen first, while the first test goes through build
 * index 0 and its first-start path.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Play
{
    /// <summary>
    /// Bypasses build index 0 and its intro; the run of 1 lets the scene, built at the next frame,
    /// come up before anything is chosen.
    /// </summary>
    static void OpenMainMenu()
    {
        SceneManager.LoadScene("MainMenu");
        Run(1);
    }

    [Fact]
    public void FirstStartResetsSaveDataPlaysTheIntroThenLoadsTheMenu()
    {
        // Its absence after the first start shows the save data were wiped, not only given
        // defaults.
        PlayerPrefs.SetInt("Leftover", 3);
        SceneManager.LoadScene(0);
        Run(2);
        Assert.False(PlayerPrefs.HasKey("Leftover"));
        Assert.Equal(new[] { "lorlevel_presenta" }, Clips);

        // Six more on, the loading clip has played and MainMenu has replaced the intro scene; the
        // first-open flag is cleared and audiogame mode reads on, so a fresh save starts in that
        // mode.
        Run(6);
        Assert.Equal("caricamento_in_corso", Clips[1]);
        Assert.True(Loaded("MainMenu"));
        Assert.False(Loaded("IntroLorlevel"));
        Assert.False(SaveDataManager.IsFirstOpen());
        Assert.True(SaveDataManager.GetAudiogameMode());
    }

    [Fact]
    public void TogglingAModeSavesRelabelsAndSaysItAndDyslexiaSwapsEveryFont()
    {
        Boot();
        Choose("IMPOSTAZIONI");
        var label = Element("AUDIOGAME MODE").GetComponentInChildren<Text>();
        Assert.Equal("AUDIOGAME MODE: ON", label.text);

        Choose("AUDIOGAME MODE");
        Assert.Equal("AUDIOGAME MODE: OFF", label.text);
        Assert.False(SaveDataManager.GetAudiogameMode());
        Assert.Contains("off", Clips);

        Choose("SUPPORTO DISLESSIA", 1);
        Assert.True(SaveDataManager.GetDislexicSupport());
        // The font change reaches every Text found, not only the toggle's own label.
        Assert.All(Object.FindObjectsOfType<Text>(), t => Assert.Equal("OpenDyslexic", t.font.name));
    }

    [Fact]
    public void LabelsShowTheSavedModes()
    {
        SaveDataManager.SetFirstOpen();
        // Deaf mode is saved off and audiogame mode left at its default, so the labels read OFF
        // and ON.
        SaveDataManager.SetDeafMode(false);
        OpenMainMenu();
        Choose("IMPOSTAZIONI");
        Assert.Equal("NON UDENTI: OFF", Element("NON UDENTI").GetComponentInChildren<Text>().text);
        Assert.Equal("AUDIOGAME MODE: ON", Element("AUDIOGAME MODE").GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void FinishedGameLocksTheCareerAndFinishedChampionshipsLockTheirButtons()
    {
        SaveDataManager.SetFirstOpen();
        SaveDataManager.SetGameFinished(true);
        OpenMainMenu();
        // With the career locked, the first selection falls to GARA LIBERA, the entry after
        // CARRIERA in the Tab order checked below.
        Assert.False(Element("CARRIERA").ButtonToSelect.interactable);
        Assert.Equal("GARA LIBERA", Find<AccessibleMenu>().curElemSelected.name);

        // Opening the menu again after the saves change: with only the car championship completed,
        // only its button is locked and only its finished panel is found.
        SaveDataManager.SetGameFinished(false);
        SaveDataManager.AddCompletedChampionship(Championship.ChampionshipType.CarChampionship);
        OpenMainMenu();
        Choose("CARRIERA");
        Choose("CAMPIONATI");
        Assert.False(Element("CAMPIONATO AUTO").ButtonToSelect.interactable);
        Assert.True(Element("CAMPIONATO MOTO").ButtonToSelect.interactable);
        Assert.NotNull(GameObject.Find("CarFinishedPanel"));
        Assert.Null(GameObject.Find("BikeFinishedPanel"));
    }

    [Fact]
    public void ControlShiftRResetsAndExitQuits()
    {
        Boot();
        // Credits drop by 40000; pressing R with Control and Shift held brings them back to 50000,
        // the amount a new game also gives.
        SaveDataManager.AddPlayerCredits(-40000);
        EngineHost.Hold(KeyCode.LeftControl);
        EngineHost.Hold(KeyCode.LeftShift);
        Key(KeyCode.R, 0.1f);
        Assert.Equal(50000, SaveDataManager.GetPlayerCredits());

        Choose("ESCI");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void TabMovesTheSelectionAroundAndEachSelectionSaysItsCodeOrItsClip()
    {
        Boot();
        var menu = Find<AccessibleMenu>();
        Assert.Equal("CARRIERA", menu.curElemSelected.name);
        // The codes said give the Tab order after CARRIERA; ESCI plays a clip instead of a code,
        // the next Tab wraps to CARRIERA, and joystick button 4 steps back from there to ESCI.
        foreach (var code in new[] { "garalibera", "impostazioni", "crediti", "garaveloceauto", "garavelocemoto" })
        {
            Key(KeyCode.Tab);
            Assert.True(Said(code), code);
        }
        Key(KeyCode.Tab);
        Assert.Equal("esci_suono", Clips.Last());
        Key(KeyCode.Tab);
        Assert.Equal("CARRIERA", menu.curElemSelected.name);
        Key(KeyCode.Joystick1Button4);
        Assert.Equal("ESCI", menu.curElemSelected.name);
    }

    [Fact]
    public void NavigationSkipsInactiveAndLockedButtonsAndArrowsMoveOnlyInAudiogameMode()
    {
        Boot();
        var menu = Find<AccessibleMenu>();
        // With GARA LIBERA locked and IMPOSTAZIONI hidden, Down from CARRIERA passes both to reach
        // CREDITI, and Up passes them back.
        Element("GARA LIBERA").ButtonToSelect.interactable = false;
        Element("IMPOSTAZIONI").gameObject.SetActive(false);
        Key(KeyCode.DownArrow);
        Assert.Equal("CREDITI", menu.curElemSelected.name);
        Key(KeyCode.UpArrow);
        Assert.Equal("CARRIERA", menu.curElemSelected.name);

        Find<GameManager>().blindMode = false;
        Key(KeyCode.DownArrow);
        Assert.Equal("CARRIERA", menu.curElemSelected.name);

        // Hidden while CAMPIONATI opens and shown after, the button is still reached by two Tabs,
        // so the submenu does not keep only what was active at opening.
        var carChampionship = Get<AccessibleElement>(Find<MainMenu>(), "carchampButton");
        carChampionship.gameObject.SetActive(false);
        Choose("CARRIERA");
        Choose("CAMPIONATI");
        carChampionship.gameObject.SetActive(true);
        Key(KeyCode.Tab);
        Key(KeyCode.Tab);
        Assert.Equal(carChampionship, carChampionship.GetComponentInParent<AccessibleMenu>().curElemSelected);
    }

    [Fact]
    public void EnterOpensASubMenuThatSaysItsFirstButtonAndBackspaceOrEscapeReturns()
    {
        Boot();
        // A submenu hides MainPanel and says its first button's code; Escape, Backspace and
        // INDIETRO each go back one level.
        Choose("CARRIERA");
        Assert.True(Said("nuovapartita"));
        Assert.Null(GameObject.Find("MainPanel"));

        Key(KeyCode.Escape);
        Assert.NotNull(GameObject.Find("MainPanel"));
        Choose("IMPOSTAZIONI");
        Choose("DIFFICOLTA");
        Key(KeyCode.Backspace);
        Assert.NotNull(GameObject.Find("SettingsPanel"));
        Choose("INDIETRO");
        Assert.NotNull(GameObject.Find("MainPanel"));
    }

    [Fact]
    public void ASettingButtonSaysWhetherItIsNowOnOrOff()
    {
        Boot();
        Choose("IMPOSTAZIONI");
        Choose("AUDIO");
        Assert.True(Said("disactived"));
        Choose("AUDIO");
        Assert.True(Said("actived"));
    }

    [Fact]
    public void SettingsSaveTheDifficultyMuteTheMixerGroupsAndSetTheGraphics()
    {
        Boot();
        var mixer = Get<AudioMixer>(Find<GameMenus>(), "audioMixer");
        Choose("IMPOSTAZIONI");
        Choose("DIFFICOLTA");
        Choose("DIFFICILE");
        Assert.Equal(GameManager.Difficult.Hard, SaveDataManager.GetDifficult());
        Assert.Equal(GameManager.Difficult.Hard, Find<GameManager>().currentDifficult);

        Choose("AUDIO");
        Choose("MUSICA");
        // MUSICA off leaves all four groups at -80 dB, the mixer's floor; on again is checked only
        // on MusicVolume, back at 0 dB, and on the label.
        foreach (var group in new[] { "UIVolume", "EnvironmentVolume", "VehicleVolume", "MusicVolume" })
        {
            mixer.GetFloat(group, out var level);
            Assert.Equal(-80, level);
        }
        Choose("MUSICA");
        mixer.GetFloat("MusicVolume", out var music);
        Assert.Equal(0, music);
        Assert.Equal("MUSICA: ON", Element("MUSICA").GetComponentInChildren<Text>().text);

        Choose("GRAFICA");
        Choose("ALTA");
        // ALTA sets level 5 live and saved. Index 9 leaves the saved 5 alone, and -1 ends as live
        // level 0; since QualitySettings keeps whatever index it gets, GameMenus itself turns -1
        // into 0.
        Assert.Equal(5, QualitySettings.GetQualityLevel());
        Assert.Equal(5, SaveDataManager.GetGraphicsQuality());
        Find<GameMenus>().SwitchGraphic(9);
        Assert.Equal(5, SaveDataManager.GetGraphicsQuality());
        Find<GameMenus>().SwitchGraphic(-1);
        Assert.Equal(0, QualitySettings.GetQualityLevel());
    }

    [Fact]
    public void NewGameResetsPlayerAndChampionshipData()
    {
        Boot();
        // Every value is changed first, so each assert shows a reset by NUOVA PARTITA: 50000
        // credits, NissanGTR as the only car, no championships and the game unfinished.
        SaveDataManager.AddPlayerCredits(-30000);
        SaveDataManager.AddPlayerOwnedVehicle(Vehicle.VehicleType.Car, "Saetta");
        SaveDataManager.AddCompletedChampionship(Championship.ChampionshipType.BikeChampionship);
        SaveDataManager.SetGameFinished(true);
        Choose("CARRIERA");
        Choose("NUOVA PARTITA");
        Assert.Equal(50000, SaveDataManager.GetPlayerCredits());
        Assert.Equal("NissanGTR", SaveDataManager.GetPlayerOwnedVehicles(Vehicle.VehicleType.Car));
        Assert.Empty(SaveDataManager.GetCompletedChampionships());
        Assert.False(SaveDataManager.GetGameFinished());
    }

    [Fact]
    public void TheTutorialPlaysItsStepsAndAnyKeySkipsBackToTheSettings()
    {
        Boot();
        Choose("IMPOSTAZIONI");
        // Step 1 starts with the settings hidden; after 3 more step 2 replaces it, X returns to
        // the settings, and the next 4 play no step 3 clip, so skipping stops the tutorial's
        // timing.
        Choose("TUTORIAL", 0.1f);
        Assert.Equal("tutorial_passo_1", Clips.Last());
        Assert.Equal("Accendi il sensore: parte la musica", Text("Step1"));
        Assert.Null(GameObject.Find("SettingsPanel"));

        Run(3);
        Assert.Equal("tutorial_passo_2", Clips.Last());
        Assert.Null(GameObject.Find("Step1"));
        Assert.NotNull(GameObject.Find("Step2"));

        Key(KeyCode.X);
        Assert.Null(GameObject.Find("TutorialPanel"));
        Assert.NotNull(GameObject.Find("SettingsPanel"));
        Run(4);
        Assert.DoesNotContain("tutorial_passo_3", Clips);
    }

    [Fact]
    public void TheTutorialSkippedAndOpenedAgainAtOnceShowsEachStepInItsTimeThenTheSettings()
    {
        Boot();
        Choose("IMPOSTAZIONI");
        Choose("TUTORIAL", 0.1f);
        Key(KeyCode.X);
        Choose("TUTORIAL", 0.1f);
        // Reopened right after a skip, steps are timed from the new opening: Step1 still up at
        // 2.5, Step2 at 3, Step3 by 8.5 with settings hidden, settings back at 9. Step 1 plays
        // twice but steps 2 and 3 once, so the skipped run plays nothing later.
        Run(2.5f);
        Assert.NotNull(GameObject.Find("Step1"));
        Assert.Null(GameObject.Find("Step2"));
        Run(0.5f);
        Assert.NotNull(GameObject.Find("Step2"));
        Run(5.5f);
        Assert.NotNull(GameObject.Find("Step3"));
        Assert.Null(GameObject.Find("SettingsPanel"));
        Run(0.5f);
        Assert.NotNull(GameObject.Find("SettingsPanel"));
        Assert.Equal(new[] { "tutorial_passo_1", "tutorial_passo_1", "tutorial_passo_2", "tutorial_passo_3" },
            Clips.Where(c => c.StartsWith("tutorial_passo")));
    }

    [Fact]
    public void ChampionshipButtonsAlsoSayTheNextRacesTrack()
    {
        SaveDataManager.SetFirstOpen();
        // Only the car championship has CarCanyonRace saved as its last race; its button then says
        // harbortrack, while the bike button, with nothing saved, says canyontrack.
        SaveDataManager.SetLastChampionshipRace(Championship.ChampionshipType.CarChampionship, "CarCanyonRace");
        OpenMainMenu();
        Choose("CARRIERA");
        Choose("CAMPIONATI", 1.5f);
        Assert.True(Said("campionatoauto"));
        Assert.True(Said("harbortrack"));
        Key(KeyCode.Tab, 1.5f);
        Assert.True(Said("campionatomoto"));
        Assert.True(Said("canyontrack"));
    }

    [Fact]
    public void CreditsPlayTheirClipsShowTheModelGroupsThenReturnToTheMenu()
    {
        Boot();
        // Credits open with the start clip and the car models; at 3.5 the end clip plays with the
        // bike models, and 26 later MainMenu is back and Credits unloaded.
        Choose("CREDITI", 1);
        Assert.True(Loaded("Credits"));
        Assert.Null(GameObject.Find("MainPanel"));
        Assert.Equal("crediti_inizio", Clips.Last());
        Assert.Equal("MODELLI: AUTO", Text("Title"));

        Run(3.5f);
        Assert.Equal("crediti_fine", Clips.Last());
        Assert.Equal("MODELLI: MOTO", Text("Title"));
        Run(26);
        Assert.True(Loaded("MainMenu"));
        Assert.False(Loaded("Credits"));
    }

    [Fact]
    public void QuickRaceButtonsLoadTheirCircuitWithTheLastChosenRace()
    {
        Boot();
        // The race and its contestants are saved beforehand; the quick car race must load
        // MugelloCircuit with that race, and the race manager ends up with four vehicles.
        SaveDataManager.SetSelectedRace("CarCanyonRace", true);
        SaveDataManager.SetRaceContestants(Resources.Load<global::Race>("Races/Car/CarCanyonRace").contestants);
        Choose("GARA VELOCE AUTO", 1);
        Assert.True(Loaded("MugelloCircuit"));
        Assert.False(Loaded("MainMenu"));
        var race = Find<RaceManager>();
        Assert.Equal("CarCanyonRace", race.selectedRace.name);
        Assert.Equal(4, race.allVehicles.Count);
    }
}

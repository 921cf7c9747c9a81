using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class RaceTests : Play
{
    [Fact]
    public void ARaceComesFromSaveDataFillsTheGridAroundThePlayerCountsDownAndStarts()
    {
        var race = Race();
        Assert.Equal("CarHarborRace", race.selectedRace.name);
        Assert.Null(race.selectedChampionship);
        Assert.Equal("NissanGTR(Clone)", race.playerVehicle.name);
        Assert.Equal(new[] { "Saetta(Clone)", "Uragano(Clone)", "NissanGTR(Clone)" }, race.contestantsVehicles.Select(v => v.name));
        var grid = race.getTrackManager().GridPositions;
        Assert.Equal(grid[3].position, race.playerVehicle.transform.position);
        for (int i = 0; i < 3; i++) Assert.Equal(grid[i].position, race.contestantsVehicles[i].transform.position);

        Run(2.5f);
        Assert.True(Said("prepara"));
        Run(5);
        Assert.Equal(new[] { "tre", "due", "uno" }, Clips.Where(c => c.StartsWith("tre_") || c.StartsWith("due_") || c.StartsWith("uno_")).Select(c => c[..^2]));
        Assert.False(race.raceStarted);
        Assert.Null(GameObject.Find("InRaceUI"));
        Run(0.7f);
        Assert.True(Said("via"));
        Assert.True(race.raceStarted);
        Assert.NotNull(GameObject.Find("InRaceUI"));
    }

    [Fact]
    public void EachEngineStartsOnceAfterItsDelay()
    {
        Race();
        Run(2.1f);
        Assert.Equal(4, Clips.Count(c => c == "avvio_motore"));
    }

    [Fact]
    public void TheGridKeepsThePlayersSlotFreeAndStopsPlacingWhenSlotsRunOut()
    {
        var race = Race();
        var grid = race.getTrackManager().GridPositions;
        EngineHost.Set(race, "playerStartPosition", 2);
        Assert.True(race.PrepareVehiclesToRace());
        Assert.Equal(grid[1].position, race.playerVehicle.transform.position);
        Assert.Equal(new[] { 1, 4, 3 }, race.contestantsVehicles.Select(v => v.curPosition));
        Assert.Equal(grid[3].position, race.contestantsVehicles[1].transform.position);

        typeof(TrackManager).GetField("gridPositions", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(race.getTrackManager(), grid.Take(3).ToArray());
        race.contestantsVehicles[1].transform.position = Vector3.zero;
        EngineHost.Set(race, "playerStartPosition", 2);
        Assert.True(race.PrepareVehiclesToRace());
        Assert.Equal(Vector3.zero, race.contestantsVehicles[1].transform.position);
        Assert.Contains(Log, l => l.Contains("Number of grids are < of number of cars"));
    }

    [Fact]
    public void TheAxesDriveThePlayersCarWithGearsEngineSkidAndBrakeWhileRivalsRaceOnTheirOwn()
    {
        var race = Race(start: true);
        var player = race.playerVehicle;
        var engine = player.GetComponentInChildren<RealisticEngineSound>();
        EngineHost.Hold(KeyCode.UpArrow);
        Run(3);
        Assert.True(player.CurrentSpeed > 5);
        Assert.True(player.CurrentGear > 1);
        Assert.Contains("marcia_su", Clips);
        Assert.True(engine.gasPedalPressing);
        Assert.True(engine.engineCurrentRPM > 1500);
        Assert.All(race.contestantsVehicles, v => Assert.True(v.CurrentSpeed > 1));

        EngineHost.Hold(KeyCode.RightArrow);
        Run(0.2f);
        Assert.Contains("sgommata", Clips);
        EngineHost.Release(KeyCode.RightArrow);
        EngineHost.Release(KeyCode.UpArrow);
        float speed = player.CurrentSpeed, turn = Get<float>(player, "currentRotationSpeed");
        Run(0.5f);
        Assert.True(player.CurrentSpeed < speed - 0.5f);
        Assert.True(Mathf.Abs(Get<float>(player, "currentRotationSpeed")) < Mathf.Abs(turn) / 2);
        EngineHost.Hold(KeyCode.DownArrow);
        speed = player.CurrentSpeed;
        Run(0.5f);
        Assert.True(player.CurrentSpeed < speed - 1);
        Assert.Contains("frenata", Clips);
    }

    [Fact]
    public void AMotorbikeLeansIntoASteerAndFlagsItsPilot()
    {
        var race = Race("Bike/BikeHarborRace", "DucatiPanigale1198", true);
        var pilot = race.playerVehicle.GetComponentInChildren<Animator>();
        Key(KeyCode.UpArrow, 0.1f);
        Assert.True(race.playerVehicle.CurrentSpeed > 0.05f);
        Assert.True(pilot.GetBool("IsIdle"));
        EngineHost.Hold(KeyCode.UpArrow);
        Run(2);
        Assert.True(pilot.GetBool("IsVel1") || pilot.GetBool("IsVel2"));
        EngineHost.Hold(KeyCode.RightArrow);
        Run(1);
        Assert.True(pilot.GetBool("IsSteeringRight"));
        Assert.True(Get<Transform>(race.playerVehicle, "bikePivot").localRotation.z < 0);
    }

    [Fact]
    public void AudiogameAidsKeepTheCarOnTrackWithBorderCuesWhileLeavingTheTrackCrashesBackOntoTheFollower()
    {
        var race = Race(start: true);
        EngineHost.Hold(KeyCode.UpArrow);
        Run(12);
        Assert.True(race.playerVehicle.lapDone >= 0);
        Assert.Contains(Clips, c => c.StartsWith("bordo_"));
        Assert.DoesNotContain("schianto", Clips);

        race.playerVehicle.transform.position += new Vector3(40, 0, 0);
        Run(0.02f);
        Assert.Contains("schianto", Clips);
        var follower = race.transform.parent.GetComponentsInChildren<Battlehub.MeshDeformer2.SplineFollow>().First(f => f.name == "TrackSplineFollower of " + race.playerVehicle.name);
        Assert.Equal(follower.transform.position, race.playerVehicle.transform.position);
    }

    [Fact]
    public void BlocksSayTheirCuesTheLineCountsLapsAndTheInterfaceShowsTheRace()
    {
        var race = Race(start: true);
        var player = race.playerVehicle;
        EngineHost.Hold(KeyCode.UpArrow);
        Run(24);
        Assert.True(Said("curvadestra"));
        Assert.True(Said("accelera"));
        Assert.Equal(1, player.lapDone);
        Assert.True(player.bestLapTime > 10);
        Assert.Equal("2/2", Text("Lap"));
        Assert.Equal(player.curPosition + "/4", Text("Position"));
        Assert.Equal(((int)(player.CurrentSpeed * 3.6f)).ToString(), Text("Speed"));
        var rows = Object.FindObjectsOfType<RealtimeScoreboardElement>();
        Assert.Equal(4, rows.Length);
        Assert.Equal(new[] { "1", "2", "3", "4" }, rows.Select(r => Get<UnityEngine.UI.Text>(r, "contestantPosition").text));
        Assert.Contains(rows, r => Get<UnityEngine.UI.Text>(r, "contestantName").text == "TU");
    }

    [Fact]
    public void PositionsRankByLapsThenBlocksThenDistanceToTheNextBlock()
    {
        var race = Race(start: true);
        var player = race.playerVehicle;
        var (ahead, sameLapFurther, behind) = (race.contestantsVehicles[0], race.contestantsVehicles[1], race.contestantsVehicles[2]);
        foreach (var v in race.allVehicles) (v.lapDone, v.trackIndex) = (1, 2);
        ahead.lapDone = 2;
        sameLapFurther.trackIndex = 3;
        var nextBlock = race.getTrackManager().TrackBlocksParent.GetChild(3).position;
        player.transform.position = nextBlock + new Vector3(0, 0, 5);
        behind.transform.position = nextBlock + new Vector3(0, 0, 9);
        player.UpdatePositionByPassedTrackblock();
        Assert.Equal(3, player.curPosition);
        behind.UpdatePositionByPassedTrackblock();
        Assert.Equal(4, behind.curPosition);
    }

    [Fact]
    public void EscapePausesAndResumesWhileRestartReloadsTheTrackAndMainMenuReturns()
    {
        var race = Race(start: true);
        var mixer = Get<AudioMixer>(Find<GameMenus>(), "audioMixer");
        Key(KeyCode.Escape, 0.5f);
        Assert.Equal(0, Time.timeScale);
        Assert.NotNull(GameObject.Find("PausePanel"));
        Assert.Equal("Pause", mixer.currentSnapshot.name);
        Assert.True(Said("riprendi"));
        Key(KeyCode.Tab);
        Assert.True(Said("ricomincia"));
        Key(KeyCode.Tab);
        Assert.True(Said("menuprincipale"));
        Key(KeyCode.Escape);
        Assert.Equal(1, Time.timeScale);
        Assert.Null(GameObject.Find("PausePanel"));
        Assert.Equal("Race", mixer.currentSnapshot.name);

        Key(KeyCode.Escape);
        Choose("RICOMINCIA", 1);
        var restarted = Find<RaceManager>();
        Assert.True(race == null);
        Assert.False(restarted.raceStarted);
        Assert.Equal(1, Time.timeScale);

        Key(KeyCode.Escape);
        Choose("MENU PRINCIPALE", 1);
        Assert.True(Loaded("MainMenu"));
        Assert.False(Loaded("HarborTrack"));
        Assert.Equal("Menu", mixer.currentSnapshot.name);
    }

    [Fact]
    public void EachDifficultyLevelsMultipliersReachTheVehicles()
    {
        var race = Race(start: true);
        var gameManager = Find<GameManager>();
        Assert.Equal(15, Get<float>(race.playerVehicle, "maxSpeed"));
        gameManager.currentDifficult = GameManager.Difficult.Hard;
        Run(0.1f);
        Assert.All(race.allVehicles, v => Assert.Equal(24, Get<float>(v, "maxSpeed")));
        Assert.Equal(10, Get<float>(race.playerVehicle, "acceleration"), 3);
        gameManager.ToggleDifficult(false, GameManager.Difficult.SuperEasy);
        Run(0.1f);
        Assert.Equal(30, Get<float>(race.playerVehicle, "maxSpeed"));
    }

    [Fact]
    public void DaylightDrivesTheMoonAndTheSkyAndTheFogFollowsItsObject()
    {
        Race();
        Run(30);
        Assert.InRange(GameObject.Find("Moon").GetComponent<Light>().intensity, 0.53f, 0.57f);
        Assert.InRange(RenderSettings.skybox.GetColor("_SkyTint").b, 0.48f, 0.52f);
        Run(30);
        Assert.InRange(GameObject.Find("Moon").GetComponent<Light>().intensity, 0.05f, 0.07f);
        Assert.InRange(RenderSettings.skybox.GetColor("_GroundColor").r, 0.88f, 0.9f);
        var tumbleweed = GameObject.Find("Tumbleweed").transform;
        tumbleweed.position = new Vector3(3, 2, 1);
        Run(0.1f);
        Assert.Equal(new Vector3(3, 2 - 1.46f, 1), GameObject.Find("Fog").transform.position);
    }

    [Fact]
    public void TEndsThePlayersRaceAndKAsksForAScreenshot()
    {
        var race = Race(start: true);
        Key(KeyCode.K);
        Assert.Contains(Log, l => l.Contains("Screenshot MenuScreen"));
        Key(KeyCode.T);
        Assert.True(race.playerVehicle.raceFinished);
        Assert.Null(GameObject.Find("InRaceUI"));
        Run(6);
        Assert.NotNull(GameObject.Find("RaceFinishedPanel"));
    }

    [Fact]
    public void AnIndicatorWithPlayProbabilityTwoPlaysAboutHalfTheTime()
    {
        Race();
        var indicator = Find<SoundIndicator>();
        EngineHost.Set(indicator, "playProbability", 2);
        EngineHost.Set(indicator, "useNotificator", false);
        EngineHost.Set(indicator, "soundsClips", new[] { Build.Clip("prova") });
        for (int i = 0; i < 400; i++) indicator.PlaySound();
        Assert.InRange(Clips.Count(c => c == "prova"), 160, 240);
    }
}

using System.IO;
using UnityEngine;
using Xunit;

public class SaveDataTests : Play
{
    const Championship.ChampionshipType Car = Championship.ChampionshipType.CarChampionship;
    const Championship.ChampionshipType Bike = Championship.ChampionshipType.BikeChampionship;

    [Fact]
    public void FirstOpenStoresTheDefaultSettings()
    {
        Assert.True(SaveDataManager.IsFirstOpen());
        SaveDataManager.SetFirstOpen();

        Assert.False(SaveDataManager.IsFirstOpen());
        Assert.True(SaveDataManager.GetAudiogameMode());
        Assert.True(SaveDataManager.GetDeafMode());
        Assert.False(SaveDataManager.GetDislexicSupport());
        Assert.Equal(GameManager.Difficult.SuperEasy, SaveDataManager.GetDifficult());
        Assert.Equal(50000, SaveDataManager.GetPlayerCredits());
        Assert.Equal("NissanGTR", SaveDataManager.GetPlayerOwnedVehicles(Vehicle.VehicleType.Car));
        Assert.Equal("DucatiPanigale1198", SaveDataManager.GetPlayerOwnedVehicles(Vehicle.VehicleType.Motorbike));
        Assert.Equal("DucatiPanigale1198", SaveDataManager.GetNextRacePlayerVehicle());
    }

    [Fact]
    public void SaveDataLastsToTheNextRun()
    {
        var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        try
        {
            EngineHost.Reset(file);
            Scenes.Register();
            Boot();
            Choose("IMPOSTAZIONI");
            Choose("AUDIOGAME MODE");
            SaveDataManager.AddPlayerCredits(-1000);

            EngineHost.Reset(file);
            Scenes.Register();
            Assert.False(SaveDataManager.IsFirstOpen());
            Boot();
            Assert.False(SaveDataManager.GetAudiogameMode());
            Assert.Equal(49000, SaveDataManager.GetPlayerCredits());
            Choose("IMPOSTAZIONI");
            Assert.Equal("AUDIOGAME MODE: OFF", Element("AUDIOGAME MODE").GetComponentInChildren<UnityEngine.UI.Text>().text);
        }
        finally { File.Delete(file); }
    }

    [Fact]
    public void CreditsNeverGoBelowZeroAndOwnedVehiclesAreAddedAndRemoved()
    {
        SaveDataManager.SetFirstOpen();
        SaveDataManager.AddPlayerCredits(-60000);
        Assert.Equal(0, SaveDataManager.GetPlayerCredits());
        SaveDataManager.AddPlayerOwnedVehicle(Vehicle.VehicleType.Car, "Saetta");
        SaveDataManager.RemovePlayerOwnedVehicle(Vehicle.VehicleType.Car, "NissanGTR");
        Assert.Equal("Saetta", SaveDataManager.GetPlayerOwnedVehicles(Vehicle.VehicleType.Car));
    }

    [Fact]
    public void ChampionshipPositionCountsOnlyRivalsWithMorePoints()
    {
        var championship = Resources.Load<Championship>("Championships/CarChampionship");
        SaveDataManager.SetPlayerChampionshipPoints(Car, 10);
        SaveDataManager.SetContestantChampionshipPoints("Rossi", 10);
        SaveDataManager.SetContestantChampionshipPoints("Bianchi", 11);
        Assert.Equal(2, SaveDataManager.GetPlayerChampionshipPosition(championship));
        SaveDataManager.AddPlayerChampionshipPoints(Car, 2);
        Assert.Equal(1, SaveDataManager.GetPlayerChampionshipPosition(championship));
    }

    [Fact]
    public void AChampionshipLossStaysUntilTheChampionshipsAreReset()
    {
        SaveDataManager.SetChampsResults(true);
        Assert.True(SaveDataManager.GetCurChampsResults());
        SaveDataManager.SetChampsResults(false);
        SaveDataManager.SetChampsResults(true);
        Assert.False(SaveDataManager.GetCurChampsResults());
        SaveDataManager.ResetChampionship();
        Assert.True(SaveDataManager.GetCurChampsResults());
    }

    [Fact]
    public void TheGameIsFinishedOnceEveryChampionshipIsCompleted()
    {
        SaveDataManager.SetFirstOpen();
        SaveDataManager.AddCompletedChampionship(Bike);
        SaveDataManager.AddCompletedChampionship(Bike);
        Assert.False(SaveDataManager.CheckGameFinished());
        SaveDataManager.AddCompletedChampionship(Car);
        Assert.Equal(new[] { Bike, Car }, SaveDataManager.GetCompletedChampionships());
        Assert.True(SaveDataManager.CheckGameFinished());
        Assert.True(SaveDataManager.GetGameFinished());
    }

    [Fact]
    public void TablesGiveTheirLastValuePastTheEndAndNamesLeadToTracksAndLevels()
    {
        var championship = Resources.Load<Championship>("Championships/BikeChampionship");
        Assert.Equal(25, championship.getPointsByPosition(1));
        Assert.Equal(1, championship.getPointsByPosition(12));
        var race = Resources.Load<global::Race>("Races/Bike/BikeCanyonRace");
        Assert.Equal(35000, race.getCreditsByPosition(1));
        Assert.Equal(5000, race.getCreditsByPosition(9));
        Assert.Equal("CanyonTrack", race.track.name);
        Assert.Same(race.track, Resources.Load<Track>("Tracks/CanyonTrack"));
        Assert.Equal(8, Resources.Load<VehicleData>("VehicleData/Fulmine").vehicleLevel);
    }

    [Fact]
    public void TheDifficultyCyclesUpAndWrapsOrIsSetDirectly()
    {
        var gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        gameManager.ToggleDifficult(true, GameManager.Difficult.SuperHard);
        Assert.Equal(0.65f, gameManager.GetAutoAlignerMultiplierByDifficult());
        gameManager.ToggleDifficult(false, GameManager.Difficult.Hard);
        Assert.Equal(GameManager.Difficult.SuperEasy, gameManager.currentDifficult);
        Assert.Equal(0.8f, gameManager.GetEnemyMaxThrottleByDifficult());
        gameManager.ToggleDifficult(false, GameManager.Difficult.Hard);
        Assert.Equal(GameManager.Difficult.Easy, gameManager.currentDifficult);
    }
}

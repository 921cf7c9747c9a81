using System.Linq;
using UnityEngine;
using Xunit;

public class ResultsTests : Play
{
    const Championship.ChampionshipType Car = Championship.ChampionshipType.CarChampionship;
    static Championship CarChampionship => Resources.Load<Championship>("Championships/CarChampionship");

    /// <summary>Goes on with the car championship from the given last race and ends the next one with T.</summary>
    RaceManager EndChampionshipRace(string lastRace, int playerPoints = 0, int rivalPoints = 0)
    {
        SaveDataManager.SetPlayerSelectedVehicle(Vehicle.VehicleType.Car, "NissanGTR");
        SaveDataManager.SetLastChampionshipRace(Car, lastRace);
        SaveDataManager.SetPlayerChampionshipPoints(Car, playerPoints);
        SaveDataManager.SetContestantChampionshipPoints("Rossi", rivalPoints);
        CarChampionship.ContinueChampionship();
        Run(8.2f);
        Key(KeyCode.T, 8);
        return Find<RaceManager>();
    }

    [Fact]
    public void FinishingAChampionshipRaceAwardsPointsAndCreditsInSlowMotionThenShowsTheResults()
    {
        SaveDataManager.SetFirstOpen();
        SaveDataManager.SetPlayerSelectedVehicle(Vehicle.VehicleType.Car, "NissanGTR");
        CarChampionship.ContinueChampionship();
        Run(8.2f);
        var race = Find<RaceManager>();
        var player = race.playerVehicle;
        EngineHost.Hold(KeyCode.UpArrow);
        for (int i = 0; i < 3000 && !player.raceFinished; i++) EngineHost.Frame();
        Assert.Equal(2, player.lapDone);
        Assert.Equal(0.3f, Time.timeScale);
        Assert.Contains("traguardo", Clips);
        int position = player.curPosition;
        Assert.Equal(CarChampionship.getPointsByPosition(position), SaveDataManager.GetPlayerChampionshipPoints(Car));
        Assert.Equal(50000 + race.selectedRace.getCreditsByPosition(position), SaveDataManager.GetPlayerCredits());
        Assert.Equal("CarCanyonRace", SaveDataManager.GetLastChampionshipRace(Car));
        Assert.Equal(race.allVehicles.Sum(v => CarChampionship.getPointsByPosition(v.curPosition)),
            SaveDataManager.GetPlayerChampionshipPoints(Car) + new[] { "Rossi", "Bianchi", "Verdi" }.Sum(SaveDataManager.GetContestantChampionshipPoints));

        Run(2);
        Assert.Equal(1, Time.timeScale);
        Run(5.5f);
        Assert.True(Clips.IndexOf("posizione_" + position) > Clips.IndexOf("gara_terminata"));
        Assert.True(Clips.IndexOf("gara_terminata") > Clips.IndexOf("traguardo"));
        Assert.Equal("POSIZIONE D'ARRIVO: " + position + "°", Text("Position"));
        Assert.Equal("PUNTI GUADAGNATI: " + player.points, Text("Points"));
        Assert.Equal("TOTALE CR: " + SaveDataManager.GetPlayerCredits() + "CR", Text("TotalCredits"));
    }

    [Fact]
    public void AFreeRaceOffersARestartWhileAMidChampionshipRaceOffersToContinue()
    {
        Race(start: true);
        Key(KeyCode.T, 8);
        Assert.NotNull(GameObject.Find("RICOMINCIA"));
        Assert.Null(GameObject.Find("CONTINUA"));
        Assert.Null(GameObject.Find("ChampionshipRewards"));
        Assert.Equal("CREDITI: 0CR", Text("Credits"));

        EndChampionshipRace("");
        Assert.Null(GameObject.Find("RICOMINCIA"));
        Assert.NotNull(GameObject.Find("ChampionshipRewards"));
        Assert.Equal("POSIZIONE CAMPIONATO: " + SaveDataManager.GetPlayerChampionshipPosition(CarChampionship) + "°", Text("ChampionshipPosition"));
        Choose("CONTINUA", 1);
        Assert.Equal("CarHarborRace", Find<RaceManager>().selectedRace.name);
    }

    [Fact]
    public void TheLastRaceClosesTheChampionshipAsWonOrLost()
    {
        SaveDataManager.SetFirstOpen();
        EndChampionshipRace("CarCanyonRace", playerPoints: 200);
        Assert.Null(GameObject.Find("CONTINUA"));
        Assert.Equal("CAMPIONATO VINTO", Text("Result"));
        Assert.Contains("campionato_vinto", Clips);
        Assert.Equal(new[] { Car }, SaveDataManager.GetCompletedChampionships());

        SaveDataManager.NewGame();
        EndChampionshipRace("CarCanyonRace", rivalPoints: 200);
        Assert.Equal("CAMPIONATO PERSO", Text("Result"));
        Assert.Contains("campionato_perso", Clips);
        Assert.False(SaveDataManager.GetCurChampsResults());
    }

    [Fact]
    public void TheLastChampionshipClosesTheGameAsWonOrLost()
    {
        SaveDataManager.SetFirstOpen();
        SaveDataManager.AddCompletedChampionship(Championship.ChampionshipType.BikeChampionship);
        EndChampionshipRace("CarCanyonRace", playerPoints: 200);
        Assert.True(SaveDataManager.GetGameFinished());
        Assert.Equal("GIOCO VINTO", Text("Result"));
        Assert.Contains("gioco_vinto", Clips);

        SaveDataManager.NewGame();
        SaveDataManager.AddCompletedChampionship(Championship.ChampionshipType.BikeChampionship);
        SaveDataManager.SetChampsResults(false);
        EndChampionshipRace("CarCanyonRace", playerPoints: 200);
        Assert.Equal("GIOCO PERSO", Text("Result"));
        Assert.Contains("gioco_perso", Clips);
    }
}

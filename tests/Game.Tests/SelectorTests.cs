/*
 * Drives the pre-race selection screens end to end through the helpers of the Play base class.
 * Each test boots the game and clicks menu entries by their label with Choose. It then checks
 * spoken clip names, UI text, spawned vehicle clones, loaded scenes and the values stored through
 * SaveDataManager. Within the garage test the order of steps matters, because each purchase
 * changes credits and ownership for the checks after it.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SelectorTests : Play
{
    /// <summary>
    /// Shared setup for the garage tests: it goes from the start menu into the garage for the given
    /// vehicle kind label, so callers begin on the first vehicle of that kind.
    /// </summary>
    void OpenGarage(string kind)
    {
        Boot();
        Choose("GARA LIBERA");
        Choose(kind, 1.5f);
    }

    [Fact]
    public void TheGarageShowsAndSaysEachVehicleWrapsAroundBuysAndRefusesWhenCreditsAreShort()
    {
        OpenGarage("AUTO");
        Assert.True(Said("nissangtr"));
        Assert.Equal("NissanGTR", Text("curVehicleName"));
        Assert.Equal("40000 CR", Text("curVehicleCost"));
        Assert.Equal("4/10", Text("curVehicleLevel"));
        Assert.Equal("50000 CR", Text("yourCredits"));

        Choose("SUCCESSIVO", 1);
        Assert.True(Said("saetta"));
        Assert.Null(GameObject.Find("NissanGTR(Clone)"));
        Assert.NotNull(GameObject.Find("Saetta(Clone)"));
        // Saetta is not owned yet, so COMPRA is enabled. Showing index 0 (NissanGTR, already
        // owned) disables it, and index 1 goes back to Saetta before buying.
        Assert.True(Element("COMPRA").ButtonToSelect.interactable);
        Find<VehicleSelector>().ShowNewVehicle(0);
        Assert.False(Element("COMPRA").ButtonToSelect.interactable);
        Find<VehicleSelector>().ShowNewVehicle(1);
        Choose("COMPRA");
        // 50000 minus the 20000 left means Saetta cost 30000. Owned vehicles are stored as
        // concatenated names, and the bought vehicle becomes the selected one.
        Assert.Equal(20000, SaveDataManager.GetPlayerCredits());
        Assert.Equal("NissanGTRSaetta", SaveDataManager.GetPlayerOwnedVehicles(Vehicle.VehicleType.Car));
        Assert.Equal("Saetta", SaveDataManager.GetPlayerSelectedVehicle(Vehicle.VehicleType.Car));
        Assert.False(Element("COMPRA").ButtonToSelect.interactable);

        // The third car costs more than the 20000 left, so the purchase is refused with a clip,
        // and neither the credits nor the selection change.
        Choose("SUCCESSIVO");
        Choose("COMPRA");
        Assert.Contains("crediti_insufficienti", Clips);
        Assert.Equal(20000, SaveDataManager.GetPlayerCredits());
        Assert.Equal("Saetta", SaveDataManager.GetPlayerSelectedVehicle(Vehicle.VehicleType.Car));

        // A third SUCCESSIVO wraps back to NissanGTR, so the car list has three entries, and
        // PRECEDENTE from the first wraps to the last, Uragano. The next-race vehicle follows the
        // shown car, not the selected Saetta.
        Choose("SUCCESSIVO");
        Assert.Equal("NissanGTR", Text("curVehicleName"));
        Assert.Equal("NissanGTR", SaveDataManager.GetNextRacePlayerVehicle());
        Choose("PRECEDENTE");
        Assert.Equal("Uragano", Text("curVehicleName"));
    }

    [Fact]
    public void GarageDoneOpensTheRaceChoiceAndBackReturnsToTheMainMenu()
    {
        OpenGarage("AUTO");
        Choose("FATTO");
        // FATTO replaces the Garage object with FreeRace and INDIETRO brings it back. A second
        // INDIETRO returns to MainMenu with PreRaceSelectors no longer loaded.
        Assert.Null(GameObject.Find("Garage"));
        Assert.NotNull(GameObject.Find("FreeRace"));
        Choose("INDIETRO");
        Assert.NotNull(GameObject.Find("Garage"));
        Choose("INDIETRO", 1);
        Assert.True(Loaded("MainMenu"));
        Assert.False(Loaded("PreRaceSelectors"));
    }

    [Fact]
    public void TheRaceChoiceWrapsAroundSaysTheTrackAndLoadsTheChosenRace()
    {
        OpenGarage("MOTO");
        Choose("FATTO", 1.2f);
        var preview = Get<Image>(Find<FreeRaceSelector>(), "trackImagePreview");
        Assert.True(Said("canyontrack"));
        Assert.Equal("CanyonTrack", preview.sprite.name);
        // With two tracks, stepping back from CanyonTrack wraps to HarborTrack, and two SUCCESSIVO
        // steps come back to HarborTrack before FATTO.
        Choose("PRECEDENTE", 1.2f);
        Assert.True(Said("harbortrack"));
        Assert.Equal("HarborTrack", preview.sprite.name);
        Choose("SUCCESSIVO");
        Assert.Equal("CanyonTrack", preview.sprite.name);
        Choose("SUCCESSIVO");

        Choose("FATTO", 1);
        // A free race leaves the championship empty, and the player spawns the bike picked in the
        // MOTO garage.
        Assert.Equal("BikeHarborRace", SaveDataManager.GetSelectedRace());
        Assert.Equal("", SaveDataManager.GetSelectedChampionship());
        Assert.Equal("_Neri_Galli_Conti", SaveDataManager.GetRaceContestants());
        Assert.True(Loaded("HarborTrack"));
        Assert.Equal("DucatiPanigale1198(Clone)", Player.name);
    }

    [Fact]
    public void AChampionshipStartsFromItsFirstRaceContinuesWithTheNextAndEndsInTheMenu()
    {
        Boot();
        // Points set to nonzero values before starting show that entering a championship resets
        // both contestant and player points to zero.
        SaveDataManager.SetContestantChampionshipPoints("Rossi", 40);
        SaveDataManager.SetPlayerChampionshipPoints(Championship.ChampionshipType.CarChampionship, 12);
        Choose("CARRIERA");
        Choose("CAMPIONATI");
        Choose("CAMPIONATO AUTO", 1);
        Assert.True(SaveDataManager.GetSelectingVehicleForChampionship());
        Choose("FATTO", 1);
        Assert.True(Loaded("CanyonTrack"));
        Assert.Equal(0, SaveDataManager.GetContestantChampionshipPoints("Rossi"));
        Assert.Equal(0, SaveDataManager.GetPlayerChampionshipPoints(Championship.ChampionshipType.CarChampionship));
        var race = Find<RaceManager>();
        Assert.Equal("CarCanyonRace", race.selectedRace.name);
        Assert.Equal(Championship.ChampionshipType.CarChampionship, race.selectedChampionship.type);

        // Recording CarCanyonRace as the last race makes ContinueChampionship load the following
        // race. After CarHarborRace the championship ends in MainMenu.
        SaveDataManager.SetLastChampionshipRace(Championship.ChampionshipType.CarChampionship, "CarCanyonRace");
        race.selectedChampionship.ContinueChampionship();
        Run(1);
        Assert.Equal("CarHarborRace", Find<RaceManager>().selectedRace.name);

        SaveDataManager.SetLastChampionshipRace(Championship.ChampionshipType.CarChampionship, "CarHarborRace");
        Find<RaceManager>().selectedChampionship.ContinueChampionship();
        Run(1);
        Assert.True(Loaded("MainMenu"));
        Assert.False(Loaded("HarborTrack"));
    }
}

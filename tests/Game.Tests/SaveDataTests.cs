using UnityEngine;
using Xunit;

public class SaveDataTests : Play
{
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
    }
}

/*
 * Data asset pairing a vehicle prefab with four stat levels.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Vehicle Data", menuName = "DataStructures/VehicleData")]
public class VehicleData : ScriptableObject
{
    public Vehicle vehiclePrefab;

    public int speedLevel = 1;

    public int accelerationLevel = 1;
    
    public int manuvrabilityLevel = 1;
    
    public int brakeLevel = 1;

    /// <summary>
    /// Truncating integer average: levels 1, 1, 1, 2 sum to 5, and 5 / 4 gives 1.
    /// </summary>
    public int vehicleLevel => (speedLevel + accelerationLevel + manuvrabilityLevel + brakeLevel) / 4;

    public string internalCodeToNotify;
}

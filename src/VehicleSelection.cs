/*
 * Data asset grouping the VehicleData entries for one vehicle type.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Vehicle Selection", menuName = "DataStructures/VehicleSelection")]
public class VehicleSelection : ScriptableObject
{
    public Vehicle.VehicleType vehicleType;
    
    public VehicleData[] vehicles;
}

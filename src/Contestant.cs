/*
 * Data asset linking a race contestant to its Vehicle.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Contestant", menuName = "DataStructures/Contestant")]
public class Contestant : ScriptableObject
{
    public Vehicle vehicle;
}

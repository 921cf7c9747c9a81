/*
 * Loads every Race asset under Resources/Races/ plus the configured subfolder, on each access.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New FreeRace Selection", menuName = "DataStructures/FreeRaceSelection")]
public class FreeRaceSelection : ScriptableObject
{
    public string folderToPickAllRaces = "Car";
    
    public Race[] freeRaces => Resources.LoadAll<Race>("Races/" + folderToPickAllRaces);
}

using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "New Race", menuName = "DataStructures/Race")]
public class Race : ScriptableObject
{
    public string raceName = "Gara fantastica";
    public string description = "A beautiful race!!";
    
    public Contestant[] contestants;
    public int[] creditsByPosition = new int[] { 65000, 38000, 22000, 10000 };

    public int laps = 2;

    public int getCreditsByPosition(int position)
    {
        // Same 1-based lookup as championship points: positions past the table get the last value;
        // 0 or less throws.
        return creditsByPosition[position > creditsByPosition.Length ? creditsByPosition.Length - 1 : position - 1];
    }

    public Track track
    {
        get
        {
            // Strips "Car", "Bike" and "Race" anywhere in the asset name and appends "Track", e.g.
            // "CarMonzaRace" gives "Tracks/MonzaTrack". Returns null if no such asset exists.
            string trackName = name.Replace("Car", "");
            trackName = trackName.Replace("Bike", "");
            trackName = trackName.Replace("Race", "");
            trackName += "Track";

            return Resources.Load<Track>("Tracks/" + trackName);
        }
    }

    /// <summary>
    /// Only free races overwrite the saved contestants; championship races keep the ones the
    /// championship set.
    /// </summary>
    public void LoadRace(bool isFreeRace) // isFreeRace is for spare save contestants if we play a free race cause we don't wanna get messy
    {
        // Save Race selected
        SaveDataManager.SetSelectedRace(name, isFreeRace);
        
        // Prepare selected race's contestants
        if (isFreeRace)
            SaveDataManager.SetRaceContestants(contestants);

        // Load Track
        track.LoadTrack();
    }
}

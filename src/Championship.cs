using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "New Championship", menuName = "DataStructures/Championship")]
public class Championship : ScriptableObject
{
    public enum ChampionshipType
    {
        CarChampionship,
        BikeChampionship
    }
    public ChampionshipType type;
    [SerializeField] public Contestant[] contestants;
    
    // Simple rule: val[0] is for first position in race, val[1] is for second, etc...
    public int[] pointsByPosition = new int[] { 25, 18, 15, 12, 10, 8, 6, 4, 2, 1, 1 }; 

    public int getPointsByPosition(int position)
    {
        // Positions are 1-based; any position past the table gets the last entry, e.g. 12th with
        // 11 entries gives 1 point. Position 0 or less throws.
        return pointsByPosition[position > pointsByPosition.Length ? pointsByPosition.Length - 1 : position - 1];
    }
    
    /// <summary>
    /// Loaded from Resources on every access, so cache the array in loops; order is whatever
    /// LoadAll returns.
    /// </summary>
    public Race[] races => Resources.LoadAll<Race>("Races/" + (type == ChampionshipType.CarChampionship ? "Car" : "Bike"));

    /// <summary>
    /// Clears all championship points before loading the first race; throws if the folder holds no
    /// races.
    /// </summary>
    private void StartChampionship()
    {
        // Prepare all Championship
        SaveDataManager.SetSelectedChampionship(type);
        SaveDataManager.SetRaceContestants(contestants);
        foreach (var contestant in contestants)
        {
            SaveDataManager.SetContestantChampionshipPoints(contestant.name, 0);
        }
        SaveDataManager.SetPlayerChampionshipPoints(type, 0);
        
        // Go to first race.
        races[0].LoadRace(false);
    }

    public void ContinueChampionship()
    {
        // A null or empty value means this championship has not been started yet.
        var lastRace = SaveDataManager.GetLastChampionshipRace(type);
        
		// Caso in cui non si è iniziato il campionato
        if (lastRace == null || lastRace == "")
        {
            StartChampionship();
            return;
        }

        // Check the next race
        for (int i = 0; i < races.Length - 1; i++)
        {
            if (races[i].name == lastRace)
            {
                // We have found our last race...
                // Pick contestants for the new race
                SaveDataManager.SetSelectedChampionship(type);
                SaveDataManager.SetRaceContestants(contestants);
                
                // Go to the next race.
                races[i + 1].LoadRace(false);
                return;
            }
        }
        
        // If we are there, mean championship ended
        Debug.LogWarning("CAMPIONATO " + type.ToString() + " FINITO!!");
        SceneManager.LoadScene("MainMenu");
    }
}

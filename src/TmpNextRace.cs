/*
 * Finds the next car and bike championship race after the last saved one and registers that race's
 * track internal code as the voice its championship element gives when selected. Races come from
 * Resources in the order LoadAll returns them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TmpNextRace : MonoBehaviour
{
    public AccessibleElement carChamp;
    public AccessibleElement bikeChamp;

    private void Awake()
    {
        string lastCarName = SaveDataManager.GetLastChampionshipRace(Championship.ChampionshipType.CarChampionship);
        string lastBikeName = SaveDataManager.GetLastChampionshipRace(Championship.ChampionshipType.BikeChampionship);
        Race nextCarRace = null;
        Race nextBikeRace = null;

        Race[] cRaces = Resources.LoadAll<Race>("Races/Car");
        Race[] bRaces = Resources.LoadAll<Race>("Races/Bike");

        //car
        if (lastCarName == "")
        {
            // With no saved race the first entry counts as next.
            nextCarRace = cRaces[0];
        }
        else
        {
            int i = 0;
            foreach (var race in cRaces)
            {
                // Index i follows the foreach position; a match on the last race leaves
                // nextCarRace null, so no voice is added. Example: three races with the second
                // saved gives i = 1 and cRaces[2].
                if (race.name == lastCarName && i  < (cRaces.Length - 1))
                {
                    nextCarRace = cRaces[i+1];
                    break;
                }
                i++;
            }
        }

        //bike
        if (lastBikeName == "")
        {
            nextBikeRace = bRaces[0];
        }
        else
        {
            int i = 0;
            foreach (var race in bRaces)
            {
                if (race.name == lastBikeName && i < (bRaces.Length - 1))
                {
                    nextBikeRace = bRaces[i + 1];
                    break;
                }
                i++;
            }
        }

        // A voice is added only when a next race was found.
        if (nextCarRace != null)
        {
            carChamp.AddVoiceWhenSelected(nextCarRace.track.internalCodeToNotify);
        }
        if (nextBikeRace != null)
        {
            bikeChamp.AddVoiceWhenSelected(nextBikeRace.track.internalCodeToNotify);
        }
    }

    void Update()
    {
        
    }
}

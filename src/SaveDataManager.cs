using UnityEngine;
using System.Collections.Generic;

/* Il SaveDataManager serve proprio a fare quanto dice il nome.
 * Memorizza e ritorna i dati salvati del gioco.
 */
public static class SaveDataManager
{
    public static void ResetAll()
    {
        PlayerPrefs.DeleteAll();
    }

    #region Game Infos
    /* Ritorna se questo è il primo avvio dell'applicativo su questo dispositivo. */
    public static bool IsFirstOpen()
    {
        // A missing key also counts as a first open. SetFirstOpen stores 0 to mark setup as done.
        if (!PlayerPrefs.HasKey("IsFirstOpen") || PlayerPrefs.GetInt("IsFirstOpen") == 1)
            return true;
        else
            return false;
    }

    /* Setta il primo avvio di questa applicazione. */
    public static void SetFirstOpen()
    {
		Debug.Log("FirstOpen");

		// setta il sistema su AudioGame Mode
		SetAudiogameMode(true);
        SetDeafMode(true);
        SetDislexicSupport(false);

        SetDifficult(GameManager.Difficult.SuperEasy);

        SetAudio(true);
        SetMusic(true);

        SetGraphicsQuality(0);

        ResetAllPlayerData();

        ResetChampionship();

        // This flag is written last, so if setup is interrupted it runs again on the next launch.
        PlayerPrefs.SetInt("IsFirstOpen", 0);

	}

    /* Setta una nuova sessione di gioco. */
    public static void NewGame()
    {
        /* Inizializza tutti i dati riguardanti il player (lvl, crediti, veicoli posseduti e 
         * veicoli selezionati). */
        ResetAllPlayerData();

        /* Inizializza le informazioni dei campionati (ultime gare, campionati completati e risultati). */
        ResetChampionship();

        /* Questo elimina semplicemente la key GameFinished come se il gioco non avesse mai terminato, 
         * permettendoci di rifarlo da zero liberamente. */
        PlayerPrefs.DeleteKey("GameFinished");
    }

    #region Gioco Finito
    /* Controlla se il giocatore ha completato tutti i campionati. */
    public static bool CheckGameFinished()
    {
        Championship[] allChamps = Resources.LoadAll<Championship>("Championships");
        // The game counts as finished only when the number of completed entries equals the number
        // of championship assets. Each type is listed once (see AddCompletedChampionship).
        bool champsCompleted = GetCompletedChampionships().Count == allChamps.Length;

        // This both checks and saves the finished flag, so it can also clear it.
        SetGameFinished(champsCompleted);

        return champsCompleted;
    }

    /* Setta l'informazione sul termine o meno del gioco (se completato o meno). */
    public static void SetGameFinished(bool val)
    {
        PlayerPrefs.SetInt("GameFinished", val ? 1 : 0);
    }

    /* Ritorna l'informazione sul termine o meno del gioco (se completato o meno). */
    public static bool GetGameFinished()
    {
        if (PlayerPrefs.GetInt("GameFinished") == 1)
            return true;
        else
            return false;
    }
    #endregion

    #region Setting di Gioco
    /* Questo serve per settare l'audiogame mode (diverso da DEAF MODE). */
    public static void SetAudiogameMode(bool val)
    {
        PlayerPrefs.SetInt("AudiogameMode", val ? 1 : 0);
    }

    /* Questo serve per ritornare se il gioco è in Audiogame Mode. */
    public static bool GetAudiogameMode()
    {

        if (PlayerPrefs.GetInt("AudiogameMode") == 1)
            return true;
        else
            return false;
    }
    
    /* Setta se il sistema è in deaf mode o hard of hearing mode */
    public static void SetDeafMode(bool val)
    {
        PlayerPrefs.SetInt("DeafMode", val ? 1 : 0);
    }

    /* Ritorna l'informazione su se il giocatore sta usando il sistema in deaf mode */
    public static bool GetDeafMode()
    {
        if (PlayerPrefs.GetInt("DeafMode") == 1)
            return true;
        else
            return false;
    }

    /* Setta se il supporto dislessia è attivo o meno */
    public static void SetDislexicSupport(bool val)
    {
        PlayerPrefs.SetInt("DislexicSupport", val ? 1 : 0);
    }

    /* Ritorna l'informazione su se il supporto dislessia è attivo o meno */
    public static bool GetDislexicSupport()
    {
        if (PlayerPrefs.GetInt("DislexicSupport") == 1)
            return true;
        else
            return false;
    }

    /* Questo serve per settare la difficoltà. */
    public static void SetDifficult(GameManager.Difficult difficult)
    {
        PlayerPrefs.SetInt("Difficult", (int)difficult);
    }

    /* Questo serve per prendere la difficoltà del gioco. */
    public static GameManager.Difficult GetDifficult()
    {
        // An unset key reads as 0 and is cast to whichever Difficult value has that number.
        return (GameManager.Difficult)PlayerPrefs.GetInt("Difficult");
    }
    #endregion

    #region Audio e Musica
    /* Qui viene impostata se l'audio sia desiderato da parte del giocatore */
    public static void SetAudio(bool val)
    {
        PlayerPrefs.SetInt("Audio", val ? 1 : 0);
    }

    /* Ritorna l'informazione su se l'audio è attivo o meno */
    public static bool GetAudio()
    {

        if (PlayerPrefs.GetInt("Audio") == 1)
            return true;
        else
            return false;
    }

    /* Qui viene impostata se la musica sia desiderata da parte del giocatore */
    public static void SetMusic(bool val)
    {
        PlayerPrefs.SetInt("Music", val ? 1 : 0);
    }

    /* Ritorna l'informazione su se la musica è attiva o meno */
    public static bool GetMusic()
    {

        if (PlayerPrefs.GetInt("Music") == 1)
            return true;
        else
            return false;
    }
    #endregion

    #region Settings Grafici
    /* Setta l'indice del quality setting tramite indice int. */
    public static void SetGraphicsQuality(int graphicIndex)
    {
        PlayerPrefs.SetInt("GraphicsQuality", graphicIndex);
    }

    /* Ritorna l'indice del quality settings del quale è stato fatto l'ultimo
     * salvataggio. */
    public static int GetGraphicsQuality() 
    {
        return PlayerPrefs.GetInt("GraphicsQuality");
    }
    #endregion
    #endregion

    #region Player Data
    /* Inizializza tutti i dati relativi al giocatore. */
    public static void ResetAllPlayerData()
    {
        SetPlayerLevel(1);
        // A new player starts at level 1 with 50000 credits.
        SetPlayerCredits(50000);

        // NB: La selected viene inizializzata al momento del set della owned, vedi sotto
        SetPlayerOwnedVehicles(Vehicle.VehicleType.Car, "");
        SetPlayerOwnedVehicles(Vehicle.VehicleType.Motorbike, "");

        // Si prendono i prefab delle VehicleSelections in modo da usarle come "Unique Name" visto che sono stringhe identificative
        VehicleSelection carSelection = Resources.Load<VehicleSelection>("VehicleSelections/CarSelection");
        VehicleSelection bikeSelection = Resources.Load<VehicleSelection>("VehicleSelections/BikeSelection");

        // CARS
        foreach (VehicleData vd in carSelection.vehicles)
            AddPlayerOwnedVehicle(carSelection.vehicleType, vd.vehiclePrefab.name);

        // BIKES
        foreach (VehicleData vd in bikeSelection.vehicles)
            AddPlayerOwnedVehicle(bikeSelection.vehicleType, vd.vehiclePrefab.name);

        // Veicoli di partenza del giocatore
        SetPlayerSelectedVehicle(Vehicle.VehicleType.Car, "NissanGTR");
        SetPlayerSelectedVehicle(Vehicle.VehicleType.Motorbike, "DucatiPanigale1198");
    }

    #region Level
    /* Setta il livello del giocatore. */
    public static void SetPlayerLevel(int newLvl)
    {
        PlayerPrefs.SetInt("PlayerLevel", newLvl);
    }

    /* Prende il livello attuale dal giocatore. */
    public static int GetPlayerLevel()
    {
        return PlayerPrefs.GetInt("PlayerLevel");
    }
    #endregion

    #region Crediti
    /* Setta i crediti di gioco del giocatore. */
    public static void SetPlayerCredits(int newCredits)
    {
        PlayerPrefs.SetInt("PlayerCredits", newCredits);
    }

    /* Prende i crediti di gioco attuali del giocatore. */
    public static int GetPlayerCredits()
    {
        return PlayerPrefs.GetInt("PlayerCredits");
    }

    /* Aggiunge o toglie (valore negativo) i crediti di gioco al giocatore. */
    public static void AddPlayerCredits(int deltaCredits)
    {
        int finalCredits = GetPlayerCredits() + deltaCredits;

        // Credits are floored at 0. For example, 100 plus -300 is stored as 0.
        if (finalCredits < 0)
            SetPlayerCredits(0);
        else
            SetPlayerCredits(finalCredits);
    }
    #endregion

    #region Veicoli
    /* Imposta il veicolo selezionato. */
    public static void SetPlayerSelectedVehicle(Vehicle.VehicleType vehicleType, string vehicleUniqueName)
    {
        PlayerPrefs.SetString("PlayerSelected" + vehicleType.ToString(), vehicleUniqueName);

        // Selecting a vehicle always makes it the vehicle for the next race as well.
        SetNextRacePlayerVehicle(vehicleUniqueName);
    }

    /* Prende il veicolo selezionato e lo restituisce. */
    public static string GetPlayerSelectedVehicle(Vehicle.VehicleType vehicleType)
    {
        return PlayerPrefs.GetString("PlayerSelected" + vehicleType.ToString());
    }

    /* Save del veicoli del giocatore. NB: Il veicolo selezionato non viene automaticamente
     * aggiunto a quelli posseduti */
    public static void SetPlayerOwnedVehicles(Vehicle.VehicleType vehicleType, string ownedVehiclesUniqueNamesConcat)
    {
        PlayerPrefs.SetString("PlayerOwned" + vehicleType.ToString(), ownedVehiclesUniqueNamesConcat);
    }

    /* Ritorna i veicoli posseduti dal giocatore del VehicleType definito. */
    public static string GetPlayerOwnedVehicles(Vehicle.VehicleType vehicleType)
    {
        return PlayerPrefs.GetString("PlayerOwned" + vehicleType.ToString());
    }

    /* Aggiunge un veicolo a quelli posseduti dal giocatore. */
    public static void AddPlayerOwnedVehicle(Vehicle.VehicleType vehicleType, string ownedVehicleUniqueName)
    {
        SetPlayerOwnedVehicles(vehicleType, GetPlayerOwnedVehicles(vehicleType) + ownedVehicleUniqueName);
    }

    /* Rimuove un veicolo da quelli posseduti dal giocatore. */
    public static void RemovePlayerOwnedVehicle(Vehicle.VehicleType vehicleType, string ownedVehicleUniqueName)
    {
        // Removal is a plain substring replace on the concatenated names, so it also removes the
        // same text inside any other name that contains it.
        SetPlayerOwnedVehicles(vehicleType, GetPlayerOwnedVehicles(vehicleType).Replace(ownedVehicleUniqueName, ""));
    }
    #endregion
    #endregion

    #region Gara Infos
    /* Memorizza in PlayerPrefs il nome della selezione dei veicoli per la scena che lo caricherà. */
    public static void SetVehicleSelectionToLoad(string selectionName)
    {
        PlayerPrefs.SetString("VehicleSelectionToLoad", selectionName);
    }

    /* Prende il nome della selezione dei veicoli per la scena che lo caricherà. */
    public static string GetVehicleSelectionToLoad()
    {
        return PlayerPrefs.GetString("VehicleSelectionToLoad");
    }

    /* Memorizza in PlayerPrefs il nome della selezione delle gare libere per la scena che lo caricherà. */
    public static void SetFreeRaceSelectionToLoad(string selectionName)
    {
        PlayerPrefs.SetString("FreeRaceSelectionToLoad", selectionName);
    }

    /* Prende il nome della selezione della gara libera per la scena che lo caricherà. */
    public static string GetFreeRaceSelectionToLoad()
    {
        return PlayerPrefs.GetString("FreeRaceSelectionToLoad");
    }

    /* Setta la gara selezionata. */
    public static void SetSelectedRace(string raceName, bool isFreeRace)
    {
        PlayerPrefs.SetString("SelectedRace", raceName);

        /* Il campionato potrebbe essere già stato impostato, quindi nel caso di gara libera
         * si azzera il campionato selezionato */
        if (isFreeRace == true)
            PlayerPrefs.SetString("SelectedChampionship", "");
    }

    /* Servirà per prendere la gara selezionata. */
    public static string GetSelectedRace()
    {
        return PlayerPrefs.GetString("SelectedRace");
    }

    /* Setta il veicolo da usare per la prossima gara (questo tramite il momento di setting della gara, partendo dal 
     * veicolo che era inizialmente selezionato dal player) */
    public static void SetNextRacePlayerVehicle(string vehicleName)
    {
        PlayerPrefs.SetString("NextRacePlayerVehicle", vehicleName);
    }

    /* Servirà per prendere il veicolo impostato per la prossima gara */
    public static string GetNextRacePlayerVehicle()
    {
        return PlayerPrefs.GetString("NextRacePlayerVehicle");
    }

    /* Setta i contestanti della gara usati dal RaceManager per spawnare i veicoli. */
    public static void SetRaceContestants(Contestant[] contestants)
    {
        string finalConcat = "";

        // Questo serve per la gara libera
        if (contestants.Length == 0)
        {
            PlayerPrefs.SetString("RaceContestants", "");
            return;
        }
        

        foreach (Contestant concorrente in contestants)
            finalConcat = finalConcat + "_" + concorrente.name;

        PlayerPrefs.SetString("RaceContestants", finalConcat);
    }

    /* Prende tutti i contestanti della gara usati dal RaceManager per spawnare i veicoli a partire dalla concatenazione
     * generata in SaveDataManager */
    public static string GetRaceContestants()
    {
        return PlayerPrefs.GetString("RaceContestants");
    }

    /* Setta il campionato selezionato. */
    public static void SetSelectedChampionship(Championship.ChampionshipType type)
    {
        PlayerPrefs.SetString("SelectedChampionship", type.ToString());
    }

    /* Servirà per prendere il campionato selezionato. */
    public static string GetSelectedChampionship()
    {
        return PlayerPrefs.GetString("SelectedChampionship");
    }

    /* Setta l'ultima gara di un tipo campionato quando verrà finita. */
    public static void SetLastChampionshipRace(Championship.ChampionshipType type, string raceName)
    {
        PlayerPrefs.SetString($"Last{type}ChampionshipRace", raceName);
    }

    /* Prendo l'ultima gara di un tipo campionato. */
    public static string GetLastChampionshipRace(Championship.ChampionshipType type)
    {
        return PlayerPrefs.GetString($"Last{type}ChampionshipRace");
    }

    public static void SetLastChampionshipRaceFinishPosition(Championship.ChampionshipType type, int position)
    {
        PlayerPrefs.SetInt($"Last{type}ChampionshipRaceFinishPosition", position);
    }

    public static int GetLastChampionshipRaceFinishPosition(Championship.ChampionshipType type)
    {
        return PlayerPrefs.GetInt($"Last{type}ChampionshipRaceFinishPosition");
    }

    /* Setta i campionati completati. */
    public static void SetCompletedChampionships(List<Championship.ChampionshipType> types)
    {
        string finalConcat = "";

        foreach (Championship.ChampionshipType type in types)
            finalConcat = finalConcat + "_" + type.ToString();
        
        PlayerPrefs.SetString("CompletedChampionships", finalConcat);
        Debug.Log(finalConcat);
    }

    /* Prendo e ritorna i campionati completati. */
    public static List<Championship.ChampionshipType> GetCompletedChampionships()
    {
        List<Championship.ChampionshipType> champsCompleted = new List<Championship.ChampionshipType>();

        if (PlayerPrefs.GetString("CompletedChampionships") != "")
            foreach (string championshipType in PlayerPrefs.GetString("CompletedChampionships").Split('_'))
                if(championshipType != "")
                {
                    Debug.Log(championshipType);
                    // Each saved type name must match an asset in Resources/Championships, because
                    // the type is read from the loaded asset rather than parsed from the text.
                    champsCompleted.Add(Resources.Load<Championship>("Championships/" + championshipType).type);
                }

        return champsCompleted;
    }

    /* Aggiunge un campionato completo alla lista dei campionati completati */
    public static void AddCompletedChampionship(Championship.ChampionshipType type)
    {
        List<Championship.ChampionshipType> curChampsCompleted = GetCompletedChampionships();

        // A championship completed again is listed once, so each type counts once toward the game.
        if (!curChampsCompleted.Contains(type))
            curChampsCompleted.Add(type);

        SetCompletedChampionships(curChampsCompleted);
    }

    /* Setta l'ultima gara dei campionati come win o lose */
    public static void SetChampsResults(bool win)
    {
        // A missing key starts as a win (1), so the first result decides the value on its own.
        if (!PlayerPrefs.HasKey("ChampsResults"))
            PlayerPrefs.SetInt("ChampsResults", 1);


        // The result is sticky: once any race stores a loss, later wins never set it back to 1
        // until ResetChampionship.
        PlayerPrefs.SetInt("ChampsResults", win && GetCurChampsResults() ? 1 : 0);
    }

    public static bool GetCurChampsResults()
    {
        if (PlayerPrefs.GetInt("ChampsResults") != 1)
            return false;
        else
            return true;
    }

    /* Setta se il giocatore stia prendendo la decisione per la selezione di un veicolo per la gara del campionato
     * (simile al SelectNewVehicleChampGarage del GameMenus) */
    public static void SetSelectingVehicleForChampionship(bool val)
    {
        PlayerPrefs.SetInt("SelectingVehicleForChampionship", val ? 1 : 0);
    }

    /* Prende se il giocatore sta prendendo la decisione per la selezione di un nuovo veicolo per la gara del campionato
     * o no. */
    public static bool GetSelectingVehicleForChampionship()
    {
        if (PlayerPrefs.GetInt("SelectingVehicleForChampionship") != 1)
            return false;
        else
            return true;
    }

    /* Memorizza il campionato da caricare quando il giocatore avrà terminato la scelta del veicolo */
    public static void SetChampionshipToLoadOnVehicleSeletion(Championship championshipToLoad)
    {
        PlayerPrefs.SetString("ChampionshipToLoadOnVehicleSeletion", championshipToLoad.name);
    }

    /* Ritorna per intero il nome del campionato da caricare quando il giocatore avrà terminato la selezione */
    public static string GetChampionshipToLoadOnVehicleSeletion()
    {
        return PlayerPrefs.GetString("ChampionshipToLoadOnVehicleSeletion");
    }

    /* Setta i punti che il giocatore collezionerà per tale campionato. */
    public static void SetPlayerChampionshipPoints(Championship.ChampionshipType type, int points)
    {
        PlayerPrefs.SetInt($"Player{type}ChampionshipPoints", points);
    }

    /* Prende i punti del giocatore per tale campionato. */
    public static int GetPlayerChampionshipPoints(Championship.ChampionshipType type)
    {
        return PlayerPrefs.GetInt($"Player{type}ChampionshipPoints");
    }

    /* Aggiunge punti a tale campionato per il giocatore. */
    public static void AddPlayerChampionshipPoints(Championship.ChampionshipType type, int pointsToAdd)
    {
        SetPlayerChampionshipPoints(type, GetPlayerChampionshipPoints(type) + pointsToAdd);
    }

    /* Prende la posizione del giocatore relativa al campionato passato */
    public static int GetPlayerChampionshipPosition(Championship champ)
    {
        // The position is 1 plus the number of rivals with strictly more points. Ties favour the
        // player, so two rivals on equal points with the player give position 1.
        int playerPosition = 1; // Il giocatore parte sempre in prima posizione prima di fare comparazioni

        for (int i = 0; i < champ.contestants.Length; i++)
            if (GetContestantChampionshipPoints(champ.contestants[i].name) > GetPlayerChampionshipPoints(champ.type))
                playerPosition++;

        return playerPosition;
    }

    /* Setta i punti campionato del concorrente. */
    public static void SetContestantChampionshipPoints(string contestantName, int points)
    {
        PlayerPrefs.SetInt($"{contestantName}ChampionshipPoints", points);
    }

    /* Prende i punti campionato del concorrente. */
    public static int GetContestantChampionshipPoints(string contestantName)
    {
        return PlayerPrefs.GetInt($"{contestantName}ChampionshipPoints");
    }

    /* Aggiunge punti campionato al concorrente. */
    public static void AddContestantChampionshipPoints(string contestantName, int pointsToAdd)
    {
        SetContestantChampionshipPoints(contestantName, GetContestantChampionshipPoints(contestantName) + pointsToAdd);
    }

    /* Prende la posizione del concorrente relativa al campionato passato */
    public static int GetContestantChampionshipPosition(string contestantName, Championship champ)
    {
        int contestantPosition = 1; // Il concorrente parte sempre in prima posizione prima di fare comparazioni

        for (int i = 0; i < champ.contestants.Length; i++)
            if (champ.contestants[i].name != contestantName &&
                GetContestantChampionshipPoints(champ.contestants[i].name) > GetContestantChampionshipPoints(contestantName))
                contestantPosition++;

        return contestantPosition;
    }

    /* Resetta le informazioni relative ai campionati */
    public static void ResetChampionship()
    {
        /* Resetta l'ultima gara salvata dei campionati. */
        SetLastChampionshipRace(Championship.ChampionshipType.CarChampionship, "");
        SetLastChampionshipRace(Championship.ChampionshipType.BikeChampionship, "");

        /* Resetta i campionati finiti. */
        PlayerPrefs.SetString("CompletedChampionships", "");

        /* Setta il risultato dei campionati come win */
        PlayerPrefs.SetInt("ChampsResults", 1);
    }
    #endregion

    #region Miscellaneus
    
    public static float Round(float value, int digits)
    {
        // Rounds to a given number of decimals. For example, Round(12.34567, 3) gives 12.346.
        float mult = Mathf.Pow(10f, digits);
        return Mathf.Round(value * mult) / mult;
    }
    #endregion
}

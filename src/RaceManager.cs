using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RaceManager : SceneObject {
    
    [Header("Prepare To Race Session")]
    [SerializeField] private float secondsPrepareToRace = 10f;
    [SerializeField] private string[] prepareToRaceNotificationsQueue;
    [SerializeField] private AudioSource preparingForRaceAudio;

    [Header("Countdown Session")]
    [SerializeField] private float countdownSeconds = 3f;
    [SerializeField] private string[] countdownNotificationsQueue;
    [SerializeField] private AudioSource countdownAudio;
    [SerializeField] private AudioSource duringRaceAudio;

    [Header("Race Finished Session")]
    [SerializeField] private RaceFinished raceFinishedPanel;
    [SerializeField] private AudioSource raceFinishedAudio;
    
    [Header("In-Race Player UI")]
    [Space(35)]
    [SerializeField] private GameObject InRaceUI;

    [Header("Vehicle Infos")]
    [SerializeField] private Text speedText;
    [SerializeField] private Text gearText;
    [SerializeField] private RectTransform lancettaPivot;
    [SerializeField] private Image gearBarImage;
    [SerializeField] private Vector2 lancettaRange = new Vector2(-90, 130);

    [Header("Time Infos")]
    [SerializeField] private Text totalTimeText;
    [SerializeField] private Text bestTimeText;
    [SerializeField] private Text curTimeText;

    [Header("Lap & Position Infos")]
    [SerializeField] private Text curPositionText;
    [SerializeField] private Text curLapText;

    [Header("Real-time Scoreboard")]
    [SerializeField] private VerticalLayoutGroup RS_Parent;
    [SerializeField] private RealtimeScoreboardElement RS_ElementPrefab;
    [Range(3, 7)]
    [SerializeField] private int RS_MaxContestantsNumber = 4;

    [Header("Vehicles Initialization Overrides")]
    [Space(35)]
    [SerializeField] private bool overrideVehiclesSpawn;
    // Da usare solo se "overrideVehiclesSpawn" è a true
    [SerializeField] private Vehicle playerVehiclePrefab;
    [SerializeField] private Vehicle[] enemyVehiclesPrefabs;

    /* Posizione di partenza del giocatore sulla griglia di partenza.
     * Es: "La gara inizia da quinta posizione" --> "playerStartPosition = 5" */
    [Range(1,24)]
    [SerializeField] private int playerStartPosition = 4;

    [Header("PUBLIC IN-RACE VARIABLES (NO-EDIT)")]
    [Space(35)]
    public Race selectedRace;
    public Championship selectedChampionship;
    public Vehicle playerVehicle;
    public List<Vehicle> contestantsVehicles = new List<Vehicle>();
    public List<Vehicle> allVehicles = new List<Vehicle>();
    public bool raceStarted;
    private TrackManager trackManager;

    // RealtimeScoreboard
    private List<RealtimeScoreboardElement> RS_ElementsRef = new List<RealtimeScoreboardElement>();

    protected override void Awake()
    {
        base.Awake();
    }

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();

        // Prende le informazioni essenziali sulla gara
        RaceInitialization();

        // Inizia le procedure per il setup dei veicoli in gara
        VehiclesInitialization();

        // Si posizionano i veicoli sulla griglia. Se il setup ha avuto successo...
        if (PrepareVehiclesToRace())
            // ...si parte da una sequenza d'inizio
            StartCoroutine(PrepareToRace());
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        // Update Di elementi di UI nel tempo, in tempo reale
        UpdateRaceUI();
    }
    
    /* Qui verranno prese le informazioni sulla gara da iniziare. */
    void RaceInitialization()
    {
        // Si prende l'informazione della gara (essa appartiene o no a un campionato)
        string curRaceName = SaveDataManager.GetSelectedRace();
        string curChampName = SaveDataManager.GetSelectedChampionship();

        // Si controlla nelle cartelle delle gare per stabilire da che tipo di gara si partirà
        selectedRace = Resources.Load<Race>("Races/Car/" + curRaceName);
        if(selectedRace == null)
            selectedRace = Resources.Load<Race>("Races/Bike/" + curRaceName);

        // Se non stiamo partendo da un campionato, non c'è bisogno di memorizzare un'informazione di un campionato
        if (curChampName != "")
            selectedChampionship = Resources.Load<Championship>("Championships/" + curChampName);
        else
            selectedChampionship = null;
    }

    /* Gestisce la creazione dei veicoli dei partecipanti alla gara. */
    public void VehiclesInitialization()
    {
        /* Se c'è l'override (per test o casi particolari)
         * Usa dati dall'inspector */
        if(overrideVehiclesSpawn)
        {
            // Giocatore
            playerVehicle = SpawnNewVehicle(
                "", getTrackManager().transform.position, getTrackManager().transform.rotation, playerVehiclePrefab);

            playerVehicle.gameObject.AddComponent<Player>();

            // Spawn di tutti i veicoli avversari sulla strategia
            foreach (Vehicle enemyVehPrefab in enemyVehiclesPrefabs)
                contestantsVehicles.Add(SpawnNewVehicle("", getTrackManager().transform.position, getTrackManager().transform.rotation, enemyVehPrefab));
        }

        /* Se si esegue una gara da un campionato, vengono presi i dati
         * dal SaveDataManager. */
        else
        {
            // Spawn Del Giocatore
            playerVehicle = SpawnNewVehicle(
                SaveDataManager.GetNextRacePlayerVehicle(), getTrackManager().transform.position, getTrackManager().transform.rotation, null);

            // Without a vehicle, PrepareVehiclesToRace logs the error and the race does not start.
            if (playerVehicle != null)
                playerVehicle.gameObject.AddComponent<Player>();

            // Spawn di tutti i veicoli avversari sulla strategia
            // (Vengono usati solo se c'è un assegnazione nel SaveDataManager, sennò viene ignorato)
            foreach (string contestantName in SaveDataManager.GetRaceContestants().Split('_'))
                if(contestantName != "")
                {
                    // The loaded Contestant supplies both the vehicle prefab and the name shown on
                    // the scoreboard.
                    Contestant curContestant = Resources.Load<Contestant>("Contestants/" + contestantName);
                    Vehicle curInstVeh = SpawnNewVehicle(
                        "", getTrackManager().transform.position, getTrackManager().transform.rotation, curContestant.vehicle);

                    curInstVeh.contestant = curContestant;
                    contestantsVehicles.Add(curInstVeh);
                }
        }

        // Si uniscono i veicoli giocatore e contestanti in un unica lista (servirà per il sistema di ordinazione delle posizioni)
        foreach (Vehicle veh in contestantsVehicles)
            allVehicles.Add(veh);

        // The player is added last. The scoreboard and position display only rely on the count and
        // each vehicle's curPosition, so list order does not matter.
        allVehicles.Add(playerVehicle);
    }

    /* Istanzia un nuovo veicolo. */
    public Vehicle SpawnNewVehicle(string vehicleName, Vector3 position, Quaternion rotation, Vehicle vehiclePrefab = null)
    {
        Vehicle curVeh = null;
        GameObject vehPrefabGameObject = null;

        // Se c'è il nome di un veicolo da cui partire come stringa
        if(vehicleName != "")
        {
            vehPrefabGameObject = Resources.Load<GameObject>(vehicleName);
            if (vehPrefabGameObject == null)
                Debug.LogError($"Nessun veicolo trovato con il nome di {vehicleName}");
        }

        // Se c'è il prefab del veicolo da cui partire
        if (vehiclePrefab != null)
            vehPrefabGameObject = vehiclePrefab.gameObject;

        if (vehPrefabGameObject != null)
            curVeh = Instantiate(vehPrefabGameObject, position, rotation).GetComponent<Vehicle>();
        else
            Debug.LogError($"Prefab veicolo da instanziare non valido");

        // curVeh stays null when no prefab was found, and null is returned after the error is
        // logged.
        if (curVeh != null)
            curVeh.transform.parent = transform.parent; // (Per ora ce lo mettiamo fratello del RaceManager)

        return curVeh;
    }

    /* Se tutto è OK, assegna le posizioni sulla griglia di partenza a
     * tutti i veicoli in gara. */
    public bool PrepareVehiclesToRace()
    {
        // Returns false when the grid or the player vehicle is missing. Start then skips the
        // countdown and the race never begins.
        return PositionAllVehiclesToGrids() ? true : false;
    }

    /* Posiziona tutti i veicoli partecipanti sulla griglia di partenza rispecchiando
     * in ordine le posizioni assegnate per gli avversari dallo spawner dei veicoli. */
    bool PositionAllVehiclesToGrids()
    {
        // Se non ci sono posizioni di partenza nel circuito o il veicolo del giocatore è null...
        if (getTrackManager().GridPositions.Length <= 1 || playerVehicle == null)
        {
            Debug.LogError("RACE MANAGER ERROR!: NO GRIDS OR NULL PLAYERVEHICLE: " + playerVehicle);
            return false;
        }
        
        // Si posiziona il player sulla griglia che rispetta playerStartPosition
        playerVehicle.curPosition = playerStartPosition;
        playerVehicle.lastPos = playerVehicle.curPosition;

        // Converts the 1-based grid slot to a 0-based index and clamps it to the grid array, so
        // playerStartPosition = 4 places the player on GridPositions[3]. The field itself is
        // changed here, so this method should run only once per race.
        playerStartPosition--;
        playerStartPosition = Mathf.Clamp(playerStartPosition, 0, getTrackManager().GridPositions.Length - 1);

        playerVehicle.transform.position = getTrackManager().GridPositions[playerStartPosition].position;
        playerVehicle.transform.rotation = getTrackManager().GridPositions[playerStartPosition].rotation;
        playerVehicle.ChangeEngineState(Vehicle.EngineStates.On);
        
        // Si posizionano i contestanti vehicles sulla griglia, saltando la posizione del giocatore
        int gridpos_index = 0, diversify = -1;
        int final_grid_index = 0;

        foreach(Vehicle contVeh in contestantsVehicles)
        {
            // When a rival reaches the player's slot it is sent to the index equal to the rival
            // count instead. With 3 rivals and the player on index 1, the rivals go to indices 0,
            // 3 and 2, so the player's slot stays free.
            if (gridpos_index == playerStartPosition)
                diversify = contestantsVehicles.Count;

            // diversify is reset to -1 after each rival, so the redirect applies only to the one
            // rival that would have taken the player's slot.
            final_grid_index = diversify == -1 ? gridpos_index : diversify;

            // Running out of grid slots stops placing rivals but still returns true. Rivals not
            // yet placed keep their spawn pose at the track manager's transform.
            if (final_grid_index > getTrackManager().GridPositions.Length - 1)
            {
                Debug.LogError("Number of grids are < of number of cars, stop positioning contestants vehicles");
                return true;
            }

            contVeh.transform.position = getTrackManager().GridPositions[final_grid_index].position;
            contVeh.transform.rotation = getTrackManager().GridPositions[final_grid_index].rotation;

            contVeh.ChangeEngineState(Vehicle.EngineStates.On);

            // La posizione di un veicolo parte da 1
            contVeh.curPosition = final_grid_index + 1; 

            diversify = -1;
            gridpos_index++;
        }

        return true;
    }

    /* La sequenza che avviene prima del countdown */
    IEnumerator PrepareToRace()
    {
        // Snapshot di volume verso la modalità gioco (se no con la musica del menu e il ronzio rimane sullo sfondo con le
        // istruzioni del preparing to race
        FindObjectOfType<GameMenus>().snaps[1].TransitionTo(.01f);

        // Two seconds pass before the preparation audio and notifications begin.
        yield return new WaitForSeconds(2f);
        
        if (preparingForRaceAudio != null)
            preparingForRaceAudio.Play();

        foreach (string specNotf in prepareToRaceNotificationsQueue)
            gameManager.getNotificator().SpecificNotify(specNotf, true, true, null, false, true, true);

        yield return new WaitForSeconds(secondsPrepareToRace);

        if (preparingForRaceAudio != null)
            preparingForRaceAudio.Stop();

        // The countdown starts only after the full preparation time. Total time before StartRace
        // is 2 + secondsPrepareToRace + countdownSeconds, so 15 s with the defaults.
        StartCoroutine(StartCountdown());
    }

    /* Sequenza countdown d'inizio gara. */
    IEnumerator StartCountdown()
    {
        foreach (string specNotf in countdownNotificationsQueue)
            gameManager.getNotificator().SpecificNotify(specNotf, true, true, null, false, true, true);

        if(countdownAudio != null)
            countdownAudio.Play();

        yield return new WaitForSeconds(countdownSeconds);

        if (countdownAudio != null)
            countdownAudio.Stop();

        StartRace();
    }

    /* In questa funzione parte la gara. */
    void StartRace()
    {
        if (duringRaceAudio != null)
            duringRaceAudio.Play();

        InRaceUI.SetActive(true);
        // raceStarted becomes true only here, after the whole countdown sequence.
        raceStarted = true;
    }

    /* Ritorna il component TrackManager della track del giocatore il prima possibile. */
    public TrackManager getTrackManager()
    {
        if(trackManager != null)
        {
            return trackManager;
        }

        trackManager = FindObjectOfType<TrackManager>();
        
        if(trackManager != null)
        {
            return trackManager;
        }

        Debug.LogError("ERRORE! trackManager non trovato");
        return null;
    }

    /* Elementi UI in-race aggiornati in tempo reale. */
    void UpdateRaceUI()
    {
        // Se il pannello in-game non è attivo, non si aggiorna nulla.
        if (!InRaceUI.activeSelf)
            return;
        

        // Speed & Gear
        speedText.text = ((int)(gameManager.getPlayer().Vehicle.CurrentSpeed * 3.6f)).ToString();
        gearText.text = gameManager.getPlayer().Vehicle.CurrentGear.ToString();
        // At gear life 0 the needle sits at lancettaRange.y (130°), and at 1 it sits at
        // lancettaRange.x (-90°). This makes the needle sweep the opposite way from the fill bar.
        lancettaPivot.rotation = Quaternion.Euler(0, 0, Mathf.Lerp(lancettaRange.y, lancettaRange.x, gameManager.getPlayer().Vehicle.getCurrentGearLife()));
        gearBarImage.fillAmount = gameManager.getPlayer().Vehicle.getCurrentGearLife();

        // Times
        totalTimeText.text = SaveDataManager.Round(gameManager.getPlayer().Vehicle.curTotalTime, 3).ToString();
        bestTimeText.text = SaveDataManager.Round(gameManager.getPlayer().Vehicle.bestLapTime, 3).ToString();
        curTimeText.text = SaveDataManager.Round(gameManager.getPlayer().Vehicle.curLapTime, 3).ToString();

        // Total Lap
        curLapText.text = Mathf.Clamp(gameManager.getPlayer().Vehicle.lapDone + 1, 0, selectedRace.laps) + "/" + selectedRace.laps;

        // Cur Poisition
        curPositionText.text = gameManager.getPlayer().Vehicle.curPosition + "/" + allVehicles.Count;

        // The scoreboard is built lazily on the first UI update. An empty list means it has not
        // been built yet.
        if(RS_ElementsRef.Count == 0)
            InitializeRealtimeScoreboard();
    }

    /* Questa funzione qua istanzia gli elementi iniziali della realtime scoreboard, dopodichè la
     * sua coroutine si porta avanti off screen */
    void InitializeRealtimeScoreboard()
    {
        bool invertImage = false;
        // Rows alternate: every second row (indices 1, 3, ...) gets an inverted image.
        for (int i = 0; i < RS_MaxContestantsNumber; i++)
        {
            RealtimeScoreboardElement newRS_Element =
                Instantiate(RS_ElementPrefab).GetComponent<RealtimeScoreboardElement>();
            newRS_Element.transform.parent = RS_Parent.transform;
            RS_ElementsRef.Add(newRS_Element);

            // Row i is permanently bound to race position i + 1. Only the name shown in it
            // changes.
            newRS_Element.SetPosition(i + 1);
            if (invertImage)
            {
                newRS_Element.InvertImage();
                invertImage = false;
            }
            else
                invertImage = true;
        }

        StartCoroutine(UpdateRealtimeScoreboard());
    }

    /* La routine che aggiorna periodicamente la scoreboard. */
    IEnumerator UpdateRealtimeScoreboard()
    {
        // Every 0.01 s each row looks for the vehicle holding that position. If no vehicle has a
        // position, the row keeps its previous name.
        for (int i = 1; i <= RS_ElementsRef.Count; i++)
        {
            foreach (Vehicle veh in allVehicles)
            {
                if (veh.curPosition == i)
                    RS_ElementsRef[i - 1].SetContestant(veh.contestant == null ? "TU" : veh.contestant.name.ToUpper(), veh.IsControlledByPlayer);
            }
        }

        yield return new WaitForSeconds(0.01f);

        // The routine restarts itself rather than looping, so the refresh runs for as long as this
        // object lives.
        StartCoroutine(UpdateRealtimeScoreboard());
    }
    
    /* Invocato quando la gara è finita. */
    public void RaceFinished()
    {
        // Se la gara fatta è parte di un campionato, si salva il risultato dallo SaveDataManager
        if (selectedChampionship != null)
        {
            // Championship progress is saved before the rivals' own finish handling runs. In a
            // free race nothing is saved and rivals are not notified.
            SaveDataManager.SetLastChampionshipRace(selectedChampionship.type, selectedRace.name);
            
            foreach (Vehicle contVeh in contestantsVehicles)
                contVeh.RaceFinished();
        }

        StartCoroutine(RaceFinishedSequence());
    }

    IEnumerator RaceFinishedSequence()
    {
        FindObjectOfType<GameMenus>().snaps[3].TransitionTo(.01f);

        InRaceUI.SetActive(false);

        if (duringRaceAudio != null)
            duringRaceAudio.Stop();

        if (raceFinishedAudio != null)
            raceFinishedAudio.Play();

        // Slow motion at 0.3 speed. WaitForSeconds uses scaled time, so the 0.6 s wait lasts about
        // 2 s of real time before the speed is restored and the panel appears.
        Time.timeScale = 0.3f;
        yield return new WaitForSeconds(0.6f);

        Time.timeScale = 1;

        raceFinishedPanel.gameObject.SetActive(true);
    }
}

/*
 * Handles menu and in-game actions shared by several scenes. Escape or the gamepad start button
 * pauses and resumes, freezing Time.timeScale and switching audio mixer snapshots. Restart and
 * MainMenu swap the active scene while a scene named "Persistent" stays loaded. Accessibility
 * modes, audio and music are toggled, saved through SaveDataManager and confirmed with an on or
 * off click. The class also records which championship, vehicle selection or free race selection
 * the PreRaceSelectors scene should load, and its option labels are rebuilt from saved values
 * rather than from gameManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public class GameMenus : SceneObject
{
    [SerializeField]Championship[] championships;
    [SerializeField]VehicleSelection[] vehicleSelections;
    [SerializeField]FreeRaceSelection[] freeRaceSelections;
    [SerializeField] GameObject pauseObject;
    /// <summary>
    /// True between SetPause(true) and SetPause(false); Update reads it together with pauseObject's
    /// active state to decide whether the key pauses or resumes.
    /// </summary>
    bool inPause;

    [SerializeField] Text AudiogameModeText;
    [SerializeField] Text DeafModeText,
        DislexicSupportText,
        AudioText, MusicText;
    [SerializeField] AudioMixer audioMixer;


    /// <summary>
    /// Used by position: 0 is applied by MainMenu, 1 when unpausing and 2 when pausing, so the
    /// array needs at least three entries.
    /// </summary>
    [SerializeField] public AudioMixerSnapshot[] snaps;

    /// <summary>
    /// Created in Awake and used only for the on and off feedback clips.
    /// </summary>
    AudioSource onOffSource;
    [SerializeField] AudioClip onClip, offClip;

	[SerializeField] TmpIntro tempTutRef;

    protected override void Awake()
    {
        base.Awake();
        onOffSource = gameObject.AddComponent<AudioSource>();

        // spatialBlend 0 makes the source fully 2D, so the click sounds the same wherever the
        // listener is.
        onOffSource.spatialBlend = 0;

        onOffSource.playOnAwake = false;
        onOffSource.loop = false;
    }

    protected override void Start()
    {
        base.Start();

        // The option labels exist only in some scenes; without them RefreshTexts would touch
        // unassigned fields, so it is skipped.
        if (AudiogameModeText != null)
            RefreshTexts();
    }

    protected override void Update()
    {
        base.Update();

        if (!inPause && pauseObject != null && !pauseObject.activeSelf)
        {
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Joystick1Button7))
            {
                SetPause(true);
                // Returning here keeps the same key press from reaching the resume check below,
                // which would otherwise see the pause just opened and close it in the same frame.
                return;
            }
        }

        if(inPause && pauseObject.activeSelf)
        {
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Joystick1Button7))
            {
                Resume();
            }
        }
    }

    public void PlayOnOff(bool on)
    {
        onOffSource.clip = on ? onClip : offClip;
        onOffSource.Play();
    }

    public void SetPause(bool val)
    {
        // Once the player's race is finished, any call made while not paused returns early, for
        // unpausing as well as pausing; a pause that is already open can still be closed.
        if (gameManager.getPlayer().Vehicle.raceFinished && !inPause) //do not go in pause if raceFinished
            return;
            

        inPause = val;
        if (val)
        {
            pauseObject.SetActive(true);
            snaps[2].TransitionTo(0.01f);
            // timeScale 0 halts physics and scaled time until the else branch sets it back to 1.
            Time.timeScale = 0;
        }

        else
        {
            pauseObject.SetActive(false);
            snaps[1].TransitionTo(0.01f);
            Time.timeScale = 1;
        }
    }

    public void Resume()
    {
        SetPause(false);
    }

    public void Restart()
    {
        SetPause(false);

        // Finds the first loaded scene not named "Persistent", unloads it asynchronously and loads
        // it again additively; break limits this to a single scene.
        for (int counter = 0; counter < SceneManager.sceneCount; counter++)
        {
            string currScene = SceneManager.GetSceneAt(counter).name;
            if (currScene != "Persistent")
            {

                SceneManager.UnloadSceneAsync(currScene);
                SceneManager.LoadScene(currScene, LoadSceneMode.Additive);
                break;
            }
        }

    }

    public void MainMenu()
    {
        SetPause(false);
        // Runs after SetPause(false), which has already moved to snapshot 1, so snapshot 0 is the
        // one left in effect.
        snaps[0].TransitionTo(0.01f);

        // Same scene search as Restart, but the scene loaded in its place is "MainMenu".
        for (int counter = 0; counter < SceneManager.sceneCount; counter++)
        {
            string currScene = SceneManager.GetSceneAt(counter).name;
            if (currScene != "Persistent")
            {

                SceneManager.UnloadSceneAsync(currScene);
                SceneManager.LoadScene("MainMenu", LoadSceneMode.Additive);
                break;
            }
        }

    }


    public void ToggleAudiogameMode()
    {
        // Each toggle flips the gameManager flag, saves it, redraws the labels from the saved
        // value and plays the clip that matches the new state.
        gameManager.blindMode = !gameManager.blindMode;
        SaveDataManager.SetAudiogameMode(gameManager.blindMode);

        RefreshTexts();

        PlayOnOff(gameManager.blindMode);
    }

    public void ToggleDeafMode()
    {
        gameManager.deafMode = !gameManager.deafMode;
        SaveDataManager.SetDeafMode(gameManager.deafMode);

        RefreshTexts();

        PlayOnOff(gameManager.deafMode);
    }

    public void ToggleDislexicSupport()
    {
        gameManager.dislexicMode = !gameManager.dislexicMode;
        SaveDataManager.SetDislexicSupport(gameManager.dislexicMode);

        RefreshTexts();

        PlayOnOff(gameManager.dislexicMode);
    }

    public void SwitchDifficult(int difficult)
    {
        // The int is cast to GameManager.Difficult as it is, so the UI must pass values that match
        // the enum.
        gameManager.currentDifficult = (GameManager.Difficult)difficult;
        
        SaveDataManager.SetDifficult(gameManager.currentDifficult);
    }

    public void ToggleAudio()
    {
        SaveDataManager.SetAudio(!SaveDataManager.GetAudio());

        // Off sets the three exposed mixer parameters to -80 dB. On sets 0 and then clears them,
        // which hands those parameters back to the mixer snapshots.
        audioMixer.SetFloat("UIVolume", SaveDataManager.GetAudio() ? 0 : -80);
        audioMixer.SetFloat("EnvironmentVolume", SaveDataManager.GetAudio() ? 0 : -80);
        audioMixer.SetFloat("VehicleVolume", SaveDataManager.GetAudio() ? 0 : -80);
        if (SaveDataManager.GetAudio())
        {
            audioMixer.ClearFloat("UIVolume");
            audioMixer.ClearFloat("EnvironmentVolume");
            audioMixer.ClearFloat("VehicleVolume");
        }
        RefreshTexts();

        PlayOnOff(SaveDataManager.GetAudio());
    }

    public void ToggleMusic()
    {
        SaveDataManager.SetMusic(!SaveDataManager.GetMusic());

        // Same pattern as ToggleAudio, applied only to the music parameter.
        audioMixer.SetFloat("MusicVolume", SaveDataManager.GetMusic()? 0 : -80);
        if (SaveDataManager.GetMusic())
            audioMixer.ClearFloat("MusicVolume");

        RefreshTexts();


        PlayOnOff(SaveDataManager.GetMusic());
    }

    public void SwitchGraphic(int graphicIndex)
    {
        // Out-of-range indices are clamped: 7 becomes 5 and -1 becomes 0, so only quality levels 0
        // to 5 are requested and saved.
        graphicIndex = Mathf.Clamp(graphicIndex, 0, 5);

        QualitySettings.SetQualityLevel(graphicIndex, true);
        SaveDataManager.SetGraphicsQuality(graphicIndex);
    }

    void RefreshTexts()
    {
        // Every label is read back from SaveDataManager, so the toggles must save before calling
        // this.
        AudiogameModeText.text = "AUDIOGAME MODE: " + (SaveDataManager.GetAudiogameMode() ? "ON" : "OFF");
        DeafModeText.text = "NON UDENTI: " + (SaveDataManager.GetDeafMode() ? "ON" : "OFF");
        DislexicSupportText.text = "SUPPORTO DISLESSIA: " + (SaveDataManager.GetDislexicSupport() ? "ON" : "OFF");

        AudioText.text = "AUDIO: " + (SaveDataManager.GetAudio() ? "ON" : "OFF");
        MusicText.text = "MUSICA: " + (SaveDataManager.GetMusic() ? "ON" : "OFF");
    }

    public void NewGame()
    {
        SaveDataManager.NewGame();
    }

    public void ContinueChampionship(int championshipIndex)
    {
		SaveDataManager.SetSelectingVehicleForChampionship(true);
        // The championship index also selects the vehicle selection, so championships and
        // vehicleSelections must line up by position.
        SaveDataManager.SetChampionshipToLoadOnVehicleSeletion(championships[championshipIndex]);
        GoToVehicleSelection(championshipIndex);
    }

    public void GoToVehicleSelection(int vehicleSelectionIndex)
    {
        SaveDataManager.SetVehicleSelectionToLoad(vehicleSelections[vehicleSelectionIndex].name);
        SceneManager.LoadScene("PreRaceSelectors");
    }

    public void GoToFreeRace(int freeRaceSelectionIndex)
    {
        SaveDataManager.SetSelectingVehicleForChampionship(false);
        SaveDataManager.SetFreeRaceSelectionToLoad(freeRaceSelections[freeRaceSelectionIndex].name);
        // The same index selects both the free race selection and the vehicle selection, so the
        // two arrays must line up by position.
        SaveDataManager.SetVehicleSelectionToLoad(vehicleSelections[freeRaceSelectionIndex].name);
        SceneManager.LoadScene("PreRaceSelectors");
    }

	public void TEMP_ShowTutorial() { tempTutRef.CustomStart(); }
	public void TEMP_HideTutorial() { tempTutRef.CustomStop(); }

    /// <summary>
    /// Replaces the main menu with a fixed track scene, loaded additively.
    /// </summary>
    public void TEMP_PlayCar()
    {
        SceneManager.UnloadSceneAsync("MainMenu");
        SceneManager.LoadScene("MugelloCircuit", LoadSceneMode.Additive);
    }

    public void TEMP_PlayBike()
    {
        SceneManager.UnloadSceneAsync("MainMenu");
        SceneManager.LoadScene("DubaiAutodrome", LoadSceneMode.Additive);
    }
}

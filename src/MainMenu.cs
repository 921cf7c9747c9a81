/*
 * Drives the main menu. On start it copies the saved accessibility flags into gameManager, labels
 * their buttons, and disables the career button once the game is finished. Each toggle updates
 * gameManager, the save and its label, then plays feedback through the GameMenus instance. Opening
 * the championship selection disables every championship already completed and shows that
 * championship's finished panel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : SceneObject
{
    public Text audiogameBtnText, deafModeBtnText, dislexicModeBtnText;
    public GameMenus gameMenus;

    [Header("Champs aviability logic")]
    public AccessibleElement careerButton, carchampButton, bikechampButton;public GameObject carFinishedPanel, bikeFinishedPanel;


    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

		// A finished game makes the career button non-interactable.
		careerButton.ButtonToSelect.interactable = !SaveDataManager.GetGameFinished();

        // gameManager takes its flags from the save here, so the toggles below flip the saved
        // state rather than a default.
        gameManager.blindMode = SaveDataManager.GetAudiogameMode();
        gameManager.deafMode = SaveDataManager.GetDeafMode();
        gameManager.dislexicMode = SaveDataManager.GetDislexicSupport();

        audiogameBtnText.text = "AUDIOGAME MODE: " + (SaveDataManager.GetAudiogameMode() ? "ON" : "OFF");
        deafModeBtnText.text = "NON UDENTI: " + (SaveDataManager.GetDeafMode() ? "ON" : "OFF");
        dislexicModeBtnText.text = "SUPPORTO DISLESSIA: " + (SaveDataManager.GetDislexicSupport() ? "ON" : "OFF");
    }

    protected override void Update()
    {
        base.Update();

        // GetKey is used, not GetKeyDown, so the reset and the first-open marking repeat on every
        // frame that all three keys are held.
        if (Input.GetKey(KeyCode.LeftControl) && (Input.GetKey(KeyCode.LeftShift)) && (Input.GetKey(KeyCode.R)))
        {
            SaveDataManager.ResetAll();
            SaveDataManager.SetFirstOpen();
        }
    }




    public void EnterChampionshipsBigSelection()
    {
        // A completed championship disables its button, and each panel's visibility is read back
        // from that button so the two always stay opposite.
        bikechampButton.ButtonToSelect.interactable = !SaveDataManager.GetCompletedChampionships().Contains(Championship.ChampionshipType.BikeChampionship);
        bikeFinishedPanel.SetActive(!bikechampButton.ButtonToSelect.interactable);

        carchampButton.ButtonToSelect.interactable = !SaveDataManager.GetCompletedChampionships().Contains(Championship.ChampionshipType.CarChampionship);
        carFinishedPanel.SetActive(!carchampButton.ButtonToSelect.interactable);
    }


    public void Exit()
    {
        Application.Quit();
    }

    public void SwitchAudiogame()
    {
        // Same steps as GameMenus.ToggleAudiogameMode, but only this menu's label is updated and
        // the click comes from the assigned gameMenus.
        gameManager.blindMode = !gameManager.blindMode;
        SaveDataManager.SetAudiogameMode(gameManager.blindMode);

        audiogameBtnText.text = "AUDIOGAME MODE: " + (SaveDataManager.GetAudiogameMode() ? "ON" : "OFF");

        gameMenus.PlayOnOff(gameManager.blindMode);
    }

    public void SwitchDeaf()
    {
        gameManager.deafMode = !gameManager.deafMode;
        SaveDataManager.SetDeafMode(gameManager.deafMode);

        deafModeBtnText.text = "NON UDENTI: " + (SaveDataManager.GetDeafMode() ? "ON" : "OFF");

        gameMenus.PlayOnOff(gameManager.deafMode);
    }

    public void SwitchDislexic()
    {
        gameManager.dislexicMode = !gameManager.dislexicMode;
        SaveDataManager.SetDislexicSupport(gameManager.dislexicMode);

        dislexicModeBtnText.text = "SUPPORTO DISLESSIA: " + (SaveDataManager.GetDislexicSupport() ? "ON" : "OFF");

        gameMenus.PlayOnOff(gameManager.dislexicMode);
    }
}

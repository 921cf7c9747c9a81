/*
 * Plays the end-of-race sequence as a coroutine started in Start. It hides every result panel,
 * plays a finish sound and then a spoken finishing position, each followed by a short pause. It
 * then chooses panels and buttons by case: a free race, a championship race that is not the last,
 * a championship's last race, or a last race that also finishes the game. After a final pause it
 * shows the standard panel and fills the reward texts. PrintRaceRewards depends on the panel
 * states set earlier in the sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class RaceFinished : SceneObject
{
    [SerializeField]
    [Header("Std Panel")]
    private GameObject stdPanel;
    [SerializeField]
    private GameObject restartRaceButton;
    [SerializeField]
    private AudioSource gameFinishedAudio;
    [Header("Position Voice")]
    [SerializeField]
    private AudioSource positionsAudio;
    /// <summary>
    /// Indexed by finishing position minus one, so it needs one clip for every position a player
    /// can finish in.
    /// </summary>
    [SerializeField]
    private AudioClip[] positionsClips;
    [SerializeField]
    [Header("Race Rewards")]
    [Space(35)]
    private GameObject raceRewards;
    [SerializeField]
    private Text positionText;
    [SerializeField]
    private Text creditsText;
    [SerializeField]
    private Text totCreditsText;
    [SerializeField]
    [Header("Championship Rewards")]
    private GameObject champRewardsPanel;
    [SerializeField]
    private Text racePointsText;
    [SerializeField]
    private Text champPointsText;
    [SerializeField]
    private Text champPositionText;
    [SerializeField]
    [Header("Championship")]
    [Space(35)]
    private GameObject continueChampionshipButton;
    [SerializeField]
    [Header("Championship Finished")]
    private GameObject championshipFinishedPanel;
    [SerializeField]
    private Text finishedChampResultText;
    [SerializeField]
    private AudioSource championshipWinAudio;
    [SerializeField]
    private AudioSource championshipLoseAudio;
    [SerializeField]
    [Header("Game Finshed")]
    [Space(35)]
    private GameObject gameFinishedPanel;
    [SerializeField]
    private Text finishedGameResultText;
    [SerializeField]
    private AudioSource gameWinAudio;
    [SerializeField]
    private AudioSource gameLoseAudio;

    protected override void Start()
    {
        base.Start();

        StartCoroutine(StartCorot());
    }

    protected override void Update()
    {
        base.Update();
    }

    private IEnumerator StartCorot()
    {
        // Every result panel starts hidden so nothing is visible while the audio plays.
        stdPanel.SetActive(false);
        raceRewards.SetActive(false);
        champRewardsPanel.SetActive(false);
        championshipFinishedPanel.SetActive(false);
        gameFinishedPanel.SetActive(false);

        yield return new WaitForSeconds(1.0f);

        gameFinishedAudio.Play();
        // Waits for the clip's length plus 0.5 s, so a 2 s clip gives a 2.5 s pause before the
        // position is spoken.
        yield return new WaitForSeconds(gameFinishedAudio.clip.length + 0.5f);

        // curPosition starts at 1, so first place plays clip 0. A position of 0, or one beyond the
        // array, throws an index exception.
        positionsAudio.clip = positionsClips[gameManager.getRaceManager().playerVehicle.curPosition - 1];
        positionsAudio.Play();
        yield return new WaitForSeconds(positionsAudio.clip.length + 0.5f);

        // A null championship means a free race, handled in the final else branch.
        if (gameManager.getRaceManager().selectedChampionship != null)
        {
            restartRaceButton.SetActive(false);
            //Check if it's the last race of this championship
            if (gameManager.getRaceManager().selectedChampionship.races[gameManager.getRaceManager().selectedChampionship.races.Length - 1] == gameManager.getRaceManager().selectedRace)
            {
                continueChampionshipButton.SetActive(false);
                raceRewards.SetActive(false);
                // The completion is saved before CheckGameFinished is called.
                SaveDataManager.AddCompletedChampionship(gameManager.getRaceManager().selectedChampionship.type);

                //The game finished
                if(SaveDataManager.CheckGameFinished())
                {
                    gameFinishedPanel.SetActive(true);
                    // The stored result is whether the player is first in this championship; it is
                    // then read back to choose the won or lost text and sound.
                    SaveDataManager.SetChampsResults(SaveDataManager.GetPlayerChampionshipPosition(gameManager.getRaceManager().selectedChampionship) == 1);
                    if (SaveDataManager.GetCurChampsResults())
                    {
                        Debug.Log("GIOCO VINTO!!");
                        finishedGameResultText.text = "GIOCO VINTO";
                        gameWinAudio.Play();
                    }
                    else
                    {
                        Debug.Log("GIOCO PERSO!!");
                        finishedGameResultText.text = "GIOCO PERSO";
                        gameLoseAudio.Play();
                    }
                }
                //Championship finished
                else
                {
                    // An active finished panel also keeps raceRewards hidden in PrintRaceRewards.
                    championshipFinishedPanel.SetActive(true);

                    //Win
                    if (SaveDataManager.GetPlayerChampionshipPosition(gameManager.getRaceManager().selectedChampionship) == 1)
                    {
                        Debug.Log("CAMPIONATO VINTO!!");
                        finishedChampResultText.text = "CAMPIONATO VINTO";
                        championshipWinAudio.Play();
                        SaveDataManager.SetChampsResults(true);
                    }
                    //Lose
                    else
                    {
                        Debug.Log("CAMPIONATO PERSO!!");
                        finishedChampResultText.text = "CAMPIONATO PERSO";
                        championshipLoseAudio.Play();
                        SaveDataManager.SetChampsResults(false);
                    }
                }
            }
            else
            {
                // In the middle of a championship, its rewards and the continue button are shown
                // instead of restart.
                champRewardsPanel.SetActive(true);
                continueChampionshipButton.SetActive(true);
                championshipFinishedPanel.SetActive(false);
            }
        }
        else
        {
            // A free race offers only restart, with every championship panel and button off.
            restartRaceButton.SetActive(true);
            champRewardsPanel.SetActive(false);
            continueChampionshipButton.SetActive(false);
            championshipFinishedPanel.SetActive(false);
        }

        yield return new WaitForSeconds(1.0f);

        // The standard panel appears only after the audio and branching above have finished.
        stdPanel.SetActive(true);

        PrintRaceRewards();
    }
    public void ContinueChampionship()
    {
        // Passes the request on to the selected championship's own ContinueChampionship.
        gameManager.getRaceManager().selectedChampionship.ContinueChampionship();
    }

    private void PrintRaceRewards()
    {
        // Stays hidden after a championship's last race, where its finished panel is shown.
        raceRewards.SetActive(!championshipFinishedPanel.activeSelf && !gameFinishedPanel.activeSelf);

        // The finishing position and credits come from the player's vehicle in this race, while
        // the total comes from saved data.
        positionText.text = "POSIZIONE D'ARRIVO: " + gameManager.getPlayer().Vehicle.curPosition + "°";
        creditsText.text = "CREDITI: " + gameManager.getPlayer().Vehicle.credits + "CR";
        totCreditsText.text = "TOTALE CR: " + SaveDataManager.GetPlayerCredits() + "CR";

        // After a free race the championship texts are left unchanged and only the race texts are
        // filled.
        if (gameManager.getRaceManager().selectedChampionship == null) return;

        racePointsText.text = "PUNTI GUADAGNATI: " + gameManager.getPlayer().Vehicle.points + "";
        champPointsText.text = "PUNTI CAMPIONATO: " + SaveDataManager.GetPlayerChampionshipPoints(gameManager.getRaceManager().selectedChampionship.type) + "";
        champPositionText.text = "POSIZIONE CAMPIONATO: " + SaveDataManager.GetPlayerChampionshipPosition(gameManager.getRaceManager().selectedChampionship) + "°";
    }
}

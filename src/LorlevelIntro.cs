/*
 * Resets saved data on first open, then waits for the intro clip before loading sceneToLoad
 * additively. It replays a loading sound while waiting and later unloads IntroLorlevel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


public class LorlevelIntro : MonoBehaviour
{
    public float seconds;
    public string sceneToLoad;

    public AudioSource lorlevelPresentaAudio;
    public AudioSource caricamentoInCorsoAudio;
    public Camera myCam;

    private void Awake()
    {
        if(SaveDataManager.IsFirstOpen())
        {
            SaveDataManager.ResetAll();
        }
        StartCoroutine(CloseScene());
    }

    IEnumerator CloseScene()
    {
        yield return new WaitForSeconds(lorlevelPresentaAudio.clip.length);
        StartCoroutine(SayCaricamentoLoop());
        SceneManager.LoadScene(sceneToLoad, LoadSceneMode.Additive);

        // Subtracts the clip length already waited, so the unload happens about seconds after
        // Awake.
        yield return new WaitForSeconds(seconds - lorlevelPresentaAudio.clip.length);
        SceneManager.UnloadSceneAsync("IntroLorlevel");
        
    }

    IEnumerator SayCaricamentoLoop()
    {
        caricamentoInCorsoAudio.Play();
        yield return new WaitForSeconds(caricamentoInCorsoAudio.clip.length + 1);
        caricamentoInCorsoAudio.Stop();
        // Restarts itself, replaying the clip every length plus one second.
        StartCoroutine(SayCaricamentoLoop());   
    }

    private void Update()
    {
        // A second active AudioListener triggers an early teardown: the intro camera is removed
        // and the intro scene is unloaded.
        if(FindObjectsOfType<AudioListener>().Length > 1)
        {
            Destroy(myCam.gameObject);
            SceneManager.UnloadSceneAsync("IntroLorlevel");
        }
    }
}

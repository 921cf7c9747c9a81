/*
 * Thirty seconds after Start, loads the scene at build index nextScene in single mode, replacing
 * the loaded scenes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TransitionToAnotherScene : MonoBehaviour
{
    [SerializeField] private int nextScene;

    private void Start()
    {
        StartCoroutine(LaunchScene());
    }

    private IEnumerator LaunchScene()
    {
        yield return new WaitForSeconds(30f);
        SceneManager.LoadScene(nextScene);
    }
}

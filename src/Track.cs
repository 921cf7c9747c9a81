/*
 * Track data asset. LoadTrack replaces the loaded scenes with the scene that has this asset's
 * name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "New Track", menuName = "DataStructures/Track")]
public class Track : ScriptableObject
{
    public string description = "A beautiful track!!";

    public Sprite trackPreveiwImage;

    public string internalCodeToNotify;
    
    public void LoadTrack()
    {
        SceneManager.LoadScene(name);
    }
}

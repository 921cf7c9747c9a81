using UnityEngine;

/// <summary>
/// One entry of the voice table: an internal code with its Italian text and clip.
/// </summary>
[System.Serializable]
public class VoiceElement
{
    public string internalCode;
    public string text_ITA;
    public AudioClip clip_ITA;
}

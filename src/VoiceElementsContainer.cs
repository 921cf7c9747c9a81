using UnityEngine;

/// <summary>
/// The voice table, kept on the GameManager's object; the Notificator reads texts and clips from it.
/// </summary>
public class VoiceElementsContainer : MonoBehaviour
{
    [SerializeField] private VoiceElement[] voiceElements = new VoiceElement[0];

    /// <summary>
    /// Returns the element with exactly this code, e.g. "lap_2", or null when the table has none.
    /// </summary>
    public VoiceElement GetVoiceElementFromInternalCode(string internalCode)
    {
        foreach (var voiceElement in voiceElements)
        {
            if (voiceElement.internalCode == internalCode)
            {
                return voiceElement;
            }
        }
        return null;
    }
}

// Stand-in for the engine-sound store asset: it holds what the vehicle sets and makes no sound.
using UnityEngine;

public class RealisticEngineSound : MonoBehaviour
{
    public Camera mainCamera;
    public float engineCurrentRPM;
    public float maxRPMLimit = 7000;
    public bool gasPedalPressing;
    public float gasPedalValue;
}

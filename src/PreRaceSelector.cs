/*
 * Declares a MonoBehaviour whose Start and Update callbacks have empty bodies.
 */
using UnityEngine;



public class PreRaceSelector : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}

using System.Collections;
using UnityEngine;

public class TmpCredits : MonoBehaviour
{

    public AudioSource as1;
    public AudioSource as2;

    private void OnEnable()
    {
        // Starts again every time the object is enabled.
        StartCoroutine(Sequence());        
    }

    private void OnDisable()
    {
        // Disabling silences both sources, even mid-sequence.
        as1.Stop();
        as2.Stop();
    }

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    IEnumerator Sequence()
    {
        //as1 | titoli di creidto inizio gioco
        as1.Play();
        // as2 starts one second after as1's clip ends.
        yield return new WaitForSeconds(as1.clip.length + 1);
        //as2
        as2.Play();
        
    }




}

using System.Collections;
using UnityEngine;

public class TmpIntro : SceneObject
{
    public bool startOnStart = false;

    public GameObject introParent;

    public AudioSource as1;
    public AudioSource as2;
    public AudioSource as3;

    public GameObject txt1;
    public GameObject txt2;
    public GameObject txt3;

    public bool useSkipOption;
    public GameObject objToActivateWhenSkip;

    protected override void Start()
    {
        base.Start();

        if (startOnStart)
        {
            CustomStart();
        }
    }

    public void CustomStart()
    {
        // Does nothing if the intro is already showing, so the sequence never runs twice at once.
        if (introParent.activeSelf)
        {
            return;
        }

        StartCoroutine(Sequence());
    }

    /// <summary>
    /// Each step shows its text while its clip plays plus one second, then hides it. All three
    /// sources need a clip.
    /// </summary>
    IEnumerator Sequence()
    {
        //as1 | al sensore turn on la musica incomminca
        introParent.SetActive(true);
        as1.Play();
        txt1.SetActive(true);
        yield return new WaitForSeconds(as1.clip.length + 1);
        txt1.SetActive(false);
        //as2 | la gara sta per incominciare
        as2.Play();
        txt2.SetActive(true);
        yield return new WaitForSeconds(as2.clip.length + 1);
        txt2.SetActive(false);
        //as3 | mettetevi in pole position e mettete le cuffie
        as3.Play();
        txt3.SetActive(true);
        yield return new WaitForSeconds(as3.clip.length + 1);
        txt3.SetActive(false);

        CustomStop();
    }

    protected override void Update()
    {
        base.Update();

        if (useSkipOption)
        {
            // With skip enabled, any key ends the intro. CustomStop ignores this once the intro is
            // hidden.
            if (Input.anyKeyDown)
            {
                CustomStop();
            }
        }
    }

    public void CustomStop()
    {
        if (!introParent.activeSelf)
        {
            return;
        }

        Skip();
    }

    /// <summary>
    /// Used both when the sequence ends and on skip, so objToActivateWhenSkip is always activated.
    /// A skip also stops the running sequence, so the next CustomStart begins a fresh one.
    /// </summary>
    void Skip()
    {
        StopAllCoroutines();
        objToActivateWhenSkip.SetActive(true);
        introParent.SetActive(false);
    }
}

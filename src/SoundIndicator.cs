using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays or stops sounds when colliders or triggers touch this object, filtered by tags and
/// optionally routed through the notificator.
/// </summary>
public class SoundIndicator : SceneObject
{
    [Header("Main")]
    private bool useCustomCall;
    [SerializeField]
    bool playWithCollisionEnter;
    [SerializeField]
    bool playWithCollisionExit;
    [SerializeField]
    bool playWithCollisionStay;
    [SerializeField]
    bool playWithTriggerStay;
    [SerializeField]
    bool playWithTriggerExit;
    [SerializeField]
    AudioSource[] otherAudioSourcesToPlayWhenPlay;
    [SerializeField]
    AudioSource[] otherAudioSourcesToStopWhenPlay;
    [Header("Stop Logic")]
    [SerializeField]
    bool stopWithCollisionEnter;
    [SerializeField]
    bool stopWithCollisionExit;
    [SerializeField]
    bool stopWithCollisionStay;
    [SerializeField]
    bool stopWithTriggerEnter;
    [SerializeField]
    bool stopWithTriggerStay;
    [SerializeField]
    AudioSource[] otherAudioSourcesToPlayWhenStop;
    [SerializeField]
    AudioSource[] otherAudioSourcesToStopWhenStop;
    [Header("Play Logic")]
    [SerializeField]
    [Range(1, 10)]
    int playProbability = 1;
    [SerializeField]
    bool playWithTriggerEnter = true;
    [SerializeField]
    bool stopWithTriggerExit = true;
    [Header("Audiosource Proprieties")]
    [SerializeField]
    bool forceToStop;
    [SerializeField]
    bool setAsLoop;
    [SerializeField]
    [Range(0.0f, 1.0f)]
    float spatialBlend3D = 1.0f;
    [Header("Tag Logic")]
    [SerializeField]
    bool useAcceptedTag;
    [SerializeField]
    List<string> acceptedTags = new List<string>();
    [SerializeField] 
    bool useExcludedTag;
    [SerializeField]
    List<string> excludedTags = new List<string>();
    [Header("Sounds")]
    [SerializeField]
    AudioClip[] soundsClips;
    [Header("Notificator")]
    [SerializeField]
    bool useNotificator;
    [SerializeField]
    bool useTextsToGetClips;
    public string[] TextsToNotify;
    [SerializeField]
    bool addToQueue;
    [SerializeField]
    bool destroyQueueWhenForce;


    //privates
    private Collider myCollider;
    private AudioSource indicatorAudioSource;

    //Awake function for object init
    protected override void Awake()
    {
        base.Awake();

        //Get audio source
        indicatorAudioSource = GetComponent<AudioSource>();
        if (indicatorAudioSource == null)
        {
            indicatorAudioSource = gameObject.AddComponent<AudioSource>();
        }

        myCollider = GetComponent<Collider>();
        if (myCollider == null)
        {
            // Collider is abstract, so a box collider is added in its place, as a trigger for the
            // trigger messages below.
            myCollider = gameObject.AddComponent<BoxCollider>();
            myCollider.isTrigger = true;
        }

        //Init
        if (indicatorAudioSource.clip != null
            && soundsClips.Length == 0)
        {
            soundsClips = new AudioClip[1];
            soundsClips[0] = indicatorAudioSource.clip;
        }
    }

    //Use this for initialization
    protected override void Start()
    {
        base.Start();

        //You can change layer to add interaction with certain objects or layers
        gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

    }   //Start function ---END

    //Update function
    protected override void Update()
    {
        base.Update();
    }   //Update function ---END

    public void SetToUseCustomCall(bool useCustomCall)
    {
        this.useCustomCall = useCustomCall;
    }

    //Whenever this gameobject touches something
    void OnCollisionEnter(Collision collision)
    {
        // When both stop and play are set for the same event, stop takes priority.
        if (stopWithCollisionEnter)
        {
            PossibleInteraction(collision.collider.tag, false);
        }
        else if (playWithCollisionEnter)
        {
            PossibleInteraction(collision.collider.tag, true);
        }
    }   //On collision Enter function --- END

    //While this gameobject touches something
    void OnCollisionStay(Collision collision)
    {
        if (stopWithCollisionStay)
        {
            PossibleInteraction(collision.collider.tag, false);
        }
        else if (playWithCollisionStay)
        {
            PossibleInteraction(collision.collider.tag, true);
        }
    }   //On collision Stay function --- END

    //When this gameobject's collision exit something
    void OnCollisionExit(Collision collision)
    {
        if (stopWithCollisionExit)
        {
            PossibleInteraction(collision.collider.tag, false);
        }
        else if (playWithCollisionExit)
        {
            PossibleInteraction(collision.collider.tag, true);
        }
    }   //On collision Exit function --- END

    //Whenever this gameobject touches something
    void OnTriggerEnter(Collider other)
    {
        // Objects named TrackManager are ignored on enter and exit, but not on stay.
        if (other.name == "TrackManager")
        {
            return;
        }

        if (stopWithTriggerEnter)
        {
            PossibleInteraction(other.tag, false);
        }
        else if (playWithTriggerEnter)
        {
            PossibleInteraction(other.tag, true);
        }
    }   //On trigger Enter function --- END

    //While this gameobject is touching something
    void OnTriggerStay(Collider other)
    {
        if (stopWithTriggerStay)
        {
            PossibleInteraction(other.tag, false);
        }
        else if (playWithTriggerStay)
        {
            PossibleInteraction(other.tag, true);
        }
    }   //On trigger Stay function --- END

    //When this gameobject trigger exit something
    void OnTriggerExit(Collider other)
    {
        if (other.name == "TrackManager")
        {
            return;
        }

        if (stopWithTriggerExit)
        {
            PossibleInteraction(other.tag, false);
        }
        else if (playWithTriggerExit)
        {
            PossibleInteraction(other.tag, true);
        }
    }   //On trigger Exit function --- END

    //Do the interaction / Stop it
    private void PossibleInteraction(string tag, bool play)
    {
        // With a custom call set, physics events do nothing; PlaySound and StopSound are still
        // usable directly.
        if (useCustomCall) return;
        // Accepted tags are checked first, then excluded tags; a tag in both lists is rejected.
        if (useAcceptedTag && !acceptedTags.Contains(tag)) return;
        if (useExcludedTag && excludedTags.Contains(tag)) return;

        if (play)
        {
            PlaySound();
        }
        else
        {
            StopSound();
        }
    }

    //Sound General playing function
    public void PlaySound()
    {
        //Probability to play
        if (playProbability != 1)
        {
            // Random.Range with ints excludes the maximum, so 1 to playProbability gives a chance
            // of 1 in playProbability.
            if (Random.Range(1, playProbability + 1) != 1) return;
        }

        //Whenever there's no Notificator
        if (!useNotificator)
        {
            //Play sound
            PlaySourceArrayOfClips(indicatorAudioSource, soundsClips, forceToStop, setAsLoop);

        }
        //Whenever you want a Notificator
        else
        {
            PlaySoundWithNotificator();
        }

        //Play others
        foreach (AudioSource source in otherAudioSourcesToPlayWhenPlay)
        {
            source.Play();
        }

        //Stop others
        foreach (AudioSource source in otherAudioSourcesToStopWhenPlay)
        {
            source.Stop();
        }
    }   //Sound General playing function --- END

    //Sound General stopping function
    public void StopSound()
    {
        //Whenever there's no Notificator
        if (!useNotificator)
        {
            //Stop sound
            indicatorAudioSource.Stop();
        }
        else
        {
            gameManager.getNotificator().ForceToStopNotification();
        }

        //Play others
        foreach (AudioSource source in otherAudioSourcesToPlayWhenStop)
        {
            source.Play();
        }

        //Stop others
        foreach (AudioSource source in otherAudioSourcesToStopWhenStop)
        {
            source.Stop();
        }
    }   //Sound General stopping function --- END

    //Sound Playing without Notificator
    public void PlaySourceArrayOfClips(AudioSource sourceToPlay, AudioClip[] clips, bool forceToStop = true, bool setLoop = false)
    {
        if (sourceToPlay.isPlaying)
        {
            // With forceToStop off, a sound that is already playing is left alone and no new clip
            // is chosen.
            if (forceToStop)
            {
                sourceToPlay.Stop();
            }
            else return;
        }

        //Set clip
        AudioClip myClipToPlay = clips[Random.Range(0, clips.Length)];
        sourceToPlay.clip = myClipToPlay;
        sourceToPlay.loop = setLoop;

        sourceToPlay.spatialBlend = spatialBlend3D;

        //Play sound
        sourceToPlay.Play();
    }   //Sound Playing without Notificator --- END

    //Sound Playing with Notificator
    public void PlaySoundWithNotificator()
    {
        gameManager.getNotificator().RandomNotify(TextsToNotify, false, useTextsToGetClips, soundsClips, forceToStop, addToQueue, destroyQueueWhenForce);
    }   //Sound Playing with Notificator --- END

}//Sound Indicator class --- END

/*
 * Shows timed notifications as on-screen text, spoken clips, or both, depending on accessibility
 * modes read from the game manager every frame. Callers go through SpecificNotify or RandomNotify,
 * which resolve text and audio by internal code from the voice elements container and then either
 * show the entry at once or append it to a first-in first-out queue. Each Update counts down the
 * showing entry's remaining time and, when it runs out, hides the panel, stops the voice and takes
 * the next queued entry. Forcing interrupts the current entry and can clear the queue, with a
 * short real-time cooldown between forces.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/*Questo script non viene utilizzato in ogni NotificationsZone ma ce n'è uno solo globale nella MainScene,
  le NotificationZone fanno parte delle interact zone all'interno del multimodal manager*/
public class Notificator : SceneObject
{
    //UI
    [Header("UI")]
    [Space(25)]
    [SerializeField] private Canvas uiCanvas;
    /// <summary>
    /// Like useDislexicSupport and useVoice, this is recomputed every frame in
    /// UpdateNotificatorState, so the serialized value only holds until the first Update.
    /// </summary>
    [SerializeField] private bool useNotificatorPanel = false;
    /// <summary>
    /// Public override that turns the text panel on regardless of the accessibility modes.
    /// </summary>
    public bool forceToUseNotificatorPanel = false;
    [SerializeField] private bool useDislexicSupport = false;

    [Header("Notificators Panels")]
    [SerializeField] private RectTransform notificatorsParent;

    [Header("Big Notification")]
    [SerializeField] private RectTransform bigNotificationParent;
    [SerializeField] private Text bigNotificationText;

    [Header("Small Notification")]
    [SerializeField] private RectTransform smallNotificationParent;
    [SerializeField] private Text smallNotificationText;

    [Header("SFXs")]
    [Space(25)]
    [SerializeField] private Transform SFXsParent;

    [SerializeField] private bool useVoice;

    [Header("Voice")]
    [SerializeField] private AudioSource voiceAudioSource;

    [Header("UI Sounds")]
    [SerializeField] private AudioSource uiConfirmAudioSource;
    [SerializeField] private AudioSource uiSwitchAudioSource, uiCancelAudioSource, uiBackAudioSource;

    /// <summary>
    /// One notification entry; timeLength is its full duration and curTime the remaining countdown,
    /// decremented each frame while it is the current one.
    /// </summary>
    [System.Serializable] public class Notification
    {
        public string text;
        public AudioClip clipToSpeak;
        public bool bigNotification;
        public float timeLength;
        public float curTime;

        public Notification(string text, AudioClip clipToSpeak, bool bigNotification, float timeLength, float curTime)
        {
            this.text = text;
            this.clipToSpeak = clipToSpeak;
            this.bigNotification = bigNotification;
            this.timeLength = timeLength;
            this.curTime = curTime;
        }

        /// <summary>
        /// Copies every field from another entry, so currentNotification stays a single instance
        /// and never shares a queued entry; null only clears text, which marks this entry as idle.
        /// </summary>
        public void UpdateToOtherNotification(Notification otherNotification)
        {
            if(otherNotification == null)
            {
                text = "";
                return;
            }
            //else
            text = otherNotification.text;
            clipToSpeak = otherNotification.clipToSpeak;
            bigNotification = otherNotification.bigNotification;
            timeLength = otherNotification.timeLength;
            curTime = otherNotification.curTime;
        }
    }

    /// <summary>
    /// The showing entry, reused in place; empty text means nothing is showing (see
    /// isCurNotificationVerified).
    /// </summary>
    Notification currentNotification = new Notification("", null, false, 0, 0);
    List<Notification> stoppedNotificationsQueue = new List<Notification>();
    /// <summary>
    /// Entries are appended at the end and always taken from index 0.
    /// </summary>
    List<Notification> notificationsQueue = new List<Notification>();

    [SerializeField] private float delayBtw2forcedNotifications = 0.2f;
    /// <summary>
    /// Cleared after each force in SpecificNotify and set again by DelayBtw2ForcedNotifications.
    /// </summary>
    bool canForce = true;
    bool canAddToQueue = true;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        // Starts hidden so nothing shows until the first entry is consumed.
        HideNotificationPanel();
        
    }
    protected override void Update()
    {
        base.Update();

        // Modes are refreshed before the queue step so an entry consumed this frame uses the
        // current settings.
        UpdateNotificatorState();

        UpdateNotificationsQueue();
    }

    void UpdateNotificatorState()
    {
        useDislexicSupport = gameManager.dislexicMode;
        // Text is shown only when the game manager has a race manager and deaf or dyslexic mode is
        // on, unless forceToUseNotificatorPanel is set; voice is used in blind or dyslexic mode.
        useNotificatorPanel = (gameManager.getRaceManager() != null && (gameManager.deafMode || useDislexicSupport)) || forceToUseNotificatorPanel;

        useVoice = gameManager.blindMode || useDislexicSupport;
    }

    #region Queue
    void AddNotificationToQueue(ref Notification notificationToAdd) {

        notificationsQueue.Add(notificationToAdd);
    }

    void UpdateNotificationsQueue()
    {
        // Counts the current entry down by frame time; once curTime reaches zero or below, or when
        // nothing is showing, the next queued entry takes over. Example: a 1.1 s entry at 60 fps
        // lasts about 66 frames.
        if (isCurNotificationVerified())
        {
            if (currentNotification.curTime > 0)
            {
                currentNotification.curTime -= Time.deltaTime;
            }
            else
            {
                SwitchNextNotification();
            }
        }
        else
        {
            // With nothing showing and an empty queue this runs every frame, keeping the panel
            // hidden and the voice stopped.
            SwitchNextNotification();
        }
    }

    void SwitchNextNotification()
    {
        // Output stops first, so an entry that ended is hidden even when the queue is empty and
        // nothing replaces it.
        StopNotificationConsumption();

        //rimuovo
        currentNotification.UpdateToOtherNotification(null);

        if (notificationsQueue.Count == 0)
        {
            return;
        }

        //aggiungo quella all'inizio a quella in cons
        currentNotification.UpdateToOtherNotification(notificationsQueue[0]);

        //rimuovo definitivamente quella in consumo dall'elenco in coda
        RemoveFirstNotificationFromQueue();

        //inizio consumo 
        ConsumeNotification(ref currentNotification);
    }

    void RemoveFirstNotificationFromQueue()
    {
        if(notificationsQueue.Count == 0)
        {
            return;
        }

        notificationsQueue.RemoveAt(0);
    }

    /// <summary>
    /// Replaces the current entry at once; while one is showing, the queue's head entry is dropped
    /// too, and destroyQueue empties the rest.
    /// </summary>
    void ForceToNotify(ref Notification notificationToForce, bool destroyQueue = false)
    {
        StopNotificationConsumption();

        if (isCurNotificationVerified())
        {
            RemoveFirstNotificationFromQueue();
        }
        
        //distruggo queue
        if (destroyQueue && notificationsQueue.Count != 0)
        {
            notificationsQueue.Clear();
        }

        //notifico
        currentNotification.UpdateToOtherNotification(notificationToForce);
        ConsumeNotification(ref currentNotification);
    }
    #endregion

    #region Consume
    void ConsumeNotification(ref Notification notificationToConsume)
    {
        // Panel and voice are independent: depending on the modes an entry may be shown, spoken,
        // both or neither, and it still holds its full time.
        if (useNotificatorPanel)
        {
            DisplayTextNotification(notificationToConsume.text, notificationToConsume.bigNotification);
        }
        if (useVoice && notificationToConsume.clipToSpeak != null)
        {
            SpeakSomething(notificationToConsume.clipToSpeak);
        }
    }

    void StopNotificationConsumption()
    {
        HideNotificationPanel();

        StopVoice();
    }

    bool isCurNotificationVerified()
    {
        return currentNotification.text != "";
    }

    #endregion

    #region Notifying
    /// <summary>
    /// Resolves text, and the clip if asked, by internal code, then builds an entry lasting the
    /// clip length or the estimated reading time. If nothing is showing it is forced at once;
    /// otherwise it is forced only when forceToNotify is set and the cooldown has passed, queued
    /// when addToQueue is set without forceToNotify, and dropped in the other cases.
    /// </summary>
    public void SpecificNotify(string internalCode, bool bigNotification, bool getClipFromVoiceContenitor, AudioClip specificClipToSpeak = null, bool forceToNotify = false, bool addToQueue = false, bool destroyQueueWhenForce = true)
    {
        if (internalCode == "")
        {
            Debug.LogError("SpecificNotify() Error: internalCode vuoto!!");
            return;
        }

        // Codes without a one-character suffix after an underscore get a random variant suffix _1
        // to _3, as Random.Range's int upper bound is exclusive. Example: "lap" becomes "lap_2",
        // while "lap_3" is kept as is.
        if(internalCode[internalCode.Length-2] != '_')
        {
            string random_id = Random.Range(1, 4).ToString();
            internalCode = internalCode + "_" + random_id;
        }

        string text = "";
        AudioClip clipToSpeak = null;

        //Setto text
        VoiceElement voiceElement = gameManager.VoiceElementsContainer.GetVoiceElementFromInternalCode(internalCode);
        if (voiceElement != null)
        {
            // Only the Italian text and clip fields of the voice element are read.
            text = voiceElement.text_ITA;
        }
        else
        {
            Debug.LogError("SpecificNotify() Error: voiceElement dal codice " + internalCode + " null, impossibile settare il testo");
        }

        if (text == "")
        {
            Debug.LogError("SpecificNotify() Error: TESTO PER IL CODICE " + internalCode + " VUOTO");
        }


        //Setto la clip sonora
        if (getClipFromVoiceContenitor)
        {
            //prendo info da contenitore
            if (voiceElement != null)
            {
                clipToSpeak = voiceElement.clip_ITA;
            }
            else
            {
                Debug.LogError("SpecificNotify() Error: voiceElement dal codice " + internalCode + " null, impossibile settare la clip sonora");
            }

            if (clipToSpeak == null)
            {
                Debug.LogError("SpecificNotify() Error: CLIP PER IL CODICE " + internalCode + " NON TROVATA!");
            }
        }
        else if (specificClipToSpeak != null)
        {
            //metto la clip specifica
            clipToSpeak = specificClipToSpeak;
        }
        else
        {
            //attenzione non vengono impostate -> no notifica vocale
            Debug.LogError("SpecificNotify() Error: CLIP SPECIFICA NON TROVATA");
        }

        if (text == "")
        {
            Debug.LogError("SpecificNotify() Error: TESTO PER IL CODICE " + internalCode + " VUOTO");
        }

        // Example: a 2.5 s clip gives timeLength and curTime of 2.5; with no clip, the duration
        // comes from getTextDuration.
        float textLength = (clipToSpeak == null) ? getTextDuration(text) : clipToSpeak.length;

        Notification notificationToConsume = new Notification(text, clipToSpeak, bigNotification, textLength, textLength);

        //notifico
        if (isCurNotificationVerified())
        {
            if (forceToNotify && canForce)
            {
                canForce = false;
                ForceToNotify(ref notificationToConsume, destroyQueueWhenForce);
                StartCoroutine(DelayBtw2ForcedNotifications());
            }
            else if(!forceToNotify & addToQueue)
            {
                canAddToQueue = false;
                AddNotificationToQueue(ref notificationToConsume);
            }
        }
        else
        {
            // The idle path forces with destroyQueue left false, so queued entries survive, and it
            // starts the cooldown as well.
            canForce = false;
            ForceToNotify(ref notificationToConsume);
            StartCoroutine(DelayBtw2ForcedNotifications());
        }
    }

    

    /// <summary>
    /// Picks one code at random and appends a _1 to _3 suffix, takes its clip from the container or
    /// a random one from specificClipsToSpeak, then hands both to SpecificNotify as a specific
    /// clip. The suffix puts '_' second to last, so SpecificNotify adds no second one; example:
    /// "start" becomes "start_1".
    /// </summary>
    public void RandomNotify(string[] internalCodes, bool bigNotification, bool getClipFromVoiceContenitor, AudioClip[] specificClipsToSpeak = null, bool forceToNotify = false, bool addToQueue = false, bool destroyQueueWhenForce = true)
    {
        if (internalCodes.Length == 0)
        {
            Debug.LogError("RandomNotify() Error: array di internalCodes vuoto!!");
            return;
        }

        string random_internalCode = internalCodes[Random.Range(0, internalCodes.Length)] + "_" + Random.Range(1, 4).ToString();
        AudioClip clipToSpeak = null;

        if (random_internalCode == "")
        {
            Debug.LogError("RandomNotify() Error: INTERNAL CODE " + random_internalCode + " VUOTO");
        }

        if (getClipFromVoiceContenitor)
        {
            //prendo info da contenitore
            VoiceElement voiceElement = gameManager.VoiceElementsContainer.GetVoiceElementFromInternalCode(random_internalCode);
            if (voiceElement != null)
            {
                clipToSpeak = voiceElement.clip_ITA;
            }
            else
            {
                Debug.LogError("RandomNotify() Error: voiceElement dal codice " + random_internalCode + " null, impossibile settare la clip");
            }

            if (clipToSpeak == null)
            {
                Debug.LogError("RandomNotify() Error: CLIP AUDIO PER IL CODICE " + random_internalCode + " NON TROVATA");
            }
        }
        else
        {
            //metto la clip specifica
            clipToSpeak = specificClipsToSpeak[Random.Range(0, specificClipsToSpeak.Length)];
        }

        if (clipToSpeak == null)
        {
            Debug.LogError("RandomNotify() Error: ARRAY DI CLIPS SPECIFICHE VUOTO O CONTENENTE CLIP NULLA");
        }

        SpecificNotify(random_internalCode, bigNotification, false, clipToSpeak, forceToNotify, addToQueue, destroyQueueWhenForce);
    }

    /// <summary>
    /// Allows forcing again after delayBtw2forcedNotifications seconds (0.2 by default) of real
    /// time, so the guard lifts while the game is paused too.
    /// </summary>
    IEnumerator DelayBtw2ForcedNotifications()
    {
        yield return new WaitForSecondsRealtime(delayBtw2forcedNotifications);
        canForce = true;
    }
    #endregion

    /// <summary>
    /// Stops output only; the current entry keeps its text and countdown, so the queue moves on
    /// when its time runs out.
    /// </summary>
    public void ForceToStopNotification()
    {
        StopNotificationConsumption();
    }

    /// <summary>
    /// Shows the container and exactly one of the big or small panels; only the visible panel's
    /// text is updated.
    /// </summary>
    void DisplayTextNotification(string text, bool bigNotification)
    {
        notificatorsParent.gameObject.SetActive(true);
        bigNotificationParent.gameObject.SetActive(bigNotification);
        smallNotificationParent.gameObject.SetActive(!bigNotification);

        if (bigNotification)
        {
            bigNotificationText.text = text;
        }
        else
        {
            smallNotificationText.text = text;
        }
    }
    void HideNotificationPanel()
    {
        notificatorsParent.gameObject.SetActive(false);
    }

    void SpeakSomething(AudioClip clipToSpeak)
    {
        voiceAudioSource.clip = clipToSpeak;
        voiceAudioSource.Play();
    }
    void StopVoice()
    {
        voiceAudioSource.Stop();
    }

    /// <summary>
    /// Estimates display time: each character of the trimmed text costs wordTime and each leading
    /// or trailing whitespace character costs spaceTime. Example: "  ciao " trims to 4 characters
    /// with 3 removed, giving 4 × 0.125 + 3 × 0.2 = 1.1 s.
    /// </summary>
    public float getTextDuration(string text, float wordTime = 0.125f, float spaceTime = 0.2f)
    {
        string trimmedStr = text.Trim();
        float spaceCount = text.Length - trimmedStr.Length;

        int wordCount = trimmedStr.Length;
        float totTime = wordCount * wordTime + spaceCount * spaceTime;

        return totTime;
    }
}

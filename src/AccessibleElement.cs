/*
 * A selectable, button-driven entry of an accessible menu that speaks when selected or clicked.
 * Awake finds the owning AccessibleMenu in this object or its ancestors, and Start hooks the
 * Button's click event. Selecting reports to the menu, sets the flag and speaks the selection
 * codes. Clicking toggles the configured objects, speaks, and then may return to the parent menu
 * or switch menus. Speech goes through the game manager's notificator, unless an override clip is
 * set; then a 2D AudioSource, added on first use, plays that clip.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AccessibleElement : SceneObject, ISelectHandler
{
    [Header("Selection Logic")]
    [SerializeField]
    private string[] voiceWhenSelected;

    [Header("Click Logic")]
    [SerializeField]
    private float delayBeforeClick;
    [SerializeField]
    private bool returnToFatherMenuWhenClicked;
    [SerializeField]
    private AccessibleMenu menuToSwitchWhenClicked;
    [SerializeField]
    private string playerPrefsBoolToSpeakOnOff;
    [SerializeField]
    private string[] voiceWhenClicked;
    [SerializeField]
    private GameObject[] objectsToActivateWhenClick;
    [SerializeField]
    private GameObject[] objectsToDeactivateWhenClick;

    [Header("Overrides Logic")]
    [SerializeField]
    private AudioClip clipToOverrideWhenSelected;
    [SerializeField]
    private AudioClip clipToOverrideWhenClicked;
    [SerializeField]
    private UnityEngine.Audio.AudioMixerGroup audioMixerGroup;

    [Header("Notificator Settings")]
    [SerializeField]
    private bool destroyQueueWhenForce = true;

    public bool selected;
    public int myIndex;

    private AccessibleMenu myAccessibleMenu = null;
    private Button buttonToSelect = null;
    private AudioSource audioSource = null;

    public Button ButtonToSelect
    {
        get
        {
            // While no Button is found, each access repeats the lookup, logs an error and returns
            // null.
            if (buttonToSelect == null)
            {
                buttonToSelect = GetComponent<Button>();
            }
            if(buttonToSelect == null)
            {
                Debug.LogError("AccessibleElement Error: no Button found");
            }
            return buttonToSelect;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // OnSelect and ButtonOnClick both call this menu without null checks, so it must be found
        // here.
        myAccessibleMenu = GetComponentInParent<AccessibleMenu>();
        if (myAccessibleMenu == null)
        {
            Debug.LogError("AccessibleElement Error: no AccessibleMenu found");
        }
    }

    protected override void Start()
    {
        base.Start();
        ButtonToSelect.onClick.AddListener(ButtonOnClick);
    }

    protected override void Update()
    {
        base.Update();
    }

    public void OnSelect(BaseEventData eventData)
    {
        // Informs the menu before speaking. The menu deselects its previous element, which may be
        // this one, so the flag is set after.
        myAccessibleMenu.NewElementSelected(this);
        selected = true;
        SpeakSomething(voiceWhenSelected, clipToOverrideWhenSelected);
    }

    public void Deselect()
    {
        selected = false;
    }

    private void ButtonOnClick()
    {
        foreach (GameObject g in objectsToActivateWhenClick)
        {
            g.SetActive(true);
        }
        foreach (GameObject g in objectsToDeactivateWhenClick)
        {
            g.SetActive(false);
        }

        // Click codes take precedence, and an array whose first entry is empty counts as having
        // none. The PlayerPrefs key is the fallback: a stored 1 speaks "actived", while any other
        // value speaks "disactived", including the 0 returned for a missing key.
        if (voiceWhenClicked.Length != 0 && voiceWhenClicked[0] != "")
        {
            SpeakSomething(voiceWhenClicked, clipToOverrideWhenClicked);
        }
        else if (playerPrefsBoolToSpeakOnOff != "")
        {
            string codeToSpeak = PlayerPrefs.GetInt(playerPrefsBoolToSpeakOnOff) == 1 ? "actived" : "disactived";
            SpeakSomething(new string[] { codeToSpeak });
        }

        // Only one navigation happens: if both options are set, returning to the parent menu wins
        // and the switch is skipped.
        if (returnToFatherMenuWhenClicked)
        {
            myAccessibleMenu.ReturnToFatherAccessibleMenu();
            return;
        }
        
        if (menuToSwitchWhenClicked != null)
        {
            myAccessibleMenu.SwitchAccessibleMenu(menuToSwitchWhenClicked);
            return;
        }
    }

    /// <summary>
    /// A non-null override clip replaces the codes entirely. Otherwise the first code is sent with
    /// the fifth and sixth SpecificNotify arguments as true and false, and every later code with
    /// false and true. For example, with {"a","b","c"}, "a" uses true,false while "b" and "c" use
    /// false,true.
    /// </summary>
    private void SpeakSomething(string[] internalCodesToSpeak, AudioClip clipToOverride = null)
    {
        if (clipToOverride == null)
        {
            if (internalCodesToSpeak.Length == 0)
            {
                // An empty code array only logs a warning; nothing is spoken.
                Debug.LogWarning("AccessibleElement Warning: pulsante " + name + " senza internal code da pronunciare!");
            }
            else if (internalCodesToSpeak.Length == 1)
            {
                gameManager.getNotificator().SpecificNotify(internalCodesToSpeak[0], false, true, null, true, false, destroyQueueWhenForce);
            }
            else
            {
                gameManager.getNotificator().SpecificNotify(internalCodesToSpeak[0], false, true, null, true, false, destroyQueueWhenForce);
                for (int i = 1; i < internalCodesToSpeak.Length; i++)
                {
                    gameManager.getNotificator().SpecificNotify(internalCodesToSpeak[i], false, true, null, false, true, destroyQueueWhenForce);
                }
            }
        }
        else
        {
            // The AudioSource is created once and then reused. Its mixer group is applied only at
            // creation.
            if (audioSource != null)
            {
                audioSource.clip = clipToOverride;
                audioSource.Play();
            }
            else
            {
                audioSource = gameObject.AddComponent<AudioSource>();
                audioSource.clip = clipToOverride;
                audioSource.playOnAwake = false;
                audioSource.spatialBlend = 0.0f;
                if (audioMixerGroup != null)
                {
                    audioSource.outputAudioMixerGroup = audioMixerGroup;
                }
                audioSource.Play();
            }
        }
    }

    /// <summary>
    /// Rebuilds the array one slot longer, copying the old codes in order and placing the new code
    /// last. For example, {"x","y"} plus "z" gives {"x","y","z"}, which the next selection speaks.
    /// </summary>
    public void AddVoiceWhenSelected(string code)
    {
        string[] internalCodesToSpeak = voiceWhenSelected;
        voiceWhenSelected = new string[voiceWhenSelected.Length + 1];
        for(int i = 0; i < voiceWhenSelected.Length; i++)
        {
            if(i == voiceWhenSelected.Length - 1)
            {
                voiceWhenSelected[i] = code;
            }
            else
            {
                voiceWhenSelected[i] = internalCodesToSpeak[i];
            }
        }
    }
}

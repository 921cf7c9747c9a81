/*
 * Shows one race at a time from a FreeRaceSelection asset. The asset comes from the inspector or,
 * if none is set, is loaded from Resources by the name stored in SaveDataManager. An index into
 * its freeRaces array drives the preview image and a notification. ShowNewFreeRace jumps to an
 * index, SwitchFreeRace steps left or right and wraps at both ends, and Done loads the race shown
 * last, which relies on PrintPreview having run in Start first.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeRaceSelector : SceneObject
{
    [Header("Main")]
    [SerializeField]private FreeRaceSelection freeRaceSelection;
    [SerializeField] private Image trackImagePreview;

    string selectedFreeRaceName;
    /// <summary>
    /// Index into freeRaceSelection.freeRaces; every change is followed by PrintPreview so
    /// curShowedRace stays in step with it.
    /// </summary>
    int curFreeRaceIndex;
    Race curShowedRace;


    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        Initialization();
    }

    protected override void Update()
    {
        base.Update();
    }



    void Initialization()
    {
        if (freeRaceSelection == null)
            freeRaceSelection = Resources.Load<FreeRaceSelection>("FreeRaceSelections/" + SaveDataManager.GetFreeRaceSelectionToLoad());

        curFreeRaceIndex = 0;
        PrintPreview();
    }

    void PrintPreview()
    {
        // Sets curShowedRace, the race that Done loads, as well as the image and the notification
        // below.
        curShowedRace = freeRaceSelection.freeRaces[curFreeRaceIndex];
        trackImagePreview.sprite = curShowedRace.track.trackPreveiwImage;
        gameManager.getNotificator().SpecificNotify(curShowedRace.track.internalCodeToNotify, false, true, null, true, false, true);
    }


    /// <summary>
    /// No bounds check here: the caller must pass an index that exists in freeRaces.
    /// </summary>
    public void ShowNewFreeRace(int freeRaceIndex)
    {
        curFreeRaceIndex = freeRaceIndex;
        PrintPreview();
    }

    /// <summary>
    /// Wraps at both ends: with 4 races, left from 0 goes to 3 and right from 3 goes to 0.
    /// </summary>
    public void SwitchFreeRace(bool left)
    {
        if (left)
        {
            if (curFreeRaceIndex > 0)
            {
                curFreeRaceIndex--;
            }
            else
            {
                curFreeRaceIndex = freeRaceSelection.freeRaces.Length - 1;
            }
        }
        else
        {
            if (curFreeRaceIndex < freeRaceSelection.freeRaces.Length - 1)
            {
                curFreeRaceIndex++;
            }
            else
            {
                curFreeRaceIndex = 0;
            }
        }

        PrintPreview();
    }

    public void Done()
    {
        curShowedRace.LoadRace(true);
    }

    public void Back()
    {
        
    }
}

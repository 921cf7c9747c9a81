/*
 * Drives keyboard and gamepad navigation through a menu built from AccessibleElement children,
 * keeping one of them selected in the EventSystem. Awake numbers the elements in child order and
 * turns off raycasts on graphics that are not elements. Start selects the first usable element and
 * begins a once-a-second re-selection loop. While the menu is shown, Update handles the back keys,
 * Tab and shoulder-button cycling, re-selects the current button when its colour differs from its
 * selected colour, and in blind mode replaces the input module's axes with its own arrow and WASD
 * stepping. Menus chain through SwitchAccessibleMenu, which hides this menu, shows the target and
 * records this menu as the target's father for the back keys.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class AccessibleMenu : SceneObject
{
    #region SerializeField
    
    /// <summary>
    /// Optional; when left empty, FirstElementToSelect picks the first usable child element
    /// instead.
    /// </summary>
    [Header("Main")]
    [SerializeField] private AccessibleElement firstElementToSelect;
    
    [Header("OnShow Logic")]
    [SerializeField] private GameObject[] objectsToActivateWhenShow;
    [SerializeField] private GameObject[] objectsToDeactivateWhenShow;
    
    [Header("OnHide Logic")]
    [SerializeField] private GameObject[] objectsToActivateWhenHide;
    [SerializeField] private GameObject[] objectsToDeactivateWhenHide;
    
    /// <summary>
    /// Show copies this flag onto the notificator, so the menu shown most recently decides the
    /// setting.
    /// </summary>
    [Header("Notificator")]
    [SerializeField] private bool forceToUseNotificatorPanel;

    #endregion

    #region Getters & Setters

    public AccessibleElement FirstElementToSelect
    {
        get
        {
            // Lazily falls back to the first active child whose button is interactable and caches
            // it, so a later change in interactability does not change the answer.
            if (firstElementToSelect == null)
            {
                foreach (var elem in myAccessibleElements)
                {
                    if (elem.gameObject.activeSelf && elem.ButtonToSelect.interactable)
                    {
                        return firstElementToSelect = elem;
                    }
                }
                
                Debug.LogError("NO ONE ELEMENT INTERACTABLES");
                return firstElementToSelect = null;
            }
            else
            {
                return firstElementToSelect;
            }
        }
    }
    
    #endregion

    #region Private

    private EventSystem eventSystem;
    private StandaloneInputModule standaloneInputModule;
    private AccessibleElement[] myAccessibleElements;
    /// <summary>
    /// False between Hide and Show; Update returns at once while it is false.
    /// </summary>
    private bool showMySelf;

    #endregion
    
    #region Public

    /// <summary>
    /// NewElementSelected updates this after deselecting the previous element. Update's cycling and
    /// colour check are skipped while it is null.
    /// </summary>
    public AccessibleElement curElemSelected;
    private AccessibleElement accessibleElementMem;
    private bool checking;
    private bool checking2;

    #endregion

    private Button defaultButton;

    /// <summary>
    /// When set, the back keys return to this menu. SwitchAccessibleMenu assigns it on the menu it
    /// opens.
    /// </summary>
    public AccessibleMenu fatherAccessibleMenu;

    /// <summary>
    /// The last menu opened from this one through SwitchAccessibleMenu.
    /// </summary>
    public AccessibleMenu switchedAccessibleMenu;

    protected override void Awake()
    {
        base.Awake();

        // Child order fixes the cycling order, and myIndex must match the position in this array
        // for GetNearestAccessibleElement to step correctly. Inactive elements are included, as
        // they may be activated later; stepping skips them while they are inactive.
        myAccessibleElements = GetComponentsInChildren<AccessibleElement>(true);

        for (int i = 0; i < myAccessibleElements.Length; i++)
        {
            myAccessibleElements[i].myIndex = i;
        }

        // Takes the Button on the first child transform. Its image is the one non-element image
        // that keeps raycastTarget below, so the menu needs at least one child that carries a
        // Button.
        defaultButton = transform.GetChild(0).GetComponent<Button>();

        // Mentre il gestore dei menu non funziona alla perfezione, togliamo il raycastTarget ai componenti nn accessibili
        foreach (var image in GetComponentsInChildren<Image>())
        {
            // Images and Texts on the same GameObject as an AccessibleElement keep their raycasts.
            if (!image.GetComponent<AccessibleElement>() && image != defaultButton.image)
            {
                image.raycastTarget = false;
            }
        }
        foreach (var text in GetComponentsInChildren<Text>())
        {
            if (!text.GetComponent<AccessibleElement>())
            {
                text.raycastTarget = false;
            }
        }
    }

    protected override void Start()
    {
        base.Start();

        // Update writes axis names on this module every frame, so both lookups under gameManager
        // must succeed here.
        eventSystem = gameManager.GetComponentInChildren<EventSystem>();
        standaloneInputModule = gameManager.GetComponentInChildren<StandaloneInputModule>();
        
        showMySelf = true;
        
        // Needs at least one active child element with an interactable button.
        FirstElementToSelect.ButtonToSelect.Select();
        StartCoroutine(reSelectCur());
    }

    void OnEnable()
    {
        // Deactivation stops the re-selection: Start begins it the first time, this on each
        // activation after that.
        if (eventSystem != null)
            StartCoroutine(reSelectCur());
    }
    
    protected override void Update()
    {
        base.Update();

        // A hidden menu skips all input, so in a chain only the shown menu responds.
        if (!gameObject.activeSelf || !showMySelf)
            return;
        
        if (fatherAccessibleMenu != null)
        {
            if (Input.GetKeyDown(KeyCode.Backspace) || Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Joystick1Button1))
            {
                ReturnToFatherAccessibleMenu();
                // Now hidden, this menu leaves the selection to its father.
                return;
            }
        }
        
        if (curElemSelected != null)
        {
            if (Input.GetKeyDown(KeyCode.Tab) || Input.GetKeyDown(KeyCode.Joystick1Button4) || Input.GetKeyDown(KeyCode.Joystick1Button5))
            {
                // Tab and Joystick1Button5 step forward; left is true only for Joystick1Button4.
                GetNearestAccessibleElement(
                    curElemSelected,
                    Input.GetKeyDown(KeyCode.Tab) || Input.GetKeyDown(KeyCode.Joystick1Button5) ? false : true
                ).ButtonToSelect.Select();
            }
        }

        if (curElemSelected != null)
        {
            // Compares the image colour with the button's selectedColor and selects again whenever
            // they differ. This runs every frame, not only on input.
            if (curElemSelected.ButtonToSelect.image.color != curElemSelected.ButtonToSelect.colors.selectedColor)
            {
                curElemSelected.ButtonToSelect.Select();
            }
        }

        #region Handle accessibility input

        // Block key inputs
        if (gameManager.blindMode)
        {
            // Swapping in these axis names stops the EventSystem from reading Horizontal and
            // Vertical, so this block does the stepping instead.
            standaloneInputModule.horizontalAxis = "NoHorizontal";
            standaloneInputModule.verticalAxis = "NoVertical";

            // Move the selection with arrow and WASD keys
            if (!processingNearestAccElem && curElemSelected != null && 
                (Input.GetKeyDown(KeyCode.RightArrow) || 
                 Input.GetKeyDown(KeyCode.LeftArrow) ||
                 Input.GetKeyDown(KeyCode.UpArrow) ||
                 Input.GetKeyDown(KeyCode.DownArrow) ||
                 Input.GetKeyDown(KeyCode.A) ||
                 Input.GetKeyDown(KeyCode.D) ||
                 Input.GetKeyDown(KeyCode.W) ||
                 Input.GetKeyDown(KeyCode.S)))
            {
                // Right, Down, D and S step forward through the array and the other four keys step
                // back, with wraparound. With 5 active, interactable elements, Right from element
                // 3 selects 4, and Left from element 0 selects 4.
                GetNearestAccessibleElement(
                        curElemSelected,
                        Input.GetKey(KeyCode.RightArrow) ||
                        Input.GetKey(KeyCode.DownArrow) ||
                        Input.GetKey(KeyCode.D) ||
                        Input.GetKey(KeyCode.S) ? false : true
                ).ButtonToSelect.Select();
                return;
            }
        }
        else
        {
            // The standard axes are restored every frame, so turning blindMode off takes effect on
            // the next Update.
            standaloneInputModule.horizontalAxis = "Horizontal";
            standaloneInputModule.verticalAxis = "Vertical";
        }

        #endregion
    }

    /// <summary>
    /// SwitchAccessibleMenu calls this on the new menu. It prefers the remembered element over the
    /// first usable one.
    /// </summary>
    public void DefaultButtonSelected()
    {
        if (curElemSelected != null)
        {
            curElemSelected.ButtonToSelect.Select();
        }
        else
        {
            FirstElementToSelect.ButtonToSelect.Select();
        }
    }

    /// <summary>
    /// Deselect runs on the old element before the field changes. Passing the element that is
    /// already current deselects it and then stores it again.
    /// </summary>
    public void NewElementSelected(AccessibleElement elementSelected)
    {
        // Deselect previous element
        if (curElemSelected != null)
        {
            curElemSelected.Deselect();
        }
            
        curElemSelected = elementSelected;
    }

    /// <summary>
    /// Runs once a second while the menu is active, re-asserting the current selection; each pass
    /// starts a new coroutine. Deactivating or destroying the object ends the chain, and OnEnable
    /// begins it again.
    /// </summary>
    private System.Collections.IEnumerator reSelectCur()
    {
        yield return new WaitForSeconds(1);

        if (gameObject.activeSelf && curElemSelected != null)
        {
            curElemSelected.ButtonToSelect.Select();
        }
        
        StartCoroutine(reSelectCur());
    }

    /// <summary>
    /// Steps from stuckedElement rather than from curElemSelected, in the direction given by left.
    /// </summary>
    public void StuckInSelection(AccessibleElement stuckedElement, bool left)
    {
        GetNearestAccessibleElement(stuckedElement, left).ButtonToSelect.Select();
    }

    /**
     * Some elements could be unselectable
     */
    private bool processingNearestAccElem;
    /// <summary>
    /// Steps one position with wraparound, then recurses past elements that are inactive or not
    /// interactable. With 4 elements where element 0 is inactive, stepping left from 1 reaches 0,
    /// skips it and wraps to 3. If the start element is the only usable one, the search comes back
    /// to it.
    /// </summary>
    private AccessibleElement GetNearestAccessibleElement(AccessibleElement startAccessibleElement, bool left)
    {
        processingNearestAccElem = true;
        
        var index = startAccessibleElement.myIndex;

        if (left)
        {
            if (index == 0)
                index = myAccessibleElements.Length - 1;
            else
                index--;
        }
        else
        {
            if (index == myAccessibleElements.Length - 1)
                index = 0;
            else
                index++;
        }

        var nextElem = myAccessibleElements[index];
        
        // nextElem.ButtonToSelect.interactable aggiunto per evitare i bottoni non interagibili
        if (!nextElem.gameObject.activeSelf || !nextElem.ButtonToSelect.interactable)
        {
            return GetNearestAccessibleElement(nextElem, left);
        }
        else
        {
            processingNearestAccElem = false;
            return nextElem;
        }
    }
    
    /// <summary>
    /// The order is: record the target, hide this menu and apply its hide lists, show the target
    /// with its show lists and notificator flag, link back, then select. Hide deactivates this
    /// GameObject, which stops its coroutines until it is shown again.
    /// </summary>
    public void SwitchAccessibleMenu(AccessibleMenu newAccessibleMenu)
    {
        SetSwitchedMenu(newAccessibleMenu);
        
        Hide();
        newAccessibleMenu.Show();
        newAccessibleMenu.SetFatherMenu(this);
        newAccessibleMenu.DefaultButtonSelected();
    }
    
    /// <summary>
    /// Hide runs first, so this menu's hide lists are applied before the father's show lists. The
    /// father's Show re-selects its remembered element.
    /// </summary>
    public void ReturnToFatherAccessibleMenu()
    {
        Hide();
        fatherAccessibleMenu.Show();
    }

    public void SetFatherMenu(AccessibleMenu accMenu)
    {
        fatherAccessibleMenu = accMenu;
    }

    public void SetSwitchedMenu(AccessibleMenu accMenu)
    {
        switchedAccessibleMenu = accMenu;
    }
    
    #region Logics

    /// <summary>
    /// The additive load keeps the current scenes, including this menu, loaded.
    /// </summary>
    public void LoadNewScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
    }
    
    /// <summary>
    /// Starts an asynchronous unload of whichever scene is active, which need not be the one
    /// holding this menu, then adds sceneName alongside the remaining scenes.
    /// </summary>
    public void LoadNewSceneUnloadingThis(string sceneName)
    {
        SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene());
        SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
    }
    
    #endregion

    #region Visibility & Show Logics

    /// <summary>
    /// Clears showMySelf before deactivating. An object listed in both hide lists ends up inactive,
    /// because deactivation runs last.
    /// </summary>
    public void Hide()
    {
        showMySelf = false;
        
        gameObject.SetActive(false);

        foreach (var go in objectsToActivateWhenHide)
        {
            go.SetActive(true);
        }

        foreach (var go in objectsToDeactivateWhenHide)
        {
            go.SetActive(false);
        }
    }

    /// <summary>
    /// SetActive(true) fires OnEnable, which restarts reSelectCur. For an object in both show lists
    /// deactivation wins, and showMySelf is set only after the notificator flag is copied.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
        
        if(curElemSelected != null)
        {
            curElemSelected.ButtonToSelect.Select();
        }

        foreach (var go in objectsToActivateWhenShow)
        {
            go.SetActive(true);
        }

        foreach (var go in objectsToDeactivateWhenShow)
        {
            go.SetActive(false);
        }

        gameManager.getNotificator().forceToUseNotificatorPanel = forceToUseNotificatorPanel;

        showMySelf = true;
    }

    #endregion
}

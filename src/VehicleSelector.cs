/*
 * Runs the vehicle selection screen. Start loads a VehicleSelection, restores the saved vehicle's
 * index into curVehicleIndex, and after a delay shows that vehicle. PoseVehicleToShowPoint
 * replaces the displayed instance, fills the stat texts and sends a notification for the name and
 * for each stat. ShowNewVehicle and SwitchVehicle change the index and re-pose the vehicle, then
 * either save an owned vehicle as selected or enable buying. Buying checks credits, records
 * ownership, deducts the cost and selects the vehicle. Done hands off to a championship or to the
 * free race selector.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class VehicleSelector : SceneObject
{
    [SerializeField]
    [Header("Main")]
    private VehicleSelection vehicleSelection;
    [SerializeField]
    private Transform vehicleShowPoint;
    [SerializeField]
    private FreeRaceSelector freeRaceSelector;
    [SerializeField]
    private Button buyButton;
    [SerializeField]
    private AudioSource lowCreditsAudio;
    [SerializeField]
    [Header("Current SHowed Vehicle Stats")]
    private Text yourCredits;
    [SerializeField]
    private Text curVehicleName;
    [SerializeField]
    private Text curVehicleCost;
    [SerializeField]
    private Text curVehicleLevel;
    [SerializeField]
    private Text curVehicleSpeed;
    [SerializeField]
    private Text curVehicleAcceleration;
    [SerializeField]
    private Text curVehicleManuvrability;
    [SerializeField]
    private Text curVehicleBrake;


    private string selectedVehicleName;
    private int curVehicleIndex;
    private Vehicle curPosedVehicleInstance;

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

    private void Initialization()
    {
        //Get type
        if(vehicleSelection == null)
        {
            // Loaded only when the inspector leaves the field empty, from the Resources path built
            // from the saved selection name.
            vehicleSelection = Resources.Load<VehicleSelection>("VehicleSelections/" + SaveDataManager.GetVehicleSelectionToLoad());
        }

        //Select saved one
        selectedVehicleName = SaveDataManager.GetPlayerSelectedVehicle(vehicleSelection.vehicleType);
        // A null or empty saved name gives index 0. A saved name matching no prefab leaves
        // curVehicleIndex at its current value.
        if(selectedVehicleName != null && selectedVehicleName != "")
        {
            for(int i = 0; i < vehicleSelection.vehicles.Length; i++)
            {
                if(vehicleSelection.vehicles[i].vehiclePrefab.name == selectedVehicleName)
                {
                    curVehicleIndex = i;
                    break;
                }
            }
        }
        else curVehicleIndex = 0;

        StartCoroutine(FirstPose());
    }

    private IEnumerator FirstPose()
    {
        yield return new WaitForSeconds(0.5f);
        // SelectCurrentVehicle runs here without an ownership check, so with no saved name vehicle
        // 0 is saved as selected.
        PoseVehicleToShowPoint();

        SelectCurrentVehicle();
    }

    private void PoseVehicleToShowPoint()
    {
        //Release previous vehicle
        if(curPosedVehicleInstance != null)
        {
            // The previous instance is destroyed so only one display vehicle stays under the show
            // point.
            Destroy(curPosedVehicleInstance.gameObject);
        }

        // The instance is parented to the show point, so it moves with that point.
        curPosedVehicleInstance = Instantiate(vehicleSelection.vehicles[curVehicleIndex].vehiclePrefab, vehicleShowPoint.position, vehicleShowPoint.rotation, vehicleShowPoint);

        //Notify new vehicle
        gameManager.getNotificator().SpecificNotify(vehicleSelection.vehicles[curVehicleIndex].internalCodeToNotify, false, true, null, true, false, true);

        yourCredits.text = SaveDataManager.GetPlayerCredits().ToString() + " CR";

        curVehicleName.text = vehicleSelection.vehicles[curVehicleIndex].name;
        curVehicleCost.text = vehicleSelection.vehicles[curVehicleIndex].vehiclePrefab.vehicleCost.ToString() + " CR";
        curVehicleLevel.text = vehicleSelection.vehicles[curVehicleIndex].vehicleLevel.ToString() + "/10";
        // Levels are announced with the code "liv" plus the number, so a level of 7 sends "liv7".
        gameManager.getNotificator().SpecificNotify("liv" + vehicleSelection.vehicles[curVehicleIndex].vehicleLevel.ToString(), false, true, null, false, true, true);


        curVehicleSpeed.text = vehicleSelection.vehicles[curVehicleIndex].speedLevel.ToString() + "/10";
        // Each stat sends a label code and then its "liv" level code, in this order for speed,
        // acceleration, maneuverability and brake.
        gameManager.getNotificator().SpecificNotify("maxspeed", false, true, null, false, true, true);
        gameManager.getNotificator().SpecificNotify("liv" + vehicleSelection.vehicles[curVehicleIndex].speedLevel.ToString(), false, true, null, false, true, true);

        curVehicleAcceleration.text = vehicleSelection.vehicles[curVehicleIndex].accelerationLevel.ToString() + "/10";
        gameManager.getNotificator().SpecificNotify("acce", false, true, null, false, true, true);
        gameManager.getNotificator().SpecificNotify("liv" + vehicleSelection.vehicles[curVehicleIndex].accelerationLevel.ToString(), false, true, null, false, true, true);

        curVehicleManuvrability.text = vehicleSelection.vehicles[curVehicleIndex].manuvrabilityLevel.ToString() + "/10";
        gameManager.getNotificator().SpecificNotify("mane", false, true, null, false, true, true);
        gameManager.getNotificator().SpecificNotify("liv" + vehicleSelection.vehicles[curVehicleIndex].manuvrabilityLevel.ToString(), false, true, null, false, true, true);

        curVehicleBrake.text = vehicleSelection.vehicles[curVehicleIndex].brakeLevel.ToString() + "/10";
        gameManager.getNotificator().SpecificNotify("brake", false, true, null, false, true, true);
        gameManager.getNotificator().SpecificNotify("liv" + vehicleSelection.vehicles[curVehicleIndex].brakeLevel.ToString(), false, true, null, false, true, true);
    }

    public void ShowNewVehicle(int vehicleIndex)
    {
        // The index is used without a range check, so it must be within the vehicles array.
        curVehicleIndex = vehicleIndex;
        PoseVehicleToShowPoint();

        // As in SwitchVehicle, an owned vehicle becomes selected and an unowned one enables buying.
        if (SaveDataManager.GetPlayerOwnedVehicles(vehicleSelection.vehicleType).Contains(vehicleSelection.vehicles[curVehicleIndex].vehiclePrefab.name))
        {
            SelectCurrentVehicle();
        }
        else buyButton.interactable = true;
    }

    public void SwitchVehicle(bool left)
    {
        if(left)
        {
            // Navigation wraps around: with 5 vehicles, left from 0 goes to 4 and right from 4
            // goes to 0.
            if (curVehicleIndex > 0) curVehicleIndex--;
            else curVehicleIndex = vehicleSelection.vehicles.Length - 1;
        }
        else
        {
            if (curVehicleIndex < vehicleSelection.vehicles.Length - 1) curVehicleIndex++;
            else curVehicleIndex = 0;
        }

        PoseVehicleToShowPoint();

        // Ownership is checked by prefab name within the selection's vehicle type; an owned
        // vehicle is saved as selected and disables buying.
        if (SaveDataManager.GetPlayerOwnedVehicles(vehicleSelection.vehicleType).Contains(vehicleSelection.vehicles[curVehicleIndex].vehiclePrefab.name))
        {
            SelectCurrentVehicle();
        }
        else buyButton.interactable = true;
    }

    public void SelectCurrentVehicle()
    {
        // The selection is saved under the prefab's own type, not vehicleSelection.vehicleType.
        SaveDataManager.SetPlayerSelectedVehicle(vehicleSelection.vehicles[curVehicleIndex].vehiclePrefab.type, vehicleSelection.vehicles[curVehicleIndex].vehiclePrefab.name);

        buyButton.interactable = false;
    }

    public void TryToBuyCurrentVehicle()
    {
        // Credits equal to the cost are enough, leaving 0; otherwise only the low-credits sound
        // plays.
        if (SaveDataManager.GetPlayerCredits() >= vehicleSelection.vehicles[curVehicleIndex].vehiclePrefab.vehicleCost)
        {
            BuyCurrentVehicle();
        }
        else lowCreditsAudio.Play();
    }

    private void BuyCurrentVehicle()
    {
        // Ownership is added first, then the cost is deducted as a negative amount, so 1000
        // credits and a cost of 600 leave 400.
        SaveDataManager.AddPlayerOwnedVehicle(vehicleSelection.vehicles[curVehicleIndex].vehiclePrefab.type, vehicleSelection.vehicles[curVehicleIndex].vehiclePrefab.name);
        SaveDataManager.AddPlayerCredits(-vehicleSelection.vehicles[curVehicleIndex].vehiclePrefab.vehicleCost);

        Debug.Log("Comprato!! " + SaveDataManager.GetPlayerCredits());

        // The credits text is refreshed here because PoseVehicleToShowPoint is not called again.
        yourCredits.text = SaveDataManager.GetPlayerCredits().ToString() + " CR";

        SelectCurrentVehicle();
    }

    public void Done()
    {
        // When picking for a championship, its asset is loaded by the saved name and continued;
        // otherwise this selector is hidden and the free race selector is shown.
        if(SaveDataManager.GetSelectingVehicleForChampionship())
        {
            Championship championshipToLoad = Resources.Load<Championship>("Championships/" + SaveDataManager.GetChampionshipToLoadOnVehicleSeletion());
            championshipToLoad.ContinueChampionship();
        }
        else
        {
            gameObject.SetActive(false);
            freeRaceSelector.gameObject.SetActive(true);
        }
    }

    public void Back()
    {
        // Loads the scene by name, so a scene called MainMenu has to be available to the
        // SceneManager.
        SceneManager.LoadScene("MainMenu");
    }
}

/*
 * Drives one race vehicle, player or AI, along a track spline by moving its transform from a
 * signed speed and a yaw rate, and also handles its sounds and its race standing. Each tick,
 * Update or FixedUpdate (chosen by usePhysicsCollisions) stores the step in deltaT and runs
 * CustomUpdate. CustomUpdate refreshes difficulty tuning, gear and engine sound. Once the race has
 * started it also moves the spline follower, sets the co-pilot aids, runs the look-ahead follower
 * that steers the AI and caps speed, then applies movement, auto-alignment, friction and lap
 * timers. Accelerate, Steer and Brake only change currentSpeed and currentRotationSpeed;
 * GenerateMovement turns them into motion. Coroutines started in Start keep re-ranking the vehicle
 * and announcing position changes.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Overrides SceneObject's Awake, Start, Update and FixedUpdate. Awake and Start call the base
/// first; Update and FixedUpdate call it only on the tick that goes on to run CustomUpdate. Most
/// per-tick work goes through gameManager and returns early while it has no race manager.
/// </summary>
public class Vehicle : SceneObject
{

    public enum VehicleType { Car, Motorbike }
    [Header("Main")]
    public VehicleType type;
    public int vehicleCost = 150000;

    /// <summary>
    /// Broken leaves the engine sound's RPM at its last value, since DoEngineSound writes RPM only
    /// for Off and On.
    /// </summary>
    public enum EngineStates { Off, On, Broken }
    /// <summary>
    /// engineState is changed through ChangeEngineState, so the start sound plays on a switch from
    /// Off to On.
    /// </summary>
    [Header("Engine")]
    [Space(30)]
    [SerializeField] private EngineStates engineState;
    /// <summary>
    /// Lower bound for the engine sound's RPM while the engine is On, so low gear life never drops
    /// the sound below it.
    /// </summary>
    [SerializeField] private float engineMinRMP = 1500;
    /// <summary>
    /// Speeds are in metres per second (CustomUpdate multiplies by 3.6 for km/h) and rotation
    /// values in degrees per second. maxSpeed, acceleration and brakeAcceleration here are base
    /// values: SetVehicleParamsByDifficult rescales them from the first values it saved whenever
    /// the difficulty changes.
    /// </summary>
    [Header("Movement Parameters")]
    [SerializeField] protected float acceleration = 3;
    [SerializeField] protected float maxSpeed = 25;
    /// <summary>
    /// Negative, so throttle below zero while stopped or reversing drives backwards down to this
    /// speed.
    /// </summary>
    [SerializeField] protected float minSpeed = -10;
    /// <summary>
    /// Negative like frictionAcceleration. Brake adds it while moving forward and subtracts it
    /// while reversing, so both pull speed toward zero.
    /// </summary>
    [SerializeField] protected float brakeAcceleration = -8;
    [SerializeField] protected float rotationAcceleration = 15;
    /// <summary>
    /// Steer clamps currentRotationSpeed to plus or minus this many degrees per second.
    /// </summary>
    [SerializeField] protected float maxRotationSpeed = 80;
    [SerializeField] protected float frictionAcceleration = -0.5f;
    [SerializeField] protected float rotationFrictionAcceleration = -5;
    /// <summary>
    /// One of these two curves becomes rotAccBySpeed by difficulty. Steer evaluates it at the speed
    /// fraction clamped to 0.01..1, and the auto aligner at the raw fraction.
    /// </summary>
    [SerializeField] protected AnimationCurve rotAccBySpeedEasy;
    [SerializeField] protected AnimationCurve rotAccBySpeedHard;
    protected AnimationCurve rotAccBySpeed;
    /// <summary>
    /// gearSpeed is the fraction of maxSpeed where a gear ends: with maxSpeed 25 m/s (90 km/h), a
    /// gearSpeed of 0.4 tops out at 36 km/h. The curve scales acceleration by progress through the
    /// gear, 0 to 1 as getCurrentGearLife returns it.
    /// </summary>
    [System.Serializable]
    public struct gear {
        [Range(0.1f, 1.1f)] public float gearSpeed;
        public AnimationCurve gearAccelerationMultiplier;
    }
    /// <summary>
    /// UpdateCurrentGear takes the first entry whose limit is above the current speed, so entries
    /// are expected in rising gearSpeed order. curGear is a 1-based index into this array, so it
    /// needs at least one entry.
    /// </summary>
    [Header("Gears Logic")]
    [SerializeField] private gear[] gears = new gear[6];

    /// <summary>
    /// true moves the vehicle in FixedUpdate with a non-kinematic Rigidbody and enables collision
    /// sounds. false moves it in Update with a kinematic one.
    /// </summary>
    [Header("Physics Collisions Parameters")]
    public bool usePhysicsCollisions = false;

    [Header("Best Speed Calculator")]
    [Space(30)]
    [Space(30)]
    public bool calculateBestSpeed = true;
    public bool bestSpeedOverrideControls = false;

    /// <summary>
    /// These adviser flags and both border indicator flags are rewritten every race tick: off for
    /// AI, and for the player on exactly when blind or deaf mode is active.
    /// </summary>
    [Header("Speed Adviser")]
    public bool speedAdviser = false;

    [Header("Position Adviser")]
    public bool positionAdviser = false;
    /// <summary>
    /// When true, the new position is spoken from the ordinal list. Otherwise a random up or down
    /// message is picked by the direction of the change.
    /// </summary>
    public bool tellOnlyNumber = true;
    /// <summary>
    /// Indexed by curPosition - 1, so it needs at least as many entries as there are vehicles in a
    /// race.
    /// </summary>
    [SerializeField] string[] positionNumbersInternalCode = new string[] { "firsts", "second", "third", "fourth", "fifth", "sixth", "seventh", "eigth", "ninth", "tenth", "eleventh", "twelveth", "thirteenth", "fourteenth" };
    [SerializeField] string[] positionUpInternalCode;
    [SerializeField] string[] positionDownInternalCode;

    [Header("Contestants Adviser")]
    public bool contestantsAdviser = false;
    /// <summary>
    /// Shown only for the player, while the race is unfinished and contestantsAdviser is on.
    /// </summary>
    [SerializeField] Transform contestantsAdvParent;

    [Header("Auto Aligner")]
    public bool autoAligner = false;
    /// <summary>
    /// Lerp rate for turning toward the track follower. It is rescaled by difficulty, and AI
    /// vehicles multiply it again by a random 2.5 to 5.
    /// </summary>
    [Range(0, 100)][SerializeField] private float autoAlignLerpVal = 2.5f;

    [Header("Track Borders Audio Indicator v1")]
    public bool trackBordersAudioIndicator = false;
    /// <summary>
    /// Hidden when the player's race finishes.
    /// </summary>
    [SerializeField] private Transform indicatorsParent;
    /// <summary>
    /// Awake spaces these out from the centre along local x, left negative and right positive.
    /// </summary>
    [SerializeField] private AudioSource[] leftIndicators;
    [SerializeField] private AudioSource[] rightIndicators;

    [Header("TBAIv2: Track Borders Audio Indicator v2")]
    public bool useTBAIv2 = false;
    /// <summary>
    /// x is the offset of the nearest probe point and y the farthest; points in between are spread
    /// linearly on each side of the vehicle.
    /// </summary>
    [SerializeField] private Vector2 TBAIv2_range = new Vector2(3, 7);
    /// <summary>
    /// Height of the ray start point above TBAIv2_parent.
    /// </summary>
    [SerializeField] private float TBAIv2_height = 4;
    /// <summary>
    /// Number of probe points per side. It also sets the volume steps, 1 - i / count.
    /// </summary>
    [SerializeField] private int TBAIv2_pointsNumber = 10;
    [SerializeField] private Transform TBAIv2_parent;
    [SerializeField] private AudioSource TBAIv2_rightAudio;
    [SerializeField] private AudioSource TBAIv2_leftAudio;

    [Header("SFX")]
    [Space(30)]
    [SerializeField] private Transform sfxParent;
    /// <summary>
    /// DoEngineSound drives engineAudio's RPM only after its mainCamera has been filled from the
    /// player's camera.
    /// </summary>
    [Header("Engine")]
    [SerializeField] private RealisticEngineSound engineAudio;
    [SerializeField] private AudioSource engineStartAudio;
    [SerializeField] private AudioClip engineStartClip;
    [Header("Gear Change")]
    [SerializeField] private AudioSource gearChangeAudio;
    [SerializeField] private AudioClip[] gearChangeIncrementClips;
    [SerializeField] private AudioClip[] gearChangeDecrementClips;
    [Header("Brake")]
    [SerializeField] private AudioSource brakeAudio;
    [SerializeField] private AudioClip[] brakeClips;
    [Header("Skid")]
    [SerializeField] protected AudioSource skidAudio;
    [SerializeField] private AudioClip[] skidClips;
    [Header("Crash")]
    [SerializeField] private AudioSource crashAudio;
    [SerializeField] private AudioClip[] crashClips;
    [SerializeField] private AudioSource crashLoopAudio;
    [SerializeField] private AudioClip[] crashLoopClips;    
    [Header("Glass")]
    [SerializeField] private AudioSource brokenGlassAudio;
    [SerializeField] private AudioClip[] brokenGlassClips;

    [Header("Metal Impact")]
    [SerializeField] private AudioSource metalImpactAudio;
    [SerializeField] private AudioClip[] metalImpactLowClips;
    [SerializeField] private AudioClip[] metalImpactMediumClips;
    [SerializeField] private AudioClip[] metalImpactHighClips;
    [Header("Terrain Impact")]
    [SerializeField] private AudioSource terrainImpactAudio;
    [SerializeField] private AudioClip[] terrainImpactLowClips;
    [SerializeField] private AudioClip[] terrainImpactMediumClips;
    [SerializeField] private AudioClip[] terrainImpactHighClips;

    /// <summary>
    /// lapDone starts at -1 (set again in Awake) and counts finish-line crossings through LapDone;
    /// standings compare it first.
    /// </summary>
    [Header("IN-RACE INFOS (NO-EDIT)")]
    [Space(35)]
    public int lapDone = -1;
    /// <summary>
    /// Current race standing, where 1 is the leader.
    /// </summary>
    public int curPosition = 1;
    /// <summary>
    /// Last announced standing; PositionAdviserCheck speaks only when curPosition differs from it.
    /// </summary>
    public int lastPos = 1;

    /// <summary>
    /// The lap and total timers advance by deltaT in UpdateRaceInfos once the race has started.
    /// curLapTime goes back to 0 on each LapDone.
    /// </summary>
    public float curLapTime = 0;
    /// <summary>
    /// A bestLapTime of 0 means no lap has been recorded yet.
    /// </summary>
    public float bestLapTime = 0;
    public float curTotalTime = 0;

    /// <summary>
    /// Index of the last track block passed in this lap, reset to 0 by LapDone. Standings compare
    /// it between vehicles on the same lap.
    /// </summary>
    public int trackIndex = 0;
    public float distToNextTrackBlock = 0;

    public bool raceFinished = false;
    /// <summary>
    /// Set in RaceFinished from the finishing position; credits only for the player.
    /// </summary>
    public int credits = 0;
    public int points = 0;

    /// <summary>
    /// Step length of the tick that runs CustomUpdate: Time.deltaTime from Update or
    /// Time.fixedDeltaTime from FixedUpdate.
    /// </summary>
    private float deltaT;

    public Contestant contestant { get; set; }
    /// <summary>
    /// Recomputed at the top of CustomUpdate by comparing against the player's vehicle, so a
    /// vehicle switch takes effect on the next tick.
    /// </summary>
    private bool isControlledByPlayer;
    public bool IsControlledByPlayer {
        get {
            return isControlledByPlayer;
        }
    }

    /// <summary>
    /// 1-based gear number; the code reads gears[curGear - 1].
    /// </summary>
    private int curGear = 1;

    /// <summary>
    /// Signed speed along the vehicle's forward axis in metres per second; negative while
    /// reversing.
    /// </summary>
    protected float currentSpeed;
    private float currentKmH_speed;
    /// <summary>
    /// Yaw rate in degrees per second, raised by Steer and decayed by GenerateFriction.
    /// </summary>
    private float currentRotationSpeed;

    private Rigidbody myRigidbody;

    /// <summary>
    /// -2 means no override. Otherwise UpdateFrontFollower has stored a throttle of 0.1 to 0.5,
    /// which Accelerate uses instead of the caller's input.
    /// </summary>
    private float suggestedSpeedOverriddenInput = -2;
    /// <summary>
    /// Speed the look-ahead follower allows for the coming bend, written by UpdateFrontFollower.
    /// </summary>
    private float curSuggestedSpeed;
    public float CurSuggestedSpeed { get; }

    public float CurrentSpeed
    {
        get
        {
            return currentSpeed;
        }
    }
    public float CurrentGear
    {
        get
        {
            return curGear;
        }
    }
    /// <summary>
    /// Second follower, created on first use, that runs ahead of trackSplineFollower to read the
    /// coming bend.
    /// </summary>
    private Battlehub.MeshDeformer2.SplineFollow trackSplineFrontFollower;
    public float Gears
    {
        get;
    }

    /// <summary>
    /// Follower moved along the track spline near the vehicle. The auto aligner aims at it, and a
    /// crash puts the vehicle back onto it.
    /// </summary>
    private Battlehub.MeshDeformer2.SplineFollow trackSplineFollower;
    public Battlehub.MeshDeformer2.SplineFollow TrackSplineFollower { get; }

    /// <summary>
    /// Helper transform that LookAt turns toward the follower, giving the target rotation for auto
    /// alignment.
    /// </summary>
    private Transform lookAtPoint;
    public float AutoAlignLerpVal
    {
        get;
    }
    /// <summary>
    /// True while the vehicle is more than 20 units from its follower; for the player this also
    /// turns on the auto aligner.
    /// </summary>
    private bool farFromTrackSplineFollower = false;

    /// <summary>
    /// Inspector values of maxSpeed, acceleration, brakeAcceleration and autoAlignLerpVal, saved on
    /// the first difficulty setup; -1 means not saved yet.
    /// </summary>
    private float speedMultMem = -1;
    private float accelerationMultMem = -1;
    private float brakeAccelerationMultMem = -1;
    private float autoAlignMultMem = -1;

    /// <summary>
    /// Difficulty last applied, compared each tick against gameManager.currentDifficult.
    /// </summary>
    private GameManager.Difficult curVehicleDifficult;

    /// <summary>
    /// Built by InitializeTBAIv2 on the first UpdateTBAIv2 call, together with the point and hit
    /// arrays.
    /// </summary>
    private Transform TBAIv2_startPoint;
    private Transform[] TBAIv2_leftPoints;
    private Transform[] TBAIv2_rightPoints;
    private RaycastHit[] TBAIv2_leftHits;
    private RaycastHit[] TBAIv2_rightHits;


    protected override void Awake()
    {
        base.Awake();

        // With no race manager the vehicle stays unconfigured, and Start, Update and FixedUpdate
        // return before using any of it.
        if (gameManager.getRaceManager() == null)
            return;

        //SETUP TRACK FOLLOWER
        trackSplineFollower = GetComponentInChildren<Battlehub.MeshDeformer2.SplineFollow>();
        if (gameManager.getRaceManager() == null)
        {
            trackSplineFollower.gameObject.SetActive(false);
            return;
        }
        // Reparenting next to the race manager detaches the follower from the vehicle's transform,
        // so only its spline movement places it instead of the vehicle dragging it along.
        trackSplineFollower.transform.parent = gameManager.getRaceManager().transform.parent;
        trackSplineFollower.transform.position = Vector3.zero;
        trackSplineFollower.name = "TrackSplineFollower of " + name;
        trackSplineFollower.Spline = gameManager.getRaceManager().getTrackManager().getTrackSpline();
        // currentSpeed is still 0 here, so the follower starts standing still.
        trackSplineFollower.Speed = currentSpeed;

        //SETUP LOOK AT POINT
        lookAtPoint = new GameObject("lookAtPoint of " + name).transform;
        // Kept outside the vehicle, so turning it toward the follower does not rotate the vehicle
        // itself.
        lookAtPoint.parent = gameManager.getRaceManager().transform.parent;

        //PLACE INDICATORS BY TRACK
        for (int i = 1; i <= leftIndicators.Length; i++)
            leftIndicators[i-1].transform.localPosition = new Vector3(-gameManager.getRaceManager().getTrackManager().AverageTrackWidth / 4*(i/1.8f), 0, 0);
        // Like the loop above, places indicator i (1-based) at AverageTrackWidth / 4 * (i / 1.8)
        // from the centre. With a width of 12, the first pair sits at 1.67 and the second at 3.33.
        for (int i = 1; i <= rightIndicators.Length; i++)
            rightIndicators[i-1].transform.localPosition = new Vector3(gameManager.getRaceManager().getTrackManager().AverageTrackWidth / 4*(i / 1.8f), 0, 0);

        //SETUP PHYSICS
        myRigidbody = GetComponent<Rigidbody>();
        // Update and FixedUpdate set isKinematic again on every tick: true when
        // usePhysicsCollisions is false and false when it is true. The value set here only holds
        // until the first tick.
        myRigidbody.isKinematic = usePhysicsCollisions;

        //VEHICLE CONTROLLER SET-UP
        this.lapDone = -1;
    }
    protected override void Start()
    {
        base.Start();

        if (gameManager.getRaceManager() == null)
            return;

        // Applied once before the first frame. This call also saves the inspector values as the
        // base for later difficulty changes.
        SetVehicleParamsByDifficult();

        //START SOME CORUTINES
        StartCoroutine(UpdatePositionByTrackBlockDistance());
        // Each coroutine starts a fresh copy of itself after its wait, so they keep repeating, one
        // every 0.15 s and one every 0.5 s.
        StartCoroutine(PositionAdviserCheck());
    }

    protected override void Update()
    {

        if (gameManager.getRaceManager() == null)
            return;

        // Only one of Update and FixedUpdate goes on, depending on usePhysicsCollisions, so
        // CustomUpdate is driven either by frames or by fixed physics steps.
        if (usePhysicsCollisions)
            return;
        base.Update();
        if (!myRigidbody.isKinematic)
            myRigidbody.isKinematic = true;
        // deltaT carries the step length into CustomUpdate and every method it calls.
        deltaT = Time.deltaTime;
        CustomUpdate();
    }
    protected override void FixedUpdate()
    {

        if (gameManager.getRaceManager() == null)
            return;

        if (!usePhysicsCollisions)
            return;
        base.FixedUpdate();
        if (myRigidbody.isKinematic)
            myRigidbody.isKinematic = false;
        // Fixed step length, so movement matches the physics rate.
        deltaT = Time.fixedDeltaTime;
        CustomUpdate();
    }
    /// <summary>
    /// Per-tick driver, and the order of calls matters. Before the start, only difficulty, gear and
    /// engine sound are refreshed. Afterwards the followers move and the co-pilot state is set
    /// before the AI accelerates, so UpdateFrontFollower's speed override is already in place for
    /// that Accelerate call. Movement is applied before alignment and friction.
    /// </summary>
    protected void CustomUpdate() {        

        // Pressing T ends the race for the player's vehicle through RaceFinished.
        if (Input.GetKeyDown(KeyCode.T))
            if (isControlledByPlayer)
                RaceFinished();

        if (gameManager.getRaceManager() == null)
            return;

        //CHECK IF THIS VEHICLE HAS A PLAYER
        isControlledByPlayer = gameManager.getPlayer().Vehicle == this;

        // Example: 25 m/s gives 90 km/h. Gear selection and gear life work in km/h.
        currentKmH_speed = currentSpeed * 3.6f;

        //CHECK CURRENT VEHICLE DIFFICULT
        CheckCurrentVehicleDifficult();

        //UPDATE GEAR
        UpdateCurrentGear();

        //DO ENGINE SOUND
        DoEngineSound();

        // Until the start the vehicle does not move; Accelerate, Steer and UpdateTemporaryAI check
        // raceStarted as well.
        if (!gameManager.getRaceManager().raceStarted)
            return;

        //MOVE CORRECTLY THE SPLINE FOLLOWER
        MoveTrackSplineFollower();

        //UPDATE COPILOT STATES
        UpdateCopilotState();

        //UPDATE FRONT SPEED FOLLOWER
        UpdateFrontFollower();

        //UPDATE AI (if not only)
        if (!tmpAI_initialized && !isControlledByPlayer)
            InitializeTemporaryAI();
        else if(!isControlledByPlayer)
            UpdateTemporaryAI();

        //GENERATE MOVEMENTS VEHICLE SIDE
        GenerateMovement();

        //ALIGN VEHICLE TO LOOK AT FOLLOWER
        AlignVehicleToLookAtFollower();

        //APPLY FRICTION
        GenerateFriction();

        //UPDATE RACE INFOS
        UpdateRaceInfos();

    }
    public void CheckCurrentVehicleDifficult()
    {        
        // Parameters are re-applied only when the difficulty has changed since the last
        // application.
        if(curVehicleDifficult != gameManager.currentDifficult)
            SetVehicleParamsByDifficult();
    }
    /// <summary>
    /// Scales from the saved inspector values, not the current ones, so changes do not compound.
    /// With maxSpeed 25, a multiplier of 1.2 gives 30, and a later 0.8 gives 20 rather than 24.
    /// </summary>
    public void SetVehicleParamsByDifficult()
    {
        ///SAVE DEFAULT STATES
        if (speedMultMem == -1)
        {
            speedMultMem = maxSpeed;
            accelerationMultMem = acceleration;
            brakeAccelerationMultMem = brakeAcceleration;
            autoAlignMultMem = autoAlignLerpVal;
        }

        ///SET VALUES
        maxSpeed = speedMultMem * gameManager.GetSpeedMultiplierByDifficult();
        acceleration = accelerationMultMem * gameManager.GetAccelerationMultiplierByDifficult();
        brakeAcceleration = brakeAccelerationMultMem * gameManager.GetBrakeMultiplierByDifficult();
        autoAlignLerpVal = autoAlignMultMem * gameManager.GetAutoAlignerMultiplierByDifficult();

        // The default value, Easy and Medium use the easy steering curve; every other difficulty
        // uses the hard one.
        if (gameManager.currentDifficult == default(GameManager.Difficult) || gameManager.currentDifficult == GameManager.Difficult.Easy || gameManager.currentDifficult == GameManager.Difficult.Medium)
            rotAccBySpeed = rotAccBySpeedEasy;
        else
            rotAccBySpeed = rotAccBySpeedHard;

        curVehicleDifficult = gameManager.currentDifficult;
    }
    
    /// <summary>
    /// The start sound plays only on a switch from Off to On, delayed at random for AI vehicles;
    /// going from Broken to On is silent.
    /// </summary>
    public void ChangeEngineState(EngineStates engineState)
    {
        if (this.engineState == EngineStates.Off && engineState == EngineStates.On)
        {
            DoStartEngineSound(!isControlledByPlayer);
        }
        this.engineState = engineState;
    }
    /// <summary>
    /// Takes the first gear whose limit is above the current km/h. With maxSpeed 25 and gear speeds
    /// 0.2, 0.4 and so on, 30 km/h fails 18 and passes 36, giving gear 2. Reverse speeds are
    /// negative and land in gear 1. Above every limit, curGear keeps its old value. Only the player
    /// hears the change.
    /// </summary>
    private void UpdateCurrentGear() {
        int prevGearVal = curGear;
        for (int i = 0; i < gears.Length; i++)
        {
            if (currentKmH_speed < gears[i].gearSpeed * maxSpeed * 3.6f)
            {
                curGear = i + 1;
                break;
            }
        }
        if(isControlledByPlayer) {
            if (curGear > prevGearVal)
                DoGearChangeSound(true);
            else if (curGear < prevGearVal)
                DoGearChangeSound(false);
        }
    }
    /// <summary>
    /// Runs on an AI vehicle's first race tick. The difficulty-scaled align rate is kept in
    /// autoAlignAI_Mem and multiplied by a random 2.5 to 5, so AI vehicles differ in how closely
    /// they track the spline.
    /// </summary>
    private void InitializeTemporaryAI()
    {
        tmpAI_initialized = true;
        autoAlignAI_Mem = autoAlignLerpVal;
        autoAlignLerpVal = autoAlignAI_Mem * UnityEngine.Random.Range(2.5f, 5);
        AI_Throttle = gameManager.GetEnemyMaxThrottleByDifficult();
        StartCoroutine(RndSkillChangeDuringRace());        
    }

    /// <summary>
    /// Every 2 to 10 seconds, picks a new random factor applied to the same saved base, so the
    /// skill wanders without compounding.
    /// </summary>
    private IEnumerator RndSkillChangeDuringRace()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 10f));
        autoAlignLerpVal = autoAlignAI_Mem * UnityEngine.Random.Range(2.5f, 5);
        StartCoroutine(RndSkillChangeDuringRace());
    }

    /// <summary>
    /// Constant throttle for AI vehicles, set from the difficulty in InitializeTemporaryAI.
    /// </summary>
    private float AI_Throttle = 1;
    /// <summary>
    /// The AI only gives throttle here; its steering comes from UpdateFrontFollower.
    /// </summary>
    private void UpdateTemporaryAI()
    {        
        if (!gameManager.getRaceManager().raceStarted || raceFinished)
            return;
        Accelerate(AI_Throttle);
    }

    /// <summary>
    /// While an override is stored, it replaces the caller's input, so the player cannot accelerate
    /// past the suggested speed. The engine sound follows the pedal even before the start, so
    /// vehicles can rev on the grid.
    /// </summary>
    public virtual void Accelerate(float input)
    {
        if (suggestedSpeedOverriddenInput == -2)
            input = Mathf.Clamp(input, -1, 1);
        else
            input = suggestedSpeedOverriddenInput;

        engineAudio.gasPedalPressing = !(input == 0);
        engineAudio.gasPedalValue = Mathf.Abs(input);

        if (!gameManager.getRaceManager().raceStarted || raceFinished)
            return;

        // Negative input while moving forward brakes instead. At zero or negative speed it
        // accelerates backwards toward minSpeed.
        if (input < 0 && currentSpeed > 0)//is braking
        {
            Brake(input * -1);
            return;
        }
        brakeAudio.Stop();
        // The gear's curve scales acceleration by progress through the current gear.
        currentSpeed += acceleration * input * Time.deltaTime * gears[curGear - 1].gearAccelerationMultiplier.Evaluate(getCurrentGearLife());
        currentSpeed = Mathf.Clamp(currentSpeed, minSpeed, maxSpeed);
    }
    private bool tmpAI_initialized = false;
    private float autoAlignAI_Mem;

    public virtual void Steer(float input)
    {
        input = Mathf.Clamp(input, -1, 1);

        if (!gameManager.getRaceManager().raceStarted || raceFinished)
            return;

        // Turning authority depends on speed through rotAccBySpeed. The 0.01 floor makes
        // standstill and reverse read the curve at 0.01 instead of at 0 or a negative fraction.
        currentRotationSpeed += rotationAcceleration * input * Time.deltaTime * rotAccBySpeed.Evaluate(Mathf.Clamp(getSpeedPerc(), 0.01f, 1));
        currentRotationSpeed = Mathf.Clamp(currentRotationSpeed, -maxRotationSpeed, maxRotationSpeed);

        GenerateSkid(input);
    }
    public virtual void GenerateSkid(float input)
    {
        // A skid sounds when the steer input is at least 0.5 and the speed is at least 35% of
        // maxSpeed in either direction (8.75 m/s when maxSpeed is 25), or at any speed in blind
        // mode.
        if (Mathf.Abs(input) >= 0.5f && (Mathf.Abs(getSpeedPerc()) >= 0.35f || gameManager.blindMode))
        {
            DoSkidSound();
        }
        else skidAudio.Stop();
    }
    /// <summary>
    /// Only pulls speed toward zero and never past it; at exactly zero it does nothing. The brake
    /// sound plays only while slowing forward motion.
    /// </summary>
    public virtual void Brake(float input)
    {
        input = Mathf.Clamp(input, 0, 1);
        if (currentSpeed > 0)
        {
            currentSpeed += brakeAcceleration * input * Time.deltaTime;
            currentSpeed = Mathf.Clamp(currentSpeed, 0, maxSpeed);
            DoBrakeSound();
        }
        else if (currentSpeed < 0)
        {
            currentSpeed += -brakeAcceleration * input * deltaT;
            currentSpeed = Mathf.Clamp(currentSpeed, minSpeed, 0);
        }
    }

    private void GenerateMovement()
    {
        // Local-space motion: currentSpeed is applied along the vehicle's forward axis and the yaw
        // rate around its up axis, scaled by the tick length.
        transform.Translate(Vector3.forward * currentSpeed * deltaT, Space.Self);
        transform.Rotate(Vector3.up, currentRotationSpeed * deltaT, Space.Self);
    }
    /// <summary>
    /// Example of the speed term: at 60 frames a second, half speed and -0.5 friction give 0.55 *
    /// 0.5 * 0.0167, about 0.0046, so speed loses under half a percent per tick.
    /// </summary>
    private void GenerateFriction()
    {
        // Friction values are negative like the other decelerations, so the lerp factor takes their
        // size: (1.05 - speed fraction) * -frictionAcceleration * dt. It shrinks as speed rises, so
        // friction is weakest near top speed.
        currentSpeed = Mathf.Lerp(currentSpeed, 0, (1.05f - getSpeedPerc()) * -frictionAcceleration * deltaT);
        // Yaw decays without any speed dependence. With -5 at 60 frames a second the lerp factor
        // is about 0.083, so about 8% of the turn rate is lost each tick.
        currentRotationSpeed = Mathf.Lerp(currentRotationSpeed, 0, -rotationFrictionAcceleration * deltaT);
    }
    /// <summary>
    /// Progress through the current gear, as speed over the gear's top speed, clamped to 0..1. It
    /// is not measured from the gear's lower limit, so entering gear 2 (top 36 km/h) at 18 km/h
    /// already gives 0.5.
    /// </summary>
    public float getCurrentGearLife()
    {
        return Mathf.Abs(Mathf.Clamp(Mathf.Abs(currentKmH_speed) / (gears[curGear - 1].gearSpeed * maxSpeed * 3.6f), 0, 1));
    }

    /// <summary>
    /// Crash recovery: snaps the vehicle onto its follower's position and heading, and stops it in
    /// first gear.
    /// </summary>
    private void StartToCenterVehicle()
    {
        transform.position = trackSplineFollower.transform.position;
        transform.rotation = trackSplineFollower.transform.rotation;
        currentSpeed = 0;
        curGear = 1;
        StartCoroutine(StopAllIndicatorsWithDelay());
    }
    /// <summary>
    /// Silences the v1 border indicators one second after a reset.
    /// </summary>
    private IEnumerator StopAllIndicatorsWithDelay()
    {
        yield return new WaitForSeconds(1f);
        foreach (AudioSource indic in leftIndicators)
            indic.Stop();

        foreach (AudioSource indic in rightIndicators)
            indic.Stop();
    }
    private void LerpVehicleToCenterOfTrack()
    {
    }
    /// <summary>
    /// Returns signed speed over maxSpeed, so reversing at -10 with maxSpeed 25 gives -0.4. It also
    /// writes back: an infinite currentSpeed becomes 0, and any value is clamped to
    /// minSpeed..maxSpeed.
    /// </summary>
    public float getSpeedPerc()
    {
        if (currentSpeed == float.NegativeInfinity || currentSpeed == float.PositiveInfinity)
            currentSpeed = 0;
        currentSpeed = Mathf.Clamp(currentSpeed, minSpeed, maxSpeed);
        return currentSpeed / maxSpeed;
    }

    //////    \\\\\\\
    /// CO-PILOT \\\
    //    ||||    \\\\

    private void UpdateCopilotState()
    {
        // During the race, AI vehicles rely on the best-speed calculator and the auto aligner and
        // get no audio aids. The player gets aids only in blind or deaf mode, and the auto aligner
        // also while far from the follower.
        if (!isControlledByPlayer)
        {
            //SET AI PARAMETERS
            calculateBestSpeed = true;
            bestSpeedOverrideControls = true;

            autoAligner = true;

            speedAdviser = false;
            contestantsAdviser = false;
            positionAdviser = false;
            trackBordersAudioIndicator = false;
            useTBAIv2 = false;
        }
        else
        {
            //SET PLAYER PARAMETERS
            autoAligner = gameManager.blindMode || farFromTrackSplineFollower;
            speedAdviser = gameManager.blindMode || gameManager.deafMode;
            contestantsAdviser = gameManager.blindMode || gameManager.deafMode;
            positionAdviser = gameManager.blindMode || gameManager.deafMode;
            trackBordersAudioIndicator = gameManager.blindMode || gameManager.deafMode;
            useTBAIv2 = gameManager.blindMode || gameManager.deafMode;
            calculateBestSpeed = true;
        }

        // The object toggles below apply only to the player, and they switch objects only when the
        // state changes.
        if (!isControlledByPlayer)
            return;

        //TV2 UPDATE
        if (!raceFinished && useTBAIv2)
        {
            if (!TBAIv2_parent.gameObject.activeSelf)
                TBAIv2_parent.gameObject.SetActive(true);
            // The first call only builds the probe points; probing starts on the next tick.
            UpdateTBAIv2();
        }
        else if (TBAIv2_parent.gameObject.activeSelf)
        {
            TBAIv2_parent.gameObject.SetActive(false);
        }

        if (!raceFinished && contestantsAdviser)
        {
            if (!contestantsAdvParent.gameObject.activeSelf)
                contestantsAdvParent.gameObject.SetActive(true);
        }
        else if (contestantsAdvParent.gameObject.activeSelf)
        {
            contestantsAdvParent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Loop pass 0 fills the right array with positive x offsets, and pass 1 fills the left array
    /// with negative ones. Offsets run linearly from range.x toward range.y: with (3, 7) and 10
    /// points, point 0 sits at 3, point 5 at 5 and point 9 at 6.6. They are set along world x from
    /// the vehicle's current position, then move with the audio source they are parented to.
    /// </summary>
    private void InitializeTBAIv2()
    {
        //SETUP PARENT
        TBAIv2_startPoint = new GameObject(name + " TBAIv2 Start Point").transform;
        TBAIv2_startPoint.parent = TBAIv2_parent;
        TBAIv2_startPoint.localPosition = new Vector3(0, TBAIv2_height, 0);
        TBAIv2_startPoint.localRotation = Quaternion.identity;

        //SETUP LEFT AND RIGTH POINTS
        TBAIv2_rightPoints = new Transform[TBAIv2_pointsNumber];
        TBAIv2_leftPoints = new Transform[TBAIv2_pointsNumber];
        TBAIv2_rightHits = new RaycastHit[TBAIv2_pointsNumber];
        TBAIv2_leftHits = new RaycastHit[TBAIv2_pointsNumber];
        for (int isRight = 0; isRight <= 1; isRight++)
        {
            for (int i = 0; i < TBAIv2_pointsNumber; i++)
            {
                (isRight == 0 ? TBAIv2_rightPoints : TBAIv2_leftPoints)[i] = new GameObject(name + " TBAIv2 point " + i.ToString()).transform;
                (isRight == 0 ? TBAIv2_rightPoints : TBAIv2_leftPoints)[i].parent = isRight == 0 ? TBAIv2_rightAudio.transform : TBAIv2_leftAudio.transform;
                float xRange = (TBAIv2_range.x + (TBAIv2_range.y - TBAIv2_range.x) * ((float)i / TBAIv2_pointsNumber)) * (isRight == 0 ? 1f : -1f);
                (isRight == 0 ? TBAIv2_rightPoints : TBAIv2_leftPoints)[i].position = new Vector3(transform.position.x + xRange, transform.position.y, transform.position.z);
            }
        }
    }
    /// <summary>
    /// Probes each side from the nearest point to the farthest, and sounds that side's warning at
    /// the first point off the track. The right side is checked first and a warning ends the call,
    /// so the left side is probed only when every right point is fine.
    /// </summary>
    private void UpdateTBAIv2()
    {
        if (TBAIv2_rightPoints == null)
        {
            InitializeTBAIv2();
            return;
        }

        //RIGHT AND LEFT
        Transform curPoint;
        Vector3 curPoint_referencedPos;
        Vector3 curPoint_direction;
        string tagHitted;

        RaycastHit curHit;

        for (int isRight = 0; isRight < 2; isRight++) {
            bool hadFirstHit = false;
            //for all "points"
            for (int i = 0; i < TBAIv2_pointsNumber; i++)
            {                                
                //get the current point and set its referenced/relative pos from start point
                curPoint = (isRight == 0 ?  TBAIv2_rightPoints : TBAIv2_leftPoints)[i];
                // Shifts the point by the start point's offset from the vehicle. The ray direction
                // then reduces to the vehicle's position minus the start point, the same for every
                // point, which points straight down when the start point sits directly above the
                // vehicle.
                curPoint_referencedPos = TBAIv2_startPoint.position + (curPoint.position - transform.position);
                //calculate direction from start to point
                curPoint_direction = (curPoint.position - curPoint_referencedPos).normalized;

                //set audio volume by distance
                float surfRange = 1-((float)i / TBAIv2_pointsNumber);
                // Both sources take the volume of the point being probed, so the warning is louder
                // the nearer the edge: with 10 points it is 1.0 at point 0 and 0.7 at point 3.
                TBAIv2_rightAudio.volume = surfRange;
                TBAIv2_leftAudio.volume = surfRange;

                // A hit on anything not tagged Track, Player or Vehicle, or no hit within 150
                // units, counts as off the track.
                if (Physics.Raycast(curPoint_referencedPos, curPoint_direction, out curHit, 150f))
                {
                    tagHitted = curHit.collider.tag;
                    
                    //DRAW DEBUG LINE
                    Debug.DrawLine(curHit.point + (Vector3.up * 0.5f), curHit.point + (Vector3.up * -0.5f), Color.green, 0.02f);

                    //2A_HP situation check surface start range (2A) - - if hitting NOT on track - -
                    if (tagHitted != "Track" && tagHitted != "Player" && tagHitted != "Vehicle")  
                    {
                        hadFirstHit = true;
                        Debug.DrawLine(curHit.point + (Vector3.up * 1f), curHit.point + (Vector3.up * -1), Color.red, 0.02f);
                        // Starting one side's warning stops the other side's.
                        if(isRight == 0 && !TBAIv2_rightAudio.isPlaying)
                        {
                            TBAIv2_leftAudio.Stop();
                            TBAIv2_rightAudio.Play();
                        }
                        if(isRight == 1 && !TBAIv2_leftAudio.isPlaying)
                        {
                            TBAIv2_rightAudio.Stop();
                            TBAIv2_leftAudio.Play();
                        }
                        return;                       
                    }
                }
                //2B_HP situation check surface start range (2B) - - if NO HIT! - -
                else
                {
                    hadFirstHit = true;
                    if (isRight == 0 && !TBAIv2_rightAudio.isPlaying)
                    {
                        TBAIv2_leftAudio.Stop();
                        TBAIv2_rightAudio.Play();
                    }
                    if (isRight == 1 && !TBAIv2_leftAudio.isPlaying)
                    {
                        TBAIv2_rightAudio.Stop();
                        TBAIv2_leftAudio.Play();
                    }
                    return;
                }
            }

            //AFTER EACH SIDE CHECK: OK POINT -> STOP PLAY
            if (!hadFirstHit)
            {
                // Reaching here means every point on this side hit track, a player or a vehicle,
                // so this side's warning stops.
                if (isRight == 0 && TBAIv2_rightAudio.isPlaying)
                {
                    TBAIv2_rightAudio.Stop();
                }
                if (isRight == 1 && TBAIv2_leftAudio.isPlaying)
                {
                    TBAIv2_leftAudio.Stop();
                }
            }
        }
    }

    //////    \\\\\\\
    /// MOVEMENT  \\\
    //    ||||    \\\\
    private void MoveTrackSplineFollower()
    {
        // Keeps the follower within 10 to 20 units of the vehicle. Closer than 10, it runs at
        // twice maxSpeed to pull away; between 10 and 20, it matches the vehicle's speed; beyond
        // 20, it stops and the vehicle is treated as off the track. farFromTrackSplineFollower is
        // written only when the first test fails.
        float myFollowerDistance = (trackSplineFollower.transform.position - transform.position).magnitude;
        if (myFollowerDistance < (isControlledByPlayer ? 10f : 10f))
            trackSplineFollower.Speed = maxSpeed * 2;
        else if (farFromTrackSplineFollower = myFollowerDistance > (isControlledByPlayer ? 20f : 20f))
        {
            // This far from its follower the vehicle has left the track.
            trackSplineFollower.Speed = 0;
            VehicleOutOfTrack();
        }
        else
            trackSplineFollower.Speed = currentSpeed;
    }
    private void AlignVehicleToLookAtFollower()
    {
        if (!autoAligner)
            return;
        lookAtPoint.position = transform.position;
        lookAtPoint.LookAt(trackSplineFollower.transform);
        // The lerp factor is autoAlignLerpVal * deltaT * curve(speed fraction). A rate of 2.5 at
        // 60 frames a second with a curve value of 1 closes about 4% of the remaining angle per
        // tick.
        transform.rotation = Quaternion.Lerp(transform.rotation, lookAtPoint.rotation, autoAlignLerpVal * deltaT * rotAccBySpeed.Evaluate(getSpeedPerc()));
    }

    //////    \\\\\\\
    /// SPEED ADV \\\
    //    ||||    \\\\

    public bool DEBUG_EnableHP = false;
    private void UpdateFrontFollower()
    {
        // Without calculateBestSpeed nothing here runs, including AI steering and the speed
        // override. UpdateCopilotState turns it on for every vehicle once the race starts.
        if (!calculateBestSpeed)
            return;

        //SETUP FRONT SPEED FOLLOWER
        if (trackSplineFrontFollower == null)
        {
            // Clones the main follower's whole object, takes the follower component from the copy,
            // then puts it on the same spline at the same spot.
            trackSplineFrontFollower = Instantiate(trackSplineFollower.gameObject).GetComponentInChildren<Battlehub.MeshDeformer2.SplineFollow>();
            trackSplineFrontFollower.transform.parent = transform.parent;
            trackSplineFrontFollower.transform.position = trackSplineFollower.transform.position;
            trackSplineFrontFollower.name = "SA_trackSplineFollower of " + name;
            trackSplineFrontFollower.Spline = gameManager.getRaceManager().getTrackManager().getTrackSpline();
            trackSplineFrontFollower.Speed = trackSplineFollower.Speed;
        }

        //MOVE CORRECTLY TRACK SPEED ADV FOLLOWER
        float curFollowerDist = (trackSplineFrontFollower.transform.position - trackSplineFollower.transform.position).magnitude;
        // Keeps the look-ahead follower 15 to 30 units (25 for AI) from the main follower, with
        // the same pull-away, hold and stop scheme as MoveTrackSplineFollower.
        if (curFollowerDist < (isControlledByPlayer ? 15f : 15f))
            trackSplineFrontFollower.Speed = maxSpeed * 1.5f;
        else if (curFollowerDist > (isControlledByPlayer ? 30f : 25f))
            trackSplineFrontFollower.Speed = 0;
        else
            trackSplineFrontFollower.Speed = trackSplineFollower.Speed;


        //DETERMINE IF FINAL DRIVEDIRECTION
        Vector3 followerCurDir = trackSplineFollower.transform.forward;
        Vector3 followerFutureDir = trackSplineFrontFollower.transform.forward;

        Debug.DrawLine(trackSplineFollower.transform.position, trackSplineFollower.transform.position + (followerCurDir * 20), Color.yellow);
        Debug.DrawLine(trackSplineFrontFollower.transform.position, trackSplineFrontFollower.transform.position + (followerFutureDir * 20), Color.red);

        // Sign of the angle from the vehicle's heading to the coming direction, around world up;
        // it picks the AI's steer direction.
        float futurDirSigned = Vector3.SignedAngle(transform.forward, followerFutureDir, Vector3.up);
        // The angle between the two followers' headings measures the coming bend. Above 9 degrees
        // the AI steers with input angle / 90 * 1.5, signed by futurDirSigned: 30 degrees gives
        // 0.5, and 60 or more reaches full lock after Steer's clamp. Below that, the AI steers 0.
        float dirAngle_pb = Vector3.Angle(followerCurDir, followerFutureDir);
        // Maps a turn angle to a speed fraction. 0° gives full speed and 45° gives 0.5. 90° and
        // sharper turns give 0.
        float percOfSpeedByAngle_pb = Mathf.Clamp01(1 - (dirAngle_pb / 90));

        //DETERMINE STEER DIRECTION (ONLY IF AI)
        if (!isControlledByPlayer && dirAngle_pb / 90 > 0.1f)
            Steer((dirAngle_pb / 90) * 1.5f * (futurDirSigned > 0 ? 1 : -1));
        else if (!isControlledByPlayer)
            Steer(0);

        //COMPARE CUR. SPEED AND SUGGESTED
        curSuggestedSpeed = maxSpeed * (percOfSpeedByAngle_pb);
        // Above the suggested speed with the override on, the vehicle brakes with strength 1 -
        // suggested / current, clamped to 0.75..1. It also stores suggested / current, clamped to
        // 0.1..0.5, as the next throttle. Example: maxSpeed 25 and a 45 degree bend suggest 12.5;
        // at 20 m/s the ratio is 0.625, so braking is 0.75 and the stored throttle is 0.5.
        // Otherwise -2 clears the override.
        if (bestSpeedOverrideControls && currentSpeed > curSuggestedSpeed)
        {
            Brake(Mathf.Clamp(1 - (curSuggestedSpeed / currentSpeed), 0.75f, 1));
            suggestedSpeedOverriddenInput = Mathf.Clamp(curSuggestedSpeed / currentSpeed, 0.1f, 0.5f);
        }
        else suggestedSpeedOverriddenInput = -2;
    }

    //////    \\\\\\\
    ///  POSITION   \\
    //    ||||     \\\\

    IEnumerator PositionAdviserCheck()
    {
        // Checks every 0.5 s. lastPos changes only when an announcement is made, so a change that
        // happened while the adviser was off is spoken once it comes on.
        if (raceFinished)
            yield return null;

        if (gameManager.getRaceManager().raceStarted && positionAdviser && lastPos != curPosition)
        {
            if (tellOnlyNumber)
            {
                // curPosition - 1 indexes the ordinal list, so position 3 speaks entry 2.
                gameManager.getNotificator().SpecificNotify(positionNumbersInternalCode[curPosition - 1], true, true, null, false, true, false);
            }
            else if (lastPos > curPosition)
            {
                gameManager.getNotificator().RandomNotify(positionUpInternalCode, true, true, null, false, true, false);
            }
            else if (lastPos < curPosition)
            {
                gameManager.getNotificator().RandomNotify(positionDownInternalCode, true, true, null, false, true, false);
            }
            lastPos = curPosition;
        }
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(PositionAdviserCheck());
    }

    //////    \\\\\\\
    /// SIDE FUNC \\\\
    //    ||||     \\\\

    private void OnCollisionEnter(Collision collision)
    {
        // Collision sounds play only in physics mode. Hits with objects tagged Vehicle sound as
        // metal and anything else as terrain, both at medium intensity.
        if (!usePhysicsCollisions)
            return;

        if (collision.collider.CompareTag("Vehicle"))
            DoMetalHitSound();
        else
            DoTerrainHitSound();
    }

    /// <summary>
    /// Called when the vehicle is too far from its follower: the player is told of a crash, crash
    /// and glass sounds play, and the vehicle is put back on the follower.
    /// </summary>
    public void VehicleOutOfTrack()
    {
        if (isControlledByPlayer)
            gameManager.getPlayer().VehicleCrashed();
        DoCrashSound();
        DoCrashParticles();
        StartToCenterVehicle();
    }

    #region VEHICLE_SOUND_EFFECTS

    /// <summary>
    /// Plays a random clip from clips. If the source is busy, forceToStop true cuts it off, while
    /// false leaves it playing and skips this call. The integer Random.Range excludes its upper
    /// bound, so every index can come up; clips must not be empty.
    /// </summary>
    public void PlaySourceArrayOfClips(AudioSource sourceToPlay, AudioClip[] clips, bool forceToStop = true, bool setLoop = false)
    {
        if (sourceToPlay.isPlaying)
        {
            if (forceToStop == true)
                sourceToPlay.Stop();
            else
                return;
        }

        AudioClip clipToPlay = clips[Random.Range(0, clips.Length)];
        sourceToPlay.clip = clipToPlay;
        sourceToPlay.loop = setLoop;
        sourceToPlay.Play();
    }

    /// <summary>
    /// A delayed start plays the sound once, after 0.1 to 2 seconds.
    /// </summary>
    protected void DoStartEngineSound(bool startWithSomeDelay)
    {
        // ChangeEngineState asks for the delay for AI vehicles, so their engine starts are spread
        // out.
        if (startWithSomeDelay)
        {
            StartCoroutine(DoStartEngineSoundWithSomeDelay());
            return;
        }
        engineStartAudio.clip = engineStartClip;
        engineStartAudio.loop = false;
        engineStartAudio.Play();
    }

    IEnumerator DoStartEngineSoundWithSomeDelay()
    {
        float rndDelay = UnityEngine.Random.Range(0.1f,2f);
        yield return new WaitForSeconds(rndDelay);
        DoStartEngineSound(false);
    }

    protected void DoEngineSound()
    {
        // The engine sound is left alone until the player's camera exists; once assigned, that
        // camera is kept.
        if (engineAudio.mainCamera == null && gameManager.getPlayer().PlayerCamera != null)
            engineAudio.mainCamera = gameManager.getPlayer().PlayerCamera;

        if (engineAudio.mainCamera == null)
            return;

        if (engineState == EngineStates.Off)
        {
            engineAudio.engineCurrentRPM = 0;            
        }
        else if(engineState == EngineStates.On)
        {
            // RPM follows gear life, so it climbs through each gear and drops on a shift. With
            // maxRPMLimit 7000, a gear life of 0.5 gives 3500, and 0.1 gives 700, which is raised
            // to engineMinRMP.
            engineAudio.engineCurrentRPM = engineAudio.maxRPMLimit * getCurrentGearLife();
            engineAudio.engineCurrentRPM = Mathf.Clamp(engineAudio.engineCurrentRPM, engineMinRMP, engineAudio.maxRPMLimit);
        }
    }

    protected void DoGearChangeSound(bool increment)
    {
        // Does not interrupt a gear sound that is still playing.
        PlaySourceArrayOfClips(gearChangeAudio, increment == true ? gearChangeIncrementClips : gearChangeDecrementClips, false, false);
    }

    protected void DoBrakeSound()
    {
        // Brake calls this on every tick that slows forward motion; forceToStop false keeps one
        // clip playing instead of restarting it each time.
        PlaySourceArrayOfClips(brakeAudio, brakeClips, false, false);
    }

    protected void DoSkidSound() {
        // Steer calls this on every qualifying tick, so a playing skid continues until
        // GenerateSkid stops it.
        PlaySourceArrayOfClips(skidAudio, skidClips, false, false);
    }

    protected void DoMetalHitSound(int intensity = 2)
    {
        // Intensity 1 is low, 2 medium and 3 high; other values are clamped into that range.
        // Unlike the other helpers, these cut off an impact sound that is still playing.
        intensity = Mathf.Clamp(intensity, 1, 3);
        PlaySourceArrayOfClips(metalImpactAudio, intensity == 3 ? metalImpactHighClips : (intensity == 2 ? metalImpactMediumClips : metalImpactLowClips));
    }

    protected void DoTerrainHitSound(int intensity = 2)
    {
        intensity = Mathf.Clamp(intensity, 1, 3);
        PlaySourceArrayOfClips(terrainImpactAudio, intensity == 3 ? terrainImpactHighClips : (intensity == 2 ? terrainImpactMediumClips : terrainImpactLowClips));
    }

    protected void DoCrashSound()
    {
        // Neither the crash nor the glass sound interrupts a copy already playing.
        PlaySourceArrayOfClips(crashAudio, crashClips, false, false);
        PlaySourceArrayOfClips(brokenGlassAudio, brokenGlassClips, false, false);
    }

    protected void DoCrashParticles()
    {

    }
    #endregion VEHICLE_SOUND_EFFECTS

    #region IN_RACE_EVENTS
    private void UpdateRaceInfos()
    {
        // Runs only on race ticks, after movement and friction.
        curLapTime += deltaT;
        curTotalTime += deltaT;
    }
    /// <summary>
    /// lapDone starts at -1, so the first crossing of the line only starts lap 0. Best lap is
    /// recorded once a full lap is done, when lapDone &gt; 0. The race ends once lapDone reaches
    /// the race's lap count.
    /// </summary>
    public void LapDone()
    {
        // trackIndex returns to 0 and curLapTime restarts on every crossing, including the first
        // one, which discards the time spent before reaching the line.
        lapDone++;
        trackIndex = 0;
        if (lapDone > 0)
        {
            // With no lap recorded yet (bestLapTime 0), the first completed lap becomes the best.
            if (curLapTime < bestLapTime || bestLapTime == 0)
            {
                bestLapTime = curLapTime;
                BestLapTimeDone();
            }
        }
        curLapTime = 0;
        // With 3 laps, the race ends on the crossing that makes lapDone 3; earlier crossings
        // re-rank the vehicle instead.
        if (lapDone >= gameManager.getRaceManager().selectedRace.laps)
        {
            RaceFinished();
        }
        else
            UpdatePositionByLapDone();
    }
    private void BestLapTimeDone() {

    }
    public void PassedTrackBlock(TrackBlock trackBlock)
    {
        trackIndex = trackBlock.TrackBlockIndex;
        // The last block of its parent is skipped, leaving the ranking there to LapDone. Only the
        // player's call asks the other vehicles to re-rank too.
        if (trackIndex != trackBlock.transform.parent.childCount - 1)
        {
            UpdatePositionByPassedTrackblock(isControlledByPlayer);
        }
    }
    /// <summary>
    /// Counts the vehicles ahead: more laps, or the same lap and a higher block index, or the same
    /// block and nearer to the next block. Vehicles behind or level go into vehiList; with recall
    /// true, each of them re-ranks itself once, without further recall.
    /// </summary>
    public void UpdatePositionByPassedTrackblock(bool recall = false)
    {
        // Once the player's race is finished, this method leaves every standing unchanged.
        if (gameManager.getPlayer().Vehicle.raceFinished)
            return;
        int newPos = 1;

        System.Collections.Generic.List<Vehicle> vehiList = new System.Collections.Generic.List<Vehicle>();

        foreach (Vehicle v in gameManager.getRaceManager().allVehicles)
        {
            if (v == this)
                continue;
            if (v.lapDone > lapDone)
            {
                newPos++;
                continue;
            }
            else if (v.lapDone == lapDone)
            {

                if (v.trackIndex > trackIndex)
                {
                    newPos++;
                    continue;
                }
                else if (v.trackIndex == trackIndex)
                {
                    Transform nextTB = null;
                    // Ties on the final block have no next block to compare against, so such a
                    // vehicle is neither counted ahead nor queued.
                    if (trackIndex + 1 < gameManager.getRaceManager().getTrackManager().TrackBlocksParent.childCount)
                    {
                        nextTB = gameManager.getRaceManager().getTrackManager().TrackBlocksParent.GetChild(trackIndex + 1);
                        float distOtherTB_Vehi = (v.transform.position - nextTB.position).magnitude;
                        // Example: if the other vehicle is 8 units from the next block and this
                        // one is 12, the other counts as ahead.
                        float distCurTB_Vehi = (transform.position - nextTB.position).magnitude;

                        // Debug lines are drawn only for the player, for a quarter of a second.
                        if (isControlledByPlayer)
                        {
                            Debug.DrawLine(transform.position, nextTB.position, Color.green, 0.25f);
                            Debug.DrawLine(v.transform.position, nextTB.position, Color.blue, 0.25f);
                        }

                        if (distOtherTB_Vehi < distCurTB_Vehi)
                        {
                            newPos++;
                            continue;
                        }
                        else
                        {
                            vehiList.Add(v);
                            continue;
                        }
                    }
                }
                else
                {
                    vehiList.Add(v);
                    continue;
                }
            }
            else
            {
                vehiList.Add(v);
                continue;
            }
        }
        if (recall)
        {
            foreach (Vehicle v in vehiList)
            {
                if (v == this)
                    continue;
                v.UpdatePositionByPassedTrackblock(false);
            }
        }
        curPosition = newPos;
    }
    /// <summary>
    /// Re-ranks this vehicle every 0.15 s, so standings also change between block crossings; the
    /// re-rank is skipped while the vehicle is on the last block.
    /// </summary>
    IEnumerator UpdatePositionByTrackBlockDistance()
    {
        if (gameManager.getPlayer().Vehicle.raceFinished)
            yield return null;
        if (gameManager.getRaceManager().getTrackManager().TrackBlocksParent == null)
            yield return null;
        if (trackIndex != gameManager.getRaceManager().getTrackManager().TrackBlocksParent.childCount - 1)
        {
            UpdatePositionByPassedTrackblock();
        }
        yield return new WaitForSeconds(0.15f);
        StartCoroutine(UpdatePositionByTrackBlockDistance());
    }
    /// <summary>
    /// Re-ranks right after a lap: another vehicle counts as ahead if it has more laps or a higher
    /// block index.
    /// </summary>
    private void UpdatePositionByLapDone()
    {
        int newPos = 1;
        foreach (Vehicle v in gameManager.getRaceManager().allVehicles)
        {
            if (v == this)
                continue;
            if (v.lapDone > lapDone || v.trackIndex > trackIndex)
            {
                newPos++;
            }
        }
        curPosition = newPos;
    }
    /// <summary>
    /// Places this vehicle one position behind passedVehicle's current standing.
    /// </summary>
    private void UpdatePositionByPassedVehicle(Vehicle passedVehicle) {
        if (gameManager.getPlayer().Vehicle.raceFinished)
            return;
        curPosition = passedVehicle.curPosition + 1;


    }
    public void RaceFinished()
    {
        ///AVOID TO EXECUTE MUTLIPLE TIME
        if (raceFinished)
            return;

        raceFinished = true;
        // Points are handed out only within a championship. The player's points and race credits
        // go to the player's save, and an AI's points are saved under its contestant name.
        if (gameManager.getRaceManager().selectedChampionship != null)
        {
            points = gameManager.getRaceManager().selectedChampionship.getPointsByPosition(curPosition);
            if (isControlledByPlayer)
            {
                credits = gameManager.getRaceManager().selectedRace.getCreditsByPosition(curPosition);
                SaveDataManager.AddPlayerCredits(credits);
                SaveDataManager.AddPlayerChampionshipPoints(gameManager.getRaceManager().selectedChampionship.type, points);
            }
            else {
                SaveDataManager.AddContestantChampionshipPoints(contestant.name, points);
            }

        }
        // Only the player's finish hides the indicators and tells the race manager.
        if (isControlledByPlayer)
        {
            indicatorsParent.gameObject.SetActive(false);
            gameManager.getRaceManager().RaceFinished();
        }

    }
    #endregion IN_RACE_EVENTS

}

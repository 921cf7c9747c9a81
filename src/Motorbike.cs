/*
 * Tilts a motorbike's visual pivot into turns and feeds a pilot Animator from speed and steering.
 * Steer turns the input and speed ratio into a lean angle, stores it in currentInclination,
 * applies it to a helper transform made in Start, and eases bikePivot toward that helper.
 * GenerateSkid and the steering flags read the same stored lean, so they reflect the last Steer
 * call. Start must run before Steer because the helper transform does not exist until then.
 */
using UnityEngine;

public class Motorbike : Vehicle
{
    [Header("Motorbike Variables")]
    [Space(30)]
    [SerializeField]
    private Transform bikePivot;
    [Header("Motorbike Inclination")]
    [SerializeField]
    private float maxInclination = 10;
    [SerializeField]
    private AnimationCurve inclinationCurveBySpeed;
    [SerializeField]
    private AnimationCurve inclinationCurveByInput;
    [Header("Pilot Animation")]
    [SerializeField]
    private Animator pilotAnimator;
    private Transform inclinationTransform;
    private float currentInclination;

    protected override void Awake()
    {
        base.Awake();
    }   //Awake function --- END

    protected override void Start()
    {
        base.Start();

        //Create a transform that will represent the correct inclination
        inclinationTransform = new GameObject(this.name + " inclinationTransform").transform;
        inclinationTransform.parent = this.transform;
        inclinationTransform.position = bikePivot.position;

        // An Animator assigned in the inspector is kept; only when none is set is one searched for
        // on this object and its children.
        if(pilotAnimator == null)
        {
            pilotAnimator = GetComponentInChildren<Animator>();
        }
    }   //Start function --- END

    protected override void Update()
    {
        base.Update();

        UpdatePilotAnimatorSpeedParameters();
    }   //Update function --- END

    public override void Accelerate(float input)
    {
        base.Accelerate(input);
    }   //Accelerate function --- END

    public override void Steer(float input)
    {
        // The lean has the opposite sign to the input. If both curves return 1, input 0.5 with
        // maxInclination 10 gives -0.5 * 10 = -5 degrees. The 0.001 offset samples the speed curve
        // just above 0 at a standstill.
        currentInclination = -input * maxInclination * inclinationCurveByInput.Evaluate(Mathf.Abs(input)) * inclinationCurveBySpeed.Evaluate(0.001f + Mathf.Abs(currentSpeed / maxSpeed));

        inclinationTransform.localRotation = Quaternion.Euler(0, 0, currentInclination);

        // A factor of 3 * deltaTime closes about 5% of the remaining gap per call at 60 fps, so
        // the lean eases in, and only while Steer keeps being called.
        bikePivot.localRotation = Quaternion.Lerp(bikePivot.localRotation, inclinationTransform.localRotation, 3 * Time.deltaTime);

        //Pilot animator
        float steerPercentage = currentInclination / maxInclination;
        // Because the lean is inverted, negative input gives a positive ratio and sets
        // IsSteeringLeft. Input -0.5 with both curves at 1 gives 5 / 10 = 0.5. Ratios between
        // -0.35 and 0.35 clear both flags.
        pilotAnimator.SetBool("IsSteeringLeft", steerPercentage >= 0.35f);
        pilotAnimator.SetBool("IsSteeringRight", steerPercentage <= -0.35f);
        

        base.Steer(input);
    }   //Steer function --- END

    public override void GenerateSkid(float input)
    {
        // The input argument is unused; the skid depends on the lean stored by the last Steer call
        // and on speed, or on blind mode alone once the lean is large enough.
        if (Mathf.Abs(currentInclination / maxInclination) >= 0.35f)
        {
            if (Mathf.Abs(currentSpeed / maxSpeed) >= 0.35f || gameManager.blindMode)
            {
                DoSkidSound();
            }
            else
            {
                skidAudio.Stop();
            }
        }
        else
        {
            skidAudio.Stop();
        }
    }   //GenerateSkid function --- END

    public override void Brake(float input)
    {
        base.Brake(input);
    }   //Brake function --- END

    private void UpdatePilotAnimatorSpeedParameters()
    {
        float speedPercentage = Mathf.Abs(currentSpeed / maxSpeed);
        // Idle requires a forward speed ratio below 0.05, the same ratio that Vel1 starts from, so
        // reversing turns off every speed flag.
        pilotAnimator.SetBool("IsIdle", currentSpeed >= 0.0f && speedPercentage < 0.05f);
        // Vel1 and Vel2 use the absolute ratio, so they ignore direction; a ratio of exactly 0.05
        // sets none of the three flags.
        pilotAnimator.SetBool("IsVel1", (speedPercentage > 0.05) && (speedPercentage <= 0.35f));
        pilotAnimator.SetBool("IsVel2", speedPercentage > 0.35f);
        
    }
}

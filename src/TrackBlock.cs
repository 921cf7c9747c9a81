/*
 * Marks one segment of a track. When a Vehicle enters its trigger, the vehicle is told which block
 * it passed, and CustomCall plays the spoken phrases chosen for the block's type. Awake snaps the
 * block to its first child's position and hooks up an optional SoundIndicator, while Start tags
 * the block, widens its collider from the track's average width and hides that child. TrackManager
 * fills in the index and the next and previous links, which form a ring. Once the player's race
 * ends, the collider is switched off.
 */
using UnityEngine;


public class TrackBlock : SceneObject
{
	[Header("Main")]
	[SerializeField] trackBlockType type = trackBlockType.Now;

	[Header("Voice Phrases")]
	[SerializeField]
	string[] acceleratePhrases, slowDownPhrases, brakePhrases,
    
    straightPhrases, straightLeftPhrases, straightRightPhrases, LeftCurveEasyPhrases, LeftCurveHardPhrases, RightCurveEasyPhrases, RightCurveHardPhrases,
    turnLeftPhrases, turnRightPhrases, theOtherWayNowPhrases, nowPhrases, completedActionPhrases, useNOS_Phrases,
	obstacleOnLeftPhrases, obstacleOnRightPhrases;

	[Header("Collider")]
	[SerializeField] bool useTrackWidthToSetColliderWidth = true;

	[Header("NO-EDIT")]
	[Space(35)]
	public int TrackBlockIndex;
	public TrackBlock nextTrackBlock, lastTrackBlock;

	BoxCollider myBoxCollider;
	SoundIndicator mySoundIndicator;


    public enum trackBlockType { Accelerate, SlowDown, Brake, Straight, StraightLeft, StraightRight, LeftCurveEasy, LeftCurveHard, RightCurveEasy, RightCurveHard, TurnLeft, TurnRight, TheOtherWayNow, Now, CompletedAction, UseNOS, ObstacleOnLeft, ObstacleOnRight }




	public trackBlockType Type => type;

	protected override void Awake()
	{
		base.Awake();

		// Expects at least one child. If that child is offset, the block moves to the child's
		// world position first and the child is zeroed afterwards, since moving the parent carries
		// the child along; a child at local (0,0,5) leaves the block where the child was and the
		// child at the block's origin.
		if (transform.GetChild(0).localPosition != Vector3.zero)
		{
			transform.position = transform.GetChild(0).position;
			transform.GetChild(0).localPosition = Vector3.zero;
		}

		myBoxCollider = this.GetComponent<BoxCollider>();

		SoundIndicatorInitialization();
	}


	protected override void Start()
	{
		base.Start();

		this.tag = "Track";

		if (useTrackWidthToSetColliderWidth)
			myBoxCollider.size = new Vector3(gameManager.getRaceManager().getTrackManager().AverageTrackWidth * 1.5f, myBoxCollider.size.y, myBoxCollider.size.z);

		transform.GetChild(0).gameObject.SetActive(false);
    }


	protected override void Update()
	{
		base.Update();

		// Checked every frame; nothing here turns the collider back on.
		if (gameManager.getPlayer().Vehicle.raceFinished)
			myBoxCollider.enabled = false;
	}

	public void CustomCall()
	{
		// Uses the SoundIndicator found in Awake, which now holds the phrases for this block's
		// type.
		mySoundIndicator.PlaySound();
	}

	private void OnTriggerEnter(Collider other)
	{
		var vehicle = other.GetComponent<Vehicle>();
		if (vehicle != null)
		{
			vehicle.PassedTrackBlock(this);
		}
	}


	void SoundIndicatorInitialization()
	{
		mySoundIndicator = this.GetComponent<SoundIndicator>();
		
		// A block without a SoundIndicator skips the phrase setup entirely.
		if(mySoundIndicator == null)
			return;

		// Each enum value hands over the phrase array of the matching name.
		switch (type)
		{
			case trackBlockType.Accelerate:
				mySoundIndicator.TextsToNotify = acceleratePhrases;
				break;
            
            case trackBlockType.SlowDown:
				mySoundIndicator.TextsToNotify = slowDownPhrases;
				break;
        
            case trackBlockType.Brake:
				mySoundIndicator.TextsToNotify = brakePhrases;
				break;

            case trackBlockType.Straight:
                mySoundIndicator.TextsToNotify = straightPhrases;
                break;

            case trackBlockType.StraightLeft:
                mySoundIndicator.TextsToNotify = straightLeftPhrases;
                break;

            case trackBlockType.StraightRight:
                mySoundIndicator.TextsToNotify = straightRightPhrases;
                break;

            case trackBlockType.LeftCurveEasy:
                mySoundIndicator.TextsToNotify = LeftCurveEasyPhrases;
                break;

            case trackBlockType.LeftCurveHard:
                mySoundIndicator.TextsToNotify = LeftCurveHardPhrases;
                break;

            case trackBlockType.RightCurveEasy:
                mySoundIndicator.TextsToNotify = RightCurveEasyPhrases;
                break;

            case trackBlockType.RightCurveHard:
                mySoundIndicator.TextsToNotify = RightCurveHardPhrases;
                break;

            case trackBlockType.TurnLeft:
                mySoundIndicator.TextsToNotify = turnLeftPhrases;
                break;

            case trackBlockType.TurnRight:
                mySoundIndicator.TextsToNotify = turnRightPhrases;
                break;

            case trackBlockType.TheOtherWayNow:
                mySoundIndicator.TextsToNotify = theOtherWayNowPhrases;
                break;

            case trackBlockType.Now:
                mySoundIndicator.TextsToNotify = nowPhrases;
                break;

			case trackBlockType.CompletedAction:
                mySoundIndicator.TextsToNotify = completedActionPhrases;
                break;

			case trackBlockType.UseNOS:
                mySoundIndicator.TextsToNotify = useNOS_Phrases;
                break;

			case trackBlockType.ObstacleOnLeft:
                mySoundIndicator.TextsToNotify = obstacleOnLeftPhrases;
                break;

			case trackBlockType.ObstacleOnRight:
                mySoundIndicator.TextsToNotify = obstacleOnRightPhrases;
                break;
		}
	}

	
}

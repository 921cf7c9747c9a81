/*
 * Holds per-track data and builds the chain of TrackBlocks. Awake tags every child as "Track",
 * finds the track spline and the TrackBlocks parent, and links all block children into a ring in
 * sibling order. Start grid slots are read lazily from gridsParent's children, and the object's
 * own trigger counts a lap for any Vehicle that enters it. FillWithEmptyTrackblocks inserts one
 * extra block after each existing block, relinking both the ring and the sibling order.
 * RemoveEmptyTrackblocks deletes those blocks again, and filledWithEmptyTrackblocks records which
 * state the track is in.
 */
using UnityEngine;
using Battlehub.MeshDeformer2;

public class TrackManager : SceneObject
{
	[Header("Main")]
	[SerializeField] string trackName = "Tracciato Bellissimo";
    [SerializeField]float averageTrackWidth = 10;

	[Header("Start Grid")]
    [SerializeField] Transform gridsParent;
	/// <summary>
	/// Starts empty so the GridPositions getter knows it must fill it.
	/// </summary>
	Transform[] gridPositions = new Transform[0];

	[Header("Track Blocks")]
	[SerializeField] Transform trackBlocksParent;

	[Header("Empty Track Blocks")]
	public bool filledWithEmptyTrackblocks;
	[SerializeField] GameObject EmptyTrackblockPrefab;


	SplineBase trackSpline;

	public float AverageTrackWidth => averageTrackWidth;

	public Transform[] GridPositions
	{
		get
		{
			// Filled once from gridsParent's children in order; with no children the array stays
			// empty and the fill is retried on every read.
			if (gridPositions.Length == 0)
			{
				gridPositions = new Transform[gridsParent.childCount];

				for (int i = 0; i < gridPositions.Length; i++)
				{
					gridPositions[i] = gridsParent.GetChild(i);
				}
			}
			return gridPositions;
		}
	}
	public Transform TrackBlocksParent => trackBlocksParent;



	protected override void Awake()
	{
		base.Awake();

		trackSpline = GetComponentInChildren<SplineBase>();

		// GetComponentsInChildren includes this object's own transform, so the manager is tagged
		// too.
		foreach(Transform child in GetComponentsInChildren<Transform>())
		{
			child.tag = "Track";
		}

		if (trackBlocksParent == null)
			trackBlocksParent = GameObject.Find("TrackBlocks").transform;

		SetTrackblocksIndexes();
    }




    protected override void Start()
	{
		base.Start();
    }



	protected override void Update()
	{
		base.Update();

		if(Input.GetKeyDown(KeyCode.K))
			ScreenCapture.CaptureScreenshot("MenuScreen");
	}

	private void OnTriggerEnter(Collider other)
	{
		Vehicle vehicle = other.GetComponent<Vehicle>();

		if (vehicle != null)
		{
			vehicle.LapDone();
		}
	}


	public SplineBase getTrackSpline()
	{
		// Returns the cached spline when there is one. Otherwise it searches the whole scene, and
		// if that fails it logs an error and returns null.
		if (trackSpline != null)
			return trackSpline;


		trackSpline = FindObjectOfType<SplineBase>();

		if (trackSpline != null)
			return trackSpline;


		Debug.LogError("ERRORE! trackSpline non trovato");
		return null;
	}



	void SetTrackblocksIndexes()
	{
		// Every child must carry a TrackBlock. With three children the links are 0→1→2→0, and
		// block 0's lastTrackBlock becomes block 2 because it is written on the final pass.
		for (int i = 0; i < trackBlocksParent.childCount; i++)
		{
			TrackBlock tb = trackBlocksParent.GetChild(i).GetComponent<TrackBlock>();

			tb.TrackBlockIndex = i;

			TrackBlock nextTb;

			if (i < trackBlocksParent.childCount - 1)
			{
				nextTb = trackBlocksParent.GetChild(i + 1).GetComponent<TrackBlock>();
			}
			else //è l'ultimo,
			{
				nextTb = trackBlocksParent.GetChild(0).GetComponent<TrackBlock>();
			}

			tb.nextTrackBlock = nextTb;

			nextTb.lastTrackBlock = tb;
		}
	}

	void FillWithEmptyTrackblocks()
	{
		// When already filled, the empties are removed and the method runs again; that second call
		// sees the flag cleared by RemoveEmptyTrackblocks, so the recursion goes only one level
		// deep.
		if(filledWithEmptyTrackblocks) // reset
		{
			RemoveEmptyTrackblocks();
			FillWithEmptyTrackblocks();
			return;
		}


		if (trackBlocksParent == null)
		{
			GameObject trackBlocksGO = GameObject.Find("TrackBlocks");
			if (trackBlocksGO != null)
				trackBlocksParent = trackBlocksGO.transform;
		}


		if (trackBlocksParent == null)
		{
			Debug.LogError("Errore, impossibile ottenere il trackBlocksParent");
			return;
		}


		
		// Rebuilds the ring from the current children, so each tb.nextTrackBlock below points to
		// an original neighbour.
		SetTrackblocksIndexes();


		// The count is taken before instantiating; new blocks are appended as later children, so
		// the loop visits only the original blocks.
		int noOfTrackBlocks = trackBlocksParent.childCount;
		for (int i = 0; i < noOfTrackBlocks; i++)
		{
			TrackBlock tb = trackBlocksParent.GetChild(i).GetComponent<TrackBlock>();



			GameObject EmptyTrackblockGO = Instantiate(EmptyTrackblockPrefab, trackBlocksParent, true);

			TrackBlock emptyTrackblock = EmptyTrackblockGO.GetComponent<TrackBlock>();

			emptyTrackblock.transform.position = getMiddlePointBtw2Trackblocks(tb, tb.nextTrackBlock);

			emptyTrackblock.transform.LookAt(tb.nextTrackBlock.transform);

			emptyTrackblock.transform.localScale = tb.transform.localScale;



			// Splices the new block between tb and its old next in both directions: A→B becomes
			// A→E→B.
			emptyTrackblock.lastTrackBlock = tb;
			emptyTrackblock.nextTrackBlock = tb.nextTrackBlock;

			tb.nextTrackBlock = emptyTrackblock;
			emptyTrackblock.nextTrackBlock.lastTrackBlock = emptyTrackblock;
		}

		// Moves each inserted block, found by name, to the sibling slot right after its
		// predecessor.
		foreach(TrackBlock tb in FindObjectsOfType<TrackBlock>())
		{
			if (tb.name.Contains("EmptyTrackBlock"))
				tb.transform.SetSiblingIndex(tb.lastTrackBlock.transform.GetSiblingIndex() + 1);
		}


		filledWithEmptyTrackblocks = true;
	}

	void RemoveEmptyTrackblocks()
	{
		if(trackBlocksParent.childCount > 0)
		{
			// Searches the whole scene for blocks by name and destroys them at once.
			foreach(TrackBlock tb in FindObjectsOfType<TrackBlock>())
			{
				if(tb.name.Contains("EmptyTrackBlock"))
					DestroyImmediate(tb.gameObject);
			}
		}

		filledWithEmptyTrackblocks = false;
	}


	Vector3 getMiddlePointBtw2Trackblocks(TrackBlock t1, TrackBlock t2)
	{
		Vector3 res, v1, v2, midPoint, intersectionVector, t2dir, t2Dir_middle1_Dir;
		// v1 is a point 1000 units ahead of t1, and v2 is a point 1000 units behind t2.
		v1 = t1.transform.position + t1.transform.forward * 1000;
		v2 = t2.transform.position + t2.transform.forward * (-1000);
		intersectionVector = getIntersectionBtw2Vectors2D(v1, v2);

		t2dir = t2.transform.position - t1.transform.position;
		midPoint = t1.transform.position + t2dir / 2;
		t2Dir_middle1_Dir = (intersectionVector - midPoint) / 2;


		// A zero intersection result falls back to the plain midpoint of the two block positions;
		// blocks at (0,0,0) and (10,0,4) give (5,0,2).
		if (intersectionVector == Vector3.zero)
		{
			res = midPoint;
		}
		else
		{
			res = t2Dir_middle1_Dir;
		}

        return res;
	}


	Vector2 getIntersectionBtw2Vectors2D(Vector2 v1, Vector2 v2)
	{
		Vector2 res2 = new Vector2(0, 0);
		IsParallel(v1, v2);

		return res2;
	}


	bool IsParallel(Vector2 v1, Vector2 v2)
	{
		// Angles of 25 degrees or less, or 155 or more, count as parallel: 30 gives false and 160
		// gives true.
		if (Vector2.Angle(v1, v2) <= 25 || Vector2.Angle(v1, v2) >= 155)
			return true;
		else
			return false;
	}


}

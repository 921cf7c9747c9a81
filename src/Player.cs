/*
 * Player-controlled vehicle: builds a follow camera as a child at startup, then each frame feeds
 * the Accelerate and Steer input axes to the Vehicle on the same object.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class Player : SceneObject
{
    [Header("Player Camera Settings")]
    [SerializeField] Vector3 cameraOffset = new Vector3(0f, 3f, -8f);
    [SerializeField] float cameraX_Rotation = 5f;

    Camera playerCamera;
    public Camera PlayerCamera { get { return playerCamera; } }

    Vehicle vehicle;
    public Vehicle Vehicle { get { return vehicle; } }

    bool usingGamepad;

    protected override void Awake()
    {
        base.Awake();

        tag = "Player";

        // ProcessInputs uses this every frame, so a Vehicle must sit on the same GameObject.
        vehicle = GetComponent<Vehicle>();
        
        // Created at runtime with its own AudioListener and parented here so it follows the
        // player, at cameraOffset in local space (default 3 up, 8 behind), tilted by
        // cameraX_Rotation degrees about its local X axis.
        playerCamera = new GameObject("PlayerCamera").AddComponent<Camera>();
        playerCamera.gameObject.AddComponent<AudioListener>();
        playerCamera.transform.parent = transform;
        playerCamera.transform.localPosition = cameraOffset;
        playerCamera.transform.localRotation = Quaternion.identity;
        playerCamera.transform.Rotate(Vector3.right, cameraX_Rotation, Space.Self);
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();

        ProcessInputs();
    }


    public void VehicleCrashed()
    {

    }

    void ProcessInputs()
    {
        vehicle.Accelerate(Input.GetAxis("Accelerate"));
        vehicle.Steer(Input.GetAxis("Steer"));
    }
}

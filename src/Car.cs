using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Adds nothing to Vehicle; every lifecycle call goes straight to the base.
/// </summary>
public class Car : Vehicle
{
    protected override void Awake()
    {
        base.Awake();
    }   //Awake function --- END

    protected override void Start()
    {
        base.Start();
    }   //Start function --- END

    protected override void Update()
    {
        base.Update();
    }   //Update function --- END
}

/*
 * Scene object with no behaviour beyond SceneObject's hooks, including the Persistent scene load.
 */
using UnityEngine;

public class ScenarioManager : SceneObject
{
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }
}

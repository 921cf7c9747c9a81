/*
 * Every frame, keeps the fog transform 1.46 units below this object.
 */
using UnityEngine;

public class FogTumbleweedMove : MonoBehaviour
{
    private const float INDENT_DOWN = 1.46f;

    public Transform fog;

    void Update()
    {
        fog.position = new Vector3(transform.position.x, transform.position.y - INDENT_DOWN, transform.position.z);
    }
}

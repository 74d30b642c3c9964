/*
 * Spins its object about its own Y axis by speed degrees per second.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    public float speed = 3;
    Transform t;

    void OnEnable()
    {
        t = transform;
    }

    void Update()
    {
        t.Rotate(0, speed * Time.deltaTime, 0);
    }
}

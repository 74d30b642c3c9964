/*
 * Repeats a lap along the toExit waypoints, and each lap snaps back to the first point. It keeps
 * going until collider c becomes enabled, while StartEmit ramps two particle emissions at
 * EmissionSpeed per second up to 35. The start waits waitForStart seconds, and each lap ends with
 * a one-second pause.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialPath1 : MonoBehaviour {
    public Transform[] toExit = new Transform[10];
    public float speed = 3.0f, EmissionSpeed = 2f, waitForStart = 1;
    ParticleSystem.EmissionModule e;
    ParticleSystem.EmissionModule e1;
    public ParticleSystem p, p1;
    Transform t;
    public Collider c;
    bool active, key;
    float dist;
    private void Start()
    {
        t = transform;
        StartCoroutine(StartEmit());
        StartCoroutine(goToExit());
    }    
    IEnumerator StartEmit()
    {
        e = p.emission;
        e1 = p1.emission;
        yield return new WaitForSeconds(0.5f);
        while (e.rate.constantMax < 35f)
        {
            e1.rate = new ParticleSystem.MinMaxCurve(e1.rate.constantMax + Time.deltaTime * EmissionSpeed);
            e.rate = new ParticleSystem.MinMaxCurve(e.rate.constantMax + Time.deltaTime * EmissionSpeed);
            yield return null;
        }
    }

    IEnumerator goToExit()
    {
        yield return new WaitForSeconds(waitForStart);
        // c is only checked between laps, so a lap in progress always finishes.
        while (!c.enabled)
        {
            // Each lap restarts at the first waypoint with zero velocity.
            t.position = toExit[0].position;
            Vector3 v = Vector3.zero;
            int i = 0; dist = Vector3.Distance(t.position, toExit[toExit.Length - 1].position);
            while (dist > 0.1f)
            {
                while (Vector3.Distance(t.position, toExit[i].position) > 0.05f)
                {
                    // The smooth time works as in the other path but with a floor of 1.5. At 60
                    // fps with speed 3 it is about 0.033 s near the end.
                    t.position = Vector3.SmoothDamp(t.position, toExit[i].position, ref v, Time.deltaTime * speed / (dist > 1.5f ? dist : 1.5f));
                    yield return null;
                }
                i++;
                dist = Vector3.Distance(t.position, toExit[toExit.Length - 1].position);
            }
            // This pause sits between laps, before c is checked again.
            yield return new WaitForSeconds(1);
        }
    }
}

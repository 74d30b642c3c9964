/*
 * Slides this object along one chain of waypoints to the last toKey point after the player enters
 * its trigger, while two particle systems ramp up their emission. It then disables its own
 * collider and waits for collider c to become enabled. After that it follows the toExit chain and
 * fades the floor text out, sets it to "EXIT" and fades it back in. goToKey and goToExit share the
 * SmoothDamp velocity v and the dist field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialPath : MonoBehaviour {
    /// <summary>
    /// Waypoints are visited in array order, and the last element is the point the path must reach.
    /// </summary>
    public Transform[] toKey = new Transform[5];
    public Transform[] toExit = new Transform[10];
    public TextMesh FloorInstruction;
    public float speed = 3.0f;
    Instructions inst;
    ParticleSystem.EmissionModule e;
    ParticleSystem.EmissionModule e1;
    public ParticleSystem p, p1;
    Transform t;
    public Collider c;
    bool active;
    float dist;
    /// <summary>
    /// SmoothDamp velocity, carried from the key path straight into the exit path without a reset.
    /// </summary>
    Vector3 v = Vector3.zero;
    private void Start()
    {
        t = transform;
        StartCoroutine(StartEmit());
    }
    IEnumerator ChangeText()
    {
        inst = FloorInstruction.GetComponent<Instructions>();
        // fromColor falls and then rises by 2 per second, so going from 0.8 down to 0 takes about
        // 0.4 s.
        while(inst.fromColor > 0)
        {
            inst.fromColor -= Time.deltaTime* 2;
            yield return null;
        }
        FloorInstruction.text = "EXIT";
        while(inst.fromColor < 0.8f)
        {
            inst.fromColor += Time.deltaTime * 2;
            yield return null;
        }
    }
    IEnumerator StartEmit()
    {
        e = p.emission;
        e1 = p1.emission;
        yield return new WaitForSeconds(0.5f);
        // Only p's rate is tested, and p1 rises by the same amount each frame. With speed 3 and a
        // start rate of 0, reaching 35 takes about 11.7 s after the half-second delay.
        while(e.rate.constantMax < 35f)
        {
            e1.rate = new ParticleSystem.MinMaxCurve(e1.rate.constantMax + Time.deltaTime*speed);
            e.rate = new ParticleSystem.MinMaxCurve(e.rate.constantMax + Time.deltaTime * speed);
            yield return null;
        }
    }
    private void OnTriggerEnter( Collider c )
    {
        // active is set in goToKey, so a second player entry doesn't start a second run.
        if (c.tag == "Player" && !active)
        {
            StartCoroutine(goToKey());
        }
    }
    IEnumerator WaitForOpenDoor()
    {
        // Turning off this trigger keeps the player from re-entering it; then c is polled once per
        // frame.
        GetComponent<Collider>().enabled = false;
        while(!c.enabled)
        {
            yield return null;
        }
        StartCoroutine( goToExit() );
        StartCoroutine(ChangeText());
    }
    IEnumerator goToKey()
    {
        active = true;
        // dist is always measured to the final waypoint, and the outer loop ends once it is within
        // 0.1.
        int i = 0; dist = Vector3.Distance( t.position, toKey[toKey.Length - 1].position );
        while (dist > 0.1f)
        {
            while (Vector3.Distance(t.position, toKey[i].position) > 0.05f)
            {
                // The smooth time is deltaTime*speed/max(dist,1). At 60 fps with speed 3 this is
                // 0.05 s near the end, and 0.01 s when dist is 5. The smaller value moves the
                // object faster while it is far away.
                t.position = Vector3.SmoothDamp(t.position, toKey[i].position, ref v, Time.deltaTime * speed / ( dist > 1 ? dist : 1));
                yield return null;
            }
            // The next waypoint is taken once the current one is within 0.05.
            i++;
            dist = Vector3.Distance(t.position, toKey[toKey.Length - 1].position);
        }
        StartCoroutine(WaitForOpenDoor());
    }
    IEnumerator goToExit()
    {
        int i = 0; dist = Vector3.Distance(t.position, toExit[toExit.Length - 1].position);
        while (dist > 0.1f)
        {
            while (Vector3.Distance(t.position, toExit[i].position) > 0.05f)
            {
                t.position = Vector3.SmoothDamp(t.position, toExit[i].position, ref v, Time.deltaTime * speed / (dist > 1 ? dist : 1));
                yield return null;
            }
            i++;
            dist = Vector3.Distance(t.position, toExit[toExit.Length - 1].position);
        }
    }
}

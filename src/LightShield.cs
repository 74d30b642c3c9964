/*
 * Particle shield pickup that attaches to the player on contact and protects them for a while.
 * OnEnable ramps the emission rate up to 150, at 75 per second. On touching a Player-tagged
 * collider, the shield moves onto the player and Activate enables its nav mesh obstacle, turns the
 * player's collider into a trigger and grows the shape radius to 1. Diactivate then waits 5.5 to 7
 * s, shrinks the radius and destroys the shield. The static activeFields count lets overlapping
 * shields share the player's collider, so only the last one to finish restores it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class LightShield : MonoBehaviour
{

    NavMeshObstacle o;
    ParticleSystem p;
    ParticleSystem.ShapeModule s;
    ParticleSystem.EmissionModule e;
    public static int activeFields = 0;
    bool counted;

    void Start()
    {
        
    }

    void OnEnable()
    {
        p = GetComponent<ParticleSystem>();
        o = GetComponent<NavMeshObstacle>();
        s = p.shape;
        e = p.emission;
        StartCoroutine(Enable());
    }


    IEnumerator Enable()
    {
        while (e.rate.constant < 150)
        {
            e.rate = new ParticleSystem.MinMaxCurve(e.rate.constant + (Time.deltaTime * 75));
            yield return null;
        }
    }

    IEnumerator Activate()
    {
        o.enabled = true;
        transform.parent.GetComponent<Collider>().isTrigger = true;
        GetComponent<Collider>().enabled = false;
        activeFields++;
        counted = true;
        while (s.radius < 1)
        {
            s.radius += Time.deltaTime;
            yield return null;
        }

        StartCoroutine(Diactivate());

    }

    IEnumerator Diactivate()
    {
        yield return new WaitForSeconds(Random.Range(5.5f, 7f));
        while (s.radius > 0.1f)
        {
            s.radius -= Time.deltaTime;
            yield return null;
        }
        activeFields--;
        counted = false;
        if (activeFields == 0)
            transform.parent.GetComponent<Collider>().isTrigger = false;
        Destroy(gameObject);
    }

    /// <summary>
    /// A shield destroyed with its scene before it shrank gives back its count.
    /// </summary>
    void OnDestroy()
    {
        if (counted)
            activeFields--;
    }





    void OnTriggerEnter(Collider c)
    {
        if (c.tag == "Player")
        {

            transform.parent = c.transform;
            transform.localPosition = Vector3.zero;
            StartCoroutine(Activate());
        }
    }
}

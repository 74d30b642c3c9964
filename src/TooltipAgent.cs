/*
 * Shows a guide that walks the level's route. Once its particles have built up, the NavMeshAgent
 * goes to the first child of the Key object and then to the exit, both targets raised 1 unit,
 * pausing 1.5 s at each. Emission then stops and the object switches itself off 2 s later, while
 * Update holds its height at 1 throughout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class TooltipAgent : MonoBehaviour
{
    public NavMeshAgent a;
    public ParticleSystem p1;
    public ParticleSystem p2;

    Vector3 key;
    Vector3 exit;
    private ParticleSystem.EmissionModule e;

    void OnEnable()
    {
        transform.parent = null;
        key = GameObject.FindGameObjectWithTag("Key").transform.GetChild(0).position;
        exit = GameObject.FindGameObjectWithTag("Exit").transform.position;
        key.y += 1;
        exit.y += 1;
        StartCoroutine(Walk());
    }

    /// <summary>
    /// q climbs 30 per second up to 50, about 1.7 s, and each emitter's rate grows by the same
    /// amount, ending about 50 higher.
    /// </summary>
    IEnumerator Walk()
    {
        float q = 0;
        while (q < 50)
        {
            e = p1.emission;
            e.rate = new ParticleSystem.MinMaxCurve(e.rate.constantMax + Time.deltaTime * 30);
            e = p2.emission;
            e.rate = new ParticleSystem.MinMaxCurve(e.rate.constantMax + Time.deltaTime * 30);
            q += Time.deltaTime * 30;
            yield return null;
        }

        a.SetDestination(key);
        while (Vector3.Distance(transform.position, key) > 0.5f)
        {
            yield return null;
        }

        yield return new WaitForSeconds(1.5f);
        a.SetDestination(exit);

        while (Vector3.Distance(transform.position, exit) > 0.5f)
        {
            yield return null;
        }

        yield return new WaitForSeconds(1.5f);
        e = p1.emission;
        e.enabled = false;
        e = p2.emission;
        e.enabled = false;
        yield return new WaitForSeconds(2);
        gameObject.SetActive(false);
    }

    void Update()
    {
        transform.position = new Vector3(transform.position.x, 1, transform.position.z);
    }
}

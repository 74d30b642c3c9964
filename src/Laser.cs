/*
 * Draws a laser beam each frame as a line that bounces between surfaces and kills a player or
 * enemy it reaches, and fades the beam in or out on request. DrawLaser casts a ray along the
 * object's forward axis and adds vertices at each hit. It then reflects the direction and keeps
 * tracing until it misses, reaches a stopping tag or straight-back bounce, or hits the reflection
 * limit. ChangeState starts Changing, which waits until no fade runs and then starts Dis or En
 * depending on active. The enabling and disabling flags are shared, so each fade loop also ends
 * early if the opposite flag is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Laser : MonoBehaviour
{

    /// <summary>
    /// Maximum length of each raycast segment, and also the length of the final segment drawn when
    /// a ray hits nothing.
    /// </summary>
    public int laserDistance = 100;
    /// <summary>
    /// The reflections counter starts at 1 and grows once per segment, and tracing stops once it
    /// exceeds this value. With 10, at most 10 segments are traced.
    /// </summary>
    public int laserLimit = 10;
    private LineRenderer laserRenderer;
    private Vector3 Direction, Point;
    private bool disabling, enabling;

    /// <summary>
    /// LateUpdate draws the beam only while this is true. Dis clears it when its fade ends, and En
    /// sets it when its fade ends.
    /// </summary>
    public bool active = true;

    /// <summary>
    /// Shrinks the width from 0.1 by deltaTime each frame, so the fade takes about 0.1 s.
    /// Afterwards it forces the width to zero and marks the beam inactive, even when enabling cut
    /// the loop short.
    /// </summary>
    IEnumerator Dis()
    {
        disabling = true;
        float sw = 0.1f;
        while(sw>0 && enabling == false)
        {
            laserRenderer.SetWidth(sw, sw);
            sw -= Time.deltaTime;
            yield return null;
        }
        
        laserRenderer.SetWidth(0, 0);
        active = false;
        disabling = false;
    }


    /// <summary>
    /// Mirror of Dis: grows the width from 0 to 0.1 over about 0.1 s, then snaps to exactly 0.1 and
    /// marks the beam active.
    /// </summary>
    IEnumerator En()
    {
        enabling = true;
        float sw = 0f;
        while (sw < 0.1f && disabling == false)
        {
            laserRenderer.SetWidth(sw, sw);
            sw += Time.deltaTime;
            yield return null;
        }
        laserRenderer.SetWidth(0.1f, 0.1f);
        active = true;
        enabling = false;
    }

    /// <summary>
    /// Waiting until both fades have finished makes active hold its final value before deciding
    /// which fade to start.
    /// </summary>
    IEnumerator Changing()
    {
        while (enabling || disabling)
        {
            yield return null;
        }

        if (active)
        {
            StartCoroutine(Dis());
        }
        else
        {
            StartCoroutine(En());
        }
    }

    public void ChangeState()
    {
        StartCoroutine(Changing());
    }

    /// <summary>
    /// Rebuilds the vertex list from scratch on every call, starting with a single vertex at the
    /// emitter.
    /// </summary>
    void DrawLaser()
    {
        int reflections = 1;
        int points = 1;
        bool laser = true;
        Vector3 laserDirection = transform.forward, laserPosition = transform.position;
        laserRenderer.SetVertexCount(1);
        laserRenderer.SetPosition(0, transform.position);

        while (laser)
        {

            RaycastHit hit;

            // Each loop iteration traces one segment from the last hit point along the current
            // direction.
            if (Physics.Raycast(laserPosition, laserDirection, out hit, laserDistance))
            {


                // A player or enemy hit ends the beam, but the hit vertices below are still added,
                // so the line reaches the target.
                if (hit.collider.tag == "Player")
                {
                    hit.collider.gameObject.GetComponent<Player>().KillByLaser();
                    laser = false;
                }

                if (hit.collider.tag == "Enemy")
                {
                    hit.collider.gameObject.GetComponent<Enemy>().die();
                    laser = false;
                }

                reflections++;
                // Each hit adds three vertices: one 0.01 units back toward the segment start, then
                // two at the hit point. After the first hit, points is 4 and indices 1 to 3 are
                // set.
                points += 3;
                laserRenderer.SetVertexCount(points);

                laserRenderer.SetPosition(points-3, Vector3.MoveTowards(hit.point, laserPosition, 0.01f));
                laserRenderer.SetPosition(points-2, hit.point);
                laserRenderer.SetPosition(points-1, hit.point);
                laserPosition = hit.point;


                Vector3 o = laserDirection;
                laserDirection = Vector3.Reflect(laserDirection, hit.normal);
                // A surface that sends the beam straight back ends the trace, so the beam does not
                // retrace its own path.
                if(laserDirection == -o)
                {
                    laser = false;
                }

                // Level geometry and spikes absorb the beam after the hit vertices are added.
                if (hit.collider.tag == "Level")
                {
                    laser = false;
                }
                else if ((hit.collider.tag == "Spike"))
                {
                    laser = false;
                }
            }
            else
            {
                // On a miss, one final vertex is placed laserDistance units ahead and the loop
                // ends.
                reflections++;
                points++;

                laserRenderer.SetVertexCount(points);
                laserRenderer.SetPosition(points - 1, laserPosition + (laserDirection.normalized * laserDistance));

                laser = false;
                break;
            }

            // With laserLimit 10, the tenth segment raises reflections to 11, which stops the
            // loop.
            if (reflections > laserLimit)
            {
                laser = false;
            }
        }

    }

    void Start()
    {

        laserRenderer = GetComponent<LineRenderer>();

    }

    /// <summary>
    /// LateUpdate runs after every Update, so the beam is built from this frame's positions.
    /// </summary>
    void LateUpdate()
    {
        if (active)
        {
            DrawLaser();
        }
        
    }
}

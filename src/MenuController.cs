/*
 * Plays the player as an idle demo in the main menu and keeps the scene light enough to run. Start
 * caches the waypoint children's positions and the Enemy-tagged objects, then starts FindEnemies,
 * which starts FPS, which starts DeleteEnemies. Walking picks a new target t every 1.5 to 3
 * seconds, and Update eases MoveTo toward it and passes it to the Player by SetTo. StartGame makes
 * the collider solid and turns off the light shield's emission and obstacle.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class MenuController : MonoBehaviour
{
    //Where player goes randomly
    public Transform Waypoint;
    //Items
    public ParticleSystem LightShield;
    //Stuff
    private NavMeshObstacle o;
    private Player p;
    //Stuff
    private ParticleSystem.EmissionModule e;
    List<Transform> EnemiesD = new List<Transform>();
    private GameObject[] Enemies;
    private Vector3[] Waypoints;
    //Classic stuff
    private float fps;
    private int disabledEnemies;
    private Transform tt;
    private Vector3 MoveTo, t;
    private Vector3 lastPos;

    /// <summary>
    /// Averages frame time, moving a tenth of the way toward each new frame: from 0, a 0.02 s frame
    /// reads 0.002, so fps starts at 500 and settles toward 50.
    /// </summary>
    IEnumerator FPS() //Calculating fps for this level
    {
        StartCoroutine(DeleteEnemies());
        float deltaTime = 0.0f;
        while (true)
        {
            deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
            fps = 1.0f / deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// While fps is under 25, enemies already switched off by distance are dropped from EnemiesD
    /// and so stay off; after 19 drops, fps under 20 turns on the menu's effects toggle unless
    /// effects are already disabled.
    /// </summary>
    IEnumerator DeleteEnemies()
    {
        yield return new WaitForSeconds(1);
        while (disabledEnemies < 19)
        {
            if (fps < 25)
            {
                for (int i = 0; i < EnemiesD.Count && disabledEnemies < 19; i++)
                {
                    if (!EnemiesD[i].gameObject.activeInHierarchy)
                    {
                        disabledEnemies++;
                        EnemiesD.Remove(EnemiesD[i]);
                    }
                }
            }
            yield return null;
        }

        if (fps < 20 && !Menu.DisableEffects)
        {
            GameObject.FindGameObjectWithTag("Menu").GetComponent<Menu>().effectsT.isOn = true;
        }
    }

    IEnumerator FindEnemies() //Finding enemies each frame. Need it for a good optimization
    {
        for (int i = 0; i < Enemies.Length; i++)
            EnemiesD.Add(Enemies[i].transform);

        StartCoroutine(FPS());
        while (true)
        {
            // Every frame, enemies over 7 units from the player are switched off and nearer ones
            // back on.
            for (int i = 0; i < EnemiesD.Count; i++)
            {
                if (Vector3.Distance(tt.position, EnemiesD[i].position) > 7)
                {
                    EnemiesD[i].gameObject.SetActive(false);
                }
                else
                {
                    if (!EnemiesD[i].gameObject.activeInHierarchy)
                        EnemiesD[i].gameObject.SetActive(true);
                }
            }
            yield return null;
        }
    }

    void Start()
    {
        tt = transform;
        Enemies = GameObject.FindGameObjectsWithTag("Enemy");
        StartCoroutine(FindEnemies());

        p = GetComponent<Player>();
        p.speed = 1;

        e = LightShield.emission;
        o = LightShield.GetComponent<NavMeshObstacle>();

        Waypoints = new Vector3[Waypoint.childCount];
        for (int i = 0; i < Waypoint.childCount; i++)
            Waypoints[i] = Waypoint.GetChild(i).position;

        MoveTo = tt.position;
        t = MoveTo;
        StartCoroutine(Walking());
    }

    public void StartGame()
    {
        GetComponent<Collider>().isTrigger = false;
        MoveTo = tt.position;
        e.enabled = false;
        o.enabled = false;
    }

    private void NewDirection()
    {
        t = GetDirectionPoint();
    }

    IEnumerator Walking()
    {
        yield return new WaitForSeconds(1.5f);
        while (true)
        {
            t = GetDirectionPoint();
            yield return new WaitForSeconds(Random.Range(1.5f, 3));
        }
    }

    void Update()
    {
        // MoveTo covers deltaTime of the gap per frame, about 1/60 at 60 fps, so the player drifts
        // rather than jumps.
        MoveTo = Vector3.Lerp(MoveTo, t, Time.deltaTime);
        p.SetTo(MoveTo);
    }

    /// <summary>
    /// Picks at random among waypoints 2 to 5 units away, leaving out the last pick.
    /// </summary>
    Vector3 GetDirectionPoint()
    {
        ArrayList WaypointsNormalizeds = new System.Collections.ArrayList();

        for (int i = 0; i < Waypoints.Length; i++)
        {
            float dist = Vector3.Distance(tt.position, Waypoints[i]);
            if (dist < 5 && dist > 2 && Waypoints[i] != lastPos)
            {
                WaypointsNormalizeds.Add(Waypoints[i]);
            }
        }
        lastPos = (Vector3)WaypointsNormalizeds[Random.Range(0, WaypointsNormalizeds.Count)];
        return lastPos;
    }
}

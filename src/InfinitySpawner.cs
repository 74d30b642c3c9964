/*
 * Runs a timed survival round. Start finds the GameManager, resets LightShield.activeFields and
 * starts three coroutines: one spawns light shield pickups, one spawns enemies and one toggles
 * enemies by their distance from tt. Update adds frame time to t. When Player.died fires, stop
 * shows t in LName and sets s, which ends each coroutine loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InfinitySpawner : MonoBehaviour
{
    public Transform tt; 
    public Text LName;
    public Transform[] LSPosition = new Transform[4];
    public Transform[] EPosition = new Transform[4];
    
    private float t;
    private bool s = false;
    private GameManager gm;
    public GameObject Enemy;
    public GameObject LightShieldP;
    private int enemycount = 0;
    private List<GameObject> Enemies = new List<GameObject>();
    private void OnEnable()
    {
        Player.died += new Player.dead(stop);
    }

    private void OnDisable()
    {
        Player.died -= new Player.dead(stop);
    }

    void stop()
    {
        // Rounds to one decimal: t = 12.345 gives 123.45, which rounds to 123 and then becomes
        // 12.3.
        LName.text = (Mathf.Round(t * 10) / 10).ToString();
        s = true;
    }
    IEnumerator FindEnemies()
    {
        while (!s)
        {
            for (int i = 0; i < Enemies.Count; i++)
            {
                // Enemies more than 7 units from tt are switched off and switched back on once
                // they are in range again, and they stay in the list either way.
                if (Vector3.Distance(tt.position, Enemies[i].transform.position) > 7f)
                {
                    Enemies[i].SetActive(false);
                }
                else if (!Enemies[i].activeInHierarchy)
                {
                    Enemies[i].SetActive(true);
                }
            }
            yield return null;
        }
    }
    IEnumerator EnemySpawner()
    {
        yield return new WaitForSeconds(2);
        // Stops at 40 enemies or on death. The fps check ends spawning for good once more than 10
        // enemies exist and the game runs below 25 fps.
        while (enemycount < 40 && s == false)
        {
            if(gm.fps < 25f && enemycount > 10)
            {
                break;
            }
            GameObject temp = Instantiate(Enemy, EPosition[Random.Range(0, EPosition.Length)].position, Enemy.transform.rotation);
            Enemies.Add(temp);
            enemycount++;
            // Unity's integer Random.Range excludes its maximum, so this always waits 2 seconds.
            yield return new WaitForSeconds(Random.Range(2, 3)); 
        }     
    }
    IEnumerator LSSpawner()
    {
        // With integer arguments this always waits 4 seconds.
        yield return new WaitForSeconds(Random.Range(4,5)); 
        while (!s)
        {
            Instantiate(LightShieldP, LSPosition[Random.Range(0, LSPosition.Length)].position, LightShieldP.transform.rotation);
            yield return new WaitForSeconds(Random.Range(3f, 4.5f));
        } 
    }
    // Update is called once per frame
    void Update()
    {
        t += Time.deltaTime;
    }
    void Start()
    {
        gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        StartCoroutine(LSSpawner());
        StartCoroutine(EnemySpawner());
        StartCoroutine(FindEnemies());
        LightShield.activeFields = 0;
    }
}

/*
 * Drives a NavMesh enemy that chases the player on sight, wanders when it loses sight, and dies on
 * spikes. Each frame Update casts a ray at the player; sight time and aggression build while the
 * player is seen and decay otherwise, and they steer the agent's speed. Outside the Menu and
 * Infinity scenes it also switches the shared Audio music. Player.died ends chasing for every
 * enabled enemy.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using UnityEngine.SceneManagement;

public class Enemy : MonoBehaviour
{
    public GameObject particles;
    bool alive = true;
    NavMeshAgent a;
    bool follow = true;
    public bool Walking = true;
    float speed = 4.5f;
    Transform t, thisTransform;
    /// <summary>
    /// Eight wander offsets: four axis steps of 2 units and four diagonal ones.
    /// </summary>
    Vector3[] vectors = new Vector3[] { new Vector3(2, 0, 0), new Vector3(-2, 0, 0), new Vector3(0, 0, 2), new Vector3(0, 0, -2),new Vector3(2, 0, -2), new Vector3(2, 0, 2), new Vector3(-2, 0, 2), new Vector3(-2, 0, -2) };
    float StartAccel;

    bool canSwtichMusic;


    void stop()
    {
        follow = false;
        Walking = true;
    }

    void OnEnable()
    {
        // Unsubscribed in OnDisable so a deactivated enemy, such as one killed by die, stops
        // receiving the event.
        Player.died += stop;
    }

    void OnDisable()
    {
        Player.died -= stop;
    }

    #region die
    public void die()
    {
        if (alive)
        {
            alive = false;
          
            var x = GetComponentInChildren<ParticleSystem>();
            var e = GetComponentInChildren<ParticleSystem>().emission;
            Instantiate(particles, transform.position, particles.transform.rotation);
            // Detaching the child particle system and turning off its emission lets existing
            // particles finish instead of vanishing when this object is deactivated.
            x.transform.parent = null;
            e = x.emission;
            e.enabled = false;
       
            gameObject.SetActive(false);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.tag == "Spike")
        {
            die();
        }
    }
    #endregion

    void Start()
    {
        a = GetComponent<NavMeshAgent>();
        t = GameObject.FindGameObjectWithTag("Player").transform;
        thisTransform = transform;
        // Saved so chasing can restore acceleration after wandering has lowered it to 1.
        StartAccel = a.acceleration;
        speed = Menu.EnemySpeed;
        // True in Menu or Infinity, and in those scenes Update leaves the music alone.
        canSwtichMusic = SceneManager.GetActiveScene().name == "Menu" || SceneManager.GetActiveScene().name == "Infinity";
    }

    #region AI
    float enemySee;
    float toSpeed;
    float agression;
    Ray r;
    RaycastHit rh;
    void Update()
    {
        r = new Ray(thisTransform.position, t.position - thisTransform.position);
        // The ray reaches 6 units and the first collider hit must be the player, so walls block
        // sight.
        if (Physics.Raycast(r, out rh, 6) && follow && rh.collider.tag == "Player")
        {
            enemySee += Time.deltaTime;

            if (enemySee > 0.3f)
            {
                a.acceleration = StartAccel;
                a.SetDestination(t.position);
                if(!canSwtichMusic)
                {
                    Audio.Instance.SwitchMusicClip();
                }
                if (agression < 2)
                {
                    agression += enemySee * Time.deltaTime;
                }
                // Closer enemies go faster: speed 4.5, distance 3 and aggression 1 give 4.5/3+1 =
                // 2.5.
                toSpeed = speed / Vector3.Distance(thisTransform.position, t.position) + agression;
                a.speed = Mathf.Lerp(a.speed, toSpeed, Time.deltaTime * (agression + 8));
            }
            wt = 0;
        }
        else
        {
            if (enemySee > 0)
            {
                enemySee -= Time.deltaTime;
            }
            if (agression > 0)
            {
                agression -= Time.deltaTime * 0.5f;
            }

            // wt counts seconds without sight; after 2 the enemy takes a slow wander step and wt
            // and sight time reset.
            wt += Time.deltaTime;
            if (wt > 2 && Walking)
            {
                a.acceleration = 1;
                a.speed = 0.25f;
                if(!canSwtichMusic)
                {
                    Audio.Instance.RestoreMusicClip();
                }
        
                a.SetDestination(thisTransform.position + GetWaitingPosition());
                wt = 0;
                enemySee = 0;
            }
        }
    }

    Vector3 GetWaitingPosition()
    {
        System.Collections.ArrayList al = new System.Collections.ArrayList();
        for (int i = 0; i < vectors.Length; i++)
        {
            // A direction counts as free when nothing lies within 1 unit along it.
            if (!Physics.Raycast(thisTransform.position, vectors[i], 1))
            {
                al.Add(i);
            }
        }
        if (al.Count > 0)
        {
            return vectors[(int)(al[Random.Range(0, al.Count)])];
        }
        else
        {
            // When every direction is blocked, any offset is taken at random.
            return vectors[Random.Range(0, vectors.Length)];
        }
    }
    float wt;
    #endregion
}

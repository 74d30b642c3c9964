/*
 * Sets this object's white material to fade as the Player-tagged object moves away from it, and
 * fades the material out fully when the player dies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Instructions : MonoBehaviour
{
    public float fromColor = 0.9f;
    private Renderer r;
    private Color c;
    private Transform player;

    private void OnEnable()
    {
        Player.died += new Player.dead(stop);
    }

    private void OnDisable()
    {
        Player.died -= new Player.dead(stop);
    }

    IEnumerator hide()
    {
        while (fromColor > 0f)
        {
            // Lowers the base alpha by 0.65 per second, so the default 0.9 reaches zero in about
            // 1.4 seconds.
            fromColor = fromColor - Time.deltaTime*0.65f;
            yield return null;
        }
    }

    void stop()
    {
        if (player.tag == "Player")
        {
            StartCoroutine(hide());
        }
    }
    void Start()
    {
        r = GetComponent<Renderer>();
        player = GameObject.FindGameObjectWithTag("Player").transform;
        c = new Color(Color.white.r, Color.white.g, Color.white.b, 0.75f);
    }
    void Update()
    {
        // For example, fromColor 0.9 at 5 units gives alpha 0.4. This replaces the 0.75 alpha set
        // in Start.
        c.a = fromColor - Vector3.Distance(transform.position, player.position)*0.1f;
        r.material.color = c;
    }
}

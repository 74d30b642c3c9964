/*
 * Runs a countdown once enabled. After a one-second delay, each frame drains the CircleTime fill
 * and shrinks the FieldOfView radius, the light range and the shadow border in step, until the
 * fill is gone or the player dies. If the fill ran out, the player's TimeIsOut is called, and the
 * circle then fades toward transparent white.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Hardcore : MonoBehaviour
{
    public float speed = 1;
    public FieldOfView fov;
    public Image CircleTime;
    public Light l;
    public Player p;
    public SpriteRenderer ShadowBorder;

    void OnEnable()
    {
        // speed becomes its reciprocal, so the inspector value is the seconds for a full drain: 2
        // gives 0.5 fill per second.
        speed = 1 / speed;
        StartCoroutine(StartTimer());

    }
    IEnumerator StartTimer()
    {
        yield return new WaitForSeconds(1);
        float t = 0;
        float ui = 0;
        while (CircleTime.fillAmount > 0 && p.alive)
        {
            t = Time.deltaTime * speed;
            CircleTime.fillAmount -= t;
            // All rates follow the fill: a full drain shrinks the view radius by 5.5, the light
            // range by 27.5 and the border scale by 2.25.
            fov.viewRadius -= t * 5.5f;
            l.range -= t * (27.5f);
            ui += Time.deltaTime;
            ShadowBorder.transform.localScale = new Vector3(ShadowBorder.transform.localScale.x - t * 2.25f,
ShadowBorder.transform.localScale.y - t * 2.25f, 1);

            yield return null;
        }
        print(ui);
        // The 0.05 margin separates running out of time from the loop ending because the player
        // died.
        if (CircleTime.fillAmount < 0.05f)
        {
            p.TimeIsOut();
        }
        t = 1;
        Color c = new Color(1, 1, 1, 0);
        while (t > 0)
        {
            CircleTime.color = Color.Lerp(CircleTime.color, c, Time.deltaTime * 5);
            yield return null;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}

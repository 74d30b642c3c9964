/*
 * Fades the tutorial text and border to transparent when Player.died fires.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class HideTutorial : MonoBehaviour
{
    public TextMesh text;
    public SpriteRenderer border;
    void OnEnable()
    {
        Player.died += stop;
    }

    void OnDisable()
    {
        Player.died -= stop;
    }
 
    IEnumerator hide()
    {
        // Each frame moves both colors a fraction deltaTime*3 toward clear; the loop exits at
        // alpha 0.05, and the lines after it snap both to fully clear.
        while (text.color.a > 0.05f)
        {
            text.color = Color.Lerp(text.color, Color.clear, Time.deltaTime * 3);
            border.color = Color.Lerp(border.color, Color.clear, Time.deltaTime * 3);
            yield return null;
        }

        text.color = Color.clear;
        border.color = Color.clear;
    }

    void stop()
    {
        StartCoroutine(hide());
    }
}

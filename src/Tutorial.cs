/*
 * Runs the opening tutorial by steering the Player with SetTo while fading its hint images in and
 * out. Swiping the slider pulls the player along and fades the arrows; at 0.75 the swipe is done,
 * the player heads for to, and fading out SwipeIm brings in the tap hint. GoToExit then sends the
 * player to to2.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Tutorial : MonoBehaviour
{
    public Transform to, to2;

    public Image[] Arrows = new Image[6];
    public Image SwipeIm, TapIm, BlackFade, firstTouch;

    public Slider SwipeSlider;
    bool firstTouchT;

    public Animator a;

    bool reached;
    float minValue;
    bool taptap;
    Player p;

    public void SetPosition()
    {
        // Below 0.75 the slider cannot be dragged back: a value under minValue is pushed back up
        // to it.
        if (SwipeSlider.value < 0.75f && !reached)
        {
            if (SwipeSlider.value < minValue)
            {
                SwipeSlider.value = minValue;
                minValue = SwipeSlider.value - 0.05f;
            }
            else
                minValue = SwipeSlider.value;

            p.SetTo(SwipeIm.transform.position);
            minValue = SwipeSlider.value;
            // Each arrow fades once the slider passes its threshold, from 0.05 for the first to
            // 0.65 for the last.
            if (SwipeSlider.value > 0.05f)
                StartCoroutine(Hide(Arrows[0], 4));
            if (SwipeSlider.value > 0.15f)
                StartCoroutine(Hide(Arrows[1], 4));
            if (SwipeSlider.value > 0.3f)
                StartCoroutine(Hide(Arrows[2], 4));
            if (SwipeSlider.value > 0.4f)
                StartCoroutine(Hide(Arrows[3], 4));
            if (SwipeSlider.value > 0.55f)
                StartCoroutine(Hide(Arrows[4], 4));
            if (SwipeSlider.value > 0.65f)
                StartCoroutine(Hide(Arrows[5], 4));
        }
        else
        {
            reached = true;
            p.SetTo(to.position);
            StartCoroutine(Hide(SwipeIm, 1.5f));
            for (int c = 0; c < Arrows.Length; c++)
                StartCoroutine(Hide(Arrows[c], 4));
        }

    }

    public void HideFirstSwipeTut()
    {
        if (!firstTouchT)
        {
            StartCoroutine(Hide(BlackFade, 3));
            firstTouchT = true;
        }
    }

    public void GoToExit()
    {
        p.SetTo(to2.position);
        StartCoroutine(Hide(TapIm, 4));
    }



    IEnumerator Show(Image im, float speed)
    {
        if (im == TapIm)
            TapIm.enabled = true;
        // Fading in stops early once taptap is set, meaning the tap hint has started hiding.
        while (im.color.a < 0.95f && !taptap)
        { //Пока альфа меньше 0.95, увеличиваем цвет
            im.color = Color.Lerp(im.color, Color.white, Time.deltaTime * speed);
            yield return null;
        }

        a.enabled = true;

        if (!taptap)
            im.color = Color.white; //Стопаем эффект. Белый.
    }

    public void HideTap()
    {
        StartCoroutine(Hide(TapIm, 3));
    }

    /// <summary>
    /// Each frame the color moves speed times deltaTime of the way toward transparent; with speed 4
    /// at 60 fps that is 1/15 per frame, so alpha drops from 1 below 0.05 in about 44 frames, then
    /// snaps.
    /// </summary>
    IEnumerator Hide(Image im, float speed)
    {
        if (im == TapIm)
            taptap = true;
        Color newC = new Color(1, 1, 1, 0);
        if (im == BlackFade)
            newC = Color.clear;
        while (im.color.a > 0.05f)
        { //Пока альфа больше 0.05, уменьшаем цвет
            im.color = Color.Lerp(im.color, newC, Time.deltaTime * speed);
            yield return null;
        }
        im.color = newC; //Стопаем эффект. Прозрачный.
        if (im == SwipeIm)
        {
            SwipeIm.enabled = false;
            yield return new WaitForSeconds(0.5f);
            StartCoroutine(Show(TapIm, 1));
        }
        if (im == BlackFade)
        {
            BlackFade.enabled = false;
        }
    }

    void Start()
    {
        p = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();

    }

    public void SwipeEnd()
    {

    }

    void Update()
    {
    }
}

/*
 * Controls a level scene. Start caches the camera and scene, sets the frame-rate cap and starts an
 * FPS average plus a once-per-second check that disables antialiasing and then image effects when
 * frames drop below 27. Fail, Success, Skip and the restart methods drive the UI through Animator
 * triggers and record progress or request ads through the LevelManager. Scene names are parsed as
 * level numbers, and a level's zero-based index is its name minus one. On Player.died, the camera
 * is rendered once into a RenderTexture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public GameObject tips1;
    public GameObject tips2;

    public Image WatchIcon;
    public Text LevelName;

    private LevelManager lm;
    bool first = true;
    private Scene t;
    private Animator a;
    private Camera Cam;

    /// <summary>
    /// These statics survive scene loads, so the low-FPS counts accumulate across levels.
    /// </summary>
    private static int lowfpslevels = 0;
    public static int lowfpsforAntiAnalising = 0;
    private int lowfps = 0;
    public float fps;
    private Texture2D screenTexture;
    private RenderTexture rt;
    bool ended = false;
    private bool WatchAdBeforeStart;

    private void SwitchEffects(bool active)
    {
        // active true means effects are off: bloom and HDR are disabled, and Player.EcoMode is
        // told the same.
        Cam.GetComponent<UnityStandardAssets.ImageEffects.BloomOptimized>().enabled = !active;
        Cam.allowHDR = !active;
        GameObject.FindGameObjectWithTag("Player").GetComponent<Player>().EcoMode(active);
    }

    public bool tutorial;

    IEnumerator Check()
    {
        yield return new WaitForSeconds(1);
        while (!ended)
        {
            if (fps < 27)
            {
                // A second low reading while effects are on (lowfps already above 0) switches
                // effects off for this level and ends checking. A first reading only disables
                // antialiasing.
                if (!Menu.DisableEffects && lowfps > 0)
                {
                    if (fails == 0)
                    {
                        // A level counts toward the permanent switch only while the static fails
                        // counter is still 0.
                        lowfpslevels++;
                    }
                    // On the fourth such level, effects stay disabled and the choice is stored as
                    // a setting.
                    if (lowfpslevels > 3)
                    {
                        Menu.DisableEffects = true;
                        lm.SetSettingsKey("EffectsDisable", true);
                        lowfpsforAntiAnalising = 0;
                    }
                    SwitchEffects(true);
                    ended = true;
                    break;
                }
                else
                {
                    Cam.GetComponent<UnityStandardAssets.ImageEffects.Antialiasing>().enabled = false;
                    lowfps++;
                    if (fails == 0)
                    {
                        lowfpsforAntiAnalising++;
                    }
                }
                if (Menu.DisableEffects)
                {
                    ended = true;
                    break;
                }

            }
            yield return new WaitForSeconds(1);
        }
    }

    bool completed = false;

    IEnumerator FPSCounter()
    {
        SwitchEffects(Menu.DisableEffects);
        StartCoroutine(Check());
        float deltaTime = 0.0f;
        while (!ended)
        {
            // An exponential moving average with weight 0.1. A first 16 ms frame gives 1.6 ms,
            // which reads as 625 fps, so Check waits a second before reading.
            deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
            fps = 1.0f / deltaTime;
            yield return null;
        }
    }

    private void OnEnable()
    {
        Player.died += MakeScreenShoot;
    }
    private void OnDisable()
    {
        Player.died -= MakeScreenShoot;
    }
    private void OnDestroy()
    {
        LevelManager.OnVideoShowed -= SkipAfterWatchingAd;
        LevelManager.OnVideoShowed -= TooltipAfterAd;
        if (rt != null)
        {
            Destroy(rt);
        }
    }

    IEnumerator SS()
    {
        yield return new WaitForSeconds(0.15f);

        yield return new WaitForEndOfFrame();
        // A screen-sized texture with a 24-bit depth buffer. It is kept in rt and destroyed in
        // OnDestroy.
        rt = new RenderTexture(Screen.width, Screen.height, 24);
        Cam.targetTexture = rt;
        Cam.Render();
        Cam.targetTexture = null;
    }
    void MakeScreenShoot()
    {
        // Stops both FPS loops before the capture is taken.
        ended = true;
        StartCoroutine(SS());
    }
    public void Fail()
    {
        fails++;
        lm.failCount++;
        if (lm.failCount >= 2)
        {
            if (SceneManager.GetActiveScene().name != "Infinity")
            {
                tips1.SetActive(true);
                tips2.SetActive(true);
            }
        }
        if (t.name != "Infinity")
        {
            // For example, scene "5" gives s = 4, so levelsData[5] is the next level's entry. The
            // icon appears only while that level is still locked.
            int s = int.Parse(t.name) - 1;
            if (s < 47 && !lm.gamedata.data.levelsData[s + 1].opened)
            {
                WatchIcon.gameObject.SetActive(true);
            }
        }
        // Every fourth failure shows an interstitial.
        if (lm.failCount % 4 == 0)
        {
            print("Showing fullscreen ad");
            lm.ShowInterstatial();
        }
        a.SetTrigger("retry");
        Audio.Instance.RestoreMusicClip();
    }

    public void Skip()
    {
        int s = int.Parse(t.name) - 1;
        if (s < 47 && !lm.gamedata.data.levelsData[s + 1].opened)
        {
            lm.VideoId = 3;
            // Removing before adding keeps exactly one subscription if Skip is pressed again
            // before the video ends.
            LevelManager.OnVideoShowed -= SkipAfterWatchingAd;
            LevelManager.OnVideoShowed += SkipAfterWatchingAd;
            lm.ShowVideo();
            return;
        }
        a.SetTrigger("skip");
    }

    private void SkipAfterWatchingAd()
    {
        // Unsubscribing here makes the handler fire only once per request.
        LevelManager.OnVideoShowed -= SkipAfterWatchingAd;
        a.SetTrigger("skip");
    }

    private void WatchAdToOpenNextLevel()
    {
        print("Showing ad to skip");
        WatchAdBeforeStart = false;
        // int.Parse of the name equals s + 1 in Skip, which is the next level's entry.
        lm.gamedata.data.levelsData[int.Parse(t.name)].opened = true;
        lm.gamedata.SaveData();
        LoadNextLevel();
    }
    private void WatchAdForHelp()
    {

    }

    public void Success()
    {
        completed = true;
        a.SetTrigger("next");
        // lm.levels is indexed by the zero-based level index, name minus one.
        lm.CompleteLevel(lm.levels[int.Parse(t.name) - 1]);
        Audio.Instance.RestoreMusicClip();
    }

    public void BackToMenu()
    {
        lm.failCount = 0;
        SceneManager.LoadScene("LevelSelect");
    }
    public void LoadNextLevel()
    {
        lm.failCount = 0;
        if (WatchAdBeforeStart)
        {
            WatchAdToOpenNextLevel();
        }
        else
        {
            SceneManager.LoadScene(t.buildIndex + 1);
        }
    }

    private void TooltipAfterAd()
    {
        LevelManager.OnVideoShowed -= TooltipAfterAd;
        Player.Tooltip = true;
        a.SetTrigger("frestart");
    }

    public void RestartWithTooltip()
    {
        lm.VideoId = 2;
        LevelManager.OnVideoShowed -= TooltipAfterAd;
        // Uses the same remove-then-add pattern as Skip, so TooltipAfterAd runs once after the
        // video.
        LevelManager.OnVideoShowed += TooltipAfterAd;
        lm.ShowVideo();
    }

    public void RestartLevel()
    {
        SceneManager.LoadScene(t.buildIndex);
    }

    public static int fails = 0;

    public void SwitchRetro(bool t)
    {
        Cam.GetComponent<Colorful.Pixelate>().enabled = t;
    }

    private void Start()
    {
        Cam = Camera.main;
        if (Menu.Retro)
        {
            SwitchRetro(true);
        }
        t = SceneManager.GetActiveScene();
        // Setting lowfps to 1 makes the first low reading in Check go straight to disabling
        // effects.
        if (lowfpsforAntiAnalising > 3)
        {
            lowfps = 1;
            Cam.GetComponent<UnityStandardAssets.ImageEffects.Antialiasing>().enabled = false;
        }
        if (Menu.Eco)
        {
            Application.targetFrameRate = 30;
        }
        else
        {
            Application.targetFrameRate = 60;
        }
        if (Menu.DisableEffects)
        {//Если слетают эффекты
            lowfpslevels = 0;
        }
        // FPSCounter runs up to its first yield here and calls SwitchEffects, which needs Cam
        // assigned above. Check waits a second before touching lm, so lm can be set afterwards.
        StartCoroutine(FPSCounter());
        lm = GameObject.FindGameObjectWithTag("LevelManager").GetComponent<LevelManager>();
        LevelName.text = t.name;
        a = GetComponent<Animator>();
    }
    public void ShareSuccess()
    {
        Debug.Log("ShareSuccess");
    }
    public void Share()
    {
        BrirevioIOS.getInstance().Share();
    }
}

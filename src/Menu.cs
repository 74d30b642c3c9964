/*
 * Main menu that applies saved settings from the LevelManager in Start and writes each toggle
 * change back through SetSettingsKey. Several settings are mirrored in static fields that stay
 * readable after the scene changes: effects, eco mode, retro, timer and enemy speed. Difficulty
 * cycles through three levels stored in PlayerPrefs under "Dif"; each sets the enemy speed and
 * animates an indicator. Music muting fades the volume in a coroutine, and Play needs a completed
 * login and starts one otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Colorful;
using UnityStandardAssets.ImageEffects;

public class Menu : MonoBehaviour
{

    Animator a;
    AudioSource audioS;
    public Toggle audioT, effectsT, EcoT, RetroT, TimerT;
    public Camera cam;
    public static bool DisableEffects;
    public static bool Eco;
    public Player p;

    public Transform ColourToggle;

    public RectTransform DifficultIm;
    public Text DifText;
    public GameObject chineeseName;
    public GameObject englishName;
    public static float EnemySpeed = 4.5f;
    int Difficult;
    Vector3 DifImToMove;
    Vector3 DifImToSize;
    public static bool Retro, useTimer;


    public GameObject TipsPanel;

    public GameObject title;
    bool DifChanging = false;

    LevelManager lm;


    public void SwitchRetro(bool t)
    {
        Retro = t;

        // Retro mode is the Pixelate effect on the menu camera.
        cam.GetComponent<Pixelate>().enabled = t;
        lm.SetSettingsKey("Retro", Retro);
    }

    public void ChangeTimerState(bool t)
    {
        useTimer = t;
        lm.SetSettingsKey("Timer", useTimer);
    }


    /// <summary>
    /// Difficulty cycles 0 → 1 → 2 → 0 and is saved before the targets change. The three levels
    /// give enemy speeds of 3.5, 4.5 and 5.5, indicator heights of −15, −25 and −35, and scales of
    /// 0.5, 0.75 and 1.
    /// </summary>
    public void ChangeDifficult()
    {
        Difficult++;
        if (Difficult > 2)
            Difficult = 0;
        PlayerPrefs.SetInt("Dif", Difficult);
        if (Difficult == 0)
        {
            EnemySpeed = 3.5f;
            DifText.text = "简单";
            DifImToMove = new Vector3(DifficultIm.localPosition.x, -15, DifficultIm.localPosition.z);
            DifImToSize = new Vector3(0.5f, 0.5f, 0.5f);
        }
        else if (Difficult == 1)
        {
            EnemySpeed = 4.5f;
            DifText.text = "普通";
            DifImToMove = new Vector3(DifficultIm.localPosition.x, -25f, DifficultIm.localPosition.z);
            DifImToSize = new Vector3(0.75f, 0.75f, 0.75f);
        }
        else if (Difficult == 2)
        {
            EnemySpeed = 5.5f;
            DifText.text = "困难";
            DifImToMove = new Vector3(DifficultIm.localPosition.x, -35, DifficultIm.localPosition.z);
            DifImToSize = new Vector3(1, 1, 1);
        }


        // A fade that is already running reads the new targets each frame, so it simply retargets.
        if (!DifChanging)
            StartCoroutine(ChangeDifficultStatus());
    }

    IEnumerator ChangeDifficultStatus()
    {
        DifChanging = true;

        // The loop ends on the height alone, while the scale eases along with it.
        while (Mathf.Abs(DifficultIm.localPosition.y - DifImToMove.y) > 0.1f)
        {
            DifficultIm.localPosition = Vector3.Lerp(DifficultIm.localPosition, DifImToMove, Time.deltaTime * 6f);
            DifficultIm.localScale = Vector3.Lerp(DifficultIm.localScale, DifImToSize, Time.deltaTime * 6f);
            yield return null;
        }

        DifChanging = false;
    }




    public void ChangeFPSLimit(bool eco)
    {
        if (eco)
        {
            // Eco mode caps the game at 30 frames per second instead of 60.
            Application.targetFrameRate = 30;
        }
        else
        {
            Application.targetFrameRate = 60;
        }
        lm.SetSettingsKey("Eco", eco);
        Menu.Eco = eco;
    }


    void Start()
    {
        chineeseName.SetActive(true);
        englishName.SetActive(false);

        chineeseName.SetActive(true);
        englishName.SetActive(false);

        lm = GameObject.FindGameObjectWithTag("LevelManager").GetComponent<LevelManager>();
        a = GetComponent<Animator>(); 
        audioS = GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioSource>();
        audioT.isOn = lm.GetSettingsKey("AudioMute");
        SwitchMusic(lm.GetSettingsKey("AudioMute"));
        Eco = lm.GetSettingsKey("Eco");
        EcoT.isOn = Eco;
        ChangeFPSLimit(Eco);
        effectsT.isOn = lm.GetSettingsKey("EffectsDisable");
        Retro = lm.GetSettingsKey("Retro");
        useTimer = lm.GetSettingsKey("Timer");
        TimerT.isOn = useTimer;
        RetroT.isOn = Retro;
        // The colour toggles start at child index 2, so colour 0 selects child 2.
        ColourToggle.GetChild(2 + Player.ChoosenColor).GetComponent<Toggle>().isOn = true;

        // ChangeDifficult adds one before applying, so the stored value is first reduced by one. A
        // stored 2 becomes 1 and is applied as 2, and a stored 0 becomes −1 and is applied as 0.
        Difficult = PlayerPrefs.GetInt("Dif");
        if (Difficult == 0)
        {
            Difficult = -1;
            ChangeDifficult();
        }
        else
        {
            Difficult -= 1;
            ChangeDifficult();
        }




    }




    public void Play()
    {
        // Without a login the button only starts one, and the player must press Play again.
        if (!lm.AndroidLogin)
        {
            lm.Login();
            return;
        }

        a.SetTrigger("Play");
    }

    public void LoadLevel()
    {
        
        SceneManager.LoadScene("LevelSelect");
    }


    bool musicSwitching = false;
    float toM;

    IEnumerator Music()
    {
        musicSwitching = true;

        // Unmutes before fading up from near silence.
        if (audioS.volume < 0.02f)
            audioS.mute = false;

        while (Mathf.Abs(audioS.volume - toM) > 0.01f)
        {
            audioS.volume = Mathf.Lerp(audioS.volume, toM, Time.deltaTime * 5f);
            yield return null;
        }

        musicSwitching = false;

        // Re-mutes once the fade reaches near silence.
        if (audioS.volume < 0.02f)
            audioS.mute = true;
    }

    public void SwitchMusic(bool t)
    {
        if (t)
        {
            toM = 0;
        }
        else
        {
            toM = 1f;
        }

        // A running fade reads toM every frame, so changing it mid-fade retargets that fade.
        if (!musicSwitching)
            StartCoroutine(Music());
        lm.SetSettingsKey("AudioMute", t);
    }

    public void OpenSettings(bool state)
    {
        a.SetBool("Settings", state);
        if (state)
        {
            title.SetActive(false);
            // "isFirst" defaults to 1, so the first time settings open the tips appear after 0.5
            // s. OpenTips then stores 0.
            if(PlayerPrefs.GetInt("isFirst", 1) == 1)
            {
                Invoke("OpenTips", 0.5f);
            }
        }else
        {
            title.SetActive(true);
        }
    }

    void OpenTips()
    {
        TipsPanel.SetActive(true);
        PlayerPrefs.SetInt("isFirst", 0);
    }

    public void OkButton()
    {
        TipsPanel.SetActive(false);
    }

    public void Rate()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.lastlightP");

    }

    public void SwitchEffects(bool state)
    {
        DisableEffects = state;
        // Disabling effects turns off HDR and bloom on the menu camera and puts the player into
        // eco mode.
        cam.allowHDR = !DisableEffects;
        cam.GetComponent<BloomOptimized>().enabled = !DisableEffects;
        p.EcoMode(DisableEffects);

        lm.SetSettingsKey("EffectsDisable", state);
        GameManager.lowfpsforAntiAnalising = 0;
    }
}

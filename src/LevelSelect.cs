/*
 * Level-select screen that opens unlocked levels behind a fade and offers a video ad to unlock a
 * locked one. LoadLevel takes a 1-based level number. For a locked level it remembers the index
 * and shows the ad popup. UnlockLevelByAd subscribes AfterVideoWatch to the manager's static
 * OnVideoShowed event before asking for the video, so the callback opens, saves and loads that
 * level. Start finds the persistent LevelManager by tag and rebuilds the level icons with
 * Init(false), and S captures the share camera to a PNG and sends it through an Android share
 * intent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelSelect : MonoBehaviour
{

    public LevelsData gamedata;
    public EasyTween AdPopup;
    public Camera Cam;
    public Camera ShareCam;
    private Animator a;
    /// <summary>
    /// Zero-based index of the locked level waiting for an ad. AfterVideoWatch reads it.
    /// </summary>
    private int levelGonnaLoad;
    public static int shared;
    private LevelManager lm;


    public void LoadLevel(int id)
    {
        
        // id is 1-based, so level 3 reads levelsData[2].
        if (gamedata.data.levelsData[id - 1].opened)
        {
            StartCoroutine(Fade(id.ToString()));
        }
        else
        {
            levelGonnaLoad = id - 1;
            AdPopup.OpenCloseObjectAnimation();
        }
        
    }

    void AfterVideoWatch()
    {
        // Unsubscribing first means the handler runs once per request.
        LevelManager.OnVideoShowed -= AfterVideoWatch;
        gamedata.data.levelsData[levelGonnaLoad].opened = true;
        gamedata.SaveData();
        // Adding one converts back to the 1-based number. The level is now open, so LoadLevel
        // takes the fade branch.
        LoadLevel(levelGonnaLoad + 1);
    }

    public void UnlockLevelByAd()
    {
        lm.VideoId = 1;
        // Removing before adding keeps repeated taps from stacking handlers. Removing a handler
        // that is not subscribed does nothing.
        LevelManager.OnVideoShowed -= AfterVideoWatch;
        LevelManager.OnVideoShowed += AfterVideoWatch;
        lm.ShowVideo();
    }


    public void Back()
    {
        StartCoroutine(Fade("Menu"));
    }

    void OnDestroy()
    {
        // The event is static, so without this it would keep calling into this destroyed object
        // after the scene changes.
        LevelManager.OnVideoShowed -= AfterVideoWatch;
    }

    IEnumerator Fade(string level)
    {
        a.SetTrigger("Fade");
        // Waits a frame for the animator to take the trigger, then for the fade clip's length
        // before switching scenes.
        yield return null;
        yield return new WaitForSeconds(a.GetCurrentAnimatorClipInfo(0)[0].clip.length);
        SceneManager.LoadScene(level);
    }

    IEnumerator S()
    {
        yield return new WaitForEndOfFrame();
        // The share camera renders once into this texture, and its target is then cleared so it no
        // longer draws off-screen.
        RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);
        ShareCam.targetTexture = rt;
        ShareCam.Render();
        RenderTexture.active = rt;
        ShareCam.targetTexture = null;
        Texture2D screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
        RenderTexture.active = rt;
        // ReadPixels copies from whatever RenderTexture is active, which is why rt is made active
        // just before.
        screenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenShot.Apply();
        RenderTexture.active = null;
        Destroy(rt);

        string str;
        if(Application.systemLanguage == SystemLanguage.Russian)
        {
            str = "Мне нравится #lastlightgame http://games.example/lastlight";
        }else
        {
            str = "i like #lastlightgame http://games.example/lastlight";
        }

        byte[] fileSave = screenShot.EncodeToPNG();
        // The file name is built from the current time, for example 2024-01-31-142501.png.
        string filePath = System.IO.Path.Combine(Application.persistentDataPath, System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");
        System.IO.File.WriteAllBytes(filePath, fileSave);

        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + filePath);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), str);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "Challenge");
        intentObject.Call<AndroidJavaObject>("setType", "image/jpeg");

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        // The share intent is launched from Unity's current Android activity.
        currentActivity.Call("startActivity", intentObject);
    }

    public void Share()
    {
        BrirevioIOS.getInstance().Share();
    }

    public void ShareSuccess()
    {
        Debug.Log("ShareSuccess");
    }

    public void PlayInfinity()
    {
        StartCoroutine(Fade("Infinity"));
    }



    void Start()
    {
        // Sets the frame rate to 60 each time this scene starts.
        Application.targetFrameRate = 60;
        a = GetComponent<Animator>();
        lm = GameObject.FindGameObjectWithTag("LevelManager").GetComponent<LevelManager>();
        lm.Init(false);
    }




}

/*
 * Persistent manager that keeps level progress, game settings, and ad and login callbacks across
 * scenes. In OnEnable, only the first instance survives scene loads. It starts the ad SDK and
 * login, reads the settings string and the chosen colour from PlayerPrefs, and calls Init(true) to
 * copy the saved opened and completed flags for 48 levels. The level-select scene calls Init
 * again, which gathers the level buttons, sorts them numerically and wraps each in a Level that
 * colours its icon. Settings are kept as a string of '0' and '1' characters, and they are written
 * back on pause and quit along with the level data.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

public class LevelManager : MonoBehaviour
{

    public LevelsData gamedata;
    [HideInInspector]
    public bool AndroidLogin;
    public int VideoId = 1;
    public bool AdsInited = false;

    private GameObject[] AllLevels;
    public bool[] completed;
    public bool[] opened;
    public Level[] levels;
    /// <summary>
    /// Static, so handlers added from any scene stay subscribed until they remove themselves.
    /// </summary>
    public static event AdWasShowed OnVideoShowed;
    /// <summary>
    /// Static, so it survives scene reloads. Any later copy of this object sees it set and destroys
    /// itself in OnEnable.
    /// </summary>
    private static bool created = false;
    private int Restarts;
    public int failCount;
    private int SelectedLevel;
    private string GameSettings;
    /// <summary>
    /// Sizes the arrays in Init. The loops there expect at least this many entries in levelsData
    /// and this many tagged level objects.
    /// </summary>
    private const int LevelCount = 48;
    private int errorCount = 0;

    public void ShowInterstatial()
    {
        com.brirevio.ad.SuperSDK.getInstance().instl("YOUR_INTERSTITIAL_AD_ID", transform.name);
    }

    public void ShowVideo()
    {
        com.brirevio.ad.SuperSDK.getInstance().video("YOUR_VIDEO_AD_ID", transform.name);
    }

    public void ADInitSuccess()
    {
        AdsInited = true;
    }

    public void ADCallBack()
    {
        // The null check avoids an exception when no handler is subscribed.
        if (OnVideoShowed != null)
        {
            OnVideoShowed();
        }
    }

    

	/// <summary>
	/// Raises the same event as ADCallBack. The json argument is not read.
	/// </summary>
	private void OkgameResult(string json)
    {
        if (OnVideoShowed != null)
        {
            OnVideoShowed();
        }
    }

    public delegate void AdWasShowed();

    /// <summary>
    /// Marks the level done in three places: the Level object, the completed array and the saved
    /// data. It also opens the next level, so id 5 opens index 6, except for id 47, the last index.
    /// The data is saved at once.
    /// </summary>
    public void CompleteLevel(Level l)
    {
        l.IsComplete = true;
        completed[l.id] = true;
        gamedata.data.levelsData[l.id].completed = true;
        gamedata.data.levelsData[l.id].opened = true;
        if (l.id < 47)
        {
            gamedata.data.levelsData[l.id + 1].opened = true;
        }


        gamedata.SaveData();
    }

    /// <summary>
    /// Copies each Level's flags into the parallel arrays, which must be at least as long as
    /// levels.
    /// </summary>
    public void RefreshAll()
    {
        for (int i = 0; i < levels.Length; i++)
        {
            completed[i] = levels[i].IsComplete;
            opened[i] = levels[i].isOpened;
        }
    }


    [Serializable]
    public class Level
    {
        public GameObject LevelObj;
        public ObscuredBool IsComplete;
        public ObscuredBool isOpened;
        public int id;

        public Text text;
        public Image complete;

        /// <summary>
        /// The id comes from the button text minus one, so a button showing "1" gets id 0. The
        /// check-mark image is the first child of the button.
        /// </summary>
        public Level(GameObject obj, bool comp, bool opened)
        {
            LevelObj = obj;
            text = LevelObj.GetComponentInChildren<Text>();
            complete = LevelObj.transform.GetChild(0).GetComponent<Image>();
            id = int.Parse(text.text) - 1;
            IsComplete = comp;
            isOpened = opened;

            ChangeLevelStatus();

            
        }

        /// <summary>
        /// Unlike the constructor, this takes the id from the text without subtracting one, and it
        /// takes the first Image found on the object or its children.
        /// </summary>
        public void Init()
        {
            text = LevelObj.GetComponentInChildren<Text>();
            complete = LevelObj.GetComponentInChildren<Image>();
            id = int.Parse(text.text);
        }


        /// <summary>
        /// There are three looks. An open level that is not complete gets white text and no check
        /// mark. A complete level gets black text and the check mark, whether or not it is open.
        /// Any other level gets grey locked text.
        /// </summary>
        public void ChangeLevelStatus()
        {
            if (isOpened && !IsComplete)
            {
                complete.enabled = false;
                text.color = Color.white;
            }
            else if(IsComplete)
            {
                complete.enabled = true;
                text.color = Color.black;
            }
            else
            {
                complete.enabled = false;
                text.color = Color.grey;
            }
        }
    }



    /// <summary>
    /// Rebuilds the wrappers from saved data, using the AllLevels array that Init fills in the
    /// level-select scene.
    /// </summary>
    public void UpdateLevelIcons()
    {
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i] = new Level(AllLevels[i], gamedata.data.levelsData[i].completed, gamedata.data.levelsData[i].opened);
        }
    }

    void Update()
    {
        // On Android the back button arrives as Escape, and it hands the app exit to the SDK.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            com.brirevio.ad.SuperSDK.getInstance().exit();
        }
    }

    

    //SETINGS
    
    public void Init(bool reset)
    {
        // Only the first OnEnable passes true. It allocates the arrays once, and later calls reuse
        // them.
        if (reset)
        {
            levels = new Level[LevelCount];
            completed = new bool[LevelCount];
            opened = new bool[LevelCount];
            for (int i = 0; i < LevelCount; i++)
            {
                completed[i] = gamedata.data.levelsData[i].completed;
                opened[i] = gamedata.data.levelsData[i].opened;
            }
        }


        if (SceneManager.GetActiveScene().name == "LevelSelect")
        {
            // Tagged objects come back in no set order, so they are sorted by name parsed as an
            // integer. Names "10", "2", "1" become 1, 2, 10, whereas a string sort would put "10"
            // before "2". Every name must be numeric.
            AllLevels = GameObject.FindGameObjectsWithTag("Level");
            for (int i = 0; i < AllLevels.Length - 1; i++)
            {
                for (int j = i + 1; j < AllLevels.Length; j++)
                {
                    if (int.Parse(AllLevels[j].name) < int.Parse(AllLevels[i].name))
                    {
                        GameObject temp = AllLevels[i];
                        AllLevels[i] = AllLevels[j];
                        AllLevels[j] = temp;
                    }
                }
            }
            for (int i = 0; i < LevelCount; i++)
            {
                // Index i pairs the i-th sorted button with levelsData[i].
                levels[i] = new Level(AllLevels[i], gamedata.data.levelsData[i].completed, gamedata.data.levelsData[i].opened);

            }


        }
    }

    /// <summary>
    /// Overwrites one character with '1' or '0' and keeps the length. id must be less than the
    /// string length.
    /// </summary>
    private string SetBoolKey(string array, int id, bool key)
    {
        char[] chars = array.ToCharArray();
        chars[id] = key ? '1' : '0';
        return new string(chars);
    }

    private bool GetBoolKey(string array, int id)
    {
        // Any character other than '1' reads as false.
        if (array[id] == '1')
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void SetSettingsKey(string KeyName, bool value)
    {
        int i = 0;
        // Key names map to positions 0 to 4 in the settings string, and unknown names are ignored.
        switch (KeyName)
        {
            case ("AudioMute"):
                {
                    i = 0;
                    break;
                }
            case ("EffectsDisable"):
                {
                    i = 1;
                    break;
                }
            case ("Eco"):
                {
                    i = 2;
                    break;
                }
            case ("Timer"):
                {
                    i = 3;
                    break;
                }
            case ("Retro"):
                {
                    i = 4;
                    break;
                }
            default:
                {
                    return;
                }
        }

        // This only changes the in-memory string. PlayerPrefs is written in OnApplicationPause and
        // OnApplicationQuit.
        GameSettings = SetBoolKey(GameSettings, i, value);


    }

    public bool GetSettingsKey(string KeyName)
    {
        int i = 0;
        switch (KeyName)
        {
            case ("AudioMute"):
                {
                    i = 0;
                    break;
                }
            case ("EffectsDisable"):
                {
                    i = 1;
                    break;
                }
            case ("Eco"):
                {
                    i = 2;
                    break;
                }
            case ("Timer"):
                {
                    i = 3;
                    break;
                }
            case ("Retro"):
                {
                    i = 4;
                    break;
                }
            default:
                {
                    // An unknown key name reads as false.
                    return false;
                }
        }

        return GetBoolKey(GameSettings, i);

    }

    private string fillStringKeys(string s, char value)
    {
        // Pads the string with value up to 48 characters. A string already that long is returned
        // unchanged.
        for (int i = s.Length; i < LevelCount; i++)
            s += value.ToString();
        return s;
    }




    //ANDROID

    private void onError(string error)
    {
        errorCount++;
        // errorCount is not reset here, so after the first two errors login is retried, and from
        // the third error on it is not.
        if (errorCount < 3)
            com.brirevio.ad.SuperSDK.getInstance().login(transform.name);
    }
    public void Login()
    {
        com.brirevio.ad.SuperSDK.getInstance().login(transform.name);
    }

    private void onComplete(string json)
    {
        // Menu.Play checks this flag before letting the player start.
        AndroidLogin = true;
    }



    private void OnEnable()
    {
        if (!created)
        {
            created = true;
            DontDestroyOnLoad(this.gameObject);
            com.brirevio.ad.SuperSDK.getInstance().initAd();
            com.brirevio.ad.SuperSDK.getInstance().login(transform.name);
            GameSettings = PlayerPrefs.GetString("GameSettings");
            // The colour is loaded here, before any scene's Menu reads it to set its toggles.
            Player.ChoosenColor = PlayerPrefs.GetInt("CC");
            if (GameSettings == "")
            {
                // On the first run nothing is stored. The default "01000" turns on only position
                // 1, EffectsDisable.
                GameSettings = "01000";
            }
            Init(true);
        }
        else
        {
            //If an instance already exists, delete this new one
            Destroy(this.gameObject);
        }
    }

    private void SaveData()
    {
        gamedata.SaveData();
    }

    /// <summary>
    /// Saves on every pause change, both when pausing and when resuming, because p is not read.
    /// </summary>
    private void OnApplicationPause(bool p)
    {
        SaveData();
        PlayerPrefs.SetString("GameSettings", GameSettings);
        PlayerPrefs.SetInt("CC", Player.ChoosenColor);
    }
    private void OnApplicationQuit()
    {
        SaveData();
        PlayerPrefs.SetString("GameSettings", GameSettings);
        PlayerPrefs.SetInt("CC", Player.ChoosenColor);
    }

}

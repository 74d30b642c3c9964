/*
 * Wraps native iOS plugin functions behind instance methods that log and then forward each call.
 * getInstance lazily creates one persistent GameObject carrying this component, so callers share
 * that single instance. InitSDK starts the DCAgent and TalkingDataGA analytics before calling the
 * native SDK init.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class BrirevioIOS : MonoBehaviour
{
	public const string version = "v1.0";
	public static BrirevioIOS instance;

	/// <summary>
	/// "__Internal" binds to functions linked into the iOS app itself rather than to a separate
	/// library.
	/// </summary>
	[DllImport("__Internal")]
	private static extern void initSDK();

	[DllImport("__Internal")]
	private static extern void setListener(string objectname);

	[DllImport("__Internal")]
	private static extern void login();

	[DllImport("__Internal")]
	private static extern void logout();

	[DllImport("__Internal")]
	private static extern void reportRole();

	[DllImport("__Internal")]
	private static extern void show_InsVideo();

	[DllImport("__Internal")]
	private static extern void show_Video(int num);

	[DllImport("__Internal")]
	private static extern void app_Evaluation();

    [DllImport("__Internal")]
    private static extern void closeSwitch();

	[DllImport("__Internal")]
	private static extern void share();

	public static BrirevioIOS getInstance()
	{
		// Unity's bool check also treats a destroyed component as missing, so a new host object is
		// created in that case too.
		if (!instance) 
		{
			Debug.Log ("BrirevioIOS-Version:" + version);
			GameObject obj = new GameObject ("SuperIOS");
			DontDestroyOnLoad (obj);
			instance = obj.AddComponent<BrirevioIOS> ();
		}
		return instance;
	}

	public void InitSDK ()
	{
		Debug.Log ("InitSDK");
		DCAgent.getInstance ().initWithAppIdAndChannelId ("YOUR_DATAEYE_APP_ID", "AppStore"); //初始化DCAgent
		TalkingDataGA.OnStart ("YOUR_TALKINGDATA_APP_ID", "AppStore"); //初始化TD SDK
		initSDK ();
	}

	public void SetListener (string objectname)
	{
		Debug.Log ("SetListener");
		// Passes a GameObject name to the native side unchanged.
		setListener (objectname);
	}

	public void Login ()
	{
		Debug.Log ("Login");
		login ();
	}

	public void Logout ()
	{
		Debug.Log ("Logout");
		logout ();
	}

	public void ReportRole ()
	{
		Debug.Log ("ReportRole");
		reportRole ();
	}

	public void InsVideo ()
	{
		Debug.Log ("InsVideo");
		show_InsVideo ();
	}

	public void Video (int num)
	{
		Debug.Log ("Video");
		// num is forwarded as given; the native code decides its meaning.
		show_Video (num);
	}
	
	public void App_Evaluation ()
	{
		Debug.Log ("App_Evaluation");
		app_Evaluation ();
	}

	public void Share ()
	{
		// Unlike the other wrappers, Share and CloseSwitch forward without logging.
		share ();
	}

    public void CloseSwitch()
    {
        closeSwitch();
    }
}

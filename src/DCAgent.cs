/*
 * Lazily creates one persistent DCAgent GameObject and forwards initialization with an app id and
 * channel id to a native function.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class DCAgent : MonoBehaviour
{
	[DllImport("__Internal")]
	private static extern void initDataEye(string appid, string channelId);


	static DCAgent instance;

	public static DCAgent getInstance()
	{
		if(instance == null)
		{
			GameObject _instance = new GameObject("DCAgent");
			GameObject.DontDestroyOnLoad(_instance);
			instance = _instance.AddComponent<DCAgent>();
		}
		return instance;
	}

        public void initWithAppIdAndChannelId(string appId, string channelId)
        {
            // Both arguments pass straight through with no checks.
            initDataEye(appId, channelId);
        
        }
  
   
}

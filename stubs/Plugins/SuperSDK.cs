// Stand-in for the ad and sign-in SDK, plain: it answers the named object through SendMessage, as
// the native SDK does. Sign-in succeeds unless a test has asked for failures; the rewarded video
// plays to its end unless a test has it closed early; the interstitial is only logged; exit
// confirms and quits.
using UnityEngine;

namespace com.brirevio.ad
{
    public class SuperSDK
    {
        static SuperSDK instance;
        public static int failingLogins, closedVideos;

        public static SuperSDK getInstance() => instance ??= new SuperSDK();

        public void initAd() => Debug.Log("SuperSDK.initAd");

        public void login(string objectName)
        {
            Debug.Log("SuperSDK.login " + objectName);
            if (failingLogins > 0)
            {
                failingLogins--;
                GameObject.Find(objectName)?.SendMessage("onError", "sign-in failed");
            }
            else
                GameObject.Find(objectName)?.SendMessage("onComplete", "{}");
        }

        public void video(string adId, string objectName)
        {
            Debug.Log("SuperSDK.video " + adId);
            if (closedVideos > 0)
                closedVideos--;
            else
                GameObject.Find(objectName)?.SendMessage("ADCallBack");
        }

        public void instl(string adId, string objectName) => Debug.Log("SuperSDK.instl " + adId);

        public void exit()
        {
            Debug.Log("SuperSDK.exit");
            Application.Quit();
        }
    }
}

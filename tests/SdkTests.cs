/*
 * Checks the platform bridges: the Android side answers LevelManager through its callbacks and
 * log, and the iOS bridge forwards each call to native code in order. Quitting with Escape must
 * save settings and data first.
 */
using StandIn;
using UnityEngine;
using Xunit;

public class SdkTests
{
    [Fact]
    public void AdsAndSignInAnswerLevelManagerAndEscapeQuitsSaving()
    {
        Game.Reset();
        var lm = Game.Managers();
        Assert.True(lm.AndroidLogin);
        int shown = 0;
        // Two of the four calls that follow are expected to raise OnVideoShowed.
        LevelManager.OnVideoShowed += () => shown++;
        lm.ShowVideo();
        lm.gameObject.SendMessage("OkgameResult", "{}");
        lm.ShowInterstatial();
        lm.ADInitSuccess();
        Assert.Equal(2, shown);
        Assert.Contains("SuperSDK.instl YOUR_INTERSTITIAL_AD_ID", Host.log);
        Assert.True(lm.AdsInited);

        // Retro lands in the last digit: the expected 01001 differs from the first-launch toggle
        // pattern 01000 only there.
        lm.SetSettingsKey("Retro", true);
        Host.keysDown.Add(KeyCode.Escape);
        Host.Frame();
        Assert.True(Host.quit);
        Assert.Equal("01001", PlayerPrefs.GetString("GameSettings"));
        Assert.NotEqual("", PlayerPrefs.GetString("Data"));
    }

    [Fact]
    public void IosBridgeReachesTheNativeSdks()
    {
        Game.Reset();
        // getInstance is expected to create the SuperIOS object that the last assertion finds.
        var ios = BrirevioIOS.getInstance();
        string printed = Game.Native(() =>
        {
            ios.InitSDK();
            ios.SetListener("LevelManager");
            ios.Login();
            ios.Logout();
            ios.ReportRole();
            ios.InsVideo();
            ios.Video(3);
            ios.App_Evaluation();
            ios.Share();
            ios.CloseSwitch();
            DCVirtualCurrency.paymentSuccess("order", "iap", 1.5, "CNY", "AppStore");
        });
        // The native calls print in lower case; Debug.Log's lines start in upper case.
        Assert.Equal(new[] { "initDataEye YOUR_DATAEYE_APP_ID AppStore", "initSDK", "setListener LevelManager", "login", "logout", "reportRole",
            "show_InsVideo", "show_Video 3", "app_Evaluation", "share", "closeSwitch", "payment order iap 1.5 CNY AppStore" },
            printed.Split('\n').Where(l => l != "" && char.IsLower(l[0])));
        Assert.Contains("TalkingDataGA.OnStart YOUR_TALKINGDATA_APP_ID AppStore", Host.log);
        Assert.Same(ios, GameObject.Find("SuperIOS").GetComponent<BrirevioIOS>());
    }
}

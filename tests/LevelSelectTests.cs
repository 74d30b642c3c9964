/*
 * Tests the level select screen built by Game.LevelSelectScene. The tests cover icon names and
 * colours for completed, opened and locked levels, and scene loads that wait for the fade. They
 * also cover the ad popup and rewarded video that unlock a locked level, and the native share call
 * from this screen and from a level's GameManager.
 */
using com.brirevio.ad;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelSelectTests
{
    [Fact]
    public void IconsShowOpenedCompletedAndLockedLevelsInOrder()
    {
        Game.Reset();
        var data = Game.Managers().gamedata.data.levelsData;
        data[0].completed = data[1].opened = true;
        Game.LevelSelectScene();
        var levels = Game.Lm.levels;
        // The icons are named 1 to 48 in order, so index 0 is level 1.
        Assert.Equal(Enumerable.Range(1, 48).Select(i => i.ToString()), levels.Select(l => l.LevelObj.name));
        // A completed level shows its complete mark with black text, an opened one white text, and
        // a locked one grey text.
        Assert.True(levels[0].complete.enabled && levels[0].text.color == Color.black);
        Assert.True(!levels[1].complete.enabled && levels[1].text.color == Color.white);
        Assert.True(!levels[2].complete.enabled && levels[2].text.color == Color.grey);
    }

    [Fact]
    public void OpenedLevelLoadsAfterFadeLockedOneOpensAdPopup()
    {
        Game.Reset();
        var s = Game.LevelSelectScene();
        // Level 5 is locked on a fresh save, so asking for it must only open the ad popup.
        s.LoadLevel(5);
        Assert.True(s.AdPopup.gameObject.activeSelf);
        s.LoadLevel(1);
        // At 0.4 seconds the fade is still running and the scene is unchanged, and 0.2 seconds
        // later level 1 is active.
        Game.Run(0.4f);
        Assert.Equal("LevelSelect", SceneManager.GetActiveScene().name);
        Game.Run(0.2f);
        Assert.Equal("1", SceneManager.GetActiveScene().name);
        s = Game.LevelSelectScene();
        s.Back();
        Game.Run(0.6f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        s = Game.LevelSelectScene();
        s.PlayInfinity();
        Game.Run(0.6f);
        Assert.Equal("Infinity", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void RewardedVideoUnlocksSavesAndLoadsTheLevelOnce()
    {
        Game.Reset();
        var s = Game.LevelSelectScene();
        s.LoadLevel(7);
        // With SuperSDK.closedVideos at 1, two unlock calls and then the callback must still fire
        // just one animator trigger and load level 7.
        SuperSDK.closedVideos = 1;
        s.UnlockLevelByAd();
        s.UnlockLevelByAd();
        Assert.Contains("SuperSDK.video YOUR_VIDEO_AD_ID", Host.log);
        Game.Lm.ADCallBack();
        Assert.Single(s.GetComponent<Animator>().triggers);
        Game.Run(0.6f);
        Assert.Equal("7", SceneManager.GetActiveScene().name);

        s = Game.LevelSelectScene();
        s.LoadLevel(9);
        SuperSDK.closedVideos = 1;
        s.UnlockLevelByAd();
        // Here the callback comes after leaving for Menu, so level 9 must neither load nor open.
        // Level 7, unlocked above, must stay saved at index 6.
        Host.Open("Menu");
        Game.Lm.ShowVideo();
        Game.Run(0.6f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.False(Game.Lm.gamedata.data.levelsData[8].opened);
        Game.Reset(keepSave: true);
        Assert.True(Game.Managers().gamedata.data.levelsData[6].opened);
    }

    [Fact]
    public void ShareReachesTheNativeShareFromBothScreens()
    {
        Game.Reset();
        var s = Game.LevelSelectScene();
        Assert.Equal("share\n", Game.Native(s.Share));
        Host.Open("1");
        var gm = Game.Obj("GameManager").Add<GameManager>();
        Assert.Equal("share\n", Game.Native(gm.Share));
        // Sharing from a level must also leave an object named SuperIOS in the scene.
        Assert.NotNull(GameObject.Find("SuperIOS"));
    }
}

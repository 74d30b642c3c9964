/*
 * Drives the main menu scene through fresh and saved launches and checks what each control
 * changes. Each test starts from Game.Reset, which starts from defaults unless keepSave is set. It
 * then builds the menu with Game.MenuScene and steps time with Game.Run or Host.Frame. Settings
 * persist as the five-digit GameSettings string plus the CC and Dif integers. Persistence is
 * checked by saving in one launch and resetting with keepSave.
 */
using Colorful;
using com.brirevio.ad;
using StandIn;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Colour toggles start at the third child of ColourToggle, so colour 0 is child 2. CC indexes
    /// the same list: CC 1 shows up below as colour 1 checked and a cyan light.
    /// </summary>
    static Toggle Colour(Menu m, int colour) => m.ColourToggle.GetChild(2 + colour).GetComponent<Toggle>();

    [Fact]
    public void FirstLaunchRestoresDefaultsAndSavedSettingsComeBack()
    {
        Game.Reset();
        var m = Game.MenuScene();
        // On first launch only the effects toggle is on, and on means effects are off, as
        // DisableEffects, HDR and bloom confirm on the next line.
        Assert.Equal((false, true, false, false, false), (m.audioT.isOn, m.effectsT.isOn, m.EcoT.isOn, m.RetroT.isOn, m.TimerT.isOn));
        Assert.True(Menu.DisableEffects && !m.cam.allowHDR && !m.cam.GetComponent<BloomOptimized>().enabled);
        Assert.Equal(60, Application.targetFrameRate);
        Assert.True(Colour(m, 0).isOn);
        Assert.Equal((3.5f, "简单"), (Menu.EnemySpeed, m.DifText.text));

        // Each digit sets one toggle in the order of the tuple above, so 10111 turns on everything
        // but effects. Dif 2 is the hardest step.
        PlayerPrefs.SetString("GameSettings", "10111");
        PlayerPrefs.SetInt("CC", 1);
        PlayerPrefs.SetInt("Dif", 2);
        Game.Reset(keepSave: true);
        m = Game.MenuScene();
        Assert.Equal((true, false, true, true, true), (m.audioT.isOn, m.effectsT.isOn, m.EcoT.isOn, m.RetroT.isOn, m.TimerT.isOn));
        Assert.True(!Menu.DisableEffects && Menu.Eco && Menu.Retro && Menu.useTimer && m.cam.GetComponent<Pixelate>().enabled);
        // With Eco on, the frame cap is expected to drop from 60 to 30.
        Assert.Equal(30, Application.targetFrameRate);
        Assert.True(Colour(m, 1).isOn);
        Assert.Equal(Color.cyan, m.p.l.color);
        Assert.Equal((5.5f, "困难"), (Menu.EnemySpeed, m.DifText.text));
    }

    [Fact]
    public void ChangedSettingsAreWrittenOnPauseAndComeBackNextLaunch()
    {
        Game.Reset();
        var m = Game.MenuScene();
        var music = GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioSource>();
        m.audioT.isOn = true;
        // The audio toggle on means muted, and the music fades rather than cutting off. Two
        // seconds are run before the volume is under 0.02 and mute is set.
        Game.Run(2);
        Assert.True(music.volume < 0.02f && music.mute);
        m.effectsT.isOn = false;
        // Turning the effects toggle off restores HDR, bloom and the 1.1 trail size at once, with
        // no frame in between.
        Assert.True(m.cam.allowHDR && m.cam.GetComponent<BloomOptimized>().enabled && m.p.PTrail.startSize == 1.1f);
        m.RetroT.isOn = m.TimerT.isOn = m.EcoT.isOn = true;
        Colour(m, 2).isOn = true;
        Assert.Equal(Color.magenta, m.p.l.color);
        // The chosen colour reaches both the light and the second key of the trail gradient.
        Assert.Equal(Color.magenta, m.p.PTrail.colorOverLifetime.color.gradient.colorKeys[1].color);
        // Settings are written on pause, and that is what lets them survive the keepSave reset
        // below.
        Host.Pause(true);

        Game.Reset(keepSave: true);
        m = Game.MenuScene();
        Assert.Equal((true, false, true, true, true), (m.audioT.isOn, m.effectsT.isOn, m.EcoT.isOn, m.RetroT.isOn, m.TimerT.isOn));
        Assert.True(Colour(m, 2).isOn);
        music = GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioSource>();
        Game.Run(2);
        // The saved audio flag mutes the new scene's music after load, and switching it off fades
        // the volume back above 0.98.
        Assert.True(music.mute);
        m.audioT.isOn = false;
        Game.Run(2);
        Assert.True(music.volume > 0.98f && !music.mute);
    }

    [Fact]
    public void DifficultyCyclesSpeedLabelIndicatorAndIsSaved()
    {
        Game.Reset();
        var m = Game.MenuScene();
        // Each call steps Dif through 0, 1, 2 and back to 0, with speeds 3.5, 4.5 and 5.5, and
        // saves Dif at once.
        m.ChangeDifficult();
        Game.Run(2);
        Assert.Equal((4.5f, "普通", 1), (Menu.EnemySpeed, m.DifText.text, PlayerPrefs.GetInt("Dif")));
        // For the middle step the indicator slides to y -25 and shrinks to 0.75. The two seconds
        // let that motion finish.
        Assert.Equal(-25, m.DifficultIm.localPosition.y, 0.2);
        Assert.Equal(0.75, m.DifficultIm.localScale.x, 0.01);
        m.ChangeDifficult();
        Assert.Equal((5.5f, "困难"), (Menu.EnemySpeed, m.DifText.text));
        m.ChangeDifficult();
        Assert.Equal((3.5f, "简单", 0), (Menu.EnemySpeed, m.DifText.text, PlayerPrefs.GetInt("Dif")));
    }

    [Fact]
    public void PlaySignsInFirstThenOpensLevelSelect()
    {
        Game.Reset();
        // With five failing logins, the menu makes three attempts on load, and Play does nothing
        // while signed out.
        SuperSDK.failingLogins = 5;
        var m = Game.MenuScene();
        Assert.Equal(3, Host.log.Count(l => l.StartsWith("SuperSDK.login")));
        m.Play();
        Assert.DoesNotContain("Play", m.GetComponent<Animator>().triggers);
        SuperSDK.failingLogins = 0;
        // Once logins succeed, two calls cover signing in and then setting the Play trigger.
        m.Play();
        m.Play();
        Assert.Contains("Play", m.GetComponent<Animator>().triggers);
        m.LoadLevel();
        // LoadLevel switches scenes on the next frame.
        Host.Frame();
        Assert.Equal("LevelSelect", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SettingsPanelShowsTipsOnFirstVisitOnlyAndRateOpensStore()
    {
        Game.Reset();
        var m = Game.MenuScene();
        m.OpenSettings(true);
        Assert.False(m.title.activeSelf);
        // Tips appear after a short delay, hence the 0.6 s run. OkButton marks them seen, so the
        // second visit shows none.
        Game.Run(0.6f);
        Assert.True(m.TipsPanel.activeSelf);
        m.OkButton();
        m.OpenSettings(false);
        Assert.True(m.title.activeSelf && !m.GetComponent<Animator>().GetBool("Settings"));
        m.OpenSettings(true);
        Game.Run(1);
        Assert.False(m.TipsPanel.activeSelf);
        m.Rate();
        Assert.Contains("store/apps", Host.openedUrl);
    }

    [Fact]
    public void MenuOrbWandersCullsFarEnemiesAndCutsEffectsUnder20Fps()
    {
        Game.Reset();
        // Twenty enemies sit at x 8 through 27.
        var m = Game.MenuScene(Enumerable.Range(8, 20).Select(x => new Vector3(x, 0, 0)).ToArray());
        // Reads private MenuController fields by reflection, since Enemies and lastPos are not
        // public.
        object Field(string name) => typeof(MenuController).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(m.p.GetComponent<MenuController>());
        var enemies = (GameObject[])Field("Enemies");
        Assert.Equal(20, enemies.Length);
        Game.Run(2);
        var picked = (Vector3)Field("lastPos");
        // The wander target is one of four fixed offsets: 3 along x or 4 along z.
        Assert.Contains(picked, new[] { new Vector3(3, 0, 0), new Vector3(0, 0, 4), new Vector3(-3, 0, 0), new Vector3(0, 0, -4) });
        Assert.NotEqual(Vector3.zero, m.p.transform.position);
        Assert.DoesNotContain(enemies, e => e.activeSelf);
        // An enemy moved onto the orb is back on after one frame, so culling goes by distance.
        enemies[0].transform.position = m.p.transform.position;
        Host.Frame();
        Assert.True(enemies[0].activeSelf);

        m.p.GetComponent<MenuController>().StartGame();
        Assert.False(m.p.GetComponent<Collider>().isTrigger || m.p.GetComponentInChildren<NavMeshObstacle>().enabled);
        m.effectsT.isOn = false;
        // Frames of 0.2 s give 5 fps, below 20, so effects are cut again and the toggle is turned
        // back on.
        Host.Run(2, 0.2f);
        Assert.True(m.effectsT.isOn && Menu.DisableEffects);
    }
}

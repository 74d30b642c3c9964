/*
 * Plays levels built by Game.LevelScene. The tests cover steering the orb by touch, right click
 * and axes; the key, door and exit; next, restart and back; and deaths with their fail count,
 * tips, ads and music. They also cover skipping by video, the path hint, enemy sight and
 * wandering, and the low frame rate that turns camera effects off. Each step advances time with
 * Game.Run, Host.Run or Host.Frame, then checks scene names, animator triggers, the save or
 * Host.log.
 */
using com.brirevio.ad;
using StandIn;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// This is read again on every use, so it follows the GameManager object of whichever level is
    /// loaded after a restart.
    /// </summary>
    static Animator Anim => Game.Gm.GetComponent<Animator>();

    [Fact]
    public void TouchRightButtonAndAxesSteerTheOrb()
    {
        Game.Reset();
        Game.LevelScene(1);
        Game.Run(0.6f);
        // 384 pixels are 2 world units: orthographic size 5 over a 1920-pixel-high screen.
        Host.mouseHeld[0] = true;
        // A mouse y of 576 is 384 pixels below the middle row 960, so the target lies 2 units
        // toward negative z and the orb must settle near z -2.
        Host.mousePosition = new Vector3(540, 576, 0);
        Host.Run(0.06f);
        // After only 0.06 seconds the orb must already be moving toward negative z, at less than 1
        // unit per second.
        Assert.InRange(Game.Player.GetComponent<Rigidbody>().velocity.z, -1f, -0.1f);
        Game.Run(2);
        Assert.Equal(-2, Game.Player.transform.position.z, 0.2);
        Host.mouseHeld[0] = false;
        Host.mouseDown[1] = true;
        // An x of 924 is 384 pixels right of 540, so the right-button target lies 2 units further
        // along x and the orb must end near x 2.
        Host.mousePosition = new Vector3(924, 576, 0);
        Game.Run(2);
        Assert.Equal(2, Game.Player.transform.position.x, 0.2);
        Host.mouseDown[1] = true;
        // The Horizontal axis at -1 must carry the orb below x -1 within one second, even with a
        // right-button press set.
        Host.axes["Horizontal"] = -1;
        Game.Run(1);
        Assert.True(Game.Player.transform.position.x < -1);
    }

    [Fact]
    public void KeyOpensTheDoorAndTheExitCompletesTheLevelAndOpensTheNext()
    {
        Game.Reset();
        Game.LevelScene(5);
        Game.Run(0.6f);
        Host.axes["Horizontal"] = 1;
        // After one second of Horizontal at 1 no active Key remains, yet the door's collider is
        // still enabled.
        Game.Run(1);
        var door = GameObject.FindGameObjectWithTag("Exit");
        Assert.Null(GameObject.FindGameObjectWithTag("Key"));
        Assert.True(door.GetComponent<Collider>().enabled);
        Game.Run(3);
        // The door's projector must have widened to at least 28 degrees. The orb, if it still
        // exists, must be near x 6, and a missing orb also passes.
        Assert.True(door.GetComponentInChildren<Projector>().fieldOfView >= 28);
        Assert.Equal(6, Game.Player?.transform.position.x ?? 6, 0.5);
        Assert.Contains("next", Anim.triggers);
        Game.Reset(keepSave: true);
        // With the save kept, level 5 (index 4) is completed and level 6 opened, but level 7 is
        // not.
        var data = Game.Managers().gamedata.data.levelsData;
        Assert.True(data[4].completed && data[5].opened && !data[6].opened);
    }

    [Fact]
    public void NextRestartAndBackLoadTheirScenes()
    {
        Game.Reset();
        var gm = Game.LevelScene(5);
        // A scene load waits for the end of a frame, so every call is followed by Host.Frame
        // before the active name is read.
        Host.Frame();
        gm.LoadNextLevel();
        Host.Frame();
        Assert.Equal("6", SceneManager.GetActiveScene().name);
        Host.Frame();
        Game.Gm.RestartLevel();
        Host.Frame();
        Assert.Equal("6", SceneManager.GetActiveScene().name);
        Host.Frame();
        // BackToMenu must reset the fail count from 2 to 0 as it returns to LevelSelect.
        Game.Lm.failCount = 2;
        Game.Gm.BackToMenu();
        Host.Frame();
        Assert.Equal(("LevelSelect", 0), (SceneManager.GetActiveScene().name, Game.Lm.failCount));
    }

    [Fact]
    public void DeathsFadeTheLightAndFailCountsTipsAdsAndRetry()
    {
        Game.Reset();
        var gm = Game.LevelScene(5);
        // A spike placed on the orb at the origin kills it on the next frame: its body turns
        // kinematic, its collider goes off, and a burst is spawned.
        Game.Block("Spike", Vector3.zero);
        Host.Frame();
        Assert.True(Game.Player.GetComponent<Rigidbody>().isKinematic && !Game.Player.GetComponent<Collider>().enabled);
        Assert.NotNull(GameObject.Find("Burst(Clone)"));
        Game.Run(1);
        // The first failure counts 1, shows the watch icon without the first tip, and fires the
        // retry trigger.
        Assert.Equal(1, Game.Lm.failCount);
        Assert.True(gm.WatchIcon.gameObject.activeSelf && !gm.tips1.activeSelf);
        Assert.Contains("retry", Anim.triggers);

        // Starting from 2, the next death makes 3, which must show both tips but request no
        // interstitial yet.
        Game.Lm.failCount = 2;
        gm.RestartLevel();
        Host.Frame();
        gm = Game.Gm;
        // Danger music is switched on before this death, so the test can see that dying brings
        // back the normal clip.
        Audio.Instance.SwitchMusicClip();
        Game.Block("Enemy", Vector3.zero);
        Game.Run(0.2f);
        // At 0.2 seconds after the enemy block the orb has drag 1, and its light range is under
        // the default 10.
        Assert.Equal(1, Game.Player.GetComponent<Rigidbody>().drag);
        Assert.True(Game.Player.GetComponent<Light>().range < 10);
        Game.Run(1);
        Assert.True(Game.Lm.failCount == 3 && gm.tips1.activeSelf && gm.tips2.activeSelf);
        Assert.DoesNotContain(Host.log, l => l.StartsWith("SuperSDK.instl"));
        Assert.Equal("normal", Audio.Instance.GetComponent<AudioSource>().clip.name);
        Game.Lm.failCount = 3;
        // Calling Fail directly with the count already at 3 must request the interstitial ad.
        gm.Fail();
        Assert.Contains("SuperSDK.instl YOUR_INTERSTITIAL_AD_ID", Host.log);
    }

    [Fact]
    public void SkipAsksForAVideoOnlyWhenTheNextLevelIsLocked()
    {
        Game.Reset();
        var gm = Game.LevelScene(5);
        Host.Frame();
        // Level 6 is locked, so Skip asks for a video. Calling Skip twice and then the ad callback
        // must fire only the single skip trigger.
        SuperSDK.closedVideos = 1;
        gm.Skip();
        gm.Skip();
        Assert.Contains("SuperSDK.video YOUR_VIDEO_AD_ID", Host.log);
        Assert.Equal(new[] { "skip" }, Anim.triggers);
        Game.Lm.ADCallBack();
        Assert.Single(Anim.triggers);
        // Once level 6 is opened, Skip fires a second trigger at once and logs no ad request.
        Game.Lm.gamedata.data.levelsData[5].opened = true;
        Host.log.Clear();
        gm.Skip();
        Assert.Equal(2, Anim.triggers.Count);
        Assert.Empty(Host.log);
    }

    [Fact]
    public void RestartWithTooltipWalksThePathHintToKeyAndExitOnce()
    {
        Game.Reset();
        var gm = Game.LevelScene(5);
        Host.Frame();
        gm.RestartWithTooltip();
        Assert.Contains("frestart", Anim.triggers);
        gm.RestartLevel();
        Host.Frame();
        var hint = Game.Player.GetComponent<Player>().TooltipPath;
        // After RestartWithTooltip and a restart, the orb's path hint must be active with no
        // parent.
        Assert.True(hint.activeSelf && hint.transform.parent == null);
        // The hint emits 50 particles a second and heads first to (3, 1, 0), then to (6, 1, 0).
        // After that it switches off with its emission, and the next restart must not show it
        // again.
        Game.Run(1.8f);
        Assert.Equal(50, hint.GetComponent<ParticleSystem>().emission.rate.constant, 0);
        Assert.Equal(new Vector3(3, 1, 0), hint.GetComponent<NavMeshAgent>().destination);
        Game.Run(3);
        Assert.Equal(new Vector3(6, 1, 0), hint.GetComponent<NavMeshAgent>().destination);
        Game.Run(4);
        Assert.False(hint.activeSelf || hint.GetComponent<ParticleSystem>().emission.enabled);
        Game.Gm.RestartLevel();
        Host.Frame();
        Assert.False(Game.Player.GetComponent<Player>().TooltipPath.activeSelf);
    }

    [Fact]
    public void EnemySeesChasesWandersDiesOnSpikeAndStopsWhenTheOrbDies()
    {
        Game.Reset();
        Game.LevelScene(5);
        var e = Game.Enemy(new Vector3(0, 0, 5.5f)).On().GetComponent<Enemy>();
        var agent = e.GetComponent<NavMeshAgent>();
        var music = Audio.Instance.GetComponent<AudioSource>();
        Game.Run(0.2f);
        // The enemy's first destination is the origin, and 0.2 seconds later it must be the orb's
        // position, with danger music playing.
        Assert.Equal(new Vector3(0, 0, 0), agent.destination);
        Game.Run(0.2f);
        Assert.Equal(Game.Player.transform.position, agent.destination);
        Assert.StartsWith("danger", music.clip.name);
        // An obstacle between them must end the chase: after 2.2 seconds the enemy moves at speed
        // 0.25 and acceleration 1 toward a point 1.5 to 2.9 units away, and normal music is back.
        Game.Block("Obstacle", new Vector3(0, 0, 2));
        Game.Run(2.2f);
        Assert.Equal((0.25f, 1f, "normal"), (agent.speed, agent.acceleration, music.clip.name));
        Assert.InRange(Vector3.Distance(agent.destination, e.transform.position), 1.5, 2.9);
        // A spike under the enemy must deactivate it on the next frame and leave a burst.
        Game.Block("Spike", e.transform.position);
        Host.Frame();
        Assert.False(e.gameObject.activeSelf);
        Assert.NotNull(GameObject.Find("Burst(Clone)"));

        e = Game.Enemy(new Vector3(4, 0, -3)).On().GetComponent<Enemy>();
        agent = e.GetComponent<NavMeshAgent>();
        Game.Run(0.5f);
        Assert.Equal(Game.Player.transform.position, agent.destination);
        // Once an enemy block lands on the orb, the chasing enemy must fall back to speed 0.25
        // within 2.2 seconds.
        Game.Block("Enemy", Game.Player.transform.position);
        Game.Run(2.2f);
        Assert.Equal(0.25f, agent.speed);
    }

    [Fact]
    public void LowFrameRateCutsAntialiasingThenEffectsAndStoresItAfterFourLevels()
    {
        Game.Reset();
        // With Retro on, the pixelate effect must stay enabled. Each of the four runs lasts 3.5
        // seconds at 0.05 seconds a frame, or 20 fps, which must turn off antialiasing, bloom and
        // HDR.
        Menu.Retro = true;
        var gm = Game.LevelScene(5);
        Game.Lm.SetSettingsKey("EffectsDisable", false);
        for (int level = 0; level < 4; level++)
        {
            Host.Run(3.5f, 0.05f);
            var cam = Camera.main;
            Assert.True(cam.GetComponent<Colorful.Pixelate>().enabled);
            Assert.False(cam.GetComponent<Antialiasing>().enabled || cam.GetComponent<BloomOptimized>().enabled || cam.allowHDR);
            // EffectsDisable stays false through the first three levels and is stored only in the
            // fourth, after which Menu.DisableEffects must be true.
            Assert.Equal(level == 3, Game.Lm.GetSettingsKey("EffectsDisable"));
            Game.Gm.RestartLevel();
            Host.Frame();
        }
        Assert.True(Menu.DisableEffects);
    }
}

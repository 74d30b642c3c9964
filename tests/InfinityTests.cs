/*
 * Drives the Infinity scene through a spawner wired by hand, with one enemy prefab, a shield and a
 * single spawn point of each kind. The first two tests check how many enemies are spawned over
 * time and at low frame rates, whether far enemies stay inactive, and the survival time shown when
 * play ends. The last test checks that only one Audio object survives and that its danger music
 * switches once, is restored and starts again in Infinity.
 */
using StandIn;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

public class InfinityTests
{
    static InfinitySpawner Spawner()
    {
        Game.LevelScene(5);
        Host.Open("Infinity");
        var enemy = Game.Enemy(Vector3.zero);
        var shield = Game.Obj("Shield");
        shield.Add<SphereCollider>().isTrigger = true;
        shield.Add<NavMeshObstacle>();
        shield.Add<ParticleSystem>();
        shield.Add<LightShield>();
        var g = Game.Obj("Spawner");
        var s = g.Add<InfinitySpawner>(x => (x.tt, x.LName, x.Enemy, x.LightShieldP, x.EPosition, x.LSPosition) = (Game.Player.transform, g.Add<Text>(), enemy, shield,
            new[] { Game.Obj("E", at: new Vector3(0, 0, 9)).transform }, new[] { Game.Obj("L", at: new Vector3(-9, 0, 0)).transform }));
        g.On();
        return s;
    }

    /// <summary>
    /// This reads the private enemycount field by reflection, so renaming that field breaks these
    /// tests at run time rather than at compile time.
    /// </summary>
    static int Spawned(InfinitySpawner s) => (int)typeof(InfinitySpawner).GetField("enemycount", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(s);

    [Fact]
    public void SpawnsSwitchesFarEnemiesOffAndShowsTheTimeSurvivedOnDeath()
    {
        Game.Reset();
        var s = Spawner();
        Game.Run(2.1f);
        // By 2.1 seconds exactly one enemy must have spawned, yet no active object carries the
        // Enemy tag while the player is still far from it.
        Assert.Equal(1, Spawned(s));
        Assert.Null(GameObject.FindGameObjectWithTag("Enemy"));
        Game.Run(2);
        Assert.NotNull(GameObject.Find("Shield(Clone)"));
        // With the Vertical axis held at 1 the player moves, and within two seconds an active
        // Enemy must exist.
        Host.axes["Vertical"] = 1;
        Game.Run(2);
        Assert.NotNull(GameObject.FindGameObjectWithTag("Enemy"));
        Game.Run(2);
        float shown = float.Parse(s.LName.text);
        // The text must show a time from 4 to 8 seconds with one decimal. For example, 6.3 times
        // 10 rounds to 63, and 63 over 10 gives 6.3 back unchanged.
        Assert.InRange(shown, 4, 8);
        Assert.Equal(shown, Mathf.Round(shown * 10) / 10);
        int count = Spawned(s);
        // Spawning must have stopped, because the count stays the same over five more seconds.
        Game.Run(5);
        Assert.Equal(count, Spawned(s));
    }

    [Fact]
    public void StopsAtFortyEnemiesOrPastTenUnder25Fps()
    {
        Game.Reset();
        var s = Spawner();
        // Frames of 0.03 seconds are about 33 fps, above 25, so spawning runs on to the cap of 40.
        Host.Run(90, 0.03f);
        Assert.Equal(40, Spawned(s));
        Game.Reset();
        s = Spawner();
        // Frames of 0.05 seconds are 20 fps, below 25, so spawning stops at 11, the first count
        // past ten.
        Host.Run(40, 0.05f);
        Assert.Equal(11, Spawned(s));
    }

    [Fact]
    public void OneMusicPlayerSwitchesDangerOnceRestoresAndStartsInfinityInDanger()
    {
        Game.Reset();
        Game.Managers();
        var audio = Audio.Instance;
        // A second Audio object is created here, and it must leave only one object tagged Audio.
        Game.Obj("Audio", "Audio").Add<Audio>().gameObject.On();
        Assert.Single(GameObject.FindGameObjectsWithTag("Audio"));
        Assert.Equal(-1, Screen.sleepTimeout);
        var a = audio.GetComponent<AudioSource>();
        // Two switches in a row must log SwitchMusic just once and leave a danger clip playing.
        audio.SwitchMusicClip();
        audio.SwitchMusicClip();
        Assert.StartsWith("danger", a.clip.name);
        Assert.Single(Host.log, "SwitchMusic");
        audio.RestoreMusicClip();
        Assert.Equal(("normal", 2f), (a.clip.name, a.time));
        // Opening Infinity keeps the same Audio instance and starts it on danger music, so a
        // further switch adds no second SwitchMusic entry.
        Host.Open("Infinity");
        Assert.Same(audio, Audio.Instance);
        Assert.StartsWith("danger", a.clip.name);
        audio.SwitchMusicClip();
        Assert.Single(Host.log, "SwitchMusic");
        audio.SwitchMusicMute(false);
        Assert.False(a.enabled);
    }
}

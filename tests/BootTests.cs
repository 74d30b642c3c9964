/*
 * Boots the Logo scene twice over one save. The first run must build 48 levels with only the first
 * opened and store them under the Data key of ObscuredPrefs. A run with keepSave must read back
 * the levels changed and saved in between.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
    static logo Boot()
    {
        Host.Open("Logo");
        var g = Game.Obj("Logo");
        var a = g.Add<Animator>(x => { x.enabled = false; x.currentClip = new AnimationClip { length = 2 }; });
        var l = g.Add<logo>(x => { x.a = a; x.gamedata = ScriptableObject.CreateInstance<LevelsData>(); });
        g.On();
        Game.Run(2);
        return l;
    }

    [Fact]
    public void FirstRunSavesOneOpenedLevelAndNextRunLoadsProgress()
    {
        Game.Reset();
        var l = Boot();
        var levels = l.gamedata.data.levelsData;
        Assert.Equal(48, levels.Length);
        Assert.Equal(new[] { 0 }, Enumerable.Range(0, 48).Where(i => levels[i].opened));
        Assert.NotEqual("", ObscuredPrefs.GetString("Data", ""));
        Assert.True(l.a.enabled);
        levels[1].opened = levels[0].completed = true;
        l.gamedata.SaveData();

        Game.Reset(keepSave: true);
        l = Boot();
        Assert.True(l.gamedata.data.levelsData[1].opened && l.gamedata.data.levelsData[0].completed);
        l.load();
        // load only sets a pending scene, and this frame applies it, so the Menu check must come
        // after Host.Frame.
        Host.Frame();
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }
}

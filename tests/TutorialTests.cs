/*
 * Steps through the tutorial pieces of level 1. These are the swipe slider that walks the orb,
 * guide particles that lead to the key and the exit, and tutorial pages chosen by level, language
 * and failure count. Floor texts that fade are covered too. Each test resets the game, loads a
 * level scene and builds its pieces from marker objects. It then reads positions, colours and
 * enabled flags after running time.
 */
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests
{
    /// <summary>
    /// A bare marker transform at (x, 0, z), used as a path point.
    /// </summary>
    static Transform At(float x, float z) => Game.Obj("Point", at: new Vector3(x, 0, z)).transform;

    [Fact]
    public void SwipeSliderOnlyGoesForwardFadesArrowsThenShowsTap()
    {
        Game.Reset();
        Game.LevelScene(1, p => p.tutorial = true);
        var g = Game.Obj("Tutorial");
        Image Im(float alpha) => Game.Obj("Image", parent: g.transform, at: new Vector3(-1, 0, 0)).Add<Image>(i => i.color = new Color(1, 1, 1, alpha));
        // to and to2 are the swipe and exit destinations, and the tap image starts hidden at alpha
        // 0.
        var t = g.Add<Tutorial>(x => (x.to, x.to2, x.Arrows, x.SwipeIm, x.TapIm, x.BlackFade, x.SwipeSlider, x.a) =
            (At(-2, 0), At(-2, -2), Enumerable.Range(0, 6).Select(_ => Im(1)).ToArray(), Im(1), Im(0), Im(1), g.Add<Slider>(), g.Add<Animator>()));
        t.TapIm.enabled = t.a.enabled = false;
        t.BlackFade.color = Color.black;
        g.On();
        Host.Frame();
        // The slider only moves forward: SetPosition undoes the drop from 0.2 to 0.1.
        t.SwipeSlider.value = 0.2f;
        t.SetPosition();
        t.SwipeSlider.value = 0.1f;
        t.SetPosition();
        Assert.Equal(0.2f, t.SwipeSlider.value);
        Game.Run(2);
        // At 0.2 the orb is at x about -1, and the arrow it passed has faded while the next one
        // stays.
        Assert.Equal(-1, Game.Player.transform.position.x, 0.2);
        Assert.Equal((0f, 1f), (t.Arrows[1].color.a, t.Arrows[2].color.a));
        t.SwipeSlider.value = 0.8f;
        t.SetPosition();
        Game.Run(4);
        Assert.Equal(-2, Game.Player.transform.position.x, 0.2);
        // Reaching the end hides the swipe hint, shows the tap hint and clears all arrows.
        Assert.True(!t.SwipeIm.enabled && t.TapIm.enabled && t.TapIm.color.a > 0.5f && t.Arrows.All(a => a.color.a == 0));
        // GoToExit sends the orb to to2 at z -2 and fades out the tap hint.
        t.GoToExit();
        Game.Run(3);
        Assert.Equal(-2, Game.Player.transform.position.z, 0.2);
        Assert.Equal(0, t.TapIm.color.a);
        t.HideFirstSwipeTut();
        Game.Run(3);
        Assert.Equal(Color.clear, t.BlackFade.color);
        Assert.False(t.BlackFade.enabled);
    }

    [Fact]
    public void GuidePathsGlideToKeyThenExitAndRepeatUntilTheDoorOpens()
    {
        Game.Reset();
        Game.LevelScene(1);
        var door = GameObject.FindGameObjectWithTag("Exit").GetComponent<Collider>();
        var text = Game.Obj("Floor", at: new Vector3(0, 0, 1));
        text.Add<Renderer>();
        text.Add<TextMesh>().text = "KEY";
        text.Add<Instructions>();
        var g = Game.Obj("Path");
        g.Add<SphereCollider>().isTrigger = true;
        // The path object glides over the toKey points, then over toExit. TutorialPath1 repeats
        // its own points until the door opens.
        var path = g.Add<TutorialPath>(x => (x.toKey, x.toExit, x.FloorInstruction, x.c, x.p, x.p1) =
            (new[] { At(1, 1), At(3, 1) }, new[] { At(4, 1), At(6, 1) }, text.GetComponent<TextMesh>(), door, g.Add<ParticleSystem>(), g.Add<ParticleSystem>()));
        var g1 = Game.Obj("Path1");
        var loop = g1.Add<TutorialPath1>(x => (x.toExit, x.c, x.p, x.p1) = (new[] { At(0, -3), At(4, -3) }, door, g1.Add<ParticleSystem>(), g1.Add<ParticleSystem>()));
        text.On();
        g.On();
        g1.On();
        Game.Run(3);
        Assert.InRange(Vector3.Distance(new Vector3(3, 0, 1), path.transform.position), 0, 0.1);
        // Reaching the end of the key path disables the trigger.
        Assert.False(g.GetComponent<Collider>().enabled);
        // Counts frames where x falls by more than 1, which is a jump from 4 back to the loop's
        // start at 0.
        int Restarts()
        {
            int jumps = 0;
            for (float last = loop.transform.position.x, i = 0; i < 150; i++, last = loop.transform.position.x)
            {
                Host.Frame();
                jumps += loop.transform.position.x < last - 1 ? 1 : 0;
            }
            return jumps;
        }
        Assert.True(Restarts() > 0);
        // Holding the axis lets the orb move on. The path then finishes at the exit, the floor
        // text reads EXIT and fades in, and the loop stops at its last point, x 4.
        Host.axes["Horizontal"] = 1;
        Game.Run(4);
        Assert.InRange(Vector3.Distance(new Vector3(6, 0, 1), path.transform.position), 0, 0.1);
        Assert.Equal("EXIT", text.GetComponent<TextMesh>().text);
        Assert.True(text.GetComponent<Instructions>().fromColor >= 0.8f);
        Assert.Equal(0, Restarts());
        Assert.Equal(4, loop.transform.position.x, 0.1);
    }

    static TutorialZone Zone(TutorialZone.Level level)
    {
        var page = Game.Obj("Page");
        // Closing waits for the 0.5 s clip, so the test runs 0.6 s before checking.
        page.Add<Animator>().currentClip = new AnimationClip { length = 0.5f };
        var g = Game.Obj("Zone");
        var z = g.Add<TutorialZone>(x => (x.TutorailPage, x.t, x.SkipIm, x.TutorialForLevel, x.ru) = (page, g.Add<Text>(), g.Add<Image>(), level, new Font()));
        z.SkipIm.enabled = false;
        g.On();
        return z;
    }

    [Fact]
    public void TutorialZoneTextsByLevelAndLanguageSkipInfoAndOpenClose()
    {
        Game.Reset();
        Game.LevelScene(1);
        Assert.StartsWith("Dark souls", Zone(TutorialZone.Level.Level2).t.text);
        Host.language = SystemLanguage.Russian;
        var z = Zone(TutorialZone.Level.Level2);
        Assert.StartsWith("Темные души", z.t.text);
        // Russian text also swaps in the ru font.
        Assert.Same(z.ru, z.t.font);
        Host.language = SystemLanguage.English;

        z = Zone(TutorialZone.Level.Level1);
        Assert.False(z.TutorailPage.activeSelf);
        z.SwitchI();
        // An open page disables Player. Closing sets the Close trigger and re-enables Player once
        // the clip ends.
        Assert.True(z.TutorailPage.activeSelf && !Game.Player.GetComponent<Player>().enabled);
        z.SwitchI();
        Assert.Contains("Close", z.TutorailPage.GetComponent<Animator>().triggers);
        Game.Run(0.6f);
        Assert.True(!z.TutorailPage.activeSelf && Game.Player.GetComponent<Player>().enabled);

        z = Zone(TutorialZone.Level.ChangeDifficulty);
        Assert.True(z.TutorailPage.activeSelf && !z.SkipIm.enabled);
        Assert.StartsWith("You can change difficulty", z.t.text);
        // Seven failures turn a difficulty page into SkipInfo with the skip image, and the orb
        // keeps control. At the lowest speed, 3.5, the skip text shows even with no failures.
        GameManager.fails = 7;
        z = Zone(TutorialZone.Level.ChangeDifficulty);
        Assert.Equal(TutorialZone.Level.SkipInfo, z.TutorialForLevel);
        Assert.True(z.SkipIm.enabled && z.TutorailPage.activeSelf && Game.Player.GetComponent<Player>().enabled);
        GameManager.fails = 0;
        Menu.EnemySpeed = 3.5f;
        Assert.StartsWith("You can skip level", Zone(TutorialZone.Level.ChangeDifficulty).t.text);
    }

    [Fact]
    public void FloorTextsFadeWithDistanceAndOnDeath()
    {
        Game.Reset();
        Game.LevelScene(1);
        var g = Game.Obj("Floor", at: new Vector3(4, 0, 0));
        var r = g.Add<Renderer>();
        var inst = g.Add<Instructions>();
        var hide = g.Add<HideTutorial>(h => (h.text, h.border) = (g.Add<TextMesh>(), g.Add<SpriteRenderer>()));
        g.On();
        Host.Frame();
        // Text 4 units away starts at alpha 0.5.
        Assert.Equal(0.5, r.material.color.a, 0.001);
        // A spike at the origin kills the orb. Death fades the instructions, and the hide text and
        // border go clear.
        Game.Block("Spike", Vector3.zero);
        Game.Run(2);
        Assert.True(inst.fromColor <= 0);
        Assert.Equal((Color.clear, Color.clear), (hide.text.color, hide.border.color));
    }
}

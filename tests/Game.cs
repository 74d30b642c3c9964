// The helper the tests share: it resets the engine and the game's static state, puts a job's
// objects in place as its scene would hold them, and runs frames.
using System.Reflection;
using com.brirevio.ad;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    static readonly string Save = Path.Combine(Path.GetTempPath(), "lastlight-tests");
    // The game's statics as they are before anything runs.
    static readonly (FieldInfo, object)[] statics = typeof(LevelManager).Assembly.GetTypes()
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        .Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToArray();

    public static void Reset(bool keepSave = false)
    {
        Host.Reset();
        foreach (var (f, v) in statics)
            f.SetValue(null, v);
        SuperSDK.failingLogins = 0;
        if (!keepSave && Directory.Exists(Save))
            Directory.Delete(Save, true);
        Host.dataPath = Save;
        Host.language = SystemLanguage.English;
        Host.scenes = new[] { "Logo", "Menu", "LevelSelect" }.Concat(Enumerable.Range(1, 48).Select(i => i.ToString())).Append("Infinity").ToArray();
    }

    // An inactive object: its components get their inspector values before Awake, as a scene's do.
    public static GameObject Obj(string name, string tag = "Untagged", Vector3 at = default, Transform parent = null)
    {
        var g = new GameObject(name) { tag = tag };
        g.SetActive(false);
        g.transform.parent = parent;
        g.transform.position = at;
        return g;
    }

    public static T Add<T>(this GameObject g, Action<T> set = null) where T : Component
    {
        T c = g.AddComponent<T>();
        set?.Invoke(c);
        return c;
    }

    public static GameObject On(this GameObject g)
    {
        g.SetActive(true);
        return g;
    }

    public static void Run(float seconds) => Host.Run(seconds);

    // The kept objects the menu creates: LevelManager with the progress, and the music.
    public static LevelManager Managers()
    {
        var data = ScriptableObject.CreateInstance<LevelsData>();
        data.LoadData();
        var audio = Obj("Audio", "Audio");
        audio.Add<AudioSource>();
        audio.Add<Audio>(a => { a.dangerMusics = Enumerable.Range(0, 6).Select(i => new AudioClip { name = "danger" + i }).ToArray(); a.normalMusic = new AudioClip { name = "normal" }; });
        audio.On();
        var g = Obj("LevelManager", "LevelManager");
        var lm = g.Add<LevelManager>(l => l.gamedata = data);
        g.On();
        return lm;
    }
}

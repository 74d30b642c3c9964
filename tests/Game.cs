// The helper the tests share: it resets the engine and the game's static state, puts a job's
// objects in place as its scene would hold them, and runs frames.
using System.Reflection;
using System.Runtime.InteropServices;
using Colorful;
using com.brirevio.ad;
using StandIn;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    static readonly string Save = Path.Combine(Path.GetTempPath(), "game-tests");
    // The game's statics as they are before anything runs.
    static readonly (FieldInfo, object)[] statics = typeof(LevelManager).Assembly.GetTypes()
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        .Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToArray();

    public static void Reset(bool keepSave = false)
    {
        Host.Reset();
        foreach (var (f, v) in statics)
            f.SetValue(null, v);
        SuperSDK.failingLogins = SuperSDK.closedVideos = 0;
        if (!keepSave && Directory.Exists(Save))
            Directory.Delete(Save, true);
        Host.dataPath = Save;
        Host.language = SystemLanguage.English;
        Host.scenes = new[] { "Logo", "Menu", "LevelSelect" }.Concat(Enumerable.Range(1, 48).Select(i => i.ToString())).Append("Infinity").ToArray();
    }

    // A root starts inactive, so that its components get their inspector values before Awake, as a
    // scene's do; a child follows its parent.
    public static GameObject Obj(string name, string tag = "Untagged", Vector3 at = default, Transform parent = null)
    {
        var g = new GameObject(name) { tag = tag };
        g.SetActive(parent != null);
        g.transform.parent = parent;
        g.transform.localPosition = at;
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

    // The objects the jobs look at, found by tag as the game finds them.
    public static LevelManager Lm => GameObject.FindGameObjectWithTag("LevelManager")?.GetComponent<LevelManager>();
    public static GameManager Gm => GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
    public static GameObject Player => GameObject.FindGameObjectWithTag("Player");

    [DllImport("libc")] static extern int dup(int fd);
    [DllImport("libc")] static extern int dup2(int fd, int to);

    // What the native stand-in prints while the action runs.
    public static string Native(Action act)
    {
        string file = Path.GetTempFileName();
        using (var f = File.OpenHandle(file, FileMode.Create, FileAccess.Write))
        {
            int saved = dup(1);
            dup2((int)f.DangerousGetHandle(), 1);
            try { act(); }
            finally { dup2(saved, 1); }
        }
        return File.ReadAllText(file);
    }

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

    public static Camera Cam()
    {
        var g = Obj("Camera", "MainCamera", new Vector3(0, 10, 0));
        g.Add<Pixelate>().enabled = false;
        g.Add<BloomOptimized>();
        g.Add<Antialiasing>();
        var c = g.Add<Camera>();
        g.On();
        return c;
    }

    // The orb: Player with its body, collider, trail, light, burst prefab, timer and path hint.
    public static Player Orb(Vector3 at = default, bool menu = false)
    {
        var g = Obj("Player", "Player", at);
        g.Add<Rigidbody>();
        g.Add<SphereCollider>();
        var trail = Obj("Trail", parent: g.transform);
        trail.Add<Renderer>();
        var p = g.Add<Player>(x => { x.menu = menu; x.PTrail = trail.Add<ParticleSystem>(); x.l = g.Add<Light>(); x.EcoTailMat = new Material(); x.TailMat = new Material(); });
        p.particles = Obj("Burst");
        p.Timer = Obj("Timer", parent: g.transform);
        p.Timer.SetActive(false);
        p.TooltipPath = Obj("Path", parent: g.transform);
        p.TooltipPath.SetActive(false);
        var agent = p.TooltipPath.Add<NavMeshAgent>();
        p.TooltipPath.Add<TooltipAgent>(t => (t.a, t.p1, t.p2) = (agent, p.TooltipPath.Add<ParticleSystem>(), Obj("P2", parent: p.TooltipPath.transform).Add<ParticleSystem>()));
        return p;
    }

    // The Menu scene with its toggles wired as the scene wires them, and the menu orb.
    public static Menu MenuScene(params Vector3[] enemies)
    {
        Host.Open("Menu");
        Managers();
        var cam = Cam();
        var orb = Orb(menu: true);
        var way = Obj("Waypoints");
        foreach (var at in new[] { (3, 0), (0, 4), (-3, 0), (0, -4), (9, 0), (1, 0) })
            Obj("Point", at: new Vector3(at.Item1, 0, at.Item2), parent: way.transform);
        var shield = Obj("Shield", parent: orb.transform);
        shield.Add<NavMeshObstacle>();
        orb.gameObject.Add<MenuController>(c => { c.Waypoint = way.transform; c.LightShield = shield.Add<ParticleSystem>(); });
        var g = Obj("Menu", "Menu");
        g.Add<Animator>();
        Toggle T(string name) => Obj(name, parent: g.transform).Add<Toggle>();
        var colours = Obj("Colours", parent: g.transform);
        for (int i = 0; i < 5; i++)
        {
            int colour = i - 2;
            T("Colour").transform.parent = colours.transform;
            colours.transform.GetChild(i).GetComponent<Toggle>().onValueChanged.AddListener(_ => orb.ChangeColor(colour));
        }
        var m = g.Add<Menu>(x =>
        {
            (x.audioT, x.effectsT, x.EcoT, x.RetroT, x.TimerT) = (T("Music"), T("Effects"), T("Eco"), T("Retro"), T("Timer"));
            (x.cam, x.p, x.ColourToggle) = (cam, orb, colours.transform);
            x.DifficultIm = Obj("Difficulty", parent: g.transform).Add<RectTransform>();
            x.DifText = T("Label").gameObject.Add<Text>();
            (x.chineeseName, x.englishName, x.TipsPanel, x.title) = (Obj("Name"), Obj("Name"), Obj("Tips"), Obj("Title").On());
        });
        m.audioT.onValueChanged.AddListener(m.SwitchMusic);
        m.effectsT.onValueChanged.AddListener(m.SwitchEffects);
        m.EcoT.onValueChanged.AddListener(m.ChangeFPSLimit);
        m.RetroT.onValueChanged.AddListener(m.SwitchRetro);
        m.TimerT.onValueChanged.AddListener(m.ChangeTimerState);
        foreach (var at in enemies)
            Obj("Enemy", "Enemy", at).On();
        way.On();
        orb.gameObject.On();
        g.On();
        Host.Frame();
        return m;
    }

    // The LevelSelect scene: 48 "Level" buttons (label on the button, tick on child 0) in no order.
    public static LevelSelect LevelSelectScene()
    {
        Host.Open("LevelSelect");
        var lm = Lm ?? Managers();
        foreach (int i in Enumerable.Range(1, 48).OrderBy(i => i % 7))
        {
            var b = Obj(i.ToString(), "Level");
            Obj("Tick", parent: b.transform).Add<Image>();
            b.Add<Text>().text = i.ToString();
            b.On();
        }
        var g = Obj("LevelSelect");
        g.Add<Animator>().currentClip = new AnimationClip { length = 0.5f };
        var s = g.Add<LevelSelect>(x => { x.gamedata = lm.gamedata; x.AdPopup = Obj("AdPopup").Add<EasyTween>(); });
        g.On();
        Host.Frame();
        return s;
    }

    // A level as the game reaches it: through LevelSelect, which fills LevelManager's levels; the
    // scene (camera, key, exit door, GameManager, orb) is built again on every load of a level or
    // of Infinity.
    public static GameManager LevelScene(int n, Action<Player> orb = null)
    {
        LevelSelectScene();
        Host.sceneBuilder = name => { if (name != "Menu" && name != "LevelSelect") BuildLevel(orb); };
        Host.Open(n.ToString());
        return Gm;
    }

    static void BuildLevel(Action<Player> orb)
    {
        Cam();
        var key = Obj("Key", "Key", new Vector3(3, 0, 0));
        key.Add<BoxCollider>().isTrigger = true;
        key.Add<Key>();
        Obj("Mark", parent: key.transform);
        key.On();
        var exit = Obj("Exit", "Exit", new Vector3(6, 0, 0));
        exit.Add<BoxCollider>(c => (c.isTrigger, c.enabled) = (true, false));
        Obj("Light", parent: exit.transform).Add<Projector>().fieldOfView = 0;
        exit.Add<ExitDoor>();
        exit.On();
        var g = Obj("GameManager", "GameManager");
        g.Add<Animator>();
        g.Add<GameManager>(x => (x.tips1, x.tips2, x.WatchIcon, x.LevelName) = (Obj("Tips"), Obj("Tips"), Obj("Watch").Add<Image>(), g.Add<Text>()));
        g.On();
        var p = Orb();
        p.speed = 0;
        orb?.Invoke(p);
        p.gameObject.On();
    }

    public static GameObject Block(string tag, Vector3 at, bool body = false, Vector3? size = null)
    {
        var g = Obj(tag, tag, at);
        g.Add<BoxCollider>().size = size ?? Vector3.one;
        if (body)
            g.Add<Rigidbody>().isKinematic = true;
        return g.On();
    }

    // A dark soul: collider, kinematic body, agent, glow and death burst; inactive until On().
    public static GameObject Enemy(Vector3 at)
    {
        var g = Obj("Enemy", "Enemy", at);
        g.Add<BoxCollider>();
        g.Add<Rigidbody>().isKinematic = true;
        g.Add<NavMeshAgent>().speed = 1;
        Obj("Glow", parent: g.transform).Add<ParticleSystem>();
        g.Add<Enemy>(x => x.particles = Obj("Burst"));
        return g;
    }
}

// The start: plays the engine's part for the game's first scene, Logo, and no more.
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

Host.scenes = new[] { "Logo", "Menu", "LevelSelect" }.Concat(Enumerable.Range(1, 48).Select(i => i.ToString())).Append("Infinity").ToArray();
Host.dataPath = Path.Combine(AppContext.BaseDirectory, "save");
Host.Open("Logo");

// The Logo scene: its Animator holds the intro clip, and logo starts it once progress is loaded.
var logoObject = new GameObject("Logo");
logoObject.SetActive(false);
var intro = logoObject.AddComponent<Animator>();
intro.enabled = false;
intro.currentClip = new AnimationClip { name = "Intro", length = 2.5f };
var start = logoObject.AddComponent<logo>();
start.a = intro;
start.gamedata = ScriptableObject.CreateInstance<LevelsData>();
logoObject.SetActive(true);

Host.Run(intro.currentClip.length);
// The intro clip's end event.
start.load();
Host.Frame();

var levels = start.gamedata.data.levelsData;
Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name);
Console.WriteLine($"Levels opened: {levels.Count(l => l.opened)} of {levels.Length}, completed: {levels.Count(l => l.completed)}");

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts each test as a fresh run of the program would: cleared PlayerPrefs, the scene loaded.</summary>
static class Game {
    public static void Load(string scene = "game", Action prefs = null) {
        PlayerPrefs.DeleteAll();
        prefs?.Invoke();
        Engine.quit = false;
        GameManager.isGameover = false;
        InputHandler.ExitIndex = 0;
        typeof(GameManager).GetField("TipsFlag", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Scenes.Register();
        SceneManager.LoadScene(scene);
        Engine.Frame();
    }

    public static string Do(string command) => Program.Do(command);
    public static GameManager Gm => GameManager.instance;
    public static Transform Find(string path) => GameObject.Find("UI").transform.Find(path);
    public static string Read(string path) => Program.Read(Find(path));
    public static Transform Hero => GameObject.FindGameObjectWithTag("Player")?.transform;
    public static Transform[] Balls() {
        var running = GameObject.Find("runingPool").transform;
        return Enumerable.Range(0, running.childCount).Select(running.GetChild).Where(b => b.gameObject.activeSelf).ToArray();
    }

    // Balls that no longer count as enemies, for tests that wait while balls fly.
    public static void Harmless() {
        foreach (var side in new[] { Gm.poolL, Gm.poolR })
            for (int i = 0; i < side.childCount; i++) side.GetChild(i).gameObject.tag = "Untagged";
    }

    // Drops a ball in play onto the player.
    public static void Hit(Transform ball) {
        ball.position = new Vector3(0, 40, 0);
        Engine.Frame();
        ball.position = Hero.position;
        Engine.Frame();
    }

    public static string Output(Action act) {
        var old = Console.Out;
        var w = new StringWriter();
        Console.SetOut(w);
        try { act(); } finally { Console.SetOut(old); }
        return w.ToString();
    }
}

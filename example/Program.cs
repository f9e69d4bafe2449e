// Plays Unity's part for the scripts: registers the scenes, loads "start", then runs typed commands,
// printing one status line after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program {
    public static void Main() {
        Scenes.Register();
        SceneManager.LoadScene("start");
        // LoadScene only records the name and the scene is built at the end of this frame, so the
        // first status line already shows scene=start, at t=0.02 (one frame of 1/60 s).
        Engine.Frame();
        Console.WriteLine(Status());
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null) Console.WriteLine(Do(line));
    }

    /// <summary>wait S, press KEY, release KEY or click NAME; answers with the status line.</summary>
    public static string Do(string line) {
        // Repeated spaces are dropped; a line that does not split into exactly two words leaves
        // arg null and reaches the unknown-command branch.
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var arg = w.Length == 2 ? w[1] : null;
        KeyCode key = KeyCode.None;
        if (arg != null && w[0] == "wait" && float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var s)) {
            // Frames run at 60 per second of game time, so "wait 1" runs 60 frames and moves t on
            // by 1.00.
            Engine.Run(s);
        } else if (arg != null && (w[0] == "press" || w[0] == "release")
              && (int.TryParse(arg, out var code) ? (key = (KeyCode)code) != KeyCode.None : Enum.TryParse(arg, out key))) {
            if (w[0] == "press") Engine.Press(key); else Engine.Release(key);
            // One frame after the key lets scripts see it through GetKeyDown or OnGUI; the next
            // frame clears it.
            Engine.Frame();
        } else if (arg != null && w[0] == "click") {
            var g = GameObject.Find(arg);
            var button = g ? g.GetComponent<Button>() : null;
            // The bool test treats no object, an object without a Button and a destroyed one
            // alike.
            if (!button) return "no button " + arg + " on screen";
            button.onClick.Invoke();
            Engine.Frame();
        } else {
            return "unknown command: " + line;
        }
        return Status();
    }

    /// <summary>
    /// Depth first, each parent before its children, inactive ones included; callers filter.
    /// </summary>
    static IEnumerable<Transform> Walk(Transform t) =>
        new[] { t }.Concat(Enumerable.Range(0, t.childCount).SelectMany(i => Walk(t.GetChild(i))));

    // The digits that SetImageNum put on screen, hidden ones left out.
    public static string Read(Transform num) {
        // Children 0 to 4 are taken by position; a hidden digit or one without a sprite adds
        // nothing, so hidden hundreds with digits 1, 2, 3, 4 read "12.34".
        var d = Enumerable.Range(0, 5).Select(i => num.GetChild(i).gameObject)
            .Select(g => g.activeSelf ? g.GetComponent<Image>().sprite?.name : "").ToArray();
        return d[0] + d[1] + d[2] + "." + d[3] + d[4];
    }

    public static string Status() {
        var s = new List<string> { "t=" + Time.time.ToString("0.00", CultureInfo.InvariantCulture), "scene=" + SceneManager.GetActiveScene().name };
        var ui = GameObject.Find("UI");
        if (ui) {
            var views = Walk(ui.transform).Select(t => t.gameObject).Where(g => g.activeInHierarchy && g.name.EndsWith("View"));
            s.Add("views=" + string.Join(",", views.Select(g => g.name)));
            // Each visible display is labelled by its parent, with both parts of the time bar
            // reported as "time"; two visible displays with the same owner give two entries.
            foreach (var num in Walk(ui.transform).Where(t => t.gameObject.name == "num" && t.gameObject.activeInHierarchy)) {
                var owner = num.parent.gameObject.name;
                s.Add((owner == "head" || owner == "time_bar" ? "time" : owner) + "=" + Read(num));
            }
            var video = GameObject.Find("VideoView");
            if (video) s.Add("video=\"" + video.transform.Find("time").GetComponent<Text>().text + "\"");
            var exit = GameObject.Find("ExitView");
            // Names the first ExitView child scaled wider than 1, or prints "exit=" alone when
            // there is none.
            if (exit)
                s.Add("exit=" + Enumerable.Range(0, exit.transform.childCount).Select(exit.transform.GetChild)
                    .FirstOrDefault(t => t.localScale.x > 1)?.gameObject.name);
        }
        var player = GameObject.FindGameObjectWithTag("Player");
        if (player) {
            var anim = player.GetComponent<PlayerAnim>();
            s.Add("player=" + player.transform.position.x.ToString("0.00", CultureInfo.InvariantCulture) + " " + anim.CurrentAttach + "/" + anim.AnimState);
        }
        if (GameManager.instance) {
            var running = GameObject.Find("runingPool").transform;
            s.Add("shield=" + (GameManager.instance.hasShield ? "on" : "off"));
            // Counts only direct children of runingPool that are active themselves.
            s.Add("balls=" + Enumerable.Range(0, running.childCount).Count(i => running.GetChild(i).gameObject.activeSelf));
            foreach (var gift in GameObject.FindGameObjectsWithTag("Score"))
                s.Add(FormattableString.Invariant($"gift=({gift.transform.position.x:0.0},{gift.transform.position.y:0.0})"));
            s.Add("over=" + (GameManager.isGameover ? "yes" : "no"));
        }
        return string.Join(" ", s);
    }
}

// The host's part: loads the start layout, runs frames at a steady pace on the simulated clock and takes
// typed commands, one a line, from standard input until it ends or the app quits.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Host driver: console input feeds at most one command per frame, and commands are spaced on the
/// simulated clock by busyUntil.
/// </summary>
static class Program
{
    static void Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        var lines = new BlockingCollection<string>();
        // The thread is a background one, so a ReadLine still waiting does not keep the process
        // alive. CompleteAdding at end of input lets IsCompleted turn true once the queue is
        // drained.
        new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
        Player.LoadScene(Path.Combine(Player.AssetsPath, "Scenes", "Main.json"));
        float busyUntil = 0;
        while (!Player.HasQuit)
        {
            Player.RunFrame();
            Thread.Sleep(33);
            // Each command taken pushes busyUntil 0.1 s ahead, so commands are spaced by at least
            // that much simulated time while frames keep running. `wait 2` instead holds the next
            // one back for 2 s.
            if (Time.realtimeSinceStartup < busyUntil) continue;
            if (lines.IsCompleted) break;
            if (!lines.TryTake(out string line)) continue;
            busyUntil = Time.realtimeSinceStartup + 0.1f;
            // Text from the first '#' on is dropped: `click OK 2 # second` becomes `click OK 2`,
            // and a comment-only line is skipped.
            line = line.Split('#')[0].Trim();
            if (line.Length == 0) continue;
            Console.WriteLine("> " + line);
            // At most three parts, so the last keeps its spaces: `type Name hello world` gives
            // a[2] = "hello world". The trimmed line is non-empty, so a[0] exists.
            string[] a = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (a[0] == "quit") break;
            if (a[0] == "wait") busyUntil = Time.realtimeSinceStartup + float.Parse(a[1]);
            else if (a[0] == "show")
            {
                Walk(GameObject.Find("Canvas").transform, "Canvas", Show);
                if (AudioManager.Instance.audioManager) Walk(AudioManager.Instance.audioManager.transform, "AudioManager", Show);
            }
            else if (a[0] == "open" && a.Length > 1 && Enum.TryParse(a[1], out UIMenu menu) && Enum.IsDefined(menu)) UIManager.Instance.ShowUI(menu);
            else if (a[0] == "open" && a.Length > 1 && Enum.TryParse(a[1], out PopupUI popup) && Enum.IsDefined(popup)) UIManager.Instance.ShowPopupUI(popup);
            else if (a[0] == "press" || a[0] == "move") Input.SetMouse(new Vector3(float.Parse(a[1]), float.Parse(a[2]), 0), a[0] == "press" || Input.GetMouseButton(0));
            else if (a[0] == "release") Input.SetMouse(Input.mousePosition, false);
            else
            {
                // As Unity's event system does, an exception from a handler is logged and the host goes on.
                try { Act(a); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    static void Act(string[] a)
    {
        // `click NAME N` takes the N-th match. Every other command with a name, `click NAME`
        // included, uses Player.FindActive. A command with no name gets null and so `cannot`.
        GameObject go = a.Length < 2 ? null : a[0] == "click" && a.Length > 2 ? Nth(a[1], a[2]) : Player.FindActive(a[1]);
        // A button that is not interactable is not invoked and falls through to `cannot`.
        if (a[0] == "click" && go?.GetComponent<Button>() is Button b && b.interactable) b.onClick.Invoke();
        else if (a[0] == "type" && go?.GetComponent<InputField>() is InputField f) f.text = a.Length > 2 ? a[2] : "";
        else if (a[0] == "toggle" && go?.GetComponent<Toggle>() is Toggle t) t.isOn = a[2] == "on";
        else Console.WriteLine("cannot " + string.Join(" ", a));
    }

    // `click NAME N`: the N-th active match, counted in the order that `show` prints.
    static GameObject Nth(string name, string n)
    {
        var found = new List<GameObject>();
        // The leading '/' makes matches stop at a name boundary: `OK` matches Canvas/Panel/OK but
        // not Canvas/Panel/NotOK, and `Panel/OK` also works.
        Walk(GameObject.Find("Canvas").transform, "Canvas", (t, path) => { if (("/" + path).EndsWith("/" + name)) found.Add(t.gameObject); });
        // N counts from 1. Zero, a count past the end or a non-number gives null, which Act
        // reports as `cannot`.
        return int.TryParse(n, out int i) && i >= 1 && i <= found.Count ? found[i - 1] : null;
    }

    static void Walk(Transform t, string path, Action<Transform, string> visit)
    {
        // Because the walk stops here, an inactive object hides its whole subtree from show and
        // click.
        if (!t.gameObject.activeSelf) return;
        visit(t, path);
        for (int i = 0; i < t.childCount; i++)
            Walk(t.GetChild(i), path + "/" + t.GetChild(i).name, visit);
    }

    static void Show(Transform t, string path)
    {
        var sb = new StringBuilder();
        Text text = t.GetComponent<Text>();
        Image image = t.GetComponent<Image>();
        InputField input = t.GetComponent<InputField>();
        Toggle toggle = t.GetComponent<Toggle>();
        Button button = t.GetComponent<Button>();
        VideoPlayer video = t.GetComponent<VideoPlayer>();
        AudioSource audio = t.GetComponent<AudioSource>();
        if (text) sb.Append(" \"" + text.text + "\"");
        if (image && image.sprite) sb.Append(" sprite=" + image.sprite.name);
        if (input) sb.Append(" input=\"" + input.text + "\"");
        if (toggle) sb.Append(toggle.isOn ? " [on]" : " [ ]");
        if (button) sb.Append(button.interactable ? " (button)" : " (button) [off]");
        if (video) sb.Append(" video=" + video.url + (video.isPlaying ? " playing" : " paused"));
        if (audio) sb.Append(" audio=" + (audio.clip ? audio.clip.name : "") + (audio.isPlaying ? " playing" : " stopped"));
        // An object with none of these components prints nothing, though its children are still
        // walked. An object with sprite bg and an interactable Button prints `Canvas/Start
        // sprite=bg (button)`.
        if (sb.Length > 0) Console.WriteLine(path + sb);
    }
}

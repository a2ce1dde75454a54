// The host's part: loads the start layout, runs frames at a steady pace on the simulated clock and takes
// typed commands, one a line, from standard input until it ends or the app quits.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    static void Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        var lines = new BlockingCollection<string>();
        new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
        Player.LoadScene(Path.Combine(Player.AssetsPath, "Scenes", "Main.json"));
        float busyUntil = 0;
        while (!Player.HasQuit)
        {
            Player.RunFrame();
            Thread.Sleep(33);
            if (Time.realtimeSinceStartup < busyUntil) continue;
            if (lines.IsCompleted) break;
            if (!lines.TryTake(out string line)) continue;
            busyUntil = Time.realtimeSinceStartup + 0.1f;
            line = line.Split('#')[0].Trim();
            if (line.Length == 0) continue;
            Console.WriteLine("> " + line);
            string[] a = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (a[0] == "quit") break;
            if (a[0] == "wait") busyUntil = Time.realtimeSinceStartup + float.Parse(a[1]);
            else if (a[0] == "show") Show(GameObject.Find("Canvas").transform, "Canvas");
            else if (a[0] == "open") UIManager.Instance.ShowUI(Enum.Parse<UIMenu>(a[1]));
            else if (a[0] == "press" || a[0] == "move") Input.SetMouse(new Vector3(float.Parse(a[1]), float.Parse(a[2]), 0), a[0] == "press" || Input.GetMouseButton(0));
            else if (a[0] == "release") Input.SetMouse(Input.mousePosition, false);
            else Act(a);
        }
    }

    static void Act(string[] a)
    {
        GameObject go = a.Length > 1 ? Player.FindActive(a[1]) : null;
        if (a[0] == "click" && go?.GetComponent<Button>() is Button b && b.interactable) b.onClick.Invoke();
        else if (a[0] == "type" && go?.GetComponent<InputField>() is InputField f) f.text = a.Length > 2 ? a[2] : "";
        else if (a[0] == "toggle" && go?.GetComponent<Toggle>() is Toggle t) t.isOn = a[2] == "on";
        else Console.WriteLine("cannot " + string.Join(" ", a));
    }

    static void Show(Transform t, string path)
    {
        if (!t.gameObject.activeSelf) return;
        var sb = new StringBuilder();
        Text text = t.GetComponent<Text>();
        Image image = t.GetComponent<Image>();
        InputField input = t.GetComponent<InputField>();
        Toggle toggle = t.GetComponent<Toggle>();
        Button button = t.GetComponent<Button>();
        if (text) sb.Append(" \"" + text.text + "\"");
        if (image && image.sprite) sb.Append(" sprite=" + image.sprite.name);
        if (input) sb.Append(" input=\"" + input.text + "\"");
        if (toggle) sb.Append(toggle.isOn ? " [on]" : " [ ]");
        if (button) sb.Append(button.interactable ? " (button)" : " (button) [off]");
        if (sb.Length > 0) Console.WriteLine(path + sb);
        for (int i = 0; i < t.childCount; i++)
            Show(t.GetChild(i), path + "/" + t.GetChild(i).name);
    }
}

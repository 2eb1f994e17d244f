// The start: does the host's part of the Unity player. It builds the scenes, loads Login, runs frames about
// 30 a second and takes the typed commands of ../shared/design.md from standard input, one a line.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// LoadScene only records Login as the pending scene, so nothing is built until the first Frame
    /// swaps it in.
    /// </summary>
    static void Main()
    {
        Scenes.Register();
        Engine.LoadScene("Login");
        var lines = new BlockingCollection<string>();
        // Console.ReadLine blocks, so a background thread feeds the lines into a queue that the
        // frame loop polls without waiting. At the end of input it queues quit, so the loop still
        // ends.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.Add("quit");
        }) { IsBackground = true }.Start();

        while (!Engine.QuitRequested)
        {
            Engine.Frame();
            Thread.Sleep(33);
            // At most one command is taken per frame, so piped commands run about 33 ms apart,
            // with a frame between each.
            if (lines.TryTake(out var line)) Run(line);
        }
    }

    /// <summary>Runs one typed command: show, click, type, hover, leave, mouse, wait or quit.</summary>
    public static void Run(string line)
    {
        // Splitting into at most three words keeps the spaces in the last one, so "type IdInput my
        // name" sets the text "my name".
        var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        string name = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "show": Console.Write(Show()); return;
            case "quit": Engine.QuitRequested = true; return;
            // Only x is set from the number; y and z are 0.
            case "mouse": Input.mousePosition = new Vector3(float.Parse(name, CultureInfo.InvariantCulture), 0); return;
            case "wait": Wait(double.Parse(name, CultureInfo.InvariantCulture)); return;
        }
        // Only click reads a third word, as a 1-based index among active objects of that name:
        // "click Day1 2" picks the second. Every other command uses the first, since for type the
        // third word is the text.
        var obj = Find(name, words.Length > 2 && words[0] == "click" ? int.Parse(words[2]) : 1);
        if (obj == null)
        {
            Console.WriteLine("no active object " + name);
            return;
        }
        var pointer = new PointerEventData();
        // Disabled behaviours are left out, so they get no hover or leave.
        var handlers = obj.GetComponents<Behaviour>().Where(b => b.enabled).ToList();
        switch (words[0])
        {
            // A click on an object with no Button does nothing.
            case "click": obj.GetComponent<Button>()?.onClick.Invoke(); break;
            case "type": obj.GetComponent<InputField>().text = words.Length > 2 ? words[2] : ""; break;
            case "hover": handlers.OfType<IPointerEnterHandler>().ToList().ForEach(h => h.OnPointerEnter(pointer)); break;
            case "leave": handlers.OfType<IPointerExitHandler>().ToList().ForEach(h => h.OnPointerExit(pointer)); break;
            default: Console.WriteLine("unknown command " + words[0]); break;
        }
    }

    /// <summary>The Nth active object of that name in the open scene.</summary>
    public static GameObject Find(string name, int n = 1) =>
        Engine.Objects(true).Select(o => o.obj).Where(o => o.name == name).ElementAtOrDefault(n - 1);

    /// <summary>
    /// Frames keep running while it waits, so Update, coroutines and tweens move on; it stops early
    /// once quit is requested. Commands typed meanwhile stay queued.
    /// </summary>
    public static void Wait(double seconds)
    {
        var clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < seconds && !Engine.QuitRequested)
        {
            Engine.Frame();
            Thread.Sleep(33);
        }
    }

    /// <summary>The open scene's active objects, indented by depth, with texts, colours and widths.</summary>
    public static string Show()
    {
        var lines = new List<string> { "[" + Engine.SceneName + "]" };
        // An inactive object is skipped together with everything under it.
        foreach (var (obj, depth) in Engine.Objects(true))
        {
            string line = new string(' ', depth * 2) + obj.name;
            // An object's Text is shown in preference to its InputField. Newlines are escaped so
            // that each object stays on one line.
            string text = obj.GetComponent<Text>()?.text ?? obj.GetComponent<InputField>()?.text;
            if (!string.IsNullOrEmpty(text)) line += " \"" + text.Replace("\n", "\\n") + "\"";
            var image = obj.GetComponent<Image>();
            if (image != null && !image.color.Equals(Color.white)) line += " " + image.color;
            // This cast holds because every GameObject is built with a RectTransform.
            var rect = (RectTransform)obj.transform;
            // Width and x are printed only when at least one of them is nonzero.
            if (rect.rect.width != 0 || rect.anchoredPosition.x != 0) line += $" width={rect.rect.width} x={rect.anchoredPosition.x}";
            lines.Add(line);
        }
        return string.Join("\n", lines) + "\n";
    }
}

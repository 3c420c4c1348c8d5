// The start: builds the scene, then runs frames in real time with a console for the screen and the touches.
// Commands: show, tap NAME, drag NAME VALUE, wait SECONDS, pause, resume, quit (end of input quits too).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Lines typed on the console go through this thread-safe queue from the reader thread to the
    /// frame loop.
    /// </summary>
    static readonly BlockingCollection<string> commands = new BlockingCollection<string>();

    public static void Main()
    {
        GameScene.Build();
        // A background thread, so a read blocked on the console never keeps the process alive; end
        // of input queues quit.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                commands.Add(line);
            }
            commands.Add("quit");
        }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        double last = 0, waitUntil = 0;
        while (true)
        {
            // Each frame gets the real time since the last one, so a late wake-up gives a longer
            // step: 40 ms elapsed passes 0.04 to Engine.Frame.
            Thread.Sleep(15);
            double now = clock.Elapsed.TotalSeconds;
            Engine.Frame((float)(now - last));
            last = now;
            // At most one command is taken per frame, and none while a wait runs. Frames go on
            // either way, so wait 2 at second 5 holds the queue until second 7.
            if (now < waitUntil || !commands.TryTake(out string command))
            {
                continue;
            }
            // Runs of spaces count as one, and a blank line does nothing.
            string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            switch (words[0])
            {
                case "show":
                    var screen = new StringBuilder();
                    foreach (var root in Engine.Roots)
                    {
                        Show(root, 0, screen);
                    }
                    Console.Write(screen);
                    break;
                case "tap":
                case "drag":
                    // Engine.Find looks a node up by name; hidden nodes are refused with the same
                    // message as unknown names.
                    var target = words.Length > 1 ? Engine.Find(words[1]) : null;
                    if (target == null || !target.activeInHierarchy)
                    {
                        Console.WriteLine("nothing named " + (words.Length > 1 ? words[1] : "") + " on the screen");
                    }
                    else if (words[0] == "tap")
                    {
                        Engine.Tap(target);
                    }
                    else
                    {
                        Drag(target, words);
                    }
                    break;
                case "wait":
                    // Parsed with the invariant culture, so 0.5 means half a second whatever the
                    // machine's locale.
                    waitUntil = now + double.Parse(words[1], CultureInfo.InvariantCulture);
                    break;
                case "pause":
                    Engine.Pause(true);
                    break;
                case "resume":
                    Engine.Pause(false);
                    break;
                case "quit":
                    Engine.Quit();
                    return;
                default:
                    Console.WriteLine("commands: show, tap NAME, drag NAME VALUE, wait SECONDS, pause, resume, quit");
                    break;
            }
        }
    }

    /// <summary>
    /// Only a slider that is interactable can be dragged, the player's in this scene, and a value
    /// is required. The new value is set first, then the node is released.
    /// </summary>
    static void Drag(GameObject target, string[] words)
    {
        var slider = target.GetComponent<Slider>();
        if (slider == null || !slider.interactable || words.Length < 3)
        {
            Console.WriteLine(target.name + " can't be dragged");
            return;
        }
        slider.value = float.Parse(words[2], CultureInfo.InvariantCulture);
        Engine.Release(target);
    }

    /// <summary>
    /// Prints a node and its active children, two spaces deeper per level; a node whose own flag is
    /// off is skipped with all below it. A button prints as PlayButton  [tap], with its label on
    /// the next line.
    /// </summary>
    static void Show(GameObject node, int depth, StringBuilder screen)
    {
        if (!node.activeSelf)
        {
            return;
        }
        var parts = node.GetComponents<Component>().Select(Describe).Where(part => part != null);
        screen.Append(new string(' ', depth * 2)).Append(node.name);
        foreach (var part in parts)
        {
            screen.Append("  ").Append(part);
        }
        screen.AppendLine();
        for (int i = 0; i < node.transform.childCount; i++)
        {
            Show(node.transform.GetChild(i).gameObject, depth + 1, screen);
        }
    }

    /// <summary>
    /// Returns null for components with nothing to show, which Show drops. An Image counts only
    /// with a sprite or a fill below 1, and newlines in text print as \n so each node keeps one
    /// line.
    /// </summary>
    static string Describe(Component component)
    {
        switch (component)
        {
            case Text text:
                return "\"" + text.text.Replace("\n", "\\n") + "\"";
            case Button button:
                return button.interactable ? "[tap]" : "[disabled]";
            case Slider slider:
                return string.Format(CultureInfo.InvariantCulture, "slider {0} ({1}..{2}){3}", slider.value, slider.minValue, slider.maxValue, slider.interactable ? " [drag]" : "");
            case Image image when image.sprite != null || image.fillAmount < 1:
                return "image " + (image.sprite != null ? image.sprite.name : "") + (image.fillAmount < 1 ? string.Format(CultureInfo.InvariantCulture, " fill {0:0.##}", image.fillAmount) : "");
            default:
                return null;
        }
    }
}

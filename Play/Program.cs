// The start: it does the host's part of Unity. It opens the main menu in titleMenu, then runs frames
// while it reads commands, one a line, from standard input until it ends or the game quits.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Collapses repeated output lines: Print counts a line equal to the last one printed instead of
/// writing it, and Flush writes the pending count.
/// </summary>
static class Program
{
    /// <summary>
    /// The last line printed, and how many identical lines have followed it unprinted. Print and
    /// Flush keep the two in step.
    /// </summary>
    static string lastLine;
    static int repeats;

    static void Main()
    {
        // Engine log messages go through Print too, so a message logged every frame shows once
        // with a repeat count.
        Host.log = Print;
        // The menu builder is registered before titleMenu is loaded, and one Host.Step follows the
        // load before any input is read.
        Host.AddToLevel("titleMenu", () => MenuManager.Get().RunMainMenu());
        Application.LoadLevel("titleMenu");
        Host.Step();
        string line;
        // Reading ends at the end of input, or as soon as the game sets Host.quit.
        while (!Host.quit && (line = Console.ReadLine()) != null)
        {
            // A failing command, such as an unknown object name or a number that does not parse,
            // prints its message and the loop goes on to the next line.
            try
            {
                Run(line.Trim());
            }
            catch (Exception e)
            {
                Print("error: " + e.Message);
            }
        }
        // Writes a repeat count that is still pending from the last lines.
        Flush();
    }

    /// <summary>
    /// A line equal to the last one printed is only counted. For example, a, a, a, b prints a, then
    /// "  (2 more times)", then b.
    /// </summary>
    static void Print(string line)
    {
        if (line == lastLine)
        {
            repeats++;
            return;
        }
        Flush();
        Console.WriteLine(line);
        lastLine = line;
    }

    /// <summary>
    /// Clearing lastLine means that a line repeated after a flush prints again instead of being
    /// counted.
    /// </summary>
    static void Flush()
    {
        if (repeats > 0)
        {
            Console.WriteLine("  (" + repeats + " more times)");
        }
        repeats = 0;
        lastLine = null;
    }

    /// <summary>
    /// The exception reaches Main, which reports it, so the command is not run on a missing object.
    /// </summary>
    static GameObject Find(string name)
    {
        GameObject go = GameObject.Find(name);
        if (!go)
        {
            throw new ArgumentException("no object named " + name);
        }
        return go;
    }

    static void Run(string line)
    {
        // The first word is the command. rest keeps its inner spaces for names such as button
        // texts, while args splits rest on spaces and drops empty pieces.
        string[] words = line.Split(new[] { ' ' }, 2);
        string rest = words.Length > 1 ? words[1] : string.Empty;
        string[] args = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "":
                break;
            case "wait":
                // Runs the given number of seconds, then prints the level, the game states, the
                // time and each distinct entry of Host.drawn.
                Host.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                Flush();
                Console.WriteLine("[" + Application.loadedLevelName + ", " + GameManager.GetGameState() + "/"
                    + GameManager.GetInGameState() + ", time " + Time.time.ToString("F2", CultureInfo.InvariantCulture) + "]");
                foreach (string drawn in Host.drawn.Select(d => d.ToString()).Distinct())
                {
                    Console.WriteLine("  " + drawn);
                }
                break;
            case "click":
                Print(Host.Click(rest) ? "clicked " + rest : "nothing to click named " + rest);
                break;
            case "key":
                Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), rest));
                break;
            case "press":
                Host.Press(rest);
                break;
            case "release":
                Host.Release(rest);
                break;
            case "axis":
                // The last word is the value and the words before it form the axis name, e.g.
                // "axis Mouse X 0.5" gives "Mouse X" and 0.5. With no words, args[-1] throws and
                // Main reports it.
                Host.Axis(string.Join(" ", args.Take(args.Length - 1)), float.Parse(args[args.Length - 1], CultureInfo.InvariantCulture));
                break;
            case "new":
                Print("placed " + Host.Place(rest).name);
                // The placement is also registered with Host.AddToLevel under the current level's
                // name, in the same way Main registers the menu for titleMenu.
                Host.AddToLevel(Application.loadedLevelName, () => Host.Place(rest));
                break;
            case "spawn":
                // Loads the resource at args[0] and instantiates it at the optional x,y,z
                // position, or at the origin. The closure runs now and is registered for the
                // current level, as new does.
                Func<GameObject> spawn = () => (GameObject)UnityEngine.Object.Instantiate(Resources.Load(args[0]),
                    args.Length > 1 ? ParseVector(args[1]) : Vector3.zero, Quaternion.identity);
                Print("spawned " + spawn().name);
                Host.AddToLevel(Application.loadedLevelName, () => spawn());
                break;
            case "set":
                // The second word must be Component.member, e.g. Light.intensity. Without a dot,
                // member[1] throws.
                string[] member = args[1].Split('.');
                GameObject target = Find(args[0]);
                // GetComponentsInChildren(true) also returns components of children, inactive ones
                // included, but the gameObject test keeps only those on the object itself, matched
                // by type name.
                Component component = target.GetComponentsInChildren<Component>(true)
                    .FirstOrDefault(c => c.gameObject == target && c.GetType().Name == member[0]);
                if (!component)
                {
                    throw new ArgumentException(args[0] + " has no " + member[0]);
                }
                // All words after the second, joined by single spaces, form the value.
                Host.Set(component, member[1], string.Join(" ", args.Skip(2)));
                break;
            case "send":
                // The message gets the remaining words, joined, as its argument, or null when
                // there are none.
                Find(args[0]).SendMessage(args[1], args.Length > 2 ? string.Join(" ", args.Skip(2)) : null);
                break;
            case "show":
                // Flushes first so that a pending repeat count is printed before the description.
                Flush();
                Console.Write(Host.Describe(Find(rest)));
                break;
            case "level":
                Application.LoadLevel(rest);
                Host.Step();
                break;
            // Any unknown word prints the command list. An empty line matches the case above and
            // does nothing.
            default:
                Print("commands: wait S, click TEXT, key CODE, press NAME, release NAME, axis NAME V, "
                    + "new LINE, spawn PATH [x,y,z], set OBJECT COMPONENT.MEMBER VALUE, send OBJECT MESSAGE [ARG], show OBJECT, level NAME");
                break;
        }
    }

    /// <summary>
    /// Parses x,y,z with the invariant culture, e.g. "1,0.5,-2". Fewer than three numbers throws.
    /// </summary>
    static Vector3 ParseVector(string s)
    {
        float[] n = s.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        return new Vector3(n[0], n[1], n[2]);
    }
}

using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;

/// <summary>
/// The start: plays the Unity player's part. It loads scene 0 and reads commands, one a line, from
/// standard input until the input ends or the game quits:
/// pad N on|off, pad N press|release A|B|X|Y|Back, pad N stick X Y, key R|Escape, run SECONDS.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Begin();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            try
            {
                Command(line);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.Error.WriteLine("cannot read '" + line + "': " + e.Message);
            }
        }
    }

    /// <summary>
    /// Every pad unplugged and a fresh scene 0.
    /// </summary>
    public static void Begin()
    {
        Pads.Reset();
        Engine.QuitRequested = false;
        Engine.Scenes.Clear();
        Engine.Scenes.Add(Scene0.Build);
        Engine.LoadScene(0);
    }

    public static void Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 2 && words[0] == "run")
        {
            Run(Number(words[1]));
            Print();
        }
        else if (words.Length == 2 && words[0] == "key" && Enum.IsDefined(typeof(KeyCode), words[1]))
        {
            Engine.KeyDown(Enum.Parse<KeyCode>(words[1]));
        }
        else if (words.Length >= 3 && words[0] == "pad" && "1234".Contains(words[1]) && words[1].Length == 1)
        {
            int slot = words[1][0] - '1';
            switch (words[2] + " " + words.Length)
            {
                case "on 3": Pads.Plug(slot, true); break;
                case "off 3": Pads.Plug(slot, false); break;
                case "press 4": Pads.Press(slot, words[3], true); break;
                case "release 4": Pads.Press(slot, words[3], false); break;
                case "stick 5": Pads.Stick(slot, Number(words[3]), Number(words[4])); break;
                default: throw new FormatException("no such pad command");
            }
        }
        else
        {
            throw new FormatException("no such command");
        }
    }

    /// <summary>
    /// Plays that many seconds at 60 frames a second, or until the game quits.
    /// </summary>
    public static void Run(float seconds)
    {
        for (int frame = 0; frame < Math.Round(seconds / Engine.FrameTime) && !Engine.QuitRequested; frame++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// One line per active object that holds a behaviour of src/: its name, its position, and the
    /// public number, bool and enum fields of those behaviours.
    /// </summary>
    static void Print()
    {
        foreach (GameObject o in Engine.SceneObjects())
        {
            MonoBehaviour[] scripts = o.GetComponents<MonoBehaviour>().Where(b => b.GetType().Assembly == typeof(PlayerControls).Assembly).ToArray();
            if (scripts.Length == 0)
            {
                continue;
            }
            string line = o.name + " (" + Format(o.transform.position.x) + ", " + Format(o.transform.position.y) + ")";
            foreach (MonoBehaviour script in scripts)
            {
                foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(script);
                    if (value is float || value is int || value is bool || value is Enum)
                    {
                        line += " " + field.Name + "=" + Format(value);
                    }
                }
            }
            Console.WriteLine(line);
        }
    }

    static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    static string Format(object value)
    {
        // Adding 0 turns a rounded -0 into 0.
        return value is float f ? ((float)Math.Round(f, 2) + 0f).ToString("0.##", CultureInfo.InvariantCulture) : value.ToString();
    }
}

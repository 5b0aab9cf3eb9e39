// The host: it plays the Unity player's part. It builds the root objects of the scene that is
// loaded, runs frames in about real time, and takes one host action a line from standard input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace EvtaTix.Player
{
    /// <summary>
    /// Runs the game without a player window, driving the engine one frame at a time from a script
    /// of host actions read from standard input.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// args[0] names the scene to load first, Startup when there is none. The method returns 0
        /// once Engine.HasQuit is set, which happens after a quit line or after the end of input.
        /// </summary>
        public static int Main(string[] args)
        {
            // Both the default for new threads (the reader thread) and the current thread use the
            // invariant culture, so numbers read from lines or printed by the game do not depend
            // on the machine's locale.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            string scene = args.Length > 0 ? args[0] : Scenes.Startup;

            // This must be set before LoadScene, so the scene that loads gets its root objects
            // from Scenes.Build.
            Engine.SceneBuilder = Scenes.Build;
            SceneManager.LoadScene(scene);

            // The reader thread adds lines to this queue and the main loop takes them, so the
            // frames never wait on a blocking ReadLine.
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                // At the end of input a quit is queued. Without it the loop would go on running
                // frames forever.
                lines.Add("quit");
            }) { IsBackground = true };
            reader.Start();

            // A frame before each line, as between typed lines: the scene loads before the first one.
            while (!Engine.HasQuit)
            {
                Engine.Frame();
                // The wait for a line is at most one frame's time, which paces the idle loop at
                // about real time. For example, a DeltaTime of 0.0167 gives (int)16.7 = 16 ms. A
                // line that arrives sooner is run at once.
                if (lines.TryTake(out string line, (int)(Engine.DeltaTime * 1000)))
                {
                    Run(line.Trim());
                }
            }
            return 0;
        }

        /// <summary>
        /// Blank lines and lines starting with # are skipped without an echo. Every other line is
        /// echoed with "&gt; " before it runs.
        /// </summary>
        private static void Run(string line)
        {
            if (line.Length == 0 || line.StartsWith("#")) return;
            Console.WriteLine("> " + line);
            // Empty entries are dropped, so several spaces between words count as one. Text
            // arguments are cut from the raw line by Rest, which keeps their inner spaces.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (words[0])
                {
                    case "click": Report(EventSystem.SimulateClick(Target(words[1])), words[1]); break;
                    case "send":
                        GameObject receiver = Target(words[1]);
                        // With more than three words, everything after the method name is a single
                        // argument read by Argument. For example, "send MapHUD/SocialPanel
                        // OpenPanel Friends" calls OpenPanel("Friends").
                        if (words.Length > 3) receiver.SendMessage(words[2], Argument(Rest(line, 3)));
                        else receiver.SendMessage(words[2]);
                        break;
                    case "type": Report(EventSystem.SimulateType(Target(words[1]), Rest(line, 2)), words[1]); break;
                    case "touch": Touch(Float(words[1]), Float(words[2])); break;
                    case "drag": Drag(new Vector2(Float(words[1]), Float(words[2])), new Vector2(Float(words[3]), Float(words[4]))); break;
                    // After the key press, two real-time frames run through Run, which also echoes
                    // "> frames 2".
                    case "key": Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); Run("frames 2"); break;
                    case "size": Engine.SetScreenSize(int.Parse(words[1]), int.Parse(words[2])); break;
                    // Seconds are turned into whole frames, rounded up. For example, wait 0.05
                    // with a DeltaTime of 0.02 gives ceil(2.5) = 3 frames.
                    case "wait": RealFrames((int)Math.Ceiling(Float(words[1]) / Engine.DeltaTime)); break;
                    case "frames": RealFrames(int.Parse(words[1])); break;
                    case "screen": ScreenPrinter.Print(); break;
                    case "quit": Engine.Quit(); break;
                    default: Console.WriteLine("unknown action: " + words[0]); break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                // A missing word, an unparsable number, an unknown key name or a path with no
                // active object lands here, and the host goes on. Any other exception is not
                // caught here.
                Console.WriteLine("bad action: " + line + " (" + e.Message + ")");
            }
        }

        /// <summary>
        /// The extra frame lets the game handle the click or typing before the next line runs.
        /// </summary>
        private static void Report(bool done, string path)
        {
            if (!done) Console.WriteLine("nothing took the action at " + path);
            Engine.Frame();
        }

        private static GameObject Target(string path)
        {
            // A path with # in it goes through Nth, and any other path goes through Engine.Find. A
            // miss throws an ArgumentException that Run reports.
            GameObject target = path.Contains('#') ? Nth(path) : Engine.Find(path);
            if (target == null) throw new ArgumentException("no active object at " + path);
            return target;
        }

        // A path whose names may end in #N: the N-th active one of that name there (from 0), in the
        // order `screen` lists them.
        private static GameObject Nth(string path)
        {
            Transform found = null;
            // Each part of the path goes one level down, starting from the root objects. Only
            // active objects count, and a part without #N means #0. For example, "Markers/Level#1"
            // is the second active child named Level under Markers.
            foreach (string part in path.Trim('/').Split('/'))
            {
                string[] nameAndIndex = part.Split('#');
                int index = nameAndIndex.Length > 1 ? int.Parse(nameAndIndex[1]) : 0;
                IEnumerable<Transform> under = found == null ? Engine.RootObjects().Select(g => g.transform) : found.Cast<Transform>();
                found = under.Where(t => t.gameObject.activeInHierarchy && t.name == nameAndIndex[0]).ElementAtOrDefault(index);
                if (found == null) return null;
            }
            return found.gameObject;
        }

        /// <summary>
        /// Drops skipWords words and returns the rest of the line, inner spaces included. For
        /// example, Rest("type Input hello world", 2) gives "hello world". A line with too few
        /// words gives "".
        /// </summary>
        private static string Rest(string line, int skipWords)
        {
            string rest = line;
            for (int i = 0; i < skipWords; i++)
            {
                rest = rest.TrimStart();
                int space = rest.IndexOf(' ');
                rest = space < 0 ? "" : rest.Substring(space + 1);
            }
            return rest;
        }

        // A number, a bool, "@PATH" for the object at PATH, or else the text.
        private static object Argument(string text)
        {
            // Whole numbers are tried before floats, so "3" becomes an int while "3.5" becomes a
            // float.
            if (text.StartsWith("@")) return Target(text.Substring(1));
            if (int.TryParse(text, out int i)) return i;
            if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return f;
            if (bool.TryParse(text, out bool b)) return b;
            return text;
        }

        private static float Float(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

        /// <summary>
        /// Sleeping one DeltaTime after each frame lets real time pass as it does in play. The loop
        /// stops early when the game quits.
        /// </summary>
        private static void RealFrames(int count)
        {
            for (int i = 0; i < count && !Engine.HasQuit; i++)
            {
                Engine.Frame();
                Thread.Sleep((int)(Engine.DeltaTime * 1000));
            }
        }

        /// <summary>
        /// The touch spans three frames: a Began touch with the mouse down, then an Ended touch
        /// with the mouse up, then a frame with no touches, so nothing stays held.
        /// </summary>
        private static void Touch(float x, float y)
        {
            var position = new Vector2(x, y);
            Engine.SetTouches(new UnityEngine.Touch { fingerId = 0, position = position, phase = TouchPhase.Began, tapCount = 1 });
            Engine.SetMouse(position, true);
            Engine.Frame();
            Engine.SetTouches(new UnityEngine.Touch { fingerId = 0, position = position, phase = TouchPhase.Ended, tapCount = 1 });
            Engine.SetMouse(position, false);
            Engine.Frame();
            Engine.SetTouches();
            Engine.Frame();
        }

        /// <summary>
        /// The drag spans seven frames over six equal steps. For example, (0,0) to (60,0) passes x
        /// = 0, 10, …, 60, each step with a deltaPosition of (10,0). The mouse stays down until the
        /// last step, and then a frame with no touches follows.
        /// </summary>
        private static void Drag(Vector2 from, Vector2 to)
        {
            const int steps = 6;
            for (int i = 0; i <= steps; i++)
            {
                Vector2 position = Vector2.Lerp(from, to, i / (float)steps);
                TouchPhase phase = i == 0 ? TouchPhase.Began : i == steps ? TouchPhase.Ended : TouchPhase.Moved;
                Engine.SetTouches(new UnityEngine.Touch { fingerId = 0, position = position, phase = phase, deltaPosition = (to - from) / steps });
                Engine.SetMouse(position, i < steps);
                Engine.Frame();
            }
            Engine.SetTouches();
            Engine.Frame();
        }
    }
}

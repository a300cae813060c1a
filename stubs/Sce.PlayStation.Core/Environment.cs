// Stand-in for the PlayStation Mobile SDK: system events, the system language and the input script.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Sce.PlayStation.Core.Input;

namespace Sce.PlayStation.Core.Environment
{
    public class RestoredEventArgs : EventArgs
    {
    }

    public static class SystemEvents
    {
        public delegate void RestoredEventHandler(object sender, RestoredEventArgs e);

        public static event RestoredEventHandler OnRestored;

        // One call is one frame of the input script.
        public static void CheckEvents()
        {
            // Instead of polling the system, each call moves the input script on one frame, and
            // OnRestored is raised only by a resume command.
            InputScript.Advance();
            if (InputScript.Current.Resume && OnRestored != null)
            {
                OnRestored(null, new RestoredEventArgs());
            }
        }
    }

    public static class SystemParameters
    {
        public static string Language
        {
            get
            {
                // Built from LANG rather than the device: fr_FR.UTF-8 is cut at the dot to fr_FR
                // and gives fr-FR; unset, C or POSIX gives en-US.
                string lang = System.Environment.GetEnvironmentVariable("LANG") ?? "";
                int end = lang.IndexOfAny(new[] { '.', '@' });
                if (end >= 0)
                {
                    lang = lang.Substring(0, end);
                }
                if (lang == "" || lang == "C" || lang == "POSIX")
                {
                    return "en-US";
                }
                return lang.Replace('_', '-');
            }
        }
    }

    // Reads the input script (one command a line) from standard input, or from the tests.
    internal static class InputScript
    {
        internal class EndedException : Exception
        {
        }

        internal class Snapshot
        {
            public GamePadData Pad;
            public TouchData[] Touches = new TouchData[0];
            public bool Resume;
        }

        private static readonly Snapshot Empty = new Snapshot();
        private static readonly object End = new object();
        private static readonly ConcurrentQueue<object> s_queue = new ConcurrentQueue<object>();
        private static IEnumerator<Snapshot> s_command;
        private static bool s_testMode;
        private static Thread s_reader;

        internal static Snapshot Current { get; private set; } = Empty;

        // Test mode: standard input is never read, and what was pending is dropped for the
        // commands that Add queues next.
        internal static void Load()
        {
            s_testMode = true;
            reset();
        }

        internal static void Add(string line)
        {
            s_queue.Enqueue(line);
        }

        // Queues a command that runs action inside CheckEvents when reached; it takes no frame.
        internal static void Add(Action action)
        {
            s_queue.Enqueue(action);
        }

        private static void reset()
        {
            s_queue.Clear();
            s_command = null;
            Current = Empty;
        }

        internal static void Advance()
        {
            while (true)
            {
                if (s_command != null && s_command.MoveNext())
                {
                    Current = s_command.Current;
                    return;
                }
                s_command = null;
                object item = take();
                if (item == null)
                {
                    Current = Empty;
                    return;
                }
                if (item == End)
                {
                    if (s_testMode)
                    {
                        reset();
                        throw new EndedException();
                    }
                    // When standard input runs out outside test mode, the end of the script exits
                    // the whole process.
                    System.Environment.Exit(0);
                }
                if (item is Action action)
                {
                    action();
                }
                else
                {
                    s_command = parse((string)item);
                }
            }
        }

        // The next command, End when the script is over, or null when nothing is typed yet.
        private static object take()
        {
            if (s_testMode)
            {
                return s_queue.TryDequeue(out object item) ? item : End;
            }
            if (Console.IsInputRedirected)
            {
                return Console.In.ReadLine() ?? End;
            }
            if (s_reader == null)
            {
                s_reader = new Thread(read);
                s_reader.IsBackground = true;
                s_reader.Start();
            }
            return s_queue.TryDequeue(out object typed) ? typed : null;
        }

        private static void read()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                s_queue.Enqueue(line);
            }
            s_queue.Enqueue(End);
        }

        private static IEnumerator<Snapshot> parse(string line)
        {
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith('#'))
            {
                return null;
            }
            string name = words[0].ToLowerInvariant();
            // stick and drag take four numbers and touch two; one more word may give a frame
            // count, which drag and wait must give, so drag -0.3 0.2 -0.3 0 20 has six words and
            // runs 20 frames.
            int count = name == "stick" || name == "drag" ? 4 : name == "touch" ? 2 : 0;
            int maxWords = name == "resume" ? 1 : count + 2;
            int minWords = name == "drag" || name == "wait" ? maxWords : count + 1;

            bool ok = words.Length >= minWords && words.Length <= maxWords;
            float[] n = new float[count];
            for (int i = 0; ok && i < count; i++)
            {
                ok = float.TryParse(words[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out n[i]);
            }
            int frames = 1;
            if (ok && name != "resume" && words.Length == maxWords)
            {
                // A drag needs at least two frames, since touch divides by frames - 1.
                ok = int.TryParse(words[maxWords - 1], NumberStyles.None, CultureInfo.InvariantCulture, out frames)
                    && frames >= (name == "drag" ? 2 : 1);
            }
            GamePadButtons buttons = 0;
            bool isButtons = count == 0 && name != "wait" && name != "resume";
            if (ok && isButtons)
            {
                ok = parseButtons(words[0], out buttons);
            }
            if (!ok)
            {
                Console.Error.WriteLine("input script: skipped bad line: " + line);
                return null;
            }

            switch (name)
            {
                case "stick":
                    GamePadData pad = new GamePadData { AnalogLeftX = n[0], AnalogLeftY = n[1], AnalogRightX = n[2] };
                    return repeat(new Snapshot { Pad = pad }, frames);
                case "touch":
                    return touch(n[0], n[1], n[0], n[1], frames, TouchStatus.On);
                case "drag":
                    return touch(n[0], n[1], n[2], n[3], frames, TouchStatus.Move);
                case "wait":
                    return repeat(Empty, frames);
                case "resume":
                    return repeat(new Snapshot { Resume = true }, 1);
                default:
                    return press(new Snapshot { Pad = new GamePadData { Buttons = buttons } }, frames);
            }
        }

        private static bool parseButtons(string text, out GamePadButtons buttons)
        {
            buttons = 0;
            foreach (string part in text.Split('+'))
            {
                if (part.Length == 0 || !char.IsLetter(part[0])
                    || !Enum.TryParse(part, true, out GamePadButtons button) || !Enum.IsDefined(button))
                {
                    return false;
                }
                buttons |= button;
            }
            // Cross and Enter are one physical button, as are Circle and Back.
            if ((buttons & (GamePadButtons.Cross | GamePadButtons.Enter)) != 0)
            {
                buttons |= GamePadButtons.Cross | GamePadButtons.Enter;
            }
            if ((buttons & (GamePadButtons.Circle | GamePadButtons.Back)) != 0)
            {
                buttons |= GamePadButtons.Circle | GamePadButtons.Back;
            }
            return true;
        }

        private static IEnumerator<Snapshot> repeat(Snapshot snapshot, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                yield return snapshot;
            }
        }

        // Holds the buttons for the frames, then releases them for one frame.
        private static IEnumerator<Snapshot> press(Snapshot snapshot, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                yield return snapshot;
            }
            yield return Empty;
        }

        // Down at the start, then `held` (On or Move) towards the end, then Up at the end on one extra frame.
        private static IEnumerator<Snapshot> touch(float x1, float y1, float x2, float y2, int frames, TouchStatus held)
        {
            for (int i = 1; i <= frames + 1; i++)
            {
                TouchStatus status = i == 1 ? TouchStatus.Down : i > frames ? TouchStatus.Up : held;
                // With frames 20, frame 1 is Down at the start, frames 2 to 19 step by 1/19, frame
                // 20 lands on the end point and frame 21 is Up there.
                float t = i == 1 ? 0 : i >= frames ? 1 : (float)(i - 1) / (frames - 1);
                float x = t == 1 ? x2 : x1 + (x2 - x1) * t;
                float y = t == 1 ? y2 : y1 + (y2 - y1) * t;
                if (x == 0 && y == 0)
                {
                    // The game drops touches at exactly (0, 0); move them by a hundredth of a pixel.
                    x = 0.00001f;
                }
                TouchData data = new TouchData { ID = 0, Status = status, X = x, Y = y };
                yield return new Snapshot { Touches = new[] { data } };
            }
        }
    }
}

// The start: it plays the engine player's part (the first scene's Program object, the frame loop, the keys) and nothing more.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Usage: Host [--seconds N] [--editor] [--download-static-data].
    /// Creates the engine's default Main Camera and the object with the game's Program, then runs frames
    /// paced to the clock for N seconds of game time (default 20) or until Application.Quit. Each line of
    /// standard input names a KeyCode (e.g. Escape) that is pressed in the next frame.
    /// --editor makes Application.isEditor true. --download-static-data calls Program.DownloadStaticData()
    /// as the editor's menu does and runs frames until the download has ended.
    /// </summary>
    public static class EnginePlayer
    {
        private const float DefaultSeconds = 20;

        public static int Main(string[] args)
        {
            var seconds = DefaultSeconds;
            var editor = false;
            var download = false;
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--seconds" && i + 1 < args.Length)
                    seconds = float.Parse(args[++i], CultureInfo.InvariantCulture);
                else if (args[i] == "--editor")
                    editor = true;
                else if (args[i] == "--download-static-data")
                    download = true;
                else
                {
                    Console.Error.WriteLine("usage: Host [--seconds N] [--editor] [--download-static-data]");
                    return 2;
                }
            }

            EngineLoop.IsEditor = editor;

            if (download)
                return DownloadStaticData();

            EngineLoop.CreateMainCamera();
            new GameObject("Program").AddComponent<global::Program>();

            var keys = new ConcurrentQueue<KeyCode>();
            ReadKeys(keys);

            var frames = (int)Math.Ceiling(seconds / EngineLoop.FrameStep);
            var clock = Stopwatch.StartNew();
            for (var frame = 0; frame < frames && !EngineLoop.QuitRequested; frame++)
            {
                KeyCode key;
                while (keys.TryDequeue(out key))
                    EngineLoop.PressKey(key);

                EngineLoop.Frame();

                var ahead = (frame + 1) * EngineLoop.FrameStep - clock.Elapsed.TotalSeconds;
                if (ahead > 0)
                    Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }

            return 0;
        }

        /// <summary>
        /// Reads key names from standard input on a background thread; no input is fine.
        /// </summary>
        private static void ReadKeys(ConcurrentQueue<KeyCode> keys)
        {
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    KeyCode key;
                    if (line.Trim().Length == 0)
                        continue;
                    if (Enum.TryParse(line.Trim(), true, out key))
                        keys.Enqueue(key);
                    else
                        Console.Error.WriteLine("host: unknown key '{0}'", line.Trim());
                }
            });
            reader.IsBackground = true;
            reader.Start();
        }

        /// <summary>
        /// The loader object that DownloadStaticData creates is destroyed when the download has ended.
        /// </summary>
        private static int DownloadStaticData()
        {
            global::Program.DownloadStaticData();
            while (GameObject.Find("downloader") != null)
            {
                EngineLoop.Frame();
                Thread.Sleep(10);
            }

            return 0;
        }
    }
}

/*
 * Runs a text loop over one loaded level. Each input line is parsed into a command and delivered
 * through a new Host, then frames run until the game waits again. After that, the log lines
 * gathered during the command and the rendered level are printed. Engine log messages and the win
 * and loss events all feed one shared list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The host: loads the example's level, reads the player's pointer input from standard input,
    /// delivers it as the event system would, runs frames until the game waits again and prints what
    /// the screen shows.
    /// </summary>
    public static class Program
    {
        private const string Help =
            "Commands: drag <stock item> <x> <z> | click <x> <z> | click <button: end, speed, finish> | show | help | quit";

        public static void Main()
        {
            EngineLoop.Reset();
            var log = new List<string>();
            // Plain Log messages are kept as they are, while every other LogType is prefixed, so
            // an error reads "Error: message".
            Application.logMessageReceived += (message, stackTrace, type) => log.Add(type == LogType.Log ? message : $"{type}: {message}");
            var level = Demo.Create().Load();
            level.LevelSucceeded.AddListener(() => log.Add("The level is won!"));
            level.LevelFailed.AddListener(() => log.Add("The level is lost."));
            Console.WriteLine(Help);
            Console.Write(Display.Render(level));

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                // Clearing here means only messages raised by this command and the frames after it
                // are printed.
                log.Clear();
                var host = new Host(level);
                // A null result ends the loop, and false prints the help. A false returned by Drag
                // or Click is handled the same way as an unknown command.
                bool? done = words[0] switch
                {
                    "drag" when words.Length == 4 => host.Drag(words[1], Number(words[2]), Number(words[3])),
                    "click" when words.Length == 3 => host.Click(Number(words[1]), Number(words[2])),
                    "click" when words.Length == 2 => host.Click(words[1]),
                    "show" => true,
                    "quit" => null,
                    _ => false
                };
                if (done == null) break;
                if (done == false) Console.WriteLine(Help);
                // Frames run even after a rejected command, so the level is rendered again either
                // way.
                host.RunUntilWaiting();
                log.ForEach(Console.WriteLine);
                Console.Write(Display.Render(level));
            }
        }

        /// <summary>
        /// A word that is not an integer becomes -1, so "abc" is passed on as -1 instead of being
        /// rejected here.
        /// </summary>
        private static int Number(string word) => int.TryParse(word, out var number) ? number : -1;
    }
}

using System;
using System.IO;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The player: builds the game's scenes, loads the first one and runs frames, taking typed
    /// commands on standard input in place of mouse and keyboard. It stops at the end of its input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            EngineHost.PersistentDataPath = args.Length > 0
                ? args[0]
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Program");
            // PLAYER_HOSTS="bugs.example=127.0.0.1:8089,...": hosts whose web requests go to a server of this machine.
            foreach (string mapping in (Environment.GetEnvironmentVariable("PLAYER_HOSTS") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] hostAndAddress = mapping.Split('=');
                EngineHost.MapHost(hostAndAddress[0].Trim(), hostAndAddress[1].Trim());
            }
            Game.Start();
            Console.WriteLine("Started. Commands: " + Commands.Usage);
            Commands.Show(null, Console.Out);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!Commands.Run(line, Console.Out))
                {
                    break;
                }
            }
            EngineHost.Quit();
            return 0;
        }
    }
}

using System;
using System.IO;
using ProtocolX14.Example;

namespace ProtocolX14.Tests
{
    /// <summary>Starts the example's scene the way the program does and types commands into it.</summary>
    public sealed class Game
    {
        static Game()
        {
            string dir = Path.Combine(Path.GetTempPath(), "protocolx14-tests-" + Environment.ProcessId);
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("PROTOCOLX14_DATA", dir);
        }

        public readonly StringWriter Log = new StringWriter();
        public readonly Host Host;

        /// <summary>A fresh run; keepPrefs keeps the settings file, as a second run of the program would.</summary>
        public Game(bool keepPrefs = false)
        {
            if (!keepPrefs) File.Delete(Path.Combine(Environment.GetEnvironmentVariable("PROTOCOLX14_DATA"), "PlayerPrefs.txt"));
            Host = new Host(Log);
            Host.Frames(1);
        }

        /// <summary>Past the splash, PLAY clicked: the HUD is up and time runs.</summary>
        public static Game Playing()
        {
            var game = new Game();
            game.Do("wait 5", "click PLAY", "wait 0.5");
            return game;
        }

        public Game Do(params string[] commands)
        {
            foreach (var c in commands) Host.Execute(c);
            return this;
        }

        public string Show() => Host.Show();
    }
}

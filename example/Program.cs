using System;

namespace ProtocolX14.Example
{
    /// <summary>The game's start: the host loads the scene, then runs one typed command a line.</summary>
    public static class Program
    {
        public static int Main()
        {
            var host = new Host(Console.Out);
            host.Frames(1);
            string line;
            while (!host.Quit && (line = Console.ReadLine()) != null)
                if (!host.Execute(line)) break;
            return 0;
        }
    }
}

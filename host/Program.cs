using System;
using System.IO;
using System.Linq;

namespace GameHost
{
    /// <summary>
    /// The start: boots the game at the scene named by "--scene NAME" ("Main Menu" when none) and runs the typed
    /// commands, one a line, from standard input or from the file given as the other argument.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int at = Array.IndexOf(args, "--scene");
            string scene = at >= 0 && at + 1 < args.Length ? args[at + 1] : "Main Menu";
            string file = args.Where((a, i) => at < 0 || (i != at && i != at + 1)).FirstOrDefault();
            TextReader input = file != null ? new StreamReader(file) : Console.In;
            Game.Boot(scene);
            Console.WriteLine($"Game started at \"{scene}\". Commands: " + Commands.Help);
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                string output = Commands.Execute(line);
                if (!string.IsNullOrEmpty(output)) Console.WriteLine(output);
            }
            return 0;
        }
    }
}

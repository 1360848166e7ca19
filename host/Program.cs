using System;
using System.IO;

namespace GameHost
{
    /// <summary>
    /// The start: boots the game at the "Main Menu" scene and runs the typed commands, one a line,
    /// from standard input or from the file given as the first argument.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            Game.Boot();
            Console.WriteLine("Game started at \"Main Menu\". Commands: " + Commands.Help);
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

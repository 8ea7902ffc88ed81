using System;

/// <summary>
/// Starts the game and reads one command a line until input ends, "quit" or the game quits.
/// Options: --dev turns on EditorManager's developer tools; --seed N seeds Random.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        bool developerTools = Array.IndexOf(args, "--dev") >= 0;
        int seedAt = Array.IndexOf(args, "--seed");
        int? seed = seedAt >= 0 && seedAt + 1 < args.Length ? int.Parse(args[seedAt + 1]) : (int?)null;

        var game = new Game(developerTools, seed, Console.Out);
        Console.WriteLine(Game.Help);
        string line;
        while (!game.HasQuit && (line = Console.ReadLine()) != null)
        {
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            if (line.Trim() == "quit") break;
            string reply = game.Do(line);
            if (reply.Length > 0) Console.WriteLine(reply);
        }
        if (game.HasQuit) Console.WriteLine("The game has quit.");
        return 0;
    }
}

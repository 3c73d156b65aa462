// Host start: [scenario] [--companions A,B,C] [--conditions] [--new-game-plus], then one command a line until quit.
using System;

namespace Host;
public static class Program
{
    public static int Main(string[] args)
    {
        var scenario = "plain";
        string[] companions = null;
        bool conditions = false, newGamePlus = false;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--companions" && i + 1 < args.Length) companions = args[++i].Split(',', StringSplitOptions.RemoveEmptyEntries);
            else if (args[i] == "--conditions") conditions = true;
            else if (args[i] == "--new-game-plus") newGamePlus = true;
            else if (!args[i].StartsWith("-")) scenario = args[i];
            else { Console.WriteLine($"usage: [{string.Join("|", GameAssets.Scenarios)}] [--companions A,B,C] [--conditions] [--new-game-plus]"); return 2; }
        }
        TrackingScene.Echo = Console.WriteLine;
        TrackingScene scene;
        try { scene = TrackingScene.Start(scenario, companions, conditions: conditions, newGamePlus: newGamePlus); }
        catch (ArgumentException e) { Console.WriteLine(e.Message); return 2; }
        Console.WriteLine(scene.Screen());
        for (string line; (line = Console.ReadLine()?.Trim()) != null && line != "quit";)
        {
            if (line.Length == 0) continue;
            Console.WriteLine("> " + line);
            scene.Run(line);
            Console.WriteLine(scene.Screen());
        }
        return 0;
    }
}

using System;
using System.Collections.Generic;
using BepInEx.Bootstrap;
using LCKP;

/// <summary>
/// What the loader and the game do: load the plugin, then open the ship's terminal and submit each
/// line read from standard input, printing the screen after each.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        var mods = new List<string>();
        for (int index = 0; index + 1 < args.Length; index++)
            if (args[index] == "--with") mods.Add(args[++index]);
        Chainloader.LoadPlugin<ScrapDisplayPlugin>();
        Terminal terminal = ShipTerminal.Create();
        terminal.BeginUsingTerminal();
        Console.WriteLine(terminal.screenText.text);
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Console.WriteLine("> " + line);
            Console.WriteLine(ShipTerminal.Submit(terminal, line));
        }
    }
}

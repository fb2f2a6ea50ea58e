using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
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
        // Mods the plugin can work with load before it, companions after it.
        foreach (string mod in mods) if (mod != "Companion") LoadMod(mod);
        Chainloader.LoadPlugin<ScrapDisplayPlugin>();
        if (mods.Contains("Companion")) LoadMod("Companion");
        Terminal terminal = ShipTerminal.Create();
        terminal.BeginUsingTerminal();
        Console.WriteLine(terminal.screenText.text);
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Console.WriteLine("> " + line);
            Console.WriteLine(ShipTerminal.Submit(terminal, line));
        }
    }

    /// <summary>
    /// As the loader does with a mod in its plugins folder: its assembly is loaded and each of its
    /// plugins created.
    /// </summary>
    static void LoadMod(string name)
    {
        foreach (Type type in Assembly.Load(name).GetTypes())
            if (typeof(BaseUnityPlugin).IsAssignableFrom(type)) Chainloader.LoadPlugin(type);
    }
}

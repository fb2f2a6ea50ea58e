using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using BepInEx.Bootstrap;
using LCKP;
using TMPro;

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
        // The scrap lying on the moon, which the scan finds.
        foreach ((string name, int value) in new[] { ("Gold bar", 40), ("Large axle", 80) })
        {
            GrabbableObject scrap = new UnityEngine.GameObject(name).AddComponent<GrabbableObject>();
            scrap.itemProperties = new Item { itemName = name };
            scrap.scrapValue = value;
        }
        Terminal terminal = ShipTerminal.Create();
        terminal.BeginUsingTerminal();
        Show(terminal);
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Console.WriteLine("> " + line);
            ShipTerminal.Submit(terminal, line);
            Show(terminal);
        }
    }

    /// <summary>
    /// The screen, then what mods show beside it on the terminal (their panels and settings).
    /// </summary>
    static void Show(Terminal terminal)
    {
        Console.WriteLine(terminal.screenText.text);
        foreach (TMP_Text text in terminal.GetComponentsInChildren<TMP_Text>(false))
            if (!text.transform.IsChildOf(terminal.screenText.transform) && text.text.Length > 0)
                Console.WriteLine("[" + text.transform.parent.name + "/" + text.name + "] " + text.text);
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

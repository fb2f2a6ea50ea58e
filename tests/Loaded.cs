using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using BepInEx;
using BepInEx.Bootstrap;
using LCKP;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The plugin loads once per process, as in the game, here with the MaruBuri font config in place,
/// the TerminalFormatter mod's assembly loaded, so that the plugin patches its methods (the mod's own
/// plugin is not started), and BaconTerminal listed with its classic pages: the terminal keeps its
/// vanilla pages.
/// </summary>
static class Loaded
{
    internal static readonly string Log;
    internal static readonly ScrapDisplayPlugin Plugin;
    internal static readonly HUDManager Hud;
    internal static readonly StartOfRound Round;
    internal static readonly Material SignAtLoad = Sign("ShipSignMat", 64, 32);

    /// <summary>
    /// Every test runs behind the load, whichever runs first.
    /// </summary>
    [ModuleInitializer]
    internal static void Load() { RuntimeHelpers.RunClassConstructor(typeof(Loaded).TypeHandle); }

    static Loaded()
    {
        Paths.ConfigPath = Directory.CreateTempSubdirectory("lckp-config").FullName;
        File.WriteAllText(Path.Combine(Paths.ConfigPath, "lekakid.lcfontpatcher.cfg"), "[Fonts]\nFontAssetsPath = FontPatcher/MaruBuri\n");
        RuntimeHelpers.RunClassConstructor(typeof(TerminalFormatter.Nodes.Store).TypeHandle);
        BaconTerminal.TerminalLook.ModernPages = false;
        ScrapDisplayPlugin plugin = null;
        Log = Capture(() =>
        {
            Chainloader.LoadPlugin<BaconTerminal.Plugin>();
            plugin = Chainloader.LoadPlugin<ScrapDisplayPlugin>();
        });
        Plugin = plugin;
        Hud = new GameObject("Systems").AddComponent<HUDManager>();
        Round = new GameObject("StartOfRound").AddComponent<StartOfRound>();
    }

    /// <summary>
    /// A material as the game loads it, holding the texture that VanillaTextures.tsv names.
    /// </summary>
    internal static Material Sign(string material, int width, int height, string texture = "ShipSignTex")
    {
        var sign = new Material(material, "_MainTex");
        sign.SetTexture("_MainTex", new Texture2D(width, height, TextureFormat.RGBA32, false) { name = texture });
        return sign;
    }

    /// <summary>
    /// What the action printed to the console, the loader's log included.
    /// </summary>
    internal static string Capture(Action action)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    /// <summary>
    /// Starts the example in a folder of its own, with the given settings file, and types the lines.
    /// </summary>
    internal static string RunExample(string input, (string File, string Text)[] settings, params string[] arguments)
    {
        string folder = Directory.CreateTempSubdirectory("lckp-example").FullName;
        Directory.CreateDirectory(Path.Combine(folder, "BepInEx", "config"));
        foreach ((string file, string text) in settings) File.WriteAllText(Path.Combine(folder, "BepInEx", "config", file), text);
        var start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardInput = true, RedirectStandardOutput = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "example.dll"));
        foreach (string argument in arguments) start.ArgumentList.Add(argument);
        using Process process = Process.Start(start);
        process.StandardInput.Write(input);
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }
}

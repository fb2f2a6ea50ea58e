// Stand-in for the BaconTerminal mod: its modern moons and store pages (table cells through the static
// PadRight and PadLeft, names through Fit), its help text on the help page and its route details on
// the route page, its settings dropdowns and its star map, shown on the ship's terminal. Its pages
// are written after TerminalFormatter's.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using BepInEx;
using HarmonyLib;
using TMPro;
using UnityEngine;

namespace BaconTerminal
{
    [BepInPlugin("baconterminal", "BaconTerminal", "1.0.0")]
    public sealed class Plugin : BaseUnityPlugin
    {
        internal static Terminal Terminal;

        void Awake()
        {
            var harmony = new Harmony("baconterminal");
            harmony.Patch(AccessTools.Method(typeof(Terminal), "BeginUsingTerminal"), postfix: new HarmonyMethod(typeof(Plugin), nameof(Open)));
            harmony.Patch(AccessTools.Method(typeof(Terminal), "LoadNewNode"), new HarmonyMethod(typeof(Plugin), nameof(ReadTyped)), new HarmonyMethod(typeof(Plugin), nameof(ShowPage)) { after = new[] { "TerminalFormatter" } });
        }

        static void Open(Terminal __instance)
        {
            Terminal = __instance;
            SettingsRows.AddToSettings(__instance.gameObject);
        }

        static void ReadTyped(Terminal __instance, out string __state) { __state = ModernPages.Typed(__instance); }

        static void ShowPage(Terminal __instance, TerminalNode node, string __state)
        {
            Terminal = __instance;
            StarMapUi map = __instance.GetComponentsInChildren<StarMapUi>(true).FirstOrDefault();
            if (!TerminalLook.ModernPages) return;
            if (node.name == "0_StoreHub") __instance.screenText.text = ModernPages.StorePage();
            if (node.name == "HelpCommands") __instance.screenText.text += TerminalHelp.Text() + "\n\n";
            Match route = Route(node);
            if (route.Success) __instance.screenText.text += RouteDetails.Page(route.Groups["weather"].Value);
            if (node.name == "MoonsCatalogue")
            {
                __instance.screenText.text = ModernPages.MoonsPage() + TerminalHelp.MoonPageLines() + "\n";
                if (map == null)
                {
                    map = new GameObject("StarMap", __instance.gameObject).AddComponent<StarMapUi>();
                    map._terminal = __instance;
                }
                map.Refresh();
            }
            else if (map != null && node == __instance.terminalNodes.specialNodes.FirstOrDefault()) map.UpdateNoMatchHint(__state);
        }

        internal static (string Name, string Weather, int Cost)[] Moons()
        {
            return Terminal.terminalNodes.allKeywords.First(keyword => keyword.word == "route").compatibleNouns.Select(moon => Route(moon.result))
                .Where(route => route.Success).Select(route => (route.Groups["name"].Value, route.Groups["weather"].Value, 0)).ToArray();
        }

        static Match Route(TerminalNode node)
        {
            return Regex.Match(node.displayText, @"route to (?<name>\S+) is .*?currently (?<weather>.+?) on this moon", RegexOptions.Singleline);
        }
    }

    public static class TerminalLook
    {
        public static bool ModernPages { get; set; } = true;
    }

    public static class ModernPages
    {
        public static string MoonsPage()
        {
            var page = new StringBuilder(PadRight("MOONS", 20) + PadLeft("WEATHER", 10) + "\n");
            foreach (var moon in Plugin.Moons()) page.Append(PadRight(Fit(moon.Name, 18), 20)).Append(PadLeft(moon.Weather, 10)).Append('\n');
            return page.ToString();
        }

        public static string StorePage()
        {
            var page = new StringBuilder(PadRight("ITEMS", 24) + PadLeft("PRICE", 8) + "\n");
            foreach (CompatibleNoun item in Plugin.Terminal.terminalNodes.allKeywords.First(keyword => keyword.word == "buy").compatibleNouns)
                page.Append(PadRight(Fit(CultureInfo.InvariantCulture.TextInfo.ToTitleCase(item.noun.word), 22), 24)).Append(PadLeft("$" + item.result.itemCost, 8)).Append('\n');
            page.Append("\n\n\n").Append(PadRight("SUITS", 24)).Append(PadLeft("", 8)).Append('\n');
            return page.Append(PadRight(Fit("Bee suit", 22), 24)).Append(PadLeft("$70", 8)).Append('\n').ToString();
        }

        public static string PadRight(string text, int width) { return text.PadRight(width); }

        public static string PadLeft(string text, int width) { return text.PadLeft(width); }

        /// <summary>
        /// Cuts a name to the width with an ellipsis.
        /// </summary>
        public static string Fit(string name, int width) { return name.Length <= width ? name : name.Substring(0, width - 1) + "…"; }

        internal static string Typed(Terminal terminal)
        {
            string text = terminal.screenText.text;
            return text.Substring(text.Length - Math.Min(text.Length, terminal.textAdded));
        }
    }

    public static class TerminalHelp
    {
        public static string Text() { return "Type a moon's name to route; INFO shows its details."; }

        public static string MoonPageLines() { return "  $ ▪ amount: the weather's scrap bonus"; }
    }

    public static class RouteDetails
    {
        /// <summary>
        /// The details under the route page: the weather and its bonus, where scrap sells, the loot
        /// lying about, the day's length and the interiors.
        /// </summary>
        internal static string Page(string weather)
        {
            string rate = Regex.Match(Plugin.Terminal.terminalNodes.allKeywords.First(keyword => keyword.word == "moons").specialKeywordResult.displayText, @"Buying at ([\d.]+)%").Groups[1].Value;
            return string.Join("\n", ShipScreen.Colored(weather), WeatherMultiplierDisplay.BonusText(weather), WeatherMultiplierDisplay.DangerLine(weather),
                WeatherLook.BonusIcons(), Selling(rate), Loot(), DayLength(), LevelLoaderDetails.Interiors()) + "\n\n";
        }

        public static string Selling(string rate) { return "The Company buy scrap at " + rate + "%."; }

        public static string Loot()
        {
            GrabbableObject[] scrap = UnityEngine.Object.FindObjectsOfType<GrabbableObject>(false).Where(item => item.scrapValue > 0).ToArray();
            return "LOOT: about $" + scrap.Sum(item => item.scrapValue).ToString("N0", CultureInfo.InvariantCulture) + " (" + scrap.Length + " items)";
        }

        public static string DayLength() { return "DAY LENGTH: 12 min"; }
    }

    public static class LevelLoaderDetails
    {
        public static string Interiors() { return "Facility · Mansion"; }
    }

    public static class WeatherMultiplierDisplay
    {
        /// <summary>
        /// How much more the scrap is worth, and how much more of it lies about, in each weather.
        /// </summary>
        static readonly Dictionary<string, (double Value, double Amount)> Bonus = new Dictionary<string, (double, double)>
        {
            { "Rainy", (1.2, 1.1) }, { "Foggy", (1.1, 1.2) }, { "Stormy", (1.4, 1.3) }, { "Flooded", (1.3, 1.2) }, { "Eclipsed", (1.5, 1.5) }
        };

        public static string BonusText(string weather) { return weather + ": items worth x" + Of(weather).Value.ToString(CultureInfo.InvariantCulture); }
        public static string DangerLine(string weather) { return weather + ": x" + Of(weather).Amount.ToString(CultureInfo.InvariantCulture) + " more items"; }

        static (double Value, double Amount) Of(string weather) { return Bonus.TryGetValue(weather, out var bonus) ? bonus : (1, 1); }
    }

    public static class WeatherLook
    {
        public static string BonusIcons() { return "＄ ▪ ×"; }
    }

    public static class ShipScreen
    {
        public static string Colored(string weather) { return "<color=" + (weather == "None" ? "#69FF6B" : "#FF0000") + ">" + weather + "</color>"; }
    }

    public static class SettingsRows
    {
        /// <summary>
        /// Adds the mod's rows to the settings: a dropdown a setting, showing its chosen option.
        /// </summary>
        public static void AddToSettings(GameObject settings)
        {
            foreach ((string name, string[] options) in new[] { ("Theme", new[] { "Original", "Amber", "Ice" }), ("Pages", new[] { "Modern", "Classic" }) })
            {
                TMP_Dropdown dropdown = new GameObject("BaconTerminal " + name, settings).AddComponent<TMP_Dropdown>();
                dropdown.options.AddRange(options.Select(option => new TMP_Dropdown.OptionData(option)));
                dropdown.captionText = new GameObject("Label", dropdown.gameObject).AddComponent<TextMeshProUGUI>();
                dropdown.RefreshShownValue();
            }
        }
    }

    public sealed class StarMapUi : MonoBehaviour
    {
        public Terminal _terminal;
        TMP_Text header, sideList, prompt, hint;

        void Awake()
        {
            header = AddTmpChild("Header", "");
            sideList = AddTmpChild("SideList", "");
            prompt = AddTmpChild("Prompt", "");
            hint = AddTmpChild("Hint", "");
        }

        TMP_Text AddTmpChild(string name, string text)
        {
            TMP_Text label = new GameObject(name, gameObject).AddComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        internal void Refresh()
        {
            RefreshHeaderAndTabs();
            RefreshSideList();
            UpdatePromptBarOnly();
        }

        void RefreshHeaderAndTabs()
        {
            int moons = Plugin.Moons().Length;
            header.text = moons + " MOONS  |  " + moons + " OPEN";
        }

        void RefreshSideList()
        {
            sideList.text = string.Join("\n", Plugin.Moons().Select(moon => moon.Name + "  " + moon.Weather.ToUpperInvariant()));
        }

        public void UpdatePromptBarOnly()
        {
            string typed = ReadTypedCommand();
            prompt.text = typed.Length == 0 ? "> STANDBY" : "> " + typed;
        }

        internal void UpdateNoMatchHint(string query)
        {
            hint.text = "<color=#FF9C8A>no moon matches \"" + query + "\"</color>  |  ↑/↓ browse | ←/→ sectors";
        }

        string ReadTypedCommand() { return _terminal.textAdded == 0 ? "" : ModernPages.Typed(_terminal); }
    }
}

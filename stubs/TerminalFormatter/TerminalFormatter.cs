// Stand-in for the TerminalFormatter mod, with the ConsoleTables and TerminalUtils types it brings:
// its store, moons, buy, order, cannot-afford, route, routing, locked-route, bestiary, scan and
// storage pages, built with Header and ConsoleTable from the node and the terminal's content, take
// the place of the vanilla pages; TerminalUtils reads "sort", "filter" and "preview" commands and
// finds scroll stops with its pattern.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using BepInEx;
using HarmonyLib;
using TerminalUtils.Patches;

namespace TerminalFormatter
{
    [BepInPlugin("TerminalFormatter", "TerminalFormatter", "1.0.0")]
    public sealed class Plugin : BaseUnityPlugin
    {
        internal static Terminal Terminal;
        static readonly Dictionary<string, Func<TerminalNode, string>> Pages = new Dictionary<string, Func<TerminalNode, string>>
        {
            { "0_StoreHub", node => new Nodes.Store().GetNodeText(node) },
            { "MoonsCatalogue", node => new Nodes.Moons().GetNodeText(node) },
            { "0_Bestiary", node => new Nodes.Bestiary().GetNodeText(node) },
            { "ScanInfo", node => new Nodes.Scan().GetNodeText(node) },
            { "ItemsInStorage", node => new Nodes.Storage().GetNodeText(node) },
            { "CannotAfford", node => new Nodes.CannotAfford().GetNodeText(node) },
            { "RouteLocked", node => new Nodes.RouteLocked().GetNodeText(node) }
        };

        void Awake()
        {
            var harmony = new Harmony("TerminalFormatter");
            harmony.Patch(AccessTools.Method(typeof(Terminal), "LoadNewNode"), postfix: new HarmonyMethod(typeof(Plugin), nameof(ShowPage)));
            harmony.Patch(AccessTools.Method(typeof(Terminal), "ParsePlayerSentence"), prefix: new HarmonyMethod(typeof(TerminalParsePlayerSentencePatch), nameof(TerminalParsePlayerSentencePatch.GameMethodPatch)));
        }

        static void ShowPage(Terminal __instance, TerminalNode node)
        {
            Terminal = __instance;
            if (Pages.TryGetValue(node.name, out Func<TerminalNode, string> page)) __instance.screenText.text = page(node);
            else if (node.buyItems) __instance.screenText.text = new Nodes.BuyAfter().GetNodeText(node);
            else if (Nouns("buy").Any(item => item.result == node)) __instance.screenText.text = new Nodes.Buy().GetNodeText(node);
            else if (Route(node).Success) __instance.screenText.text = new Nodes.Route().GetNodeText(node);
            else if (Route(Asking("route", node)).Success) __instance.screenText.text = new Nodes.RouteAfter().GetNodeText(node);
        }

        internal static CompatibleNoun[] Nouns(string verb)
        {
            return Terminal.terminalNodes.allKeywords.First(keyword => keyword.word == verb).compatibleNouns;
        }

        /// <summary>
        /// The page of the verb whose CONFIRM leads to this node.
        /// </summary>
        internal static TerminalNode Asking(string verb, TerminalNode node)
        {
            return Nouns(verb).Select(noun => noun.result).FirstOrDefault(asked => asked.terminalOptions != null && asked.terminalOptions.Any(option => option.noun.word == "confirm" && option.result == node));
        }

        internal static string Item(TerminalNode asked)
        {
            return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(Nouns("buy").First(item => item.result == asked).noun.word);
        }

        internal static Match Route(TerminalNode node)
        {
            return Regex.Match(node?.displayText ?? "", @"route to (?<name>\S+) is .*?currently (?<weather>.+?) on this moon", RegexOptions.Singleline);
        }
    }

    public class Header
    {
        public string CreateHeaderWithoutLines(string title, int width) { return title.PadLeft((width + title.Length) / 2) + "\n\n"; }

        public string CreateNumberedHeader(string title, int width, Dictionary<int, string> details)
        {
            return CreateHeaderWithoutLines(title, width) + string.Join("", details.OrderBy(detail => detail.Key).Select(detail => detail.Value + "\n")) + "\n";
        }
    }
}

namespace TerminalFormatter.Nodes
{
    public class Store
    {
        public string GetNodeText(TerminalNode node)
        {
            var table = new ConsoleTables.ConsoleTable("Name", "Price");
            IEnumerable<CompatibleNoun> items = Plugin.Nouns("buy");
            string sort = TerminalParsePlayerSentencePatch.Options.TryGetValue("sort", out string option) ? option : "none";
            if (sort == "price") items = items.OrderBy(item => item.result.itemCost);
            foreach (CompatibleNoun item in items)
                table.AddRow("* " + CultureInfo.InvariantCulture.TextInfo.ToTitleCase(item.noun.word), "$" + item.result.itemCost);
            return new Header().CreateNumberedHeader("COMPANY STORE", 40, new Dictionary<int, string> { { 0, "SORT: " + sort } })
                + table.ToStringCustomDecoration(true, false, false);
        }
    }

    public class Moons
    {
        public string GetNodeText(TerminalNode node)
        {
            var table = new ConsoleTables.ConsoleTable("Name", "Weather");
            foreach (CompatibleNoun moon in Plugin.Nouns("route"))
            {
                Match route = Plugin.Route(moon.result);
                if (route.Success) table.AddRow(route.Groups["name"].Value, route.Groups["weather"].Value);
            }
            return new Header().CreateHeaderWithoutLines("MOONS CATALOGUE", 40) + table.ToStringCustomDecoration(true, true, false);
        }
    }

    public class Buy
    {
        public string GetNodeText(TerminalNode node)
        {
            Terminal terminal = Plugin.Terminal;
            var table = new ConsoleTables.ConsoleTable("", "").AddRow("ITEM:", Plugin.Item(node)).AddRow("AMOUNT:", terminal.playerDefinedAmount)
                .AddRow("TOTAL:", "$" + terminal.totalCost + " ($" + (terminal.groupCredits - terminal.totalCost) + " after purchase)");
            return new Header().CreateHeaderWithoutLines("CONFIRM PURCHASE", 40) + table.ToStringCustomDecoration(false, false, false) + "\nPlease CONFIRM or DENY.\n\n";
        }
    }

    public class BuyAfter
    {
        public string GetNodeText(TerminalNode node)
        {
            Terminal terminal = Plugin.Terminal;
            var table = new ConsoleTables.ConsoleTable("", "").AddRow("ITEM:", Plugin.Item(Plugin.Asking("buy", node))).AddRow("AMOUNT:", terminal.playerDefinedAmount)
                .AddRow("TOTAL:", "$" + terminal.totalCost).AddRow("CREDITS:", "$" + terminal.groupCredits);
            return new Header().CreateHeaderWithoutLines("PURCHASE COMPLETE", 40) + table.ToStringCustomDecoration(false, false, false);
        }
    }

    public class CannotAfford
    {
        public string GetNodeText(TerminalNode node)
        {
            var table = new ConsoleTables.ConsoleTable("", "").AddRow("TOTAL:", "$" + Plugin.Terminal.totalCost).AddRow("CREDITS:", "$" + Plugin.Terminal.groupCredits);
            return new Header().CreateHeaderWithoutLines("INSUFFICIENT CREDITS", 40) + table.ToStringCustomDecoration(false, false, false);
        }
    }

    public class Route
    {
        public string GetNodeText(TerminalNode node)
        {
            Terminal terminal = Plugin.Terminal;
            Match route = Plugin.Route(node);
            var table = new ConsoleTables.ConsoleTable("", "").AddRow("PLANET:", route.Groups["name"].Value).AddRow("WEATHER:", route.Groups["weather"].Value)
                .AddRow("TOTAL:", "$" + terminal.totalCost + " ($" + (terminal.groupCredits - terminal.totalCost) + " after routing)");
            return new Header().CreateHeaderWithoutLines("CONFIRM ROUTE", 40) + table.ToStringCustomDecoration(false, false, false) + "\nPlease CONFIRM or DENY.\n\n";
        }
    }

    public class RouteAfter
    {
        public string GetNodeText(TerminalNode node)
        {
            Match route = Plugin.Route(Plugin.Asking("route", node));
            var table = new ConsoleTables.ConsoleTable("", "").AddRow("PLANET:", route.Groups["name"].Value).AddRow("WEATHER:", route.Groups["weather"].Value)
                .AddRow("CREDITS:", "$" + Plugin.Terminal.groupCredits);
            return new Header().CreateHeaderWithoutLines("ROUTE CONFIRMED", 40) + table.ToStringCustomDecoration(false, false, false);
        }
    }

    public class RouteLocked
    {
        public string GetNodeText(TerminalNode node)
        {
            var table = new ConsoleTables.ConsoleTable("", "").AddRow("PLANET:", Regex.Match(node.displayText, "Route to (.+?) is currently locked").Groups[1].Value);
            return new Header().CreateHeaderWithoutLines("ROUTE LOCKED", 40) + table.ToStringCustomDecoration(false, false, false);
        }
    }

    /// <summary>
    /// A line for each creature file: its scan number and name.
    /// </summary>
    public class Bestiary
    {
        public string GetNodeText(TerminalNode node)
        {
            return new Header().CreateHeaderWithoutLines("BESTIARY", 40) + string.Join("", Plugin.Nouns("info").Select(noun => noun.result)
                .Where(file => file.creatureFileID >= 0).Select(file => "scanID #" + file.creatureFileID + ": " + file.creatureName + "\n"));
        }
    }

    /// <summary>
    /// The scrap lying in the scene, with its value.
    /// </summary>
    public class Scan
    {
        public string GetNodeText(TerminalNode node)
        {
            GrabbableObject[] scrap = UnityEngine.Object.FindObjectsOfType<GrabbableObject>(false).Where(item => item.scrapValue > 0).ToArray();
            var table = new ConsoleTables.ConsoleTable("Name", "Price");
            foreach (GrabbableObject item in scrap) table.AddRow(item.itemProperties.itemName, "$" + item.scrapValue);
            return new Header().CreateHeaderWithoutLines("SCANNING MOON", 40) + table.ToStringCustomDecoration(true, true, false)
                + "\nFound " + scrap.Length + " scrap item" + (scrap.Length == 1 ? "" : "s") + ", worth about $" + scrap.Sum(item => item.scrapValue) + ".\n\n";
        }
    }

    /// <summary>
    /// The objects the vanilla storage page lists, one "* " line each.
    /// </summary>
    public class Storage
    {
        public string GetNodeText(TerminalNode node)
        {
            var table = new ConsoleTables.ConsoleTable("");
            foreach (Match item in Regex.Matches(node.displayText, @"(?m)^\* (.+?)\s*$")) table.AddRow(item.Groups[1].Value);
            return new Header().CreateHeaderWithoutLines("STORAGE", 40) + table.ToStringCustomDecoration(false, false, false);
        }
    }
}

namespace ConsoleTables
{
    public class ConsoleTable
    {
        public ConsoleTable(params string[] columns) { Columns = new List<object>(columns); }

        public IList<object> Columns { get; }
        public IList<object[]> Rows { get; } = new List<object[]>();

        /// <summary>
        /// Any number of values is accepted here, unlike the ConsoleTables library, which throws
        /// when the count differs from the number of columns.
        /// </summary>
        public ConsoleTable AddRow(params object[] values)
        {
            Rows.Add(values);
            return this;
        }

        /// <summary>
        /// Pads each column to its widest cell; the divider is a row of dashes under the header.
        /// </summary>
        public string ToStringCustomDecoration(bool header, bool divider, bool separator)
        {
            int[] widths = Columns.Select((column, index) => Rows.Select(row => row[index].ToString().Length).Append(column.ToString().Length).Max()).ToArray();
            string Line(IList<object> cells) { return string.Join(separator ? " | " : "  ", cells.Select((cell, index) => cell.ToString().PadRight(widths[index]))).TrimEnd() + "\n"; }
            var output = new StringBuilder();
            if (header) output.Append(Line(Columns)).Append(divider ? new string('-', widths.Sum() + 2 * (widths.Length - 1)) + "\n" : "");
            foreach (object[] row in Rows) output.Append(Line(row));
            return output.ToString();
        }
    }
}

namespace TerminalUtils.Patches
{
    public static class TerminalParsePlayerSentencePatch
    {
        /// <summary>
        /// The options the player chose last, such as "sort" = "price".
        /// </summary>
        public static readonly Dictionary<string, string> Options = new Dictionary<string, string>();

        public static bool GameMethodPatch(Terminal __instance, ref TerminalNode __result)
        {
            string screen = __instance.screenText.text;
            string command = __instance.RemovePunctuation(screen.Substring(screen.Length - Math.Min(__instance.textAdded, screen.Length)));
            Match option = Regex.Match(command, @"^\s*(?<verb>sort|filter|preview)\s+(?<value>\S+)");
            if (!option.Success) return true;
            Options[option.Groups["verb"].Value] = option.Groups["value"].Value;
            __result = __instance.terminalNodes.allKeywords.First(keyword => keyword.word == "store").specialKeywordResult;
            return false;
        }
    }

    public static class TerminalScrollMousePatch
    {
        /// <summary>
        /// The places a scroll can stop at: each line that starts with a letter or a digit.
        /// </summary>
        public static int ScrollMouse_performed(string screen)
        {
            return Regex.Matches(screen, @"(?>\n{1,2}|)[A-Za-z0-9][^\n]*").Count;
        }
    }
}

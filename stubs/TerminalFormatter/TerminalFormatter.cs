// Stand-in for the TerminalFormatter mod, with the ConsoleTables and TerminalUtils types it brings:
// its store and moons pages, built with Header and ConsoleTable from the terminal's content, take the
// place of the vanilla pages; TerminalUtils reads "sort", "filter" and "preview" commands and finds
// scroll stops with its pattern.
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
            { "MoonsCatalogue", node => new Nodes.Moons().GetNodeText(node) }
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
        }

        internal static CompatibleNoun[] Nouns(string verb)
        {
            return Terminal.terminalNodes.allKeywords.First(keyword => keyword.word == verb).compatibleNouns;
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
                Match route = Regex.Match(moon.result.displayText, @"route to (?<name>\S+) is .*?currently (?<weather>.+?) on this moon", RegexOptions.Singleline);
                if (route.Success) table.AddRow(route.Groups["name"].Value, route.Groups["weather"].Value);
            }
            return new Header().CreateHeaderWithoutLines("MOONS CATALOGUE", 40) + table.ToStringCustomDecoration(true, true, false);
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

/*
 * Gives companion mods one static entry point for extending the plugin's localization, through
 * three mechanisms. It exposes hook delegates for them to set. It merges their translation tables
 * into the shared dictionaries on ScrapDisplayPlugin and rebuilds the lookup regexes that depend
 * on those tables. It forwards calls to the plugin's own translation routines. Each change made
 * through BeginExtension, the Register methods or Merge is paired with an undo action in a shared
 * list, and ClearExtension replays that list in reverse to put the tables back. The expected order
 * is BeginExtension first, then any Register calls, then ClearExtension before another extension
 * may begin.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using BepInEx.Configuration;
using HarmonyLib;
using TMPro;
using UnityEngine;

namespace LCKP
{
    // API used by companion mods to extend the plugin's localization.
    public static class LocalizationApi
    {
        /// <summary>
        /// Hook delegates set by a companion mod; all of them stay null until assigned, and
        /// ClearExtension sets every one back to null.
        /// </summary>
        public static Func<InteractTrigger, string, string> Cursor;
        public static Func<string, string> Input;
        public static Func<string, string> Gameplay;
        public static Func<string, bool, string> ScanDetail;
        public static Func<string, string> ScanEntity;
        public static Func<ScanNodeProperties, bool, string> ScanNodeText;
        public static Func<string, TerminalNode, string, string> TerminalPage;
        public static Func<string, TerminalNode, string> MoonInfo;
        public static Func<string, string> TerminalPost;
        public static Func<TMP_Text, bool> PreserveFontSize;
        public static Func<bool> BaconEnabled;
        public static Action<GrabbableObject> ItemSpawned;
        public static Action<HUDManager, string> Landing;
        /// <summary>
        /// Scan-name table matched case-insensitively; RegisterScans and RegisterExtensionData fill
        /// it through Merge, so ClearExtension undoes those additions.
        /// </summary>
        public static readonly Dictionary<string, string> ExtraScanNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Undo actions in the order the changes were made; ClearExtension runs them newest first,
        /// so the oldest snapshot is applied last and wins.
        /// </summary>
        private static readonly List<Action> restore = new List<Action>();
        /// <summary>
        /// Set by BeginExtension and reset by ClearExtension, so only one extension can be
        /// registered at a time.
        /// </summary>
        private static bool extensionActive;
        private static Func<string, int> db;
        private static Func<string, int> dc;
        /// <summary>
        /// Readable by anyone, but only code in this assembly can set it.
        /// </summary>
        public static bool FormatterInputPatched { get; internal set; }
        public static bool FormatterScrollPatched { get; internal set; }

        /// <summary>
        /// Must run before RegisterExtensionData, which writes the lore dictionaries and both
        /// regexes directly instead of through Merge; this snapshot is what lets ClearExtension
        /// undo those writes.
        /// </summary>
        public static void BeginExtension()
        {
            // A second call without ClearExtension in between throws instead of stacking a second
            // snapshot.
            if (extensionActive) { throw new InvalidOperationException("A mod localization extension is already registered."); }
            extensionActive = true;
            // The lore tables are copied, not referenced, because later registration mutates the
            // live dictionaries in place.
            var assets = new Dictionary<string, ScrapDisplayPlugin.TerminalLoreEntry>(ScrapDisplayPlugin.LoreByAsset, StringComparer.OrdinalIgnoreCase);
            var titles = new Dictionary<string, ScrapDisplayPlugin.TerminalLoreEntry>(ScrapDisplayPlugin.LoreByEnglishTitle, StringComparer.OrdinalIgnoreCase);
            var hudPattern = ScrapDisplayPlugin.hudPattern;
            var moonPattern = ScrapDisplayPlugin.moonDisplayPattern;
            // The undo refills the existing dictionary instances instead of swapping in the
            // copies, so any reference already held to them stays valid.
            restore.Add(() => {
                ScrapDisplayPlugin.LoreByAsset.Clear(); foreach (var pair in assets) { ScrapDisplayPlugin.LoreByAsset[pair.Key] = pair.Value; }
                ScrapDisplayPlugin.LoreByEnglishTitle.Clear(); foreach (var pair in titles) { ScrapDisplayPlugin.LoreByEnglishTitle[pair.Key] = pair.Value; }
                ScrapDisplayPlugin.hudPattern = hudPattern; ScrapDisplayPlugin.moonDisplayPattern = moonPattern;
            });
        }

        /// <summary>
        /// Overwrites or adds each row in target after recording an undo that restores target's
        /// exact earlier contents. For example, target {A:1} with rows {A:2,B:3} becomes {A:2,B:3},
        /// and the undo returns it to {A:1}.
        /// </summary>
        private static void Merge(Dictionary<string, string> target, IEnumerable<KeyValuePair<string, string>> rows)
        {
            // The snapshot reuses target's comparer, so a case-insensitive table stays
            // case-insensitive after the undo.
            var before = new Dictionary<string, string>(target, target.Comparer);
            restore.Add(() => { target.Clear(); foreach (var pair in before) { target[pair.Key] = pair.Value; } });
            foreach (var pair in rows) { target[pair.Key] = pair.Value; }
        }

        /// <summary>
        /// Parses a tab-separated embedded resource into key/value pairs, with later duplicate keys
        /// replacing earlier ones. Every line that is neither blank nor a '#' comment must contain
        /// a tab.
        /// </summary>
        private static Dictionary<string, string> Read(Assembly assembly, string resource)
        {
            var result = new Dictionary<string, string>();
            using (Stream stream = assembly.GetManifestResourceStream(resource))
            using (var reader = new StreamReader(stream))
            {
                string line; while ((line = reader.ReadLine()) != null)
                {
                    // Blank lines and lines starting with '#' are skipped.
                    if (line.Length == 0 || line[0] == '#') { continue; }
                    // Splitting at most once keeps any further tabs in the value, so "K\tA\tB"
                    // gives key "K" and value "A\tB".
                    var parts = line.Split(new[] { '\t' }, 2);
                    // Turns the two-character sequence backslash-n into a real line break.
                    result[parts[0]] = parts[1].Replace("\\n", "\n");
                }
            }
            return result;
        }
        /// <summary>
        /// StoreProductKeys is built from StoreNames, so it is rebuilt after every merge to keep
        /// the two in step.
        /// </summary>
        public static void RegisterProducts(Dictionary<string, string> names)
        {
            Merge(ScrapDisplayPlugin.StoreNames, names);
            RefreshProductKeys();
        }
        public static void RegisterScans(Dictionary<string, string> names) { Merge(ExtraScanNames, names); }
        /// <summary>
        /// Rebuilds the derived key table in place rather than snapshotting it, and ClearExtension
        /// calls this again after StoreNames has been restored.
        /// </summary>
        private static void RefreshProductKeys()
        {
            var productKeys = ScrapDisplayPlugin.CreateStoreProductKeys();
            ScrapDisplayPlugin.StoreProductKeys.Clear();
            foreach (var pair in productKeys) { ScrapDisplayPlugin.StoreProductKeys[pair.Key] = pair.Value; }
        }

        /// <summary>
        /// Loads a fixed set of embedded resources from the companion assembly into the shared
        /// tables, then rebuilds the HUD and moon regexes from the merged keys. Only the weather
        /// file is optional. The lore file and the regexes bypass Merge and rely on the snapshot
        /// taken by BeginExtension.
        /// </summary>
        public static void RegisterExtensionData(Assembly assembly)
        {
            // One weather table feeds both the weather-name and weather-label dictionaries.
            if (new List<string>(assembly.GetManifestResourceNames()).Contains("WesleyWeatherNames.tsv")) { var weathers = Read(assembly, "WesleyWeatherNames.tsv"); Merge(ScrapDisplayPlugin.WeatherNames, weathers); Merge(ScrapDisplayPlugin.WeatherLabels, weathers); }
            Merge(ScrapDisplayPlugin.Names, Read(assembly, "ScrapNames.tsv")); Merge(ScrapDisplayPlugin.HudNames, Read(assembly, "HudText.tsv")); Merge(ScrapDisplayPlugin.CustomSuitNames, Read(assembly, "SuitNames.tsv")); Merge(ScrapDisplayPlugin.terminalMoonNames, Read(assembly, "TerminalMoonNames.tsv")); Merge(ScrapDisplayPlugin.WesleyStoryLogTitles, Read(assembly, "WesleyStoryLogTitles.tsv")); Merge(ExtraScanNames, Read(assembly, "WesleyScanText.tsv"));
            // Each line holds a key, a description that uses ';' for line breaks, and an optional
            // third column that uses " | " for paragraph breaks. "X\tA;B\tC | D" gives description
            // "A\nB" and terminal text "C\n\nD". Unlike Read, this loop skips no lines, so every
            // line needs at least two columns.
            using (var reader = new StreamReader(assembly.GetManifestResourceStream("MoonDescriptions.tsv")))
            {
                var descriptions = new Dictionary<string, string>(); var terminalText = new Dictionary<string, string>(); string line;
                while ((line = reader.ReadLine()) != null) { var pieces = line.Split(new[] { '\t' }, 3); descriptions[pieces[0]] = pieces[1].Replace(';', '\n'); if (pieces.Length == 3) { terminalText[pieces[0]] = pieces[2].Replace(" | ", "\n\n"); } }
                Merge(ScrapDisplayPlugin.MoonDescriptions, descriptions); Merge(ScrapDisplayPlugin.MoonInfoDescriptions, terminalText);
            }
            // Each line holds four columns: asset key, '/'-separated English titles, translated
            // title, and text.
            using (var reader = new StreamReader(assembly.GetManifestResourceStream("TerminalLore.tsv")))
            {
                string line; while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length == 0 || line[0] == '#') { continue; }
                    // A text starting with '@' reuses the text of the named existing asset, which
                    // must already be present. If that text begins with the old title, the title
                    // is swapped: old title "Log 1" with text "Log 1\nbody" and new title "X"
                    // gives "X\nbody".
                    var parts = line.Split(new[] { '\t' }, 4); string text = parts[3].Replace("\\n", "\n"); if (parts[3].StartsWith("@", StringComparison.Ordinal)) { var original = ScrapDisplayPlugin.LoreByAsset[parts[3].Substring(1)]; text = original.Text; if (text.StartsWith(original.Title, StringComparison.Ordinal)) { text = parts[2] + text.Substring(original.Title.Length); } }
                    // Every listed English title maps to the same entry object as the asset key.
                    var entry = new ScrapDisplayPlugin.TerminalLoreEntry(parts[2], text); ScrapDisplayPlugin.LoreByAsset[parts[0]] = entry; foreach (var title in parts[1].Split('/')) { ScrapDisplayPlugin.LoreByEnglishTitle[title] = entry; }
                }
            }
            {
            // Sorting longest first matters because regex alternation takes the first alternative
            // that fits, so "ABC" must come before "AB" to be matched whole.
            var hudTitles = new List<string>(ScrapDisplayPlugin.HudNames.Keys); hudTitles.Sort((first, second) => second.Length.CompareTo(first.Length));
            // Keys are escaped so punctuation in names is matched literally.
            for (int index = 0; index < hudTitles.Count; index++) { hudTitles[index] = Regex.Escape(hudTitles[index]); }
            // The letter lookarounds stop a name from matching inside a longer word, and matching
            // ignores case.
            ScrapDisplayPlugin.hudPattern = new Regex("(?<![A-Za-z])(?:" + string.Join("|", hudTitles.ToArray()) + ")(?![A-Za-z])", RegexOptions.IgnoreCase);
            // A working copy, so the aliases added below never enter terminalMoonNames itself.
            var moonNames = new Dictionary<string, string>(ScrapDisplayPlugin.terminalMoonNames, StringComparer.OrdinalIgnoreCase);
            if (moonNames.ContainsKey("ResearcherxB")) { moonNames["Researcher_6_x1753B"] = moonNames["ResearcherxB"]; }
            // A "Company building" key must exist in terminalMoonNames, otherwise this lookup
            // throws.
            moonNames["the Company building"] = moonNames["Company building"];
            var moonNamePatterns = new List<string>(moonNames.Keys); moonNamePatterns.Sort((first, second) => second.Length.CompareTo(first.Length));
            for (int index = 0; index < moonNamePatterns.Count; index++) { moonNamePatterns[index] = Regex.Escape(moonNamePatterns[index]); }
            // Unlike the HUD pattern, the boundaries here also exclude digits and underscores, and
            // the culture-invariant option keeps case folding independent of the system locale.
            ScrapDisplayPlugin.moonDisplayPattern = new Regex("(?<![A-Za-z0-9_])(?:" + string.Join("|", moonNamePatterns.ToArray()) + ")(?![A-Za-z0-9_])", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            }
        }
        /// <summary>
        /// Does nothing for a null node or an asset with no lore entry. Otherwise it binds the node
        /// to the entry and records an undo that puts back whatever mapping the node had before.
        /// </summary>
        public static void RegisterLoreNode(TerminalNode node, string asset)
        {
            if (node == null || !ScrapDisplayPlugin.LoreByAsset.TryGetValue(asset, out var entry)) { return; }
            bool had = ScrapDisplayPlugin.RegisteredLore.TryGetValue(node, out var previous); restore.Add(() => { ScrapDisplayPlugin.RegisteredLore.Remove(node); if (had) { ScrapDisplayPlugin.RegisteredLore.Add(node, previous); } });
            // The old mapping is removed first so the following Add never meets an existing key.
            // The creatureName alias is not recorded separately; the BeginExtension snapshot of
            // LoreByEnglishTitle covers it.
            ScrapDisplayPlugin.RegisteredLore.Remove(node); ScrapDisplayPlugin.RegisteredLore.Add(node, entry); if (!string.IsNullOrWhiteSpace(node.creatureName)) { ScrapDisplayPlugin.LoreByEnglishTitle[node.creatureName] = entry; }
        }
        /// <summary>
        /// Returns {title, text}, or null when no entry is found.
        /// </summary>
        public static string[] FindLore(string asset, string title)
        {
            var entry = ScrapDisplayPlugin.FindLoreEntry(asset, title);
            return entry == null ? null : new[] { entry.Title, entry.Text };
        }
        /// <summary>
        /// Clears the hooks, undoes every recorded change, rebuilds the derived product keys and
        /// frees the slot for the next BeginExtension.
        /// </summary>
        public static void ClearExtension()
        {
            Cursor = null; Input = null; Gameplay = null; ScanDetail = null; ScanEntity = null;
            ScanNodeText = null; TerminalPage = null; MoonInfo = null; TerminalPost = null;
            PreserveFontSize = null; BaconEnabled = null; ItemSpawned = null; Landing = null;
            // Reverse order matters when one table was merged twice. With snapshots S1 then S2, S2
            // is applied first and S1 last, leaving the table as it was before either merge.
            for (int index = restore.Count - 1; index >= 0; index--) { restore[index](); }
            // Product keys are rebuilt only after StoreNames has been restored, so they match the
            // restored names.
            restore.Clear(); RefreshProductKeys(); extensionActive = false;
        }

        // Small public services for companion mods.
        public static string TranslateHud(string value) { return ScrapDisplayPlugin.TranslateHud(value); }
        /// <summary>
        /// These wrappers forward unchanged to the plugin's routines, so they behave exactly as
        /// those routines do.
        /// </summary>
        public static string TranslatedName(Item item) { return ScrapDisplayPlugin.TranslatedName(item); }
        public static string ItemName(Item item) { return ScrapDisplayPlugin.ItemName(item); }
        public static string ScanName(ScanNodeProperties node) { return ScrapDisplayPlugin.ScanName(node); }
        public static string TranslateProductLabel(string label) { return ScrapDisplayPlugin.TranslateProductLabel(label); }
        public static string TranslateVanillaGameplayText(string text) { return ScrapDisplayPlugin.TranslateVanillaGameplayText(text); }
        public static string TranslateGameplayReport(string text) { return ScrapDisplayPlugin.TranslateGameplayReport(text); }
        public static string TranslateDeathReason(string reason) { return ScrapDisplayPlugin.TranslateDeathReason(reason); }
        public static string TranslateGameplayRankName(string name) { return ScrapDisplayPlugin.TranslateGameplayRankName(name); }
        public static string GetMoonName(string planetName) { return ScrapDisplayPlugin.GetMoonName(planetName); }
        public static string GetMoonDescription(SelectableLevel level) { return ScrapDisplayPlugin.GetMoonDescription(level); }
        public static string BilingualMoonName(string displayedName, string planetName) { return ScrapDisplayPlugin.BilingualMoonName(displayedName, planetName); }
        public static string TranslateMonitorMoonName(string text, string planetName) { return ScrapDisplayPlugin.TranslateMonitorMoonName(text, planetName); }
        public static string TranslateBaconText(string text) { return ScrapDisplayPlugin.TranslateBaconText(text); }
        public static string TranslateWeatherLine(string text) { return ScrapDisplayPlugin.TranslateWeatherLine(text); }
        public static string TranslateQuotaText(string value) { return ScrapDisplayPlugin.TranslateQuotaText(value); }
        public static void TranslateLandingRisk(HUDManager hud) { ScrapDisplayPlugin.TranslateLandingRisk(hud); }
        public static string TranslateMoonInfo(string text, SelectableLevel level) { return ScrapDisplayPlugin.TranslateMoonInfo(text, level); }
        public static string ReplaceMoonDescription(string text, string original, string translated) { return ScrapDisplayPlugin.ReplaceMoonDescription(text, original, translated); }
        public static string TranslateMoonLabel(string text) { return ScrapDisplayPlugin.TranslateMoonLabel(text); }
        public static string MoonNounLabel(string english) { return ScrapDisplayPlugin.MoonNounLabel(english); }
        public static string TranslateTerminalInput(string input, Terminal terminal) { return ScrapDisplayPlugin.TranslateTerminalInput(input, terminal); }
        public static string TranslateCommandLabels(string text) { return ScrapDisplayPlugin.TranslateCommandLabels(text); }
        public static string TerminalCommandLabel(string command) { return ScrapDisplayPlugin.TerminalCommandLabel(command); }
        public static string TranslateTerminalResponses(string text) { return ScrapDisplayPlugin.TranslateTerminalResponses(text); }
        public static string LocalizeTerminalPageCore(string text, TerminalNode node, string formatter) { return ScrapDisplayPlugin.LocalizeTerminalPageCore(text, node, formatter); }
        public static string TranslateFormatterDetail(string detail) { return ScrapDisplayPlugin.TranslateFormatterDetail(detail); }
        public static string TranslateFormatterWeather(string cell) { return ScrapDisplayPlugin.TranslateFormatterWeather(cell); }
        public static string FormatterPageName(string name) { return ScrapDisplayPlugin.FormatterPageName(name); }
        /// <summary>
        /// The parameter named __originalMethod follows Harmony's injection naming, so this wrapper
        /// can be passed directly as a transpiler.
        /// </summary>
        public static IEnumerable<CodeInstruction> FormatterLayoutTranspiler(IEnumerable<CodeInstruction> instructions, MethodBase __originalMethod) { return ScrapDisplayPlugin.FormatterLayoutTranspiler(instructions, __originalMethod); }
        public static void AppendTerminalCell(StringBuilder output, string cell, int start, int end) { ScrapDisplayPlugin.AppendTerminalCell(output, cell, start, end); }
        public static string TranslateUtilsScan(string text) { return ScrapDisplayPlugin.TranslateUtilsScan(text); }
        public static string TranslateFormatterProducts(string text) { return ScrapDisplayPlugin.TranslateFormatterProducts(text); }
        public static string TranslateTerminalValues(string text) { return ScrapDisplayPlugin.TranslateTerminalValues(text); }
        public static IEnumerable<CodeInstruction> StatusTextTranspiler(IEnumerable<CodeInstruction> instructions) { return ScrapDisplayPlugin.StatusTextTranspiler(instructions); }
        public static IEnumerable<CodeInstruction> ReplaceRead(IEnumerable<CodeInstruction> instructions, FieldInfo field, string replacement) { return ScrapDisplayPlugin.ReplaceRead(instructions, field, replacement); }
        public static string TranslateScanEntityName(string name) { return ScrapDisplayPlugin.TranslateScanEntityName(name); }
        /// <summary>
        /// These properties return the live tables. Edits made through them bypass Merge, so
        /// ClearExtension does not undo them.
        /// </summary>
        public static Dictionary<string, string> Names { get { return ScrapDisplayPlugin.Names; } }
        public static Dictionary<string, string> StoreNames { get { return ScrapDisplayPlugin.StoreNames; } }
        public static Dictionary<string, string> MoonDescriptions { get { return ScrapDisplayPlugin.MoonDescriptions; } }
        public static Dictionary<string, string> MoonInfoDescriptions { get { return ScrapDisplayPlugin.MoonInfoDescriptions; } }
        public static Dictionary<string, string> terminalMoonNames { get { return ScrapDisplayPlugin.terminalMoonNames; } }
        /// <summary>
        /// BepInEx config entries; reading Value gives the user's current setting.
        /// </summary>
        public static ConfigEntry<bool> translateMoonNames { get { return ScrapDisplayPlugin.translateMoonNames; } }
        public static ConfigEntry<bool> translateTerminalCommands { get { return ScrapDisplayPlugin.translateTerminalCommands; } }
        public static Dictionary<string, string> VanillaGameplayLabels { get { return ScrapDisplayPlugin.VanillaGameplayLabels; } }
        public static Regex ProductKey { get { return ScrapDisplayPlugin.ProductKey; } }
        public static Regex StoreLine { get { return ScrapDisplayPlugin.StoreLine; } }
        public static Dictionary<string, string> StoreHeadings { get { return ScrapDisplayPlugin.StoreHeadings; } }
        public static Dictionary<string, string> WeatherLabels { get { return ScrapDisplayPlugin.WeatherLabels; } }
        public static Dictionary<string, string> TerminalCommands { get { return ScrapDisplayPlugin.TerminalCommands; } }
        public static Dictionary<string, string> DeathReasons { get { return ScrapDisplayPlugin.DeathReasons; } }
        public static Dictionary<string, string> ReportLabels { get { return ScrapDisplayPlugin.ReportLabels; } }
        public static Regex MonitorMoonHeading { get { return ScrapDisplayPlugin.MonitorMoonHeading; } }
        public static Dictionary<string, string> StatusText { get { return ScrapDisplayPlugin.StatusText; } }
        public static Dictionary<string, string> TerminalUtilsOptions { get { return ScrapDisplayPlugin.TerminalUtilsOptions; } }
    }
}

/*
 * Swaps selected vanilla material textures for translated images embedded in the assembly, and
 * shrinks TextMeshPro font sizes while text is generated or measured. It also lays out and
 * translates tables, titles and details from a separate terminal formatter mod, patches a second
 * terminal mod's pages, settings and star map, and previews uncommitted IME input. Third-party
 * methods are found by name through reflection and patched with Harmony. Any type or method that
 * cannot be found is skipped. Font-size prefixes and finalizers share the ReducedFontRenders set
 * and a per-call RenderFontSizeState, which together restore each label's sizes exactly once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using HarmonyLib;
using TMPro;
using UnityEngine;

namespace LCKP
{
    public sealed partial class ScrapDisplayPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Matches the material by name against VanillaTextures, then checks each of two texture
        /// slots. A slot is replaced only when its texture's name, width and height all match the
        /// entry. The decoded replacement is cached on the entry, so every later matching material
        /// shares one Texture2D.
        /// </summary>
        internal static void TranslateVanillaMaterial(Material material)
        {
            if (material == null) return;
            string name = material.name;
            // Unity appends " (Instance)" to runtime material copies, so the suffix is stripped to
            // let a copy match the same entry as the shared asset.
            if (name.EndsWith(" (Instance)", StringComparison.Ordinal)) name = name.Substring(0, name.Length - " (Instance)".Length);
            foreach (VanillaTextureEntry entry in VanillaTextures)
            {
                if (name != entry.Material) continue;
                string[] properties = { "_BaseColorMap", "_MainTex" };
                foreach (string property in properties)
                {
                    if (!material.HasProperty(property)) continue;
                    Texture original = material.GetTexture(property);
                    // The replacement is named "LCKP." plus the original name, so a slot that has
                    // already been swapped fails this name check and is left alone on later calls.
                    if (original == null || original.name != entry.Original || original.width != entry.Width || original.height != entry.Height) continue;
                    // Loading happens lazily, on the first match only. A missing or wrongly sized
                    // resource throws out of this method instead of applying a partial texture.
                    if (entry.Loaded == null)
                    {
                        using (Stream stream = typeof(ScrapDisplayPlugin).Assembly.GetManifestResourceStream(entry.Resource))
                        {
                            if (stream == null) throw new InvalidDataException("Missing vanilla texture: " + entry.Resource);
                            using (MemoryStream memory = new MemoryStream())
                            {
                                stream.CopyTo(memory);
                                // The 2x2 size is a placeholder that LoadImage replaces with the
                                // decoded image's size. The width and height are then checked
                                // against the entry below.
                                Texture2D translated = new Texture2D(2, 2, TextureFormat.RGBA32, true);
                                if (!ImageConversion.LoadImage(translated, memory.ToArray()) || translated.width != entry.Width || translated.height != entry.Height) throw new InvalidDataException("Invalid vanilla texture: " + entry.Resource);
                                translated.name = "LCKP." + entry.Original;
                                // Wrap and filter modes come from whichever original texture first
                                // triggered the load, and every later material reuses them.
                                translated.wrapMode = original.wrapMode;
                                translated.filterMode = original.filterMode;
                                entry.Loaded = translated;
                            }
                        }
                    }
                    material.SetTexture(property, entry.Loaded);
                }
            }
        }

	/// <summary>
	/// Does nothing unless the font patcher config sets FontAssetsPath to the MaruBuri folder. The
	/// regex ignores case, accepts either slash and allows spaces around '='. Without that setting,
	/// no font patches are applied.
	/// </summary>
	private void InitializeFontRendering(Harmony harmony)
	{
        	string fontPatcherConfig = Path.Combine(Paths.ConfigPath, "lekakid.lcfontpatcher.cfg");
        	if (!File.Exists(fontPatcherConfig) || !Regex.IsMatch(File.ReadAllText(fontPatcherConfig), @"(?im)^FontAssetsPath\s*=\s*FontPatcher[\\/]MaruBuri\s*$")) return;
            // The postfix makes the matchMaterialPreset getter always return false.
            harmony.Patch(AccessTools.PropertyGetter(typeof(TMP_Settings), "matchMaterialPreset"), postfix: new HarmonyMethod(typeof(ScrapDisplayPlugin), "UseMaruBuriMaterial"));
            // A prefix and finalizer pair wraps text generation for both UI and world-space
            // labels. The finalizer runs even when GenerateTextMesh throws, so scaled sizes are
            // still restored.
            foreach (Type type in new[] { typeof(TextMeshProUGUI), typeof(TextMeshPro) }) harmony.Patch(AccessTools.Method(type, "GenerateTextMesh"), new HarmonyMethod(typeof(ScrapDisplayPlugin), "BeginReducedFontRender"), finalizer: new HarmonyMethod(typeof(ScrapDisplayPlugin), "EndReducedFontRender"));
            // Preferred-size measurement is scaled the same way, so layout sizes agree with the
            // reduced rendered text.
            harmony.Patch(AccessTools.Method(typeof(TMP_Text), "CalculatePreferredValues"), new HarmonyMethod(typeof(ScrapDisplayPlugin), "BeginReducedPreferredFont"), finalizer: new HarmonyMethod(typeof(ScrapDisplayPlugin), "EndReducedPreferredFont"));
	Logger.LogInfo("MaruBuri text size: 80% of original; subtitles retain their existing sizes.");
	Logger.LogInfo("MaruBuri rendering: use font material instead of original HUD presets.");
	}

	/// <summary>
	/// A label keeps its size if it is named "WKTP Subtitle Text" or if the optional
	/// PreserveFontSize predicate from LocalizationApi returns true. The predicate is only called
	/// when it is non-null, and it may receive a null label.
	/// </summary>
	internal static bool PreserveExistingFontSize(TMP_Text label)
        {
            return (label != null && label.name == "WKTP Subtitle Text") || (LocalizationApi.PreserveFontSize is { } preserve && preserve(label));
        }

        /// <summary>
        /// Reads every field in RenderFontSizeFields, stores the values in __state, and writes each
        /// value times GeneralTextScale back. For example, a field holding 36 becomes 36 times the
        /// scale for the duration of the call. A null __state means nothing was changed, which
        /// tells the finalizer to do nothing.
        /// </summary>
        internal static void BeginReducedFontRender(TMP_Text __instance, out RenderFontSizeState __state)
        {
            __state = null;
            // Labels already in ReducedFontRenders are skipped, so a nested generate or measure
            // call on the same label cannot scale the sizes twice.
            if (__instance == null || ReducedFontRenders.Contains(__instance) || PreserveExistingFontSize(__instance)) return;
            float[] values = new float[RenderFontSizeFields.Length];
            // Each field is unboxed as float, so every field in RenderFontSizeFields must be
            // float-typed or the cast throws.
            for (int index = 0; index < values.Length; index++) values[index] = (float)RenderFontSizeFields[index].GetValue(__instance);
            __state = new RenderFontSizeState { Sizes = values };
            // The label is registered before any size is changed, so a reentrant call made during
            // scaling already sees it.
            ReducedFontRenders.Add(__instance);
            for (int index = 0; index < values.Length; index++) RenderFontSizeFields[index].SetValue(__instance, values[index] * GeneralTextScale);
        }

        internal static void EndReducedFontRender(TMP_Text __instance, RenderFontSizeState __state)
        {
            if (__state == null) return;
            // Writes back the saved sizes in field order. The finally block removes the label from
            // ReducedFontRenders even if a write throws, so the label is not left permanently
            // excluded.
            try { for (int index = 0; index < __state.Sizes.Length; index++) RenderFontSizeFields[index].SetValue(__instance, __state.Sizes[index]); }
            finally { ReducedFontRenders.Remove(__instance); }
        }

        /// <summary>
        /// CalculatePreferredValues also takes the font size as a ref argument. That argument is
        /// scaled only when this call owns the reduction, meaning __state is non-null.
        /// </summary>
        internal static void BeginReducedPreferredFont(TMP_Text __instance, ref float fontSize, out RenderFontSizeState __state)
        {
            BeginReducedFontRender(__instance, out __state);
            if (__state != null) fontSize *= GeneralTextScale;
        }

        /// <summary>
        /// Divides the ref size back before the fields are restored, undoing the multiplication
        /// made in the matching prefix.
        /// </summary>
        internal static void EndReducedPreferredFont(TMP_Text __instance, ref float fontSize, RenderFontSizeState __state)
        {
            if (__state != null) fontSize /= GeneralTextScale;
            EndReducedFontRender(__instance, __state);
        }

        /// <summary>
        /// Forces the result to false whatever the original getter returned.
        /// </summary>
        internal static void UseMaruBuriMaterial(ref bool __result)
        {
            __result = false;
        }

        /// <summary>
        /// Replaces the formatter's title block. Header and width are ignored, and the output is a
        /// newline, a two-space indent, the title and a blank line.
        /// </summary>
        internal static string RenderFormatterTitle(object header, string title, int width)
        {
            return "\n  " + title + "\n\n";
        }

        /// <summary>
        /// Only keys 0 through Count-1 are read, in order. Missing or blank details are skipped,
        /// and each kept detail is indented by two spaces and passed through the detail
        /// translation.
        /// </summary>
        internal static string RenderFormatterTitleWithDetails(object header, string title, int width, Dictionary<int, string> details)
        {
            StringBuilder output = new StringBuilder("\n  ");
            output.AppendLine(title);
            for (int index = 0; index < details.Count; index++)
            {
                string detail;
                if (details.TryGetValue(index, out detail) && !string.IsNullOrWhiteSpace(detail)) output.Append("  ").AppendLine(TranslateFormatterDetail(detail));
            }
            return output.AppendLine().ToString();
        }

        /// <summary>
        /// Only details starting with PREVIEW:, SORT: or FILTER: are changed. Each word after the
        /// first colon is looked up in TerminalUtilsOptions. The lookarounds skip words attached to
        /// '&lt;', '=' or '&gt;', so markup such as tag names and attribute values is left as is.
        /// Unknown words stay unchanged.
        /// </summary>
        internal static string TranslateFormatterDetail(string detail)
        {
            if (!Regex.IsMatch(detail, @"^(?:PREVIEW|SORT|FILTER):", RegexOptions.CultureInvariant)) return detail;
            int index = detail.IndexOf(':');
            string value = detail.Substring(index + 1);
            value = Regex.Replace(value, @"(?<![A-Za-z0-9_<=])(?:[A-Za-z]+)(?![A-Za-z0-9_>])", match => TerminalUtilsOptions.TryGetValue(match.Value, out string translated) ? translated : match.Value);
            return detail.Substring(0, index + 1) + value;
        }

        /// <summary>
        /// Rebuilds a formatter table by reading its Columns and Rows through reflection. The
        /// table's own ToStringCustomDecoration output is used instead on the Store page when
        /// modern pages are on, or when either property is missing or not of the expected list
        /// type.
        /// </summary>
        internal static string RenderFormatterTable(object table, bool header, bool divider, bool separator, string page)
        {
            Type type = table.GetType();
            if (page == "Store" && BaconModernPagesEnabled())
            {
                MethodInfo modern = type.GetMethod("ToStringCustomDecoration", new[] { typeof(bool), typeof(bool), typeof(bool) });
                return (string)modern.Invoke(table, new object[] { header, divider, separator });
            }
            PropertyInfo columnsProperty = type.GetProperty("Columns");
            PropertyInfo rowsProperty = type.GetProperty("Rows");
            IList<object> columns = columnsProperty == null ? null : columnsProperty.GetValue(table, null) as IList<object>;
            IList<object[]> rows = rowsProperty == null ? null : rowsProperty.GetValue(table, null) as IList<object[]>;
            if (columns == null || rows == null)
            {
                MethodInfo modern = type.GetMethod("ToStringCustomDecoration", new[] { typeof(bool), typeof(bool), typeof(bool) });
                return (string)modern.Invoke(table, new object[] { header, divider, separator });
            }
            // Column positions are percentages of the line width, chosen per page.
            int[] stops = FormatterColumnStops(columns.Count, page);
            StringBuilder output = new StringBuilder();
            if (header)
            {
                AppendFormatterRow(output, columns, stops, page);
                // The rule line is written only below a shown header, never when header is false.
                if (divider) output.AppendLine("  ────────────────────────");
            }
            foreach (object[] row in rows) AppendFormatterRow(output, row, stops, page);
            return output.ToString();
        }

        /// <summary>
        /// Column 0 always starts at 2%. Store and Scan start their second column at 61%, Moons at
        /// 43% and other pages at 30%. Later columns are 19% apart when there are at most three
        /// columns, otherwise the remaining span up to 94% is divided evenly. For example, five
        /// Moons columns give (94-43)/4 = 12 and stops 2, 43, 55, 67, 79; three Store columns give
        /// 2, 61, 80.
        /// </summary>
        internal static int[] FormatterColumnStops(int count, string page)
        {
            int[] stops = new int[count];
            if (count == 0) return stops;
            stops[0] = 2;
            int first = page == "Store" || page == "Scan" ? 61 : page == "Moons" ? 43 : 30;
            int spacing = count <= 3 ? 19 : (94 - first) / (count - 1);
            for (int column = 1; column < count; column++) stops[column] = first + (column - 1) * spacing;
            return stops;
        }

        internal static void AppendFormatterRow(StringBuilder output, IList<object> cells, int[] stops, string page)
        {
            // The trimmed first cell serves as the row label, so later cells can be translated by
            // context, for example on a "WEATHER:" row.
            string label = cells.Count == 0 ? "" : Convert.ToString(cells[0], CultureInfo.InvariantCulture).Trim();
            // Cells beyond the number of stops are dropped. Null cells convert to empty text and
            // are skipped.
            for (int column = 0; column < cells.Count && column < stops.Length; column++)
            {
                string cell = Convert.ToString(cells[column], CultureInfo.InvariantCulture).Trim();
                if (cell.Length == 0) continue;
                if (FormatterDivider.IsMatch(cell))
                {
                    // A divider cell draws the rule only in the first column, so a row of dividers
                    // produces a single line.
                    if (column == 0) output.Append("  ────────────────────────");
                    continue;
                }
                cell = TranslateFormatterCell(cell, column, page, label);
                // The last column extends to 100% of the line.
                int end = column + 1 < stops.Length ? stops[column + 1] : 100;
                AppendTerminalCell(output, cell, stops[column], end);
            }
            output.AppendLine();
        }

        /// <summary>
        /// Emits a TextMeshPro position tag, then estimates how many characters fit as 43% of the
        /// column's percentage span, with a minimum of 3. Markup is stripped by FormatterTags
        /// before counting. For example, start 61 and end 80 allow (int)(19*.43) = 8 characters, so
        /// a 12-character cell is wrapped in &lt;size=66%&gt;, using integer division.
        /// </summary>
        internal static void AppendTerminalCell(StringBuilder output, string cell, int start, int end)
        {
            output.Append("<pos=").Append(start).Append("%>");
            int width = FormatterTags.Replace(cell, "").Length;
            int available = Math.Max(3, (int)((end - start) * .43));
            if (width <= available) output.Append(cell);
            else output.Append("<size=").Append(100 * available / width).Append("%>").Append(cell).Append("</size>");
        }

        /// <summary>
        /// The order of checks matters. Store and Scan pages always use store translation. Moons
        /// column 0 translates moon names only when translateMoonNames is on, and other Moons
        /// columns or WEATHER: rows use weather translation. PLANET: and ITEM: rows translate their
        /// second column, and anything else falls back to phrase lookup in column 0 or value
        /// translation.
        /// </summary>
        internal static string TranslateFormatterCell(string cell, int column, string page, string label)
        {
            if (page == "Store") return TranslateFormatterStoreCell(cell, column);
            if (page == "Scan")
            {
                if (cell == "Two-handed?") return "양손 사용";
                return TranslateFormatterStoreCell(cell, column);
            }
            if (page == "Moons" && column == 0) return translateMoonNames.Value ? TranslateMoonLabel(cell) : cell;
            if (page == "Moons" || (column == 1 && label == "WEATHER:")) return TranslateFormatterWeather(cell);
            if (column == 1 && label == "PLANET:") return translateMoonNames.Value ? TranslateMoonLabel(cell) : cell;
            if (column == 1 && label == "ITEM:") return TranslateProductLabel(cell);
            return column == 0 && terminalPhrases.TryGetValue(cell, out string translated) ? translated : TranslateTerminalValues(cell);
        }

        /// <summary>
        /// The three header words are translated in any column, while other cells outside column 0
        /// are returned as they are. Column 0 first tries StoreHeadings, then splits the cell into
        /// prefix, name and discount. The name is looked up in Names or falls back to the product
        /// label translation, and the discount is re-joined after one space.
        /// </summary>
        internal static string TranslateFormatterStoreCell(string cell, int column)
        {
            if (cell == "Name") return "이름";
            if (cell == "Price") return "가격";
            if (cell == "Owned") return "보유";
            if (column != 0) return cell;
            if (StoreHeadings.TryGetValue(cell, out string heading)) return heading;
            Match match = FormatterStoreCell.Match(cell);
            if (!match.Success) return cell;
            string name = match.Groups["name"].Value.TrimEnd();
            string translated;
            if (!Names.TryGetValue(name, out translated)) translated = TranslateProductLabel(name);
            string discount = match.Groups["discount"].Value.TrimStart();
            return match.Groups["prefix"].Value + translated + (discount.Length == 0 ? "" : " " + discount);
        }

        internal static string TranslateFormatterWeather(string cell)
        {
            // Keys are sorted longest first so the regex alternation prefers the longest key when
            // one key starts another. The pattern is rebuilt on every call.
            List<string> keys = new List<string>(WeatherNames.Keys);
            keys.AddRange(WeatherLabels.Keys);
            keys.Sort((a, b) => b.Length.CompareTo(a.Length));
            string pattern = "(?<![A-Za-z0-9])(?:" + string.Join("|", keys.ConvertAll(Regex.Escape).ToArray()) + ")(?![A-Za-z0-9])";
            // Matching ignores case, but the lookup uses the matched text as written. When a key
            // exists in both tables, WeatherLabels wins over WeatherNames.
            return Regex.Replace(cell, pattern, match => WeatherLabels.TryGetValue(match.Value, out string label) ? label : WeatherNames.TryGetValue(match.Value, out string text) ? text : match.Value, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        }

        /// <summary>
        /// The input and scroll transpilers are applied only when the formatter's Store node type
        /// exists and the matching patch methods are found. Each success sets a flag on
        /// LocalizationApi. Every listed node type with GetNodeText(TerminalNode) then gets a
        /// last-priority postfix, so it sees other postfixes' output, plus a layout transpiler.
        /// </summary>
        private void PatchTerminalFormatter(Harmony harmony)
        {
            Type inputPatch;
            MethodInfo input;
            Type scrollPatch;
            MethodInfo scroll;
            if (AccessTools.TypeByName("TerminalFormatter.Nodes.Store") != null)
            {
                inputPatch = AccessTools.TypeByName("TerminalUtils.Patches.TerminalParsePlayerSentencePatch");
                input = inputPatch == null ? null : AccessTools.Method(inputPatch, "GameMethodPatch");
                if (input != null)
                {
                    Patch(harmony, input, "TerminalUtilsInputTranspiler");
		    LocalizationApi.FormatterInputPatched = true;
                }
                scrollPatch = AccessTools.TypeByName("TerminalUtils.Patches.TerminalScrollMousePatch");
                scroll = scrollPatch == null ? null : AccessTools.Method(scrollPatch, "ScrollMouse_performed");
                if (scroll != null)
                {
                    Patch(harmony, scroll, "TerminalUtilsScrollTranspiler");
                    LocalizationApi.FormatterScrollPatched = true;
                }
            }
            foreach (string type in new[] { "Bestiary", "Buy", "BuyAfter", "CannotAfford", "Moons", "Route", "RouteAfter", "RouteLocked", "Scan", "Storage", "Store" })
            {
                Type page = AccessTools.TypeByName("TerminalFormatter.Nodes." + type);
                if (page == null) continue;
                MethodInfo method = AccessTools.Method(page, "GetNodeText", new Type[] { typeof(TerminalNode) });
                if (method != null) harmony.Patch(method, null, new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateFormatterNode") { priority = Priority.Last }, new HarmonyMethod(typeof(ScrapDisplayPlugin), "FormatterLayoutTranspiler"), null);
            }
        }

        /// <summary>
        /// The runtime type name of the formatter node, such as "Store" or "Moons", is passed as
        /// the page name along with the node.
        /// </summary>
        internal static void TranslateFormatterNode(object __instance, TerminalNode __0, ref string __result)
        {
            __result = LocalizeTerminalPage(__result, __0, __instance.GetType().Name);
        }


        /// <summary>
        /// Runs only when a plugin with id "baconterminal" is loaded with a live instance and its
        /// ModernPages getter exists. The getter is bound as a static Func&lt;bool&gt;. The text
        /// table and its phrase regex are built before any patch that might use them.
        /// </summary>
        private void PatchBaconTerminal(Harmony harmony)
        {
            PluginInfo info;
            if (!Chainloader.PluginInfos.TryGetValue("baconterminal", out info) || info.Instance == null) return;
            Type type = AccessTools.TypeByName("BaconTerminal.TerminalLook");
            MethodInfo property = type == null ? null : AccessTools.PropertyGetter(type, "ModernPages");
            if (property == null) return;
            baconModernPages = (Func<bool>)Delegate.CreateDelegate(typeof(Func<bool>), property);
            baconTerminalText = ReadTerminalTable("BaconTerminalText.tsv");
            // Phrases are ordered longest first and bounded by non-word lookarounds, so a longer
            // phrase wins over a shorter one it contains.
            baconTerminalPhrases = new Regex("(?<![A-Za-z0-9_])(?:" + string.Join("|", baconTerminalText.Keys.OrderByDescending(key => key.Length).Select(Regex.Escape).ToArray()) + @")(?![A-Za-z0-9_])", RegexOptions.CultureInvariant);
            baconTerminalInstalled = true;
            PatchBaconStarMap(harmony);
            TerminalUtilsOptions["bonus"] = "보너스";
            // Each entry is written as "Type.Method" and split at the first period. Methods not
            // returning string are skipped, and only ModernPages methods also receive the table
            // transpiler.
            foreach (string name in new[] { "ModernPages.MoonsPage", "ModernPages.StorePage", "TerminalHelp.Text", "TerminalHelp.MoonPageLines", "RouteDetails.Selling", "RouteDetails.SellingMoons", "RouteDetails.Loot", "RouteDetails.DayLength", "LevelLoaderDetails.Interiors", "WeatherMultiplierDisplay.BonusText", "WeatherMultiplierDisplay.DangerLine", "WeatherLook.BonusIcons", "ShipScreen.Colored" })
            {
                int period = name.IndexOf('.');
                Type ownerType = AccessTools.TypeByName("BaconTerminal." + name.Substring(0, period));
                MethodInfo method = ownerType == null ? null : AccessTools.Method(ownerType, name.Substring(period + 1));
                if (method == null || method.ReturnType != typeof(string)) continue;
                HarmonyMethod table = name.StartsWith("ModernPages.", StringComparison.Ordinal) ? new HarmonyMethod(typeof(ScrapDisplayPlugin), "BaconTableTranspiler") : null;
                harmony.Patch(method, null, new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateBaconOutput") { priority = Priority.Last }, table);
            }
            Type pagesType = AccessTools.TypeByName("BaconTerminal.ModernPages");
            MethodInfo fit = pagesType == null ? null : AccessTools.Method(pagesType, "Fit");
            if (fit != null) harmony.Patch(fit, new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateBaconNameBeforeFit"));
            Type settingsType = AccessTools.TypeByName("BaconTerminal.SettingsRows");
            MethodInfo settings = settingsType == null ? null : AccessTools.Method(settingsType, "AddToSettings");
            // Settings rows are translated in a postfix after AddToSettings has added them.
            if (settings != null) harmony.Patch(settings, postfix: new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateBaconSettings"));
            Logger.LogInfo("BaconTerminal compatibility: Korean pages, settings, safe symbols and table columns enabled.");
        }

        /// <summary>
        /// Does nothing without the star map type. The composition delegate is bound with
        /// throwOnBindFailure set to false, so it stays null when binding fails and the preview
        /// then becomes a no-op. Display methods and hint methods get separate transpilers.
        /// </summary>
        internal static void PatchBaconStarMap(Harmony harmony)
        {
            Type type = AccessTools.TypeByName("BaconTerminal.StarMapUi");
            if (type == null) return;
            MethodInfo composition = AccessTools.PropertyGetter(typeof(TMP_InputField), "compositionString");
            if (composition != null) baconStarMapComposition = (Func<TMP_InputField, string>)Delegate.CreateDelegate(typeof(Func<TMP_InputField, string>), composition, false);
            baconStarMapText = ReadTerminalTable("BaconStarMapText.tsv");
            baconStarMapPhrases = new Regex("(?<![A-Za-z0-9_])(?:" + string.Join("|", baconStarMapText.Keys.OrderByDescending(key => key.Length).Select(Regex.Escape).ToArray()) + @")(?![A-Za-z0-9_])", RegexOptions.CultureInvariant);
            foreach (string name in new[] { "AddTmpChild", "PopulateBriefingPanel", "RefreshCloseupBox", "RefreshHeaderAndTabs", "UpdateHintBar", "RefreshSideList", "BindSideRow", "RefreshGordionDock" })
            {
                MethodInfo method = AccessTools.Method(type, name);
                if (method != null) harmony.Patch(method, null, null, new HarmonyMethod(typeof(ScrapDisplayPlugin), "BaconStarMapDisplayTranspiler"));
            }
            foreach (string name in new[] { "UpdatePromptBarOnly", "UpdateNoMatchHint" })
            {
                MethodInfo method = AccessTools.Method(type, name);
                if (method != null) harmony.Patch(method, null, null, new HarmonyMethod(typeof(ScrapDisplayPlugin), "BaconStarMapHintTranspiler"));
            }
        }

        /// <summary>
        /// Inserts the IME's uncommitted composition into the typed command so the star map can
        /// preview it. The command is returned unchanged unless the terminal is in use, the
        /// delegate is bound, the field is focused and editable, and a composition exists.
        /// </summary>
        internal static string PreviewBaconStarMapComposition(string command, Terminal terminal)
        {
            if (terminal == null || !terminal.terminalInUse || baconStarMapComposition == null) return command;
            TMP_InputField input = terminal.screenText;
            if (input == null || !input.isFocused || input.readOnly) return command;
            string composition = baconStarMapComposition(input);
            if (string.IsNullOrEmpty(composition)) return command;
            string text = input.text ?? "";
            // Clamping textAdded to the range 0 to the text length gives the index where the
            // player's typed input begins.
            int added = text.Length - Math.Min(text.Length, Math.Max(0, terminal.textAdded));
            int insertion = Math.Min(text.Length, input.selectionStringAnchorPosition - composition.Length);
            // A composition that starts before the typed region is not part of the command and is
            // ignored.
            if (insertion < added) return command;
            int position = 0;
            // Counts characters other than CR and LF between the typed-input start and the
            // composition. For example, text of length 50 with textAdded 5, an anchor of 48 and a
            // one-character composition gives added 45, insertion 47 and position 2.
            for (int index = added; index < insertion; index++) if (text[index] != '\r' && text[index] != '\n') position++;
            return command.Insert(Math.Min(position, command.Length), composition);
        }

    }
}

/*
 * Translates text drawn by the BaconTerminal terminal into Korean using regex rewrites, phrase
 * tables and shared label translators. Text is split into runs by BaconTextRuns; runs starting
 * with "<" are tags and pass through unchanged, and only the other runs are rewritten. Star-map
 * text gets its own pass and then goes through the general pass, which does nothing unless
 * baconTerminalInstalled is set. The output and name hooks take Harmony's injected parameter
 * names, so they patch BaconTerminal methods. Table cells are laid out with TextMeshPro pos tags,
 * and the settings dropdowns in loaded scenes are translated in place.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using HarmonyLib;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LCKP
{
    public sealed partial class ScrapDisplayPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// The numbered English patterns are rewritten first, so the generic word lookup on the
        /// later pass never sees text such as "3 MOONS". This also runs before the general pass
        /// turns '·' into '-', which is why "SECRET · T2" can still match here.
        /// </summary>
        internal static string TranslateBaconStarMapText(string text)
        {
            if (string.IsNullOrEmpty(text) || baconStarMapPhrases == null) return text;
            text = BaconTextRuns.Replace(text, run =>
            {
                if (run.Value.StartsWith("<", StringComparison.Ordinal)) return run.Value;

                string translated = run.Value;
                // In multiline mode this matches only a line that is exactly " moons", the command
                // hint, and not the word inside other text.
                translated = Regex.Replace(translated, @"(?m)^ moons$", "moons: 항성 지도 열기");
                translated = Regex.Replace(translated, @"\bCLEAR SKIES (\d+)d\b", "맑은 날씨 $1일");
                translated = Regex.Replace(translated, @"\bCLEAR SKIES \((\d+)d\)", "맑은 날씨 ($1일)");
                translated = Regex.Replace(translated, @"\b(\d+) MOONS\b", "위성 $1개");
                translated = Regex.Replace(translated, @"\b(\d+(?:/\d+)?) OPEN\b", "개방 $1");
                translated = Regex.Replace(translated, @"\bLOCKED T(\d+)\b", "잠김 T$1");
                translated = Regex.Replace(translated, @"\bBUYS SCRAP AT ([\d.,]+)%", "스크랩 매입률 $1%");
                translated = Regex.Replace(translated, @"\bSECRET · T(\d+)\b", "비밀 · T$1");
                translated = Regex.Replace(translated, @"\bTIER (\d+)\b", "등급 $1");
                translated = Regex.Replace(translated, @"\b([\d,.]+) items\b", "$1개");
                translated = Regex.Replace(translated, @"\b([\d.,]+) min\b", "$1분");
                translated = Regex.Replace(translated, @"\+(\d+) more\b", "+$1개 더");
                // Each run of words starting with a letter is looked up as a lore title with its
                // trailing spaces trimmed, and those spaces are added back after the title. For
                // example, "Vow  " is looked up as "Vow", and the result is its title followed by
                // "  ". If no entry is found, the run is left unchanged.
                translated = Regex.Replace(translated, @"[A-Za-z][A-Za-z0-9 _'-]*", match =>
                {
                    string key = match.Value.TrimEnd();
                    TerminalLoreEntry entry = FindLoreEntry(null, key);
                    return entry == null ? match.Value : entry.Title + match.Value.Substring(key.Length);
                });
                // The matched text is used directly as the key into baconStarMapText, so every
                // alternative in the phrase pattern must match a key exactly.
                translated = baconStarMapPhrases.Replace(translated, match =>
                    baconStarMapText[match.Value]);
                return translateMoonNames.Value ? TranslateMoonLabel(translated) : translated;
            });
            // The whole string is then passed again through the general translator, which splits
            // it into runs again.
            return TranslateBaconText(text);
        }

        internal static bool BaconModernPagesEnabled()
        {
            // baconModernPages is a delegate, so it is null-checked before it is called.
            return baconTerminalInstalled && baconModernPages != null && baconModernPages();
        }

        internal static void TranslateBaconOutput(MethodBase __originalMethod, ref string __result)
        {
            // Only the store page gets its sections spaced. This runs before translation because
            // the section headers it looks for are in English.
            if (__originalMethod.DeclaringType.FullName == "BaconTerminal.ModernPages" &&
                __originalMethod.Name == "StorePage")
                __result = SpaceBaconStoreSections(__result);
            __result = TranslateBaconText(__result);
        }

        /// <summary>
        /// Before every section header except the first, trailing blank lines are dropped and
        /// exactly one empty line is added. For example, "a", "", "", header becomes "a", "",
        /// header, while the first header gets no blank line above it.
        /// </summary>
        internal static string SpaceBaconStoreSections(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            var lines = new List<string>();
            bool firstSection = true;
            foreach (string line in text.Split('\n'))
            {
                if (Regex.IsMatch(line, @"<pos=2%>(?:ITEMS|VEHICLES|UNLOCKABLES|DECORATIONS|SUITS)<pos=54%>"))
                {
                    if (!firstSection)
                    {
                        while (lines.Count > 0 && string.IsNullOrWhiteSpace(lines[lines.Count - 1]))
                            lines.RemoveAt(lines.Count - 1);
                        lines.Add("");
                    }
                    firstSection = false;
                }
                lines.Add(line);
            }
            return string.Join("\n", lines.ToArray());
        }

        internal static void TranslateBaconNameBeforeFit(ref string __0)
        {
            string translated;
            // An exact match in Names wins. Otherwise the product-label translator is used, and
            // the moon-name option can then translate it further.
            __0 = Names.TryGetValue(__0, out translated) ? translated : TranslateProductLabel(__0);
            if (translateMoonNames.Value) __0 = TranslateMoonLabel(__0);
        }

        internal static string TranslateBaconText(string text)
        {
            if (!baconTerminalInstalled || string.IsNullOrEmpty(text)) return text;
            // This runs before the text is split into runs, so the whole legend line is replaced
            // by two lines even if it contains tags.
            text = Regex.Replace(text,
                @"(?m)^[^\r\n]* amount: the weather's scrap bonus[^\r\n]*",
                "  날씨 보너스: $ = 스크랩 판매가 증가율\n  수량 = 스크랩 출현량 증가율");
            return BaconTextRuns.Replace(text, run =>
            {
                if (run.Value.StartsWith("<", StringComparison.Ordinal)) return run.Value;
                string translated = run.Value
                    .Replace('═', '-').Replace('─', '-').Replace('·', '-')
                    .Replace("▪", "수량").Replace("▼", "수량")
                    .Replace("＄", "$").Replace("…", "...").Replace("×", "x");
                // The lookahead accepts the English "buy scrap at" or the Korean "스크랩을" after the
                // name. This lets the match work whether or not the rate sentence was already
                // translated by an earlier pass.
                translated = Regex.Replace(translated,
                    @"\bThe Company and (?<moon>[^\r\n<]+?)(?=\s+(?:buy scrap at|스크랩을))",
                    match => "회사와 " + TranslateMoonLabel(match.Groups["moon"].Value) + "에서");
                translated = Regex.Replace(translated,
                    @"\bThe Company(?=\s+(?:buy scrap at|스크랩을))", "회사에서");
                // In the replacement, "$$" writes a literal dollar sign. For example, "LOOT: about
                // $1,200 (5 items)" becomes "예상 수익: 약 $1,200 (5개)".
                translated = Regex.Replace(translated,
                    @"LOOT: about \$([\d,.]+) \((\d+) items\)",
                    "예상 수익: 약 $$$1 ($2개)", RegexOptions.IgnoreCase);
                translated = Regex.Replace(translated,
                    @"SELLS SCRAP: buying at ([\d.,]+)%",
                    "스크랩 매입률: $1%", RegexOptions.IgnoreCase);
                translated = Regex.Replace(translated,
                    @"items worth x(\d+(?:[.,]\d+)?)", "매입가 $1배", RegexOptions.IgnoreCase);
                translated = Regex.Replace(translated,
                    @"x(\d+(?:[.,]\d+)?) more items", "출현 수량 $1배", RegexOptions.IgnoreCase);
                translated = Regex.Replace(translated,
                    @"buy scrap at ([\d.,]+)%\.",
                    "스크랩을 $1%에 매입합니다.", RegexOptions.IgnoreCase);
                translated = Regex.Replace(translated,
                    @"\bDAY LENGTH: ([\d.,]+) min\b", "하루 길이: $1분", RegexOptions.IgnoreCase);
                translated = baconTerminalPhrases.Replace(translated,
                    match => baconTerminalText[match.Value]);
                // The weather, value and command-label translators run in that order on every
                // non-tag run.
                return TranslateCommandLabels(TranslateTerminalValues(TranslateFormatterWeather(translated)));
            });
        }

        internal static string BaconTableCell(string text, int width, string page, bool first)
        {
            string value = text ?? "";
            // The first cell ends at 54% on the store page and at 43% elsewhere, which is the same
            // store header layout that SpaceBaconStoreSections looks for.
            if (first) return "<pos=2%>" + value.TrimEnd() + (page == "Store" ? "<pos=54%>" : "<pos=43%>");
            if (page == "Moons") return "<pos=43%>" + value.Trim() + "<pos=62%>";
            // Tags are stripped only to classify the cell; the returned cell keeps its tags. A "$"
            // or a "PRICE" header goes to the 67% column, an empty cell or a "%" goes to 54%, and
            // anything else goes to 85%.
            string plain = Regex.Replace(value, "<[^>]*>", "").Trim();
            if (plain.Contains("$") || plain == "PRICE") return "<pos=67%>" + value.Trim() + "<pos=85%>";
            return (plain.Length == 0 || plain.Contains("%") ? "<pos=54%>" : "<pos=85%>")
                + value.Trim();
        }

        internal static void TranslateBaconSettings()
        {
            // Inactive objects are included, so dropdowns that are hidden at this point are
            // translated too.
            foreach (var dropdown in UnityEngine.Object.FindObjectsOfType<TMP_Dropdown>(true))
                if (dropdown.gameObject.name.StartsWith("BaconTerminal ", StringComparison.Ordinal))
                {
                    foreach (var text in dropdown.GetComponentsInChildren<TMP_Text>(true))
                        text.text = TranslateBaconSettingText(text.text);
                    foreach (var option in dropdown.options)
                        option.text = TranslateBaconSettingText(option.text);
                    // The visible caption is refreshed so it shows the translated option text.
                    dropdown.RefreshShownValue();
                }
        }

        internal static string TranslateBaconSettingText(string text)
        {
            string translated;
            // An exact value from BaconSettingValues is used first, and any other text falls back
            // to the general translator.
            return text != null && BaconSettingValues.TryGetValue(text, out translated)
                ? translated : TranslateBaconText(text);
        }
    }
}

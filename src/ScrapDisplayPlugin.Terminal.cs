/*
 * Translates the Korean commands typed into the game terminal into the English commands the game
 * parses. It also localizes the terminal pages the game prints back. TranslateTerminalInput
 * rewrites the typed command before parsing; it resolves Korean moon, item and story-log names
 * against the terminal's own verb and noun keywords, so it only ever returns nouns the game
 * already knows. LocalizeTerminalPage and LocalizeTerminalPageCore run a fixed chain of
 * replacements over page text, and TranslateCommandLabels runs last so that translated sentences
 * still contain English commands to relabel. LoadTerminalLore fills the LoreByAsset and
 * LoreByEnglishTitle lookups that the lore methods read afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using BepInEx;
using UnityEngine;

namespace LCKP;

public sealed partial class ScrapDisplayPlugin : BaseUnityPlugin
{
    internal static string TranslateTerminalInput(string input, Terminal terminal)
    {
        if (string.IsNullOrEmpty(input)) return input;
        if (LocalizationApi.Input != null) input = LocalizationApi.Input(input);
        // The default Normalize composes the Hangul syllables so that the [가-힣] checks below can
        // match them. The NFKC form in the switch also lets compatibility jamo typed by the player
        // match the conjoining jamo in the case labels.
        string command = input.Trim().Normalize();
        switch (command.Normalize(NormalizationForm.FormKC))
        {
            case "해고": return "eject";
            case "확": case "ᄋᄋ": case "ᄀᄀ": return "confirm";
            case "ᄂᄂ": return "deny";
        }
        // Text with no Hangul syllable, or a terminal with no keyword table, goes back as it
        // arrived, untrimmed, so English input is never rewritten.
        if (!Regex.IsMatch(command, "[가-힣]") || terminal.terminalNodes == null || terminal.terminalNodes.allKeywords == null) return input;
        // Each value is a Korean label and each key is its English command. An exact match returns
        // the key at once. A label followed by a space is swapped for its key, and the rest of the
        // line goes on through the steps below, so "X 3" with X labelling K becomes "K 3".
        foreach (var pair in TerminalCommands)
        {
            if (command == pair.Value)
            {
                return pair.Key;
            }
            if (command.StartsWith(pair.Value + " ", StringComparison.Ordinal))
            {
                command = pair.Key + " " + command.Substring(pair.Value.Length).TrimStart();
                break;
            }
        }
        // These commands take their own arguments and go to the game's parser unchanged.
        if (Regex.IsMatch(command, @"^(?:switch|ping|flash|transmit|sort|filter|preview)\s", RegexOptions.IgnoreCase)) return command;
        // Moves a trailing "정보" or "info" to the front, so "Foo info" becomes "info Foo" before
        // the product pattern splits it.
        command = Regex.Replace(command, @"^(.+?)\s+(?:정보|info)$", "info $1", RegexOptions.IgnoreCase);
        var match = ProductCommand.Match(command);
        if (!match.Success) return command;
        string name = match.Groups["name"].Value;
        string amount = match.Groups["amount"].Value;
        string verb = match.Groups["verb"].Value.ToLowerInvariant();
        // Moon names may contain a number, so rejoin it for routing, info and view commands.
        if (verb == "route" || verb == "info" || verb == "view") if (amount.Length != 0) name += " " + amount;
        var keywords = terminal.terminalNodes.allKeywords;
        // Accept "<moon> 정보" as well as routing.
        if (verb == "route" || verb == "info" || (verb.Length == 0 && amount.Length == 0))
        {
            string moon = ResolveTerminalNoun(keywords, "route", GetMoonName(name), true);
            if (moon != null) return (verb.Length == 0 ? "route" : verb) + " " + moon;
        }
        // Story logs are viewable, not purchasable.
        if (verb == "view" || verb == "info")
        {
            // Lore titles are compared whole and are not subject to the Hangul minimum that moon
            // and item names have.
            string lore = ResolveLoreNoun(keywords, verb, name);
            if (lore != null) return verb + " " + lore;
        }
        // Unresolved route and view commands are not purchases.
        if (verb == "route" || verb == "view") return command;
        // A name that is neither a moon nor lore defaults to a purchase, and any amount is put
        // back after the resolved English noun.
        if (verb.Length == 0) verb = "buy";
        string item = ResolveTerminalNoun(keywords, verb, name, false);
        if (item != null) return verb + " " + item + (amount.Length == 0 ? "" : " " + amount);
        // If nothing resolves, the partly rewritten command is returned so the game's parser can
        // report the error itself.
        return command;
    }

    /// <summary>
    /// Finds the English noun under the given verb whose localized label matches the typed noun
    /// once ProductKey has removed its characters from both. An exact match wins at once. A prefix
    /// match counts only when the noun has at least two Hangul syllables, and it must be unique:
    /// two different English nouns sharing the prefix give null, while the same noun listed twice
    /// does not.
    /// </summary>
    internal static string ResolveTerminalNoun(TerminalKeyword[] keywords, string verb, string noun, bool moon)
    {
        string compactNoun = ProductKey.Replace(noun, "");
        int koreanCount = Regex.Matches(compactNoun, "[가-힣]").Count;
        // Moon names need one Hangul syllable and item names need two, so a one-syllable item
        // prefix such as a single character cannot pick an arbitrary product.
        if (koreanCount < (moon ? 1 : 2)) return null;
        var verbKeyword = Array.Find(keywords, keyword => keyword != null && keyword.isVerb && string.Equals(keyword.word, verb, StringComparison.OrdinalIgnoreCase));
        if (verbKeyword == null || verbKeyword.compatibleNouns == null) return null;
        string match = null;
        bool ambiguous = false;
        foreach (var compatibleNoun in verbKeyword.compatibleNouns)
        {
            if (compatibleNoun.noun == null || compatibleNoun.result == null || string.IsNullOrWhiteSpace(compatibleNoun.noun.word)) continue;
            string english = compatibleNoun.noun.word;
            string localized = moon ? MoonNounLabel(english) : TranslateProductLabel(english);
            string localizedKey = ProductKey.Replace(localized, "");
            if (string.Equals(localizedKey, compactNoun, StringComparison.OrdinalIgnoreCase)) return english;
            if (koreanCount >= 2 && localizedKey.StartsWith(compactNoun, StringComparison.OrdinalIgnoreCase))
            {
                if (match != null && !string.Equals(match, english, StringComparison.OrdinalIgnoreCase)) ambiguous = true;
                match = english;
            }
        }
        return ambiguous ? null : match;
    }

    /// <summary>
    /// Returns the Korean label for a moon noun or display name, or the English text unchanged when
    /// no label is found.
    /// </summary>
    internal static string MoonNounLabel(string english)
    {
        string moon = GetMoonName(english);
        // Both spellings of the company moon are folded to the single key used in the label table.
        if (string.Equals(moon, "company", StringComparison.OrdinalIgnoreCase) || string.Equals(moon, "the company building", StringComparison.OrdinalIgnoreCase)) moon = "Company building";
        if (terminalMoonNames.TryGetValue(moon, out string label)) return label;
        string compactMoon = ProductKey.Replace(moon, "");
        // A second pass compares keys with ProductKey characters removed, so spacing or
        // punctuation differences in the moon name still find its label.
        foreach (var pair in terminalMoonNames) if (string.Equals(ProductKey.Replace(pair.Key, ""), compactMoon, StringComparison.OrdinalIgnoreCase)) return pair.Value;
        return english;
    }

    internal static string TranslateMoonLabel(string text) =>
        moonDisplayPattern.Replace(text, match => MoonNounLabel(match.Value));

    internal static string TranslateTerminalText(string text, TerminalNode node) => LocalizeTerminalPage(text, node, null);

    /// <summary>
    /// Entry point for terminal page text; formatter names the page kind, and TranslateTerminalText
    /// passes null for it.
    /// </summary>
    internal static string LocalizeTerminalPage(string text, TerminalNode node, string formatter)
    {
        // With BaconTerminal installed, only the part above MOON INFO goes through the page localizer.
        if (baconTerminalInstalled && !string.IsNullOrEmpty(text) &&
            (formatter == "Store" || formatter == "Moons" || formatter == "Route" || formatter == "RouteAfter" || formatter == "RouteLocked"))
        {
            int moonInfo = text.IndexOf("MOON INFO", StringComparison.Ordinal);
            if (moonInfo < 0) moonInfo = text.IndexOf("위성 정보", StringComparison.Ordinal);
            // The split is the newline before the marker, so the tail starts with that newline.
            // For "A\nMOON INFO..." the head is "A" and the tail is "\nMOON INFO...". With no
            // marker, or no newline before it, the whole text is treated as head.
            int split = moonInfo < 0 ? -1 : text.LastIndexOf('\n', moonInfo);
            string englishTail = split < 0 ? "" : text.Substring(split);
            string translatedHead = split < 0 ? text : text.Substring(0, split);
            // The head reaches the page localizer in English, so its sentences match before
            // TranslateBaconText relabels the commands in them. The tail skips the page localizer
            // but still passes through the outer TranslateBaconText.
            return TranslateBaconText(DispatchTerminalPage(translatedHead, node, formatter) + englishTail);
        }
        return DispatchTerminalPage(text, node, formatter);
    }

    /// <summary>
    /// Applies the built-in page translation, used when no external TerminalPage hook is set. The
    /// order matters: the weather, moon-info and lore steps come first, then the store, response
    /// and phrase tables, then the numeric sentences, and command labels last.
    /// </summary>
    internal static string LocalizeTerminalPageCore(string text, TerminalNode node, string formatter)
    {
        if (string.IsNullOrEmpty(text)) return text;
        string storyPage;
        // A node with a full Korean page keyed by its name has its original display text replaced
        // in place, with a blank line after it, and skips every other step.
        if (node != null && !string.IsNullOrEmpty(node.displayText) && terminalPages.TryGetValue(node.name, out storyPage))
        {
            return TranslateCommandLabels(text.Replace(node.displayText, storyPage + "\n\n"));
        }
        bool moonPage = MoonPage.IsMatch(text) || formatter == "Moons" || formatter == "Route" || formatter == "RouteAfter" || formatter == "RouteLocked";
        if (moonPage) text = MoonWeather.Replace(text, weather => WeatherLabels[weather.Value]);
        bool translatedMoonInfo = false;
        // Matches a first line followed by a line of five or more dashes, the header shape of a
        // moon info page; the header's first line gives the moon name.
        Match disk = Regex.Match(text, @"\A\s*(?<name>[^\r\n]+)\r?\n-{5,}[^\S\r\n]*\r?\n");
        if (node != null)
        {
            if (LocalizationApi.MoonInfo != null)
            {
                string localized = LocalizationApi.MoonInfo(text, node);
                // The hook counts as having translated the page only when it returned different
                // text.
                translatedMoonInfo = localized != text;
                text = localized;
            }
            if (!translatedMoonInfo && disk.Success && MoonInfoDescriptions.TryGetValue(GetMoonName(disk.Groups["name"].Value), out storyPage))
            {
                // The fallback drops everything after the header and appends the stored Korean
                // description.
                text = disk.Value + "\n" + storyPage + "\n\n";
                translatedMoonInfo = true;
            }
            // Creature and story-log pages that none of the steps above translated are returned
            // unchanged, so their English body is not half-translated by the phrase tables.
            if (!translatedMoonInfo && (node.storyLogFileID >= 0 || node.creatureFileID >= 0)) return text;
        }
        if (translateMoonNames.Value)
        {
            if (moonPage) text = TranslateMoonLabel(text);
            else if (translatedMoonInfo) text = TranslateMoonLabel(text);
        }
        if (formatter == "Bestiary" || (node != null && (node.name == "0_Bestiary" || node.name == "0_LogsHub"))) text = TranslateLoreList(text);
        text = TranslateVanillaStore(text);
        if (formatter == "Buy" || formatter == "BuyAfter" || formatter == "Storage" || (node != null && node.name == "ItemsInStorage"))
            text = TranslateFormatterProducts(text);
        if (LocalizationApi.TerminalPost != null) text = LocalizationApi.TerminalPost(text);
        text = TranslateTerminalResponses(text);
        if (formatter == "Scan") text = TranslateUtilsScan(text);
        foreach (var pair in terminalPhrases)
            text = text.Replace(pair.Key, pair.Value);
        text = TranslateTerminalValues(text);
        // Words missing from WeatherLabels fall through the chain to the fixed labels, so "Name",
        // "Price" and "Weather" get their own words and "Difficulty" takes the last branch.
        if (formatter == "Moons" || formatter == "Scan")
            text = Regex.Replace(text, @"\b(Name|Price|Weather|Difficulty|DustClouds|Rainy|Stormy|Foggy|Flooded|Eclipsed|Clear)\b", match => WeatherLabels.TryGetValue(match.Value, out string label) ? label : match.Value == "Name" ? "이름" : match.Value == "Price" ? "가격" : match.Value == "Weather" ? "날씨" : "난이도");
        return TranslateCommandLabels(text);
    }

    /// <summary>
    /// The names are joined longest first, so a longer store name is matched before a shorter one
    /// contained in it. The lookarounds stop a match inside a longer alphanumeric word.
    /// </summary>
    internal static string TranslateFormatterProducts(string text) =>
        Regex.Replace(text, @"(?<![A-Za-z0-9])(?:" + String.Join("|", StoreNames.Keys.OrderByDescending(name => name.Length).Select(Regex.Escape).ToArray()) + @")(?![A-Za-z0-9])",
            match => StoreNames[match.Value], RegexOptions.IgnoreCase);

    /// <summary>
    /// Rewrites the game's fixed English sentences that carry numbers, days or names, keeping the
    /// captured values in the Korean text.
    /// </summary>
    internal static string TranslateTerminalValues(string text)
    {
        text = Regex.Replace(text, @"Happy (Monday|Tuesday|Wednesday|Thursday|Friday|Saturday|Sunday)\.",
            match => new Dictionary<string, string> {{"Monday", "월"}, {"Tuesday", "화"}, {"Wednesday", "수"}, {"Thursday", "목"}, {"Friday", "금"}, {"Saturday", "토"}, {"Sunday", "일"}}[match.Groups[1].Value] + "요일입니다.");
        text = Regex.Replace(text, @"There are (\d+) objects in the ship, totalling at (\$[\d,]+)\.", @"함선 내부 물품 $1개 (총 $2).");
        text = Regex.Replace(text, @"There are (\d+) objects outside the ship, totalling at an approximate value of (\$[\d,]+)\.", @"함선 외부 물품 $1개 (예상 금액 $2).");
        // This runs before the general pattern below, so the full "The Company // Buying at"
        // header is translated as one phrase; only other "// Buying at" text reaches the next
        // rule.
        text = Regex.Replace(text, @"The Company\s*//\s*Buying at ([\d.]+%)", @"회사 // 매입률 $1");
        text = Regex.Replace(text, @"Route to ([^\r\n]+?) is currently locked\.", @"$1 항로는 현재 잠겨 있습니다.");
        text = Regex.Replace(text, @"(?<=//)[ \t]*Buying at ([\d.]+%)", " 매입률 $1");
        text = Regex.Replace(text, @"The Company is buying your goods at ([\d.]+%)", @"현재 회사 매입률은 $1입니다");
        text = Regex.Replace(text, @"\((\$-?[\d,.]+) after purchase\)", "(구매 후 $1)");
        text = Regex.Replace(text, @"\((\$-?[\d,.]+) after routing\)", "(항로 설정 후 $1)");
        // Only the product name in group 3 and the count in group 2 are used, so "Your order (2 x
        // Shovel) is on its way!" becomes the delivery prefix, the translated Shovel label and
        // "2개".
        return Regex.Replace(text, @"Your (.+?) \((\d+) x (.+?)\) (?:is|are) on (?:its|their) way!", match => "배송 중인 상품: " + TranslateProductLabel(match.Groups[3].Value) + " " + match.Groups[2].Value + "개");
    }

    internal static string TranslateCommandLabels(string text)
    {
        if (!translateTerminalCommands.Value) return text;
        text = CommandInQuotes.Replace(text, match => "\"" + TerminalCommandLabel(match.Groups["command"].Value) + "\"");
        return CommandLabels.Replace(text, match => TerminalCommandLabel(match.Value));
    }

    /// <summary>
    /// The command must be a key of TerminalCommands. Confirm and deny get [C] and [D] appended,
    /// matching the short inputs that TranslateTerminalInput accepts for them.
    /// </summary>
    internal static string TerminalCommandLabel(string command)
    {
        string label = TerminalCommands[command];
        if (string.Equals(command, "confirm", StringComparison.OrdinalIgnoreCase)) return label + "[C]";
        if (string.Equals(command, "deny", StringComparison.OrdinalIgnoreCase)) return label + "[D]";
        return label;
    }

    /// <summary>
    /// An external TerminalPage hook, when set, replaces the built-in localization completely
    /// rather than running before or after it.
    /// </summary>
    internal static string DispatchTerminalPage(string text, TerminalNode node, string formatter)
    {
        if (LocalizationApi.TerminalPage != null) return LocalizationApi.TerminalPage(text, node, formatter);
        return LocalizeTerminalPageCore(text, node, formatter);
    }

    /// <summary>
    /// Maps the catalogue page names to the formatter names that LocalizeTerminalPage checks for.
    /// </summary>
    internal static string FormatterPageName(string name) => name == "MoonCatalogue" ? "Moons" : (name == "StoreCatalogue" ? "Store" : name);

    internal static string TranslateUtilsScan(string text)
    {
        text = text.Replace("Scanning all scrap:", "전체 스크랩을 스캔합니다.");
        text = text.Replace("Scanning scrap on the moon:", "위성의 스크랩을 스캔합니다.");
        text = text.Replace("Scanning scrap in the ship:", "함선의 스크랩을 스캔합니다.");
        text = text.Replace("SCANNING MOON", "위성 스캔 중").Replace("SCANNING SHIP", "함선 스캔 중");
        return Regex.Replace(text, @"Found (\d+) scrap items?, worth (about )?(\$[\d,.]+)\.", match => "스크랩 " + match.Groups[1].Value + "개 발견 (" + (match.Groups[2].Success ? "약 " : "") + match.Groups[3].Value + ").");
    }

    internal static string TranslateTerminalUtilsInput(string input)
    {
        // The lookahead accepts the verb only as a whole word at the start, and args keeps all
        // text after it, including its leading whitespace.
        Match verb = Regex.Match(input, @"^\s*(?<verb>정렬|필터|미리보기|sort|filter|preview)(?=\s|$)(?<args>.*)$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        if (!verb.Success) return input;
        string value = verb.Groups["verb"].Value;
        string result = value == "정렬" ? "sort" : value == "필터" ? "filter" : value == "미리보기" ? "preview" : value;
        string args = verb.Groups["args"].Value;
        // Options are replaced only as whole whitespace-delimited tokens, longest first so that
        // "번호와 이름" is not taken by "이름". The args keep their leading space, so joining them
        // to the verb needs no separator.
        foreach (var pair in TerminalUtilsOptions.OrderByDescending(option => option.Value.Length)) args = Regex.Replace(args, "(?<!\\S)" + Regex.Escape(pair.Value) + "(?!\\S)", pair.Key);
        return result + args;
    }

    /// <summary>
    /// Reads the embedded tab-separated lore table. Its columns are asset name, English titles
    /// separated by '/', Korean title and text, and the text may hold literal \n escapes. Add
    /// throws on a repeated asset name, while a repeated English title is overwritten by the later
    /// row.
    /// </summary>
    internal static void LoadTerminalLore()
    {
        using Stream stream = typeof(ScrapDisplayPlugin).Assembly.GetManifestResourceStream("TerminalLore.tsv");
        using StreamReader reader = new StreamReader(stream);
        for (string line; (line = reader.ReadLine()) != null;)
        {
            if (line.Length == 0 || line[0] == '#') continue;
            var row = line.Split(new[] { '\t' }, 4);
            string text = row[3].Replace("\\n", "\n");
            // A text of "@asset" reuses the text of an earlier row, which must already be loaded,
            // and replaces its leading title with this row's title.
            if (row[3].StartsWith("@", StringComparison.Ordinal))
            {
                TerminalLoreEntry original = LoreByAsset[row[3].Substring(1)];
                text = original.Text;
                if (text.StartsWith(original.Title, StringComparison.Ordinal)) text = row[2] + text.Substring(original.Title.Length);
            }
            var entry = new TerminalLoreEntry(row[2], text);
            LoreByAsset.Add(row[0], entry);
            foreach (string englishTitle in row[1].Split('/')) LoreByEnglishTitle[englishTitle] = entry;
        }
    }

    /// <summary>
    /// The asset name is tried first; the English title is used only when the asset lookup fails,
    /// and it is trimmed before lookup.
    /// </summary>
    internal static TerminalLoreEntry FindLoreEntry(string assetName, string englishTitle)
    {
        if (!string.IsNullOrEmpty(assetName) && LoreByAsset.TryGetValue(assetName, out var entry)) return entry;
        return !string.IsNullOrWhiteSpace(englishTitle) && LoreByEnglishTitle.TryGetValue(englishTitle.Trim(), out entry) ? entry : null;
    }

    internal static TerminalLoreEntry FindNodeLore(TerminalNode node)
    {
        // Only creature and story-log nodes have lore, and a registered entry for the node wins
        // over the table lookups.
        if (node == null || (node.creatureFileID < 0 && node.storyLogFileID < 0)) return null;
        if (RegisteredLore.TryGetValue(node, out var entry)) return entry;
        return FindLoreEntry(node.name, node.creatureName);
    }

    internal static string GetTerminalLoreText(TerminalNode node)
    {
        var entry = FindNodeLore(node);
        // Lore text gets a trailing blank line; nodes without an entry keep their own display
        // text.
        return entry == null ? node.displayText : entry.Text + "\n\n";
    }

    /// <summary>
    /// Replaces each lore list title that has a table entry with its Korean title, keeps the lead
    /// and tail around it, and changes "scanID #" in the lead. Lines with unknown titles are left
    /// as they were.
    /// </summary>
    internal static string TranslateLoreList(string text)
    {
        return LoreListLine.Replace(text, match =>
        {
            var entry = FindLoreEntry(null, match.Groups["title"].Value);
            if (entry == null) return match.Value;
            string lead = match.Groups["lead"].Value.Replace("scanID #", "스캔 #");
            return lead + entry.Title + match.Groups["tail"].Value;
        });
    }

    /// <summary>
    /// Unlike ResolveTerminalNoun, this matches only whole titles, either the full title or the
    /// part before " - ". A second, different English noun matching the same name returns null at
    /// once.
    /// </summary>
    internal static string ResolveLoreNoun(TerminalKeyword[] keywords, string verb, string name)
    {
        var verbKeyword = Array.Find(keywords, keyword => keyword != null && keyword.isVerb && string.Equals(keyword.word, verb, StringComparison.OrdinalIgnoreCase));
        if (verbKeyword == null || verbKeyword.compatibleNouns == null) return null;
        string key = ProductKey.Replace(name, "");
        string match = null;
        foreach (var compatibleNoun in verbKeyword.compatibleNouns)
        {
            if (compatibleNoun.noun == null || compatibleNoun.result == null) continue;
            string english = compatibleNoun.noun.word;
            var entry = FindNodeLore(compatibleNoun.result);
            string title = entry == null ? null : entry.Title;
            // Story logs without a registered entry fall back to a fixed title, for `view` only.
            if (verb == "view" && title == null && !string.IsNullOrEmpty(compatibleNoun.result.name) &&
                WesleyStoryLogTitles.TryGetValue(compatibleNoun.result.name, out string fallback))
                title = fallback;
            if (title == null || string.IsNullOrWhiteSpace(english)) continue;
            int separator = title.IndexOf(" - ", StringComparison.Ordinal);
            string bareTitle = separator < 0 ? title : title.Substring(0, separator);
            if (string.Equals(key, ProductKey.Replace(bareTitle, ""), StringComparison.OrdinalIgnoreCase) ||
                string.Equals(key, ProductKey.Replace(title, ""), StringComparison.OrdinalIgnoreCase))
            {
                if (match != null && !string.Equals(match, english, StringComparison.OrdinalIgnoreCase)) return null;
                match = english;
            }
        }
        return match;
    }

    // Replace the English "Days:" token in the save slot stats.
    internal static void FormatSaveFileSlot(SaveFileUISlot __instance)
    {
        // The save slot text is changed only when the stats text exists, so "Days: 12" becomes
        // "12일".
        if (__instance.fileStatsText != null)
            __instance.fileStatsText.text = Regex.Replace(__instance.fileStatsText.text ?? "", @"\bDays:[ \t]*(\d+)", "$1일");
    }
}

/*
 * Rewrites the game's English on-screen text into Korean: the ship map monitor, the landing intro,
 * the HUD clock and quota screens, the fired screen, the sales receipt, the end-of-round report,
 * the build-mode tip and scan nodes. It also loads the translation tables these methods read from
 * embedded tab-separated resources. Awake fills the base tables first, then registers Harmony
 * transpilers that alter game methods and postfixes that rewrite text after the game has set it.
 * Many postfixes use Priority.Last so they run after other postfixes on the same method. Where a
 * LocalizationApi delegate is set, it is used in place of, or alongside, the built-in tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.RegularExpressions;
using BepInEx;
using BepInEx.Configuration;
using GameNetcodeStuff;
using HarmonyLib;
using TMPro;
using UnityEngine;

namespace LCKP
{
    public sealed partial class ScrapDisplayPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Postfix on SetMapScreenInfoToCurrentLevel. It translates the moon name, then swaps the
        /// English description for the Korean one from MoonDescriptions, and finally renames the
        /// weather line and field labels.
        /// </summary>
        internal static void TranslateMapScreen(StartOfRound __instance) {
            TMP_Text screen = __instance.screenLevelDescription;
            if (screen == null || string.IsNullOrEmpty(screen.text)) return;
            string text = screen.text;
            SelectableLevel level = __instance.currentLevel;
            if (level != null) {
                text = TranslateMonitorMoonName(text, level.PlanetName);
                string description;
                if (MoonDescriptions.TryGetValue(GetMoonName(level.PlanetName), out description)) {
                    string updated = ReplaceMoonDescription(text, level.LevelDescription, description);
                    // Fallback for when ReplaceMoonDescription found nothing to swap, the Korean
                    // text is not already present, and the screen opens with an Orbiting header in
                    // English or Korean.
                    if (updated == text && !text.Contains(description) && Regex.IsMatch(text,
                            "(?i)^\\s*(?:Orbiting|궤도 비행 중):")) {
                        // The i flag ignores case, m makes ^ match at each line start, and s lets
                        // the dot cross newlines. The match runs from a POPULATION line that is
                        // directly followed by CONDITIONS, lazily up to a WEATHER line or the end
                        // of the text. For example "POPULATION: x\nCONDITIONS: y\nFAUNA:
                        // z\nWEATHER: Clear" becomes description + "\nWEATHER: Clear". The pattern
                        // accepts both English and Korean labels.
                        updated = Regex.Replace(text,
                            "(?ims)^(?:POPULATION|인구):[^\\r\\n]*\\r?\\n(?=\\s*(?:CONDITIONS|환경):)" +
                            ".*?(?=^\\s*(?:WEATHER|날씨):|\\z)",
                            match => description + "\n");
                    }
                    text = updated;
                }
            }
            // Order matters here: "인구: Abandoned" only matches after "POPULATION:" has already
            // become "인구:".
            screen.text = TranslateWeatherLine(text)
                .Replace("Orbiting:", "궤도 비행 중:").Replace("ORBITING:", "궤도 비행 중:")
                .Replace("POPULATION:", "인구:").Replace("CONDITIONS:", "환경:")
                .Replace("FAUNA:", "동물상:")
                .Replace("인구: Abandoned", "인구: 버려짐")
                .Replace("Arid. Thick haze, worsened by industrial artifacts.",
                    "건조함. 산업 시설의 잔해로 짙은 연무가 더 심해졌습니다.")
                .Replace("Dominated by a few species.", "소수 종이 우세합니다.");
        }

        /// <summary>
        /// Runs after every MoveNext step of the door-opening coroutine. The "CELESTIAL BODY: "
        /// check makes it act only once the English header is present. Once rewritten, the header
        /// no longer starts with that prefix, so later steps leave it alone.
        /// </summary>
        internal static void TranslateLandingInfo() {
            HUDManager hud = HUDManager.Instance;
            if (hud == null || hud.planetInfoHeaderText == null || hud.planetInfoSummaryText == null
                    || !hud.planetInfoHeaderText.text.StartsWith("CELESTIAL BODY: ",
                        StringComparison.Ordinal)) return;
            StartOfRound round = StartOfRound.Instance;
            SelectableLevel level = round == null ? null : round.currentLevel;
            if (level == null) return;
            string moon = GetMoonName(level.PlanetName);
            // ResearcherxB (matched case-insensitively) is shown without the "행성: " prefix. Every
            // other moon gets it.
            string prefix = string.Equals(moon, "ResearcherxB", StringComparison.OrdinalIgnoreCase) ? "" : "행성: ";
            // The English prefix is cut off, and the remaining name is passed with PlanetName to
            // BilingualMoonName.
            hud.planetInfoHeaderText.text = prefix + BilingualMoonName(
                hud.planetInfoHeaderText.text.Substring("CELESTIAL BODY: ".Length), level.PlanetName);
            // The optional Landing hook runs before the summary is rewritten and receives the bare
            // moon name.
            if (LocalizationApi.Landing != null) LocalizationApi.Landing(hud, moon);
            string translated = ReplaceMoonDescription(hud.planetInfoSummaryText.text,
                level.LevelDescription, GetMoonDescription(level));
            hud.planetInfoSummaryText.text = TranslateWeatherLine(translated)
                .Replace("POPULATION:", "인구:").Replace("CONDITIONS:", "환경:")
                .Replace("FAUNA:", "동물상:");
            TranslateLandingRisk(hud);
        }

        /// <summary>
        /// Looks up the risk label's trimmed text in LandingRiskNames and leaves it unchanged when
        /// there is no entry. It then scans every TMP_Text under the intro animator, including
        /// inactive ones, for the hazard heading.
        /// </summary>
        internal static void TranslateLandingRisk(HUDManager hud) {
            TMP_Text risk = hud.planetRiskLevelText;
            if (risk == null) return;
            string translated;
            if (LandingRiskNames.TryGetValue((risk.text ?? "").Trim(), out translated))
                risk.text = translated;
            if (hud.planetIntroAnimator == null) return;
            foreach (TMP_Text label in hud.planetIntroAnimator.GetComponentsInChildren<TMP_Text>(true)) {
                string value = (label.text ?? "").Trim();
                // Matches "HAZARD LEVEL" with or without trailing colons, in any case, and keeps
                // one colon if the original ended with one. For example "Hazard level:" becomes
                // "위험도:".
                if (string.Equals(value.TrimEnd(':'), "HAZARD LEVEL", StringComparison.OrdinalIgnoreCase))
                    label.text = "위험도" + (value.EndsWith(":", StringComparison.Ordinal) ? ":" : "");
            }
        }

        internal static void TranslateClock(HUDManager __instance) {
            TMP_Text clock = __instance.clockNumber;
            // The match is case-sensitive with word boundaries, so "8:30 AM" becomes "8:30 오전".
            // Lowercase "am" is left untouched.
            if (clock != null && clock.text != null)
                clock.text = Regex.Replace(clock.text, @"\b(?:AM|PM)\b",
                    match => match.Value == "AM" ? "오전" : "오후");
        }

        internal static void TranslateQuotaWarning(HUDManager __instance) {
            if (__instance.reachedProfitQuotaAnimator == null) return;
            foreach (TMP_Text text in __instance.reachedProfitQuotaAnimator
                    .GetComponentsInChildren<TMP_Text>(true)) {
                // Whitespace runs are collapsed first, so the label also matches when the game
                // splits it across lines. The comparison itself is exact and case-sensitive.
                if (Regex.Replace(text.text ?? "", @"\s+", " ").Trim() == "TO MEET PROFIT QUOTA")
                    text.text = "수익 할당량 달성까지";
            }
        }

        /// <summary>
        /// Pure string rewrite. The value must not be null, and both callers check this. The two
        /// quota labels cover the newline-split form and the single-line form. The closing regex
        /// turns counts into days regardless of case: "3 DAYS" becomes "3일" and "1 day" becomes
        /// "1일".
        /// </summary>
        internal static string TranslateQuotaText(string value) {
            return Regex.Replace(value
                .Replace("PROFIT\nQUOTA:", "수익 할당량:").Replace("PROFIT QUOTA:", "수익 할당량:")
                .Replace("DEADLINE:", "마감:")
                .Replace("AS MUCH PROFIT AS POSSIBLE", "최대한 많은 수익을 올리세요")
                .Replace("\n NOW", "\n지금"), @"(\d+) DAYS?\b", "$1일", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Postfix on UpdateProfitQuotaCurrentTime for both quota monitors. Running it again does
        /// nothing, because each replacement only matches English text.
        /// </summary>
        internal static void TranslateQuotaMonitors() {
            StartOfRound round = StartOfRound.Instance;
            if (round == null) return;
            foreach (TMP_Text text in new[] { round.profitQuotaMonitorText, round.deadlineMonitorText }) {
                if (text != null && text.text != null) text.text = TranslateQuotaText(text.text);
            }
        }

        internal static void TranslateFiredScreen(HUDManager __instance) {
            if (__instance.playersFiredAnimator == null) return;
            foreach (TMP_Text text in __instance.playersFiredAnimator
                    .GetComponentsInChildren<TMP_Text>(true)) {
                // The text is trimmed and its whitespace collapsed, then compared without regard
                // to case against the two fixed English lines.
                string value = Regex.Replace((text.text ?? "").Trim(), @"\s+", " ");
                if (string.Equals(value, "YOU ARE FIRED.", StringComparison.OrdinalIgnoreCase))
                    text.text = "해고되었습니다.";
                else if (string.Equals(value, "You did not meet the profit quota before the deadline.",
                    StringComparison.OrdinalIgnoreCase)) text.text = "기한 내에 수익 할당량을 달성하지 못했습니다.";
            }
        }

        internal static void TranslateSalesReceipt(HUDManager __instance) {
            TMP_Text total = __instance.moneyRewardsTotalText;
            // The total line goes through TranslateHud. Only the heading label that reads
            // "Paycheck!" is renamed.
            if (total != null) total.text = TranslateHud(total.text);
            if (__instance.moneyRewardsAnimator == null) return;
            foreach (TMP_Text text in __instance.moneyRewardsAnimator
                    .GetComponentsInChildren<TMP_Text>(true)) {
                if (string.Equals(text.text == null ? null : text.text.Trim(), "Paycheck!",
                    StringComparison.OrdinalIgnoreCase)) text.text = "판매 정산";
            }
        }

        /// <summary>
        /// Postfix on FillEndGameStats. Label lookup runs first, then every text under the stats
        /// animator is passed through TranslateGameplayReport. A text is written back only when its
        /// string actually changed.
        /// </summary>
        internal static void TranslateVanillaReport(HUDManager __instance) {
            if (__instance.endgameStatsAnimator != null) {
                GameObject report = __instance.endgameStatsAnimator.gameObject;
                TranslateReportLabels(report);
                foreach (TMP_Text text in report.GetComponentsInChildren<TMP_Text>(true)) {
                    string translated = TranslateGameplayReport(text.text);
                    if (text.text != translated) text.text = translated;
                }
            }
        }

        internal static void TranslateReportLabels(GameObject report) {
            if (report == null) return;
            foreach (TMP_Text text in report.GetComponentsInChildren<TMP_Text>(true)) {
                string key = text.text == null ? null : text.text.Trim();
                string translated;
                // The trimmed text is tried as a key, then again with trailing colons stripped. In
                // the second case the whole text, colon included, is replaced by the table value.
                if (key != null && (ReportLabels.TryGetValue(key, out translated)
                        || ReportLabels.TryGetValue(key.TrimEnd(':'), out translated)))
                    text.text = translated;
            }
        }

        internal static void TranslateBuildControls() {
            HUDManager hud = HUDManager.Instance;
            if (hud == null || hud.buildModeControlTip == null) return;
            // "Free Rotate: Hold " must be replaced before "Rotate:". Otherwise the shorter swap
            // would turn it into "Free 회전: Hold " and the longer phrase would no longer match.
            hud.buildModeControlTip.text = hud.buildModeControlTip.text
                .Replace("Free Rotate: Hold ", "자유 회전: 길게 ")
                .Replace("CCW: Hold ", "반시계 방향: 길게 ")
                .Replace("Confirm:", "배치:").Replace("Rotate:", "회전:").Replace("Store:", "보관:");
        }

        /// <summary>
        /// Resolves scan-node subtext in a fixed order: the ScanNodeText hook, then exact fixed
        /// subtexts, then header-plus-subtext pairs, and finally TranslateHud on either the raw
        /// subtext or the ScanDetail hook's result.
        /// </summary>
        internal static string ScanDescription(ScanNodeProperties node) {
            string known = LocalizationApi.ScanNodeText == null
                ? null : LocalizationApi.ScanNodeText(node, false);
            if (known != null) return known;
            // The switch compares strings exactly and case-sensitively.
            switch (node.subText) {
                case "Home base": return "작전 거점";
                case "Useful info!": return "유용한 정보!";
                case "Usable": return "사용 가능";
                case "Pushable": return "밀 수 있음";
            }
            if (node.headerText == "Brake lever"
                && string.Equals(node.subText, "Lands the ship.", StringComparison.OrdinalIgnoreCase))
                return "함선을 착륙시킵니다.";
            if (IsQuotaMonitorScan(node)) return "스크랩을 팔아 돈을 벌 수 있습니다.";
            if (node.headerText == "Terminal" && string.Equals(node.subText,
                "Buy flashlights and travel to new planets!", StringComparison.OrdinalIgnoreCase))
                return "손전등을 사고 새로운 행성으로 떠나세요!";
            // ScanDetail is told whether the node has nodeType 1.
            return TranslateHud(LocalizationApi.ScanDetail == null
                ? node.subText : LocalizationApi.ScanDetail(node.subText, node.nodeType == 1));
        }

        /// <summary>
        /// Identifies the quota monitor only by an exact header "Quota" and subtext "Sell scrap for
        /// cash.".
        /// </summary>
        internal static bool IsQuotaMonitorScan(ScanNodeProperties node) {
            return node != null && node.headerText == "Quota"
                && node.subText == "Sell scrap for cash.";
        }

        /// <summary>
        /// Passes the instruction stream to ReplaceRead together with the Item.itemName field and
        /// "ItemName". Awake applies it to ChangeControlTipMultiple and DisplayCreditsEarning.
        /// </summary>
        internal static IEnumerable<CodeInstruction> ItemTranspiler(
                IEnumerable<CodeInstruction> instructions) {
            return ReplaceRead(instructions, AccessTools.Field(typeof(Item), "itemName"), "ItemName");
        }

        internal static string TranslateScanEntityName(string name) {
            // When the ScanEntity hook is set, it alone decides the name.
            if (LocalizationApi.ScanEntity != null) return LocalizationApi.ScanEntity(name);
            // "Body of X" becomes "시신: X". A match is case-insensitive.
            if (!string.IsNullOrWhiteSpace(name) && name.StartsWith("Body of ",
                StringComparison.OrdinalIgnoreCase)) return "시신: " + name.Substring("Body of ".Length);
            // Falls back to a lore entry's Title. When no entry is found, the name is returned
            // unchanged.
            TerminalLoreEntry lore = FindLoreEntry(null, name);
            return lore == null ? name : lore.Title;
        }

        /// <summary>
        /// Fills MoonDescriptions, MoonInfoDescriptions, HudNames, hudPattern and Names. A missing
        /// resource or a repeated key throws, which stops the loading.
        /// </summary>
        internal static void LoadBaseTranslationData() {
            using (Stream stream = typeof(ScrapDisplayPlugin).Assembly
                    .GetManifestResourceStream("MoonDescriptions.tsv"))
            using (StreamReader reader = new StreamReader(stream)) {
                string line;
                while ((line = reader.ReadLine()) != null) {
                    // The split yields at most three fields, so the third field may itself contain
                    // tabs. A line with a single field is skipped.
                    string[] parts = line.Split(new[] { '\t' }, 3);
                    if (parts.Length >= 2)
                        MoonDescriptions.Add(parts[0], parts[1].Replace(';', '\n'));
                    if (parts.Length == 3)
                        MoonInfoDescriptions.Add(parts[0], parts[2].Replace(" | ", "\n\n"));
                }
            }
            using (Stream stream = typeof(ScrapDisplayPlugin).Assembly
                    .GetManifestResourceStream("HudText.tsv"))
            using (StreamReader reader = new StreamReader(stream)) {
                string line;
                while ((line = reader.ReadLine()) != null) {
                    string[] parts = line.Split('\t');
                    // Only lines with exactly two fields are used. The indexer lets a later
                    // duplicate key overwrite an earlier one.
                    if (parts.Length == 2) HudNames[parts[0]] = parts[1];
                }
            }
            List<string> keys = new List<string>(HudNames.Keys);
            // Keys are sorted longest first because regex alternation takes the first option that
            // matches. With keys "A" and "A B", the text "A B" then matches as the whole phrase.
            keys.Sort((left, right) => right.Length.CompareTo(left.Length));
            // The lookarounds stop a key from matching when it is next to an ASCII letter, so it
            // never matches inside a longer word. Matching ignores case.
            hudPattern = new Regex("(?<![A-Za-z])(?:" + string.Join("|",
                keys.ConvertAll(Regex.Escape).ToArray()) + ")(?![A-Za-z])",
                RegexOptions.IgnoreCase);
            using (Stream stream = typeof(ScrapDisplayPlugin).Assembly
                    .GetManifestResourceStream("ScrapNames.tsv"))
            using (StreamReader reader = new StreamReader(stream)) {
                string line;
                while ((line = reader.ReadLine()) != null) {
                    string[] value = line.Split('\t');
                    // Every line needs at least one tab, and every key must be unique. Otherwise
                    // Add or the index throws.
                    Names.Add(value[0], value[1]);
                }
            }
        }

        private void Awake() {
            instance = this;
            // The tables are loaded before any patch is installed, because the postfixes read
            // them.
            LoadBaseTranslationData();
            Harmony harmony = new Harmony("dravatia.lckp");
            // This method gets both a transpiler here and the TranslateMapScreen postfix below.
            Patch(harmony, AccessTools.Method(typeof(StartOfRound),
                "SetMapScreenInfoToCurrentLevel"), "MoonDescriptionTranspiler");
            harmony.Patch(AccessTools.Method(typeof(HUDManager), "FillEndGameStats"),
                postfix: new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateVanillaReport"));
            harmony.Patch(AccessTools.Method(typeof(HUDManager), "ShowPlayersFiredScreen"),
                postfix: new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateFiredScreen") {
                    priority = Priority.Last });
            harmony.Patch(AccessTools.Method(typeof(StartOfRound), "SetMapScreenInfoToCurrentLevel"),
                postfix: new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateMapScreen") {
                    priority = Priority.Last });
            // Resolves the MoveNext of the openingDoorsSequence iterator. When it cannot be found,
            // the landing translation is simply not installed.
            MethodInfo open = AccessTools.EnumeratorMoveNext(
                AccessTools.Method(typeof(StartOfRound), "openingDoorsSequence"));
            if (open != null)
                harmony.Patch(open, postfix: new HarmonyMethod(typeof(ScrapDisplayPlugin),
                    "TranslateLandingInfo") { priority = Priority.Last });
            // Installs StatusTextTranspiler on seven HUDManager methods. DisplayDaysLeft
            // additionally gets the quota-warning postfix.
            foreach (string name in new[] { "Update", "SetShipLeaveEarlyVotesText",
                    "DisplayNewDeadline", "DisplayDaysLeft", "DisplaySpectatorVoteTip",
                    "SetSpectatingTextToPlayer", "UpdateWeightCounter" })
                Patch(harmony, AccessTools.Method(typeof(HUDManager), name), "StatusTextTranspiler");
            harmony.Patch(AccessTools.Method(typeof(HUDManager), "DisplayDaysLeft"), postfix:
                new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateQuotaWarning"));
            foreach (string name in new[] { "SetShipLeaveEarlyClientRpc",
                    "ShipFullCapacityMidnightClientRpc" })
                Patch(harmony, AccessTools.Method(typeof(TimeOfDay), name), "StatusTextTranspiler");
            harmony.Patch(AccessTools.Method(typeof(TimeOfDay), "UpdateProfitQuotaCurrentTime"),
                postfix: new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateQuotaMonitors") {
                    priority = Priority.Last });
            harmony.Patch(AccessTools.Method(typeof(HUDManager), "SetClock"),
                postfix: new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateClock") {
                    priority = Priority.Last });
            harmony.Patch(AccessTools.Method(typeof(ShipBuildModeManager),
                "CreateGhostObjectAndHighlight"), postfix:
                new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateBuildControls") {
                    priority = Priority.Last });
            // HUDManager.Update already carries StatusTextTranspiler. This adds the
            // TranslateScanTotal postfix as well.
            harmony.Patch(AccessTools.Method(typeof(HUDManager), "Update"),
                postfix: new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateScanTotal"));
            harmony.Patch(
                AccessTools.Method(typeof(PlayerControllerB), "SetHoverTipAndCurrentInteractTrigger"),
                postfix: new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateCursor"));
            foreach (string method in new[] { "ChangeControlTip", "ChangeControlTipMultiple" })
                harmony.Patch(AccessTools.Method(typeof(HUDManager), method),
                    postfix: new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateControls"));
            Patch(harmony, AccessTools.Method(typeof(HUDManager), "UpdateScanNodes"),
                "ScanTranspiler");
            Patch(harmony, AccessTools.Method(typeof(HUDManager), "ChangeControlTipMultiple"),
                "ItemTranspiler");
            // DisplayCreditsEarning gets ItemTranspiler and the TranslateSalesReceipt postfix, so
            // item names are handled inside the method and the finished receipt is handled
            // afterwards.
            MethodInfo credits = AccessTools.Method(typeof(HUDManager), "DisplayCreditsEarning");
            Patch(harmony, credits, "ItemTranspiler");
            harmony.Patch(credits,
                postfix: new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateSalesReceipt") {
                    priority = Priority.Last });
            PatchTerminal(harmony);
            PatchVanillaMenus(harmony);
            PatchVanillaGameplay(harmony);
            MethodInfo start = AccessTools.Method(typeof(StartOfRound), "Start");
            // The scrap registration check is attached only when StartOfRound.Start resolves.
            if (start != null) harmony.Patch(start,
                postfix: new HarmonyMethod(typeof(ScrapDisplayPlugin), "CheckRegisteredScrap"));
            InitializeFontRendering(harmony);
            InitializeVanillaTextures(harmony);
            Logger.LogInfo("LCKP 1.0.15: vanilla localization, fonts and TerminalFormatter compatibility.");
        }

        /// <summary>
        /// Binds two Terminal settings (both on by default), loads the terminal tables, then
        /// installs the terminal transpilers.
        /// </summary>
        private void PatchTerminal(Harmony harmony)
        {
            translateMoonNames = Config.Bind("Terminal", "TranslateMoonNames", true,
                "터미널에는 위성명을 한글로, 함선 모니터와 착륙 안내에는 한글과 영문으로 표시합니다. " +
                "끄면 세 화면 모두 영문 이름을 표시합니다.");
            translateTerminalCommands = Config.Bind("Terminal", "TranslateCommandLabels", true,
                "터미널에서 Moons, Confirm 등 명령어를 한글로 표시합니다. " +
                "한글과 영문 명령어는 항상 사용할 수 있습니다.");
            LoadTerminalTranslations();
            // A failure in this optional compatibility patch is only logged as a warning, so the
            // remaining terminal patches still install.
            try { PatchBaconTerminal(harmony); }
            catch (Exception exception) {
                Logger.LogWarning("BaconTerminal compatibility could not be installed: " + exception); }
            // The overload of LoadNewNode that takes a TerminalNode is selected explicitly.
            Patch(harmony, AccessTools.Method(typeof(Terminal), "LoadNewNode",
                new Type[] { typeof(TerminalNode) }), "TerminalTextTranspiler");
            Patch(harmony, AccessTools.Method(typeof(Terminal), "ParsePlayerSentence"),
                "TerminalInputTranspiler");
            Patch(harmony, AccessTools.Method(typeof(Terminal), "BeginUsingTerminal"),
                "TerminalPromptTranspiler");
            PatchTerminalFormatter(harmony);
        }

        internal static void LoadTerminalTranslations()
        {
            // Moon names are copied into a dictionary that ignores case. The other terminal tables
            // keep ReadTerminalTable's ordinal keys.
            terminalMoonNames = new Dictionary<string, string>(ReadTerminalTable("TerminalMoonNames.tsv"),
                StringComparer.OrdinalIgnoreCase);
            terminalPhrases = ReadTerminalTable("TerminalText.tsv");
            terminalPages = ReadTerminalTable("TerminalPages.tsv");
            LoadTerminalLore();
            var aliases = new Dictionary<string, string>(terminalMoonNames, StringComparer.OrdinalIgnoreCase);
            // When ResearcherxB has a translation, the long in-game identifier is aliased to the
            // same Korean name.
            if (terminalMoonNames.ContainsKey("ResearcherxB"))
                aliases["Researcher_6_x1753B"] = terminalMoonNames["ResearcherxB"];
            // Requires a "Company building" entry and no existing "the Company building" alias.
            // Otherwise the indexer or Add throws.
            aliases.Add("the Company building", terminalMoonNames["Company building"]);
            // Aliases are tried longest first, so "the Company building" consumes the article
            // before "Company building" can match. The boundaries exclude letters, digits and
            // underscores, which keeps names like Researcher_6_x1753B as single tokens.
            moonDisplayPattern = new Regex("(?<![A-Za-z0-9_])(?:" + string.Join("|",
                aliases.Keys.OrderByDescending(name => name.Length)
                    .Select(Regex.Escape).ToArray()) + ")(?![A-Za-z0-9_])",
                RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
        }

        internal static Dictionary<string, string> ReadTerminalTable(string resource)
        {
            Dictionary<string, string> table = new Dictionary<string, string>(StringComparer.Ordinal);
            using (Stream stream = typeof(ScrapDisplayPlugin).Assembly.GetManifestResourceStream(resource))
            using (StreamReader reader = new StreamReader(stream)) {
                string line;
                while ((line = reader.ReadLine()) != null) {
                    // Blank lines and lines starting with '#' are ignored.
                    if (line.Length == 0 || line[0] == '#') continue;
                    // The line is split only at the first tab, so the value may contain further
                    // tabs. A line with no tab throws on value[1].
                    string[] value = line.Split(new[] { '\t' }, 2);
                    // A literal backslash-n in the key or value becomes a real newline. A repeated
                    // key throws.
                    table.Add(value[0].Replace("\\n", "\n"), value[1].Replace("\\n", "\n"));
                }
            }
            return table;
        }
    }
}

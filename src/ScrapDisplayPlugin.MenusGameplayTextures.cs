/*
 * Translates the host game's English menu, HUD and gameplay text into Korean, and swaps selected
 * material textures. Harmony postfixes on Start or Awake walk object trees and rewrite TMP_Text
 * labels in place. Prefixes rewrite string arguments before the game displays them. Transpilers,
 * passed by name, handle literals inside method bodies, including the nested iterator types that
 * PatchStateMachine finds. Texture work reruns on every scene load, after StartOfRound.Start and
 * after each GrabbableObject.Start, so materials loaded later are also covered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using BepInEx;
using HarmonyLib;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LCKP
{
    public sealed partial class ScrapDisplayPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Postfixes use Priority.Last so they run after other postfixes on the same method and see
        /// the text those leave behind. Prefixes change arguments before the original method uses
        /// them. Transpilers cover literals that are built inside a method and never pass through a
        /// patched argument.
        /// </summary>
        void PatchVanillaMenus(Harmony harmony)
        {
            // Both methods refresh a save slot's labels, so the same formatter runs after either
            // one.
            foreach (string method in new[] { "OnEnable", "SetChallengeFileSettings" })
                harmony.Patch(
                    AccessTools.Method(typeof(SaveFileUISlot), method),
                    postfix: new HarmonyMethod(typeof(ScrapDisplayPlugin), "FormatSaveFileSlot") { priority = Priority.Last });
            harmony.Patch(
                AccessTools.Method(typeof(PreInitSceneScript), "Start"),
                postfix: new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateLaunchMenu") { priority = Priority.Last });
            harmony.Patch(
                AccessTools.Method(typeof(MenuManager), "Start"),
                postfix: new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateMainMenu") { priority = Priority.Last });
            harmony.Patch(
                AccessTools.Method(typeof(QuickMenuManager), "Start"),
                postfix: new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslatePauseMenu") { priority = Priority.Last });
            // This is a prefix rather than a postfix, so the notification strings are swapped
            // before DisplayMenuNotification shows them.
            harmony.Patch(
                AccessTools.Method(typeof(MenuManager), "DisplayMenuNotification"),
                prefix: new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateMenuNotification"));
            harmony.Patch(
                AccessTools.Method(typeof(LobbySlot), "Awake"),
                postfix: new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateLobbySlot") { priority = Priority.Last });
            harmony.Patch(
                AccessTools.Method(typeof(LobbySlot), "OnLobbyDataRefresh"),
                postfix: new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateLobbyPlayerCount") { priority = Priority.Last });
            harmony.Patch(
                AccessTools.Method(typeof(IngamePlayerSettings), "SetSettingsOptionsText"),
                prefix: new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateMenuSettingValue"));
            foreach (string method in new[] { "PressContinueButton", "SkipToFinalSetting" })
                Patch(harmony, AccessTools.Method(typeof(PreInitSceneScript), method), "VanillaMenuLiteralTranspiler");
            foreach (string method in new[]
            {
                "StartAClient", "StartHosting", "HostSetLobbyPublic", "DisplayLeaderboardSlots"
            })
                Patch(harmony, AccessTools.Method(typeof(MenuManager), method), "VanillaMenuLiteralTranspiler");
            foreach (string method in new[]
            {
                "RefreshAndDisplayCurrentMicrophone", "SwitchMicrophoneSetting", "SetMicPushToTalk",
                "UpdateMicPushToTalkButton", "SetChangesNotAppliedTextVisible"
            })
                Patch(harmony, AccessTools.Method(typeof(IngamePlayerSettings), method), "VanillaMenuLiteralTranspiler");
            Patch(harmony, AccessTools.Method(typeof(SettingsOption), "ToggleEnabledImage"), "VanillaMenuLiteralTranspiler");
            Patch(harmony, AccessTools.Method(typeof(QuickMenuManager), "KickUserFromServer"), "VanillaMenuLiteralTranspiler");
            // Keybind labels use their own transpiler, not the generic menu-literal one.
            Patch(harmony, AccessTools.Method(typeof(KepRemapPanel), "LoadKeybindsUI"), "MenuKeybindTranspiler");
            // Coroutine bodies live in nested types, so they are patched through PatchStateMachine
            // rather than by method name.
            PatchStateMachine(harmony, typeof(SteamLobbyManager), "LoadServerList", "VanillaMenuLiteralTranspiler");
            PatchStateMachine(harmony, typeof(MenuManager), "GetLeaderboardForChallenge", "VanillaMenuLiteralTranspiler");
            PatchStateMachine(harmony, typeof(MenuManager), "delayedStartScene", "VanillaMenuLiteralTranspiler");
        }

        /// <summary>
        /// Patches MoveNext on every nested type whose name starts with "&lt;method&gt;" (ordinal
        /// comparison), such as a type named "&lt;LoadServerList&gt;…" for "LoadServerList". If no
        /// nested type matches, nothing is patched and no error is raised.
        /// </summary>
        void PatchStateMachine(Harmony harmony, Type type, string method, string transpiler)
        {
            foreach (Type stateType in type.GetNestedTypes(BindingFlags.NonPublic | BindingFlags.Public))
                if (stateType.Name.StartsWith("<" + method + ">", StringComparison.Ordinal))
                    Patch(harmony, AccessTools.Method(stateType, "MoveNext"), transpiler);
        }

        /// <summary>
        /// Tries, in order: an exact dictionary hit, a hit on the normalized text, a decorated
        /// label, and then the fixed sentence patterns. Null or whitespace input comes back
        /// unchanged.
        /// </summary>
        internal static string TranslateVanillaMenuText(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return text;
            string translated;
            if (VanillaMenuLabels.TryGetValue(text, out translated))
                return translated;
            // Turns literal backslash-n pairs into real newlines, turns CRLF into LF and trims the
            // result, so labels stored with escapes or padding still match dictionary keys.
            string normalized = text.Replace("\\n", "\n").Replace("\r\n", "\n").Trim();
            if (VanillaMenuLabels.TryGetValue(normalized, out translated))
            {
                // The original leading and trailing whitespace is put back around the translation.
                // For "  Confirm  " the left and right counts are 2 each, so the result is two
                // spaces, the translation, and two spaces.
                int left = text.Length - text.TrimStart().Length;
                int right = text.Length - text.TrimEnd().Length;
                return text.Substring(0, left) + translated + text.Substring(text.Length - right);
            }
            // Only the captured label is trimmed and looked up. The lead and tail groups are
            // copied unchanged around the translation.
            Match match = MenuDecoratedLabel.Match(normalized);
            if (match.Success && VanillaMenuLabels.TryGetValue(match.Groups["label"].Value.Trim(), out translated))
                return match.Groups["lead"].Value + translated + match.Groups["tail"].Value;
            // The two captured version strings go into the Korean sentence in capture order.
            match = MenuVersionMismatch.Match(normalized);
            if (match.Success)
                return "방장은 버전 " + match.Groups[1].Value + "을 사용 중입니다. 내 버전은 " +
                    match.Groups[2].Value + "입니다.";
            match = MenuPlayerCount.Match(normalized);
            if (match.Success)
                return "인원: " + match.Groups[1].Value;
            match = MenuCollectedScore.Match(normalized);
            if (match.Success)
                return "수집액: " + match.Groups[1].Value;
            match = MenuDeleteFile.Match(normalized);
            if (match.Success)
                return "저장 파일 " + match.Groups[1].Value + "을 삭제하시겠습니까?";
            // When nothing matches, the original text is returned rather than the normalized copy,
            // so its escapes and whitespace are kept.
            return text;
        }

        /// <summary>
        /// Harmony binds __0 and __1 by position to the first two arguments. Because they are ref,
        /// the translated values are what the original method receives.
        /// </summary>
        internal static void TranslateMenuNotification(ref string __0, ref string __1)
        {
            __0 = TranslateVanillaMenuText(__0);
            __1 = TranslateVanillaMenuText(__1);
        }

        /// <summary>
        /// Only the second argument of SetSettingsOptionsText is translated.
        /// </summary>
        internal static void TranslateMenuSettingValue(ref string __1)
        {
            __1 = TranslateVanillaMenuText(__1);
        }

        internal static void TranslateLaunchMenu(PreInitSceneScript __instance)
        {
            TranslateMenuScene(__instance);
        }

        internal static void TranslateMainMenu(MenuManager __instance)
        {
            TranslateMenuScene(__instance);
        }

        /// <summary>
        /// Covers every root object of the controller's scene. TranslateMenuTree also reaches
        /// inactive children, so panels that are hidden at Start are translated too.
        /// </summary>
        internal static void TranslateMenuScene(MonoBehaviour controller)
        {
            Scene scene = controller.gameObject.scene;
            foreach (GameObject root in scene.GetRootGameObjects())
                TranslateMenuTree(root, null);
        }

        /// <summary>
        /// The player list panel is passed as an exclusion area, so names inside it stay untouched.
        /// Null panels are skipped inside TranslateMenuTree.
        /// </summary>
        internal static void TranslatePauseMenu(QuickMenuManager __instance)
        {
            foreach (GameObject root in new[] { __instance.menuContainer, __instance.settingsPanel, __instance.KeybindsPanel })
                TranslateMenuTree(root, __instance.playerListPanel);
        }

        internal static void TranslateLobbySlot(LobbySlot __instance)
        {
            TranslateMenuTree(__instance.gameObject, null);
        }

        /// <summary>
        /// OnLobbyDataRefresh rewrites the count, so the text is translated again after each
        /// refresh. MenuPlayerCount turns it into the Korean count form.
        /// </summary>
        internal static void TranslateLobbyPlayerCount(LobbySlot __instance)
        {
            if (__instance.playerCount != null)
                __instance.playerCount.text = TranslateVanillaMenuText(__instance.playerCount.text);
        }

        /// <summary>
        /// Translates every TMP_Text under root, including inactive ones, except for user-editable
        /// fields, lobby names, and entries in the player list. It then translates the options of
        /// the recognised dropdowns.
        /// </summary>
        internal static void TranslateMenuTree(GameObject root, GameObject playerList)
        {
            if (root == null)
                return;
            // Input-field text components are collected first, so text that users type is never
            // passed through translation.
            HashSet<TMP_Text> editableText = new HashSet<TMP_Text>();
            foreach (TMP_InputField field in root.GetComponentsInChildren<TMP_InputField>(true))
                editableText.Add(field.textComponent);
            foreach (TMP_Text text in root.GetComponentsInChildren<TMP_Text>(true))
            {
                if (editableText.Contains(text))
                    continue;
                // The lobby's own name label is skipped, because its content comes from the lobby
                // rather than from the game's fixed labels.
                LobbySlot slot = text.GetComponentInParent<LobbySlot>();
                if (slot != null && slot.LobbyName == text)
                    continue;
                // Inside the player list, only the "CREW:" header is translated. The check trims
                // the text and ignores case, and a null text counts as empty.
                if (playerList != null && text.transform.IsChildOf(playerList.transform)
                    && !string.Equals((text.text ?? "").Trim(), "CREW:", StringComparison.OrdinalIgnoreCase))
                    continue;
                string original = text.text;
                // Credits are translated line by line. The pattern (?m)^[^\r\n]+ matches each
                // non-empty line separately, so each line is looked up on its own and blank lines
                // stay as they are.
                string translated = text.gameObject.name == "CreditsText" && original != null
                    ? Regex.Replace(
                        original, "(?m)^[^\\r\\n]+", match => TranslateVanillaMenuText(match.Value))
                    : TranslateVanillaMenuText(original);
                // Text is written back only when translation changed it.
                if (original != translated) text.text = translated;
            }
            foreach (TMP_Dropdown dropdown in root.GetComponentsInChildren<TMP_Dropdown>(true))
            {
                // Only dropdowns listed in VanillaSettingsDropdowns are handled, plus a dropdown
                // named "Dropdown" that holds one of the exact, case-sensitive sort labels. All
                // other dropdowns are left alone.
                if (!VanillaSettingsDropdowns.Contains(dropdown.name))
                {
                    if (dropdown.name != "Dropdown" || !dropdown.options.Exists(option =>
                        option.text == "Sort: Friends" || option.text == "Sort: near"))
                        continue;
                }
                foreach (TMP_Dropdown.OptionData option in dropdown.options)
                    option.text = TranslateVanillaMenuText(option.text);
                // RefreshShownValue updates the caption, so the selected option shows its
                // translated text right away.
                dropdown.RefreshShownValue();
            }
        }

        /// <summary>
        /// Unknown or null rank names are returned unchanged.
        /// </summary>
        internal static string TranslateGameplayRankName(string name)
        {
            string output;
            return name != null && GameplayRankNames.TryGetValue(name, out output) ? output : name;
        }

        void PatchVanillaGameplay(Harmony harmony)
        {
            harmony.Patch(
                AccessTools.Method(typeof(HUDManager), "Start"),
                postfix: new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateGameplayHud") { priority = Priority.Last });
            harmony.Patch(
                AccessTools.Method(typeof(HUDManager), "DisplayTip"),
                prefix: new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateGameplayTip"));
            harmony.Patch(
                AccessTools.Method(typeof(HUDManager), "DisplayGlobalNotification"),
                prefix: new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateGameplayNotice"));
            harmony.Patch(
                AccessTools.Method(typeof(HUDManager), "DisplayStatusEffect"),
                prefix: new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateGameplayNotice"));
            foreach (string method in new[] { "OnDeviceChange", "FillChallengeResultsStats", "ApplyPenalty" })
                Patch(harmony, AccessTools.Method(typeof(HUDManager), method), "GameplayLiteralTranspiler");
            foreach (string method in new[]
            {
                "SceneManager_OnLoad", "SceneManager_OnLoadComplete1",
                "FirePlayersAfterDeadlineClientRpc", "SetShipReadyToLand"
            })
                Patch(harmony, AccessTools.Method(typeof(StartOfRound), method), "GameplayLiteralTranspiler");
            Patch(harmony, AccessTools.Method(typeof(HUDManager), "DisplayNewScrapFound"), "GameplayScrapTranspiler");
            // ReadOutDialogue runs as a coroutine, so its state machine gets the dialogue
            // transpiler.
            PatchStateMachine(harmony, typeof(HUDManager), "ReadOutDialogue", "GameplayDialogueTranspiler");
            Patch(harmony, AccessTools.Method(typeof(HUDManager), "SetPlayerLevel"), "GameplayRankTranspiler");
            // The same rank transpiler is applied to both the direct level method and its smooth
            // coroutine version.
            PatchStateMachine(harmony, typeof(HUDManager), "SetPlayerLevelSmoothly", "GameplayRankTranspiler");
            PatchStateMachine(harmony, typeof(StartOfRound), "waitingForOtherPlayersToRevive", "GameplayLiteralTranspiler");
        }

        /// <summary>
        /// Follows the same order as the menu translator. However, a hit on the normalized text
        /// returns the bare translation and does not restore the surrounding whitespace.
        /// </summary>
        internal static string TranslateVanillaGameplayText(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return text;
            string translated;
            if (VanillaGameplayLabels.TryGetValue(text, out translated))
                return translated;
            string normalized = text.Replace("\\n", "\n").Replace("\r\n", "\n").Trim();
            if (VanillaGameplayLabels.TryGetValue(normalized, out translated))
                return translated;
            // Routing text is handed off, and the result is used only if that method actually
            // changed it.
            if (normalized.StartsWith("Routing ", StringComparison.OrdinalIgnoreCase))
            {
                translated = TranslateRoutingLines(normalized);
                if (translated != normalized)
                    return translated;
            }
            // The captured title is looked up as a lore entry. If no entry is found, the English
            // title stays inside the translated notice.
            Match match = NewJournalNotice.Match(normalized);
            if (match.Success)
            {
                string title = match.Groups[1].Value;
                TerminalLoreEntry entry = FindLoreEntry(null, title);
                return "기록 발견: '" + (entry == null ? title : entry.Title) + "'";
            }
            match = FeverStatus.Match(normalized);
            if (match.Success)
                return "고열 감지!\n체온 " + match.Groups[1].Value + "°F에 도달";
            match = FilterStatus.Match(normalized);
            if (match.Success)
                return "건강 위험!\n공기 필터가 미립자를 감당하지 못합니다.\n\n필터 상태: " +
                    match.Groups[1].Value + "%";
            // The optional external hook is checked before the seed pattern. So DisplayedSeed is
            // reached only when the hook is unset or returns the text unchanged.
            if (LocalizationApi.Gameplay != null)
            {
                translated = LocalizationApi.Gameplay(normalized);
                if (translated != normalized)
                    return translated;
            }
            match = DisplayedSeed.Match(normalized);
            if (match.Success)
                return "랜덤 시드: " + match.Groups[1].Value;
            return text;
        }

        /// <summary>
        /// Only text that starts, after any whitespace, with "Notes:", its Korean heading, or "*"
        /// is processed. For each GameplayReportLine match, the lead is kept and the body is
        /// translated.
        /// </summary>
        internal static string TranslateGameplayReport(string text)
        {
            if (string.IsNullOrEmpty(text) ||
                !Regex.IsMatch(text, "\\A\\s*(?:Notes:|특이 사항:|\\*)"))
                return text;
            return GameplayReportLine.Replace(text, match =>
                match.Groups["lead"].Value + TranslateVanillaGameplayText(match.Groups["body"].Value));
        }

        /// <summary>
        /// The reason is trimmed before the lookup, and a hit comes back with one leading space, so
        /// "  X " with a known key X becomes " " plus its translation. A miss returns the input
        /// untrimmed.
        /// </summary>
        internal static string TranslateDeathReason(string reason)
        {
            string translated;
            return string.IsNullOrWhiteSpace(reason) || !DeathReasons.TryGetValue(reason.Trim(), out translated)
                ? reason : " " + translated;
        }

        /// <summary>
        /// Translates the header and body arguments of DisplayTip before the tip is shown.
        /// </summary>
        internal static void TranslateGameplayTip(ref string __0, ref string __1)
        {
            __0 = TranslateVanillaGameplayText(__0);
            __1 = TranslateVanillaGameplayText(__1);
        }

        /// <summary>
        /// Shared by DisplayGlobalNotification and DisplayStatusEffect, and touches only their
        /// first argument.
        /// </summary>
        internal static void TranslateGameplayNotice(ref string __0)
        {
            __0 = TranslateVanillaGameplayText(__0);
        }

        internal static void TranslateGameplayHud(HUDManager __instance)
        {
            if (__instance.controlTipLines != null)
                TranslateControls(__instance);
            TranslateScanTotalLabel(__instance.totalValueText);
            foreach (Animator animator in new[]
            {
                __instance.HUDAnimator, __instance.LoadingScreen, __instance.gameOverAnimator,
                __instance.endgameStatsAnimator, __instance.playersFiredAnimator,
                __instance.playerLevelBoxAnimator, __instance.reachedProfitQuotaAnimator,
                __instance.meteorShowerGraphicAnimator, __instance.radiationGraphicAnimator
            })
            {
                // Animator fields that are not assigned are skipped.
                if (animator == null)
                    continue;
                foreach (TMP_Text text in animator.GetComponentsInChildren<TMP_Text>(true))
                {
                    // The chat log and the chat input text are excluded, so player messages are
                    // never translated.
                    if (text == __instance.chatText || (__instance.chatTextField != null &&
                        text == __instance.chatTextField.textComponent))
                        continue;
                    // The level label holds a rank name, so it uses the rank dictionary instead of
                    // the general gameplay lookup.
                    string translated = text == __instance.playerLevelText
                        ? TranslateGameplayRankName(text.text)
                        : TranslateVanillaGameplayText(text.text);
                    if (text.text != translated) text.text = translated;
                }
            }
        }

        /// <summary>
        /// Looks for a sibling named "TotalText" under the amount label's parent. Only "TOTAL:" or
        /// "TOTAL" (case-insensitive) is replaced, and any other content is left as it is.
        /// </summary>
        internal static void TranslateScanTotalLabel(TMP_Text amount)
        {
            if (amount == null || amount.transform.parent == null)
                return;
            Transform totalTransform = amount.transform.parent.Find("TotalText");
            TMP_Text total = totalTransform == null ? null : totalTransform.GetComponent<TMP_Text>();
            if (total == null || total == amount)
                return;
            string text = total.text;
            if (string.Equals(text, "TOTAL:", StringComparison.OrdinalIgnoreCase))
                total.text = "합계:";
            else if (string.Equals(text, "TOTAL", StringComparison.OrdinalIgnoreCase))
                total.text = "합계";
        }

        internal static void WriteScrapHeader(TMP_Text label, string text)
        {
            // "Body collected!" is excluded here so that it falls through to a whole-string
            // lookup. For "Key collected!" (14 chars), removing the 11-char suffix leaves "Key".
            if (text != null && text != "Body collected!" && text.EndsWith(" collected!", StringComparison.Ordinal))
            {
                string item = text.Substring(0, text.Length - " collected!".Length);
                if (item == "Key")
                    item = "열쇠";
                else
                {
                    string translated;
                    // Item names are checked against the scrap names first and the store names
                    // second. A name found in neither stays in English, while the suffix is still
                    // translated.
                    if (Names.TryGetValue(item, out translated) || StoreNames.TryGetValue(item, out translated))
                        item = translated;
                }
                label.text = item + TranslateVanillaGameplayText(" collected!");
                return;
            }
            label.text = TranslateVanillaGameplayText(text);
        }

        internal static void WriteScrapPlayerHeader(TMP_Text label, string text)
        {
            // The part before " collected!" is kept verbatim and only the suffix is translated.
            // Text without that suffix is written unchanged.
            label.text = text != null && text.EndsWith(" collected!", StringComparison.Ordinal)
                ? text.Substring(0, text.Length - " collected!".Length) + TranslateVanillaGameplayText(" collected!")
                : text;
        }

        /// <summary>
        /// Each data line needs exactly five tab-separated fields: material, original, resource,
        /// width and height, with both sizes positive integers. Empty lines and lines starting with
        /// "#" are skipped.
        /// </summary>
        internal static List<VanillaTextureEntry> ReadVanillaTextures()
        {
            List<VanillaTextureEntry> output = new List<VanillaTextureEntry>();
            using (Stream stream = typeof(ScrapDisplayPlugin).Assembly.GetManifestResourceStream(
                "VanillaTextures.tsv"))
            using (StreamReader reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length == 0 || line.StartsWith("#"))
                        continue;
                    string[] fields = line.Split('\t');
                    int width, height;
                    // One malformed line throws with that line in the message, so the whole list
                    // fails rather than loading partly.
                    if (fields.Length != 5 ||
                        !int.TryParse(fields[3], out width) || !int.TryParse(fields[4], out height) ||
                        width <= 0 || height <= 0)
                        throw new InvalidDataException("Invalid vanilla texture registration: " + line);
                    output.Add(new VanillaTextureEntry
                    {
                        Material = fields[0],
                        Original = fields[1],
                        Resource = fields[2],
                        Width = width,
                        Height = height
                    });
                }
            }
            return output;
        }

        /// <summary>
        /// Hooks three triggers and also runs one pass at once, so materials that are already
        /// loaded are handled before any of the triggers fire.
        /// </summary>
        internal static void InitializeVanillaTextures(Harmony harmony)
        {
            SceneManager.sceneLoaded += OnVanillaTextureSceneLoaded;
            harmony.Patch(
                AccessTools.Method(typeof(StartOfRound), "Start"),
                postfix: new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateVanillaTextures"));
            harmony.Patch(
                AccessTools.Method(typeof(GrabbableObject), "Start"),
                postfix: new HarmonyMethod(typeof(ScrapDisplayPlugin), "TranslateVanillaItemTextures"));
            TranslateVanillaTextures();
        }

        internal static void OnVanillaTextureSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            TranslateVanillaTextures();
        }

        /// <summary>
        /// FindObjectsOfTypeAll returns every loaded Material, including ones not used by an active
        /// scene object, and each one goes through TranslateVanillaMaterial.
        /// </summary>
        internal static void TranslateVanillaTextures()
        {
            foreach (Material material in Resources.FindObjectsOfTypeAll<Material>())
                TranslateVanillaMaterial(material);
        }

        /// <summary>
        /// Covers the shared materials of every renderer under the item, including inactive ones,
        /// so items spawned after a scene load are handled too.
        /// </summary>
        internal static void TranslateVanillaItemTextures(GrabbableObject __instance)
        {
            if (__instance == null)
                return;
            foreach (Renderer renderer in __instance.GetComponentsInChildren<Renderer>(true))
                foreach (Material material in renderer.sharedMaterials)
                    TranslateVanillaMaterial(material);
        }
    }
}

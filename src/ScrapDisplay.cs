/*
 * Rewrites game and terminal-mod methods at the IL level so their displayed text passes through
 * translation helpers or gets Korean literals. Each transpiler streams the instructions, yields
 * them mostly unchanged and either inserts a static call after a value is loaded or redirects an
 * existing call to a method on ScrapDisplayPlugin with extra pushed arguments. TranslationScope is
 * a separate lookup: its own labels are checked first, then a shared table.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using TMPro;
using UnityEngine;

namespace LCKP;

/// <summary>
/// Both tables are copied at construction with case-insensitive keys, so later changes to the
/// passed dictionaries do not affect lookups.
/// </summary>
internal sealed class TranslationScope
{
    private readonly Dictionary<string, string> labels;
    private readonly Dictionary<string, string> fallback;

    internal TranslationScope(IDictionary<string, string> own, IDictionary<string, string> shared)
    {
        labels = new Dictionary<string, string>(own, StringComparer.OrdinalIgnoreCase);
        fallback = new Dictionary<string, string>(shared, StringComparer.OrdinalIgnoreCase);
    }

    internal string Translate(string text)
    {
        // Null, empty and whitespace-only text is returned as it was, without any lookup.
        if (string.IsNullOrWhiteSpace(text)) return text;
        if (labels.TryGetValue(text, out string exact)) return exact;
        // Only the fallback lookup trims, so " Moons " misses an own-label key "Moons" but can
        // still match a shared key "Moons"; with no match the untrimmed input is returned.
        return fallback.TryGetValue(text.Trim(), out string label) ? label : text;
    }
}

public sealed partial class ScrapDisplayPlugin : BaseUnityPlugin
{
    /// <summary>
    /// Applies GameplayLiteralTranspiler first, then works on its output.
    /// </summary>
    internal static IEnumerable<CodeInstruction> GameplayRankTranspiler(IEnumerable<CodeInstruction> instructions)
    {
        var levelName = AccessTools.Field(typeof(PlayerLevel), nameof(PlayerLevel.levelName));
        var translator = AccessTools.Method(typeof(ScrapDisplayPlugin), nameof(TranslateGameplayRankName));
        foreach (var instruction in GameplayLiteralTranspiler(instructions))
        {
            yield return instruction;
            // The inserted call sits right after the field load, so the rank name on the stack
            // goes through TranslateGameplayRankName before the original code uses it.
            if (instruction.opcode == OpCodes.Ldfld && object.Equals(instruction.operand, levelName))
                yield return new CodeInstruction(OpCodes.Call, translator);
        }
    }

    /// <summary>
    /// The page name comes from the patched method's declaring type and is used only for the table
    /// call.
    /// </summary>
    internal static IEnumerable<CodeInstruction> FormatterLayoutTranspiler(IEnumerable<CodeInstruction> instructions, MethodBase __originalMethod)
    {
        string pageName = FormatterPageName(__originalMethod.DeclaringType.Name);
        foreach (var instruction in instructions)
        {
            // Only call sites whose operand resolves to a MethodInfo are considered; every other
            // instruction passes through untouched.
            if ((instruction.opcode == OpCodes.Call || instruction.opcode == OpCodes.Callvirt) && instruction.operand is MethodInfo method)
            {
                string replacement = null;
                if (method.DeclaringType.FullName == "TerminalFormatter.Header")
                {
                    if (method.Name == "CreateHeaderWithoutLines") replacement = nameof(RenderFormatterTitle);
                    if (method.Name == "CreateNumberedHeader") replacement = nameof(RenderFormatterTitleWithDetails);
                }
                if (method.DeclaringType.FullName == "ConsoleTables.ConsoleTable" && method.Name == "ToStringCustomDecoration")
                {
                    var titlePageName = new CodeInstruction(OpCodes.Ldstr, pageName);
                    // The page-name push takes over the call's labels, so a branch that lands on
                    // this call also runs the push and the stack stays balanced.
                    titlePageName.labels.AddRange(instruction.labels);
                    instruction.labels.Clear();
                    yield return titlePageName;
                    replacement = nameof(RenderFormatterTable);
                }
                if (replacement != null)
                {
                    // The opcode becomes Call because the replacements are static; the former
                    // instance receiver on the stack becomes their first argument.
                    instruction.opcode = OpCodes.Call;
                    instruction.operand = AccessTools.Method(typeof(ScrapDisplayPlugin), replacement);
                }
            }
            yield return instruction;
        }
    }

    /// <summary>
    /// Before each TMP_Text.set_text call, the string about to be assigned is passed through
    /// TranslateBaconStarMapText.
    /// </summary>
    internal static IEnumerable<CodeInstruction> BaconStarMapDisplayTranspiler(IEnumerable<CodeInstruction> instructions)
    {
        foreach (var instruction in instructions)
        {
            var method = instruction.operand as MethodInfo;
            if ((instruction.opcode == OpCodes.Call || instruction.opcode == OpCodes.Callvirt) && method != null && method.Name == "set_text" && method.DeclaringType == typeof(TMP_Text))
            {
                var translator = new CodeInstruction(OpCodes.Call, AccessTools.Method(typeof(ScrapDisplayPlugin), nameof(TranslateBaconStarMapText)));
                // Labels and exception-block markers move to the inserted call so jumps and try
                // regions still begin at the first instruction of the sequence.
                translator.labels.AddRange(instruction.labels); instruction.labels.Clear();
                translator.blocks.AddRange(instruction.blocks); instruction.blocks.Clear();
                yield return translator;
            }
            yield return instruction;
        }
    }

    internal static IEnumerable<CodeInstruction> BaconStarMapHintTranspiler(IEnumerable<CodeInstruction> instructions)
    {
        foreach (var instruction in instructions)
        {
            if (instruction.opcode == OpCodes.Ldstr)
            {
                string text = instruction.operand as string;
                // Only exact literal matches are replaced; any other string stays as it is.
                if (text == "> STANDBY") instruction.operand = "> 대기 중";
                else if (text == "<color=#FF9C8A>no moon matches \"") instruction.operand = "<color=#FF9C8A>일치하는 위성 없음: \"";
                else if (text == "\"</color>  |  ↑/↓ browse | ←/→ sectors") instruction.operand = "\"</color>  |  ↑/↓ 탐색 | ←/→ 구역 이동";
            }
            yield return instruction;
            var method = instruction.operand as MethodInfo;
            // After ReadTypedCommand returns, its string stays on the stack, and the patched
            // method's own _terminal is pushed beside it so PreviewBaconStarMapComposition
            // receives both.
            if ((instruction.opcode == OpCodes.Call || instruction.opcode == OpCodes.Callvirt) && method != null && !method.IsStatic && method.Name == "ReadTypedCommand" && method.ReturnType == typeof(string) && method.DeclaringType != null && method.DeclaringType.FullName == "BaconTerminal.StarMapUi")
            {
                var terminalField = AccessTools.Field(method.DeclaringType, "_terminal");
                // If the field is missing or has another type, nothing is inserted and the call
                // result is left as it was.
                if (terminalField != null && terminalField.FieldType == typeof(Terminal))
                {
                    yield return new CodeInstruction(OpCodes.Ldarg_0);
                    yield return new CodeInstruction(OpCodes.Ldfld, terminalField);
                    yield return new CodeInstruction(OpCodes.Call, AccessTools.Method(typeof(ScrapDisplayPlugin), nameof(PreviewBaconStarMapComposition)));
                }
            }
        }
    }

    internal static IEnumerable<CodeInstruction> BaconTableTranspiler(IEnumerable<CodeInstruction> instructions, MethodBase __originalMethod)
    {
        // Any patched method other than StorePage is treated as the Moons page.
        string pageName = __originalMethod.Name == "StorePage" ? "Store" : "Moons";
        foreach (var instruction in instructions)
        {
            var method = instruction.operand as MethodInfo;
            // Only plain Call instructions to the two pad helpers are redirected; Callvirt sites
            // are left alone.
            if (instruction.opcode == OpCodes.Call && method != null && method.DeclaringType.FullName == "BaconTerminal.ModernPages" && (method.Name == "PadRight" || method.Name == "PadLeft"))
            {
                var pageArgument = new CodeInstruction(OpCodes.Ldstr, pageName);
                pageArgument.labels.AddRange(instruction.labels); instruction.labels.Clear();
                yield return pageArgument;
                // PadRight yields true and PadLeft false, so BaconTableCell gets the original pad
                // arguments followed by the page name and this flag.
                var alignLeft = new CodeInstruction(method.Name == "PadRight" ? OpCodes.Ldc_I4_1 : OpCodes.Ldc_I4_0);
                yield return alignLeft;
                instruction.operand = AccessTools.Method(typeof(ScrapDisplayPlugin), nameof(BaconTableCell));
            }
            yield return instruction;
        }
    }
}

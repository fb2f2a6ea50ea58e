/*
 * Harmony transpilers that reroute terminal and status-text strings in game IL through this
 * class's translation methods, plus a delayed coroutine that reports items and scrap. Each
 * transpiler streams the instructions, editing matching ones in place or inserting calls around
 * them, and yields every original instruction so the rest of the method body stays intact. The
 * string replacements use the shared lookups StatusText and terminalPhrases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using BepInEx;
using HarmonyLib;
using UnityEngine;

namespace LCKP
{
    public sealed partial class ScrapDisplayPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Waits ten real-time seconds, which timeScale does not affect, then passes each non-null
        /// registered item to TranslatedName and raises ItemSpawned for every GrabbableObject,
        /// inactive ones included.
        /// </summary>
        private IEnumerator ReportRegisteredScrap(StartOfRound round)
        {
            yield return new WaitForSecondsRealtime(10);
            if (round != null && round.allItemsList != null)
            {
                foreach (Item item in round.allItemsList.itemsList)
                {
                    if (item != null)
                    {
                        TranslatedName(item);
                    }
                }
                foreach (var scrap in UnityEngine.Object.FindObjectsOfType<GrabbableObject>(true))
                {
                    LocalizationApi.ItemSpawned?.Invoke(scrap);
                }
            }
        }
        
        /// <summary>
        /// Swaps each ldfld displayText for a call to GetTerminalLoreText, which then takes the
        /// node reference that ldfld would have consumed.
        /// </summary>
        internal static IEnumerable<CodeInstruction> TerminalTextTranspiler(IEnumerable<CodeInstruction> instructions)
        {
            MethodInfo textPostProcess = AccessTools.Method(typeof(Terminal), "TextPostProcess", new[] { typeof(string), typeof(TerminalNode) });
            FieldInfo displayText = AccessTools.Field(typeof(TerminalNode), nameof(TerminalNode.displayText));
            MethodInfo getTerminalLoreText = AccessTools.Method(typeof(ScrapDisplayPlugin), "GetTerminalLoreText");

            foreach (CodeInstruction instruction in instructions)
            {
                if (instruction.opcode == OpCodes.Ldfld && Equals(instruction.operand, displayText))
                {
                    instruction.opcode = OpCodes.Call;
                    instruction.operand = getTerminalLoreText;
                }

                yield return instruction;

                // After each TextPostProcess call, its result and argument 1 go to
                // TranslateTerminalText, and that method's return value takes the result's place
                // on the stack.
                if ((instruction.opcode == OpCodes.Call || instruction.opcode == OpCodes.Callvirt) && Equals(instruction.operand, textPostProcess))
                {
                    yield return new CodeInstruction(OpCodes.Ldarg_1);
                    yield return new CodeInstruction(OpCodes.Call, AccessTools.Method(typeof(ScrapDisplayPlugin), "TranslateTerminalText"));
                }
            }
        }
        
        /// <summary>
        /// Before each RemovePunctuation call, pushes argument 0 and calls TranslateTerminalInput
        /// on the string already on the stack, so RemovePunctuation receives the translated value.
        /// </summary>
        internal static IEnumerable<CodeInstruction> TerminalInputTranspiler(IEnumerable<CodeInstruction> instructions)
        {
            MethodInfo removePunctuation = AccessTools.Method(typeof(Terminal), "RemovePunctuation", new[] { typeof(string) });

            foreach (CodeInstruction instruction in instructions)
            {
                if ((instruction.opcode == OpCodes.Call || instruction.opcode == OpCodes.Callvirt) && Equals(instruction.operand, removePunctuation))
                {
                    var call = new CodeInstruction(OpCodes.Call, AccessTools.Method(typeof(ScrapDisplayPlugin), "TranslateTerminalInput"));
                    CodeInstruction ldarg = new CodeInstruction(OpCodes.Ldarg_0);
                    // Jumps that targeted the original call must now land on the inserted code, so
                    // the labels move to the first new instruction.
                    ldarg.labels.AddRange(instruction.labels);
                    instruction.labels.Clear();
                    yield return ldarg;
                    yield return call;
                }
                yield return instruction;
            }
        }

        internal static IEnumerable<CodeInstruction> StatusTextTranspiler(IEnumerable<CodeInstruction> instructions)
        {
            foreach (CodeInstruction instruction in instructions)
            {
                // Compares literals after turning each escaped backslash-n into a newline. For
                // example, "Done\\n" becomes input "Done\n" and trimmed "Done". If only "Done" is
                // a key, the translation gets "\n" appended, then is escaped back because the
                // operand held the escape.
                if (instruction.operand is string operand && instruction.opcode == OpCodes.Ldstr)
                {
                    string input = operand.Replace("\\n", "\n");
                    string trimmed = input.TrimEnd('\n');
                    if (StatusText.TryGetValue(input, out string output) || trimmed != input && StatusText.TryGetValue(trimmed, out output))
                    {
                        // Reappends the stripped trailing newlines only when the match came from
                        // the trimmed form.
                        if (!StatusText.ContainsKey(input))
                        {
                            output += input.Substring(trimmed.Length);
                        }
                        instruction.operand = operand.Contains("\\n") ? output.Replace("\n", "\\n") : output;
                    }
                }
                yield return instruction;
            }
        }

        /// <summary>
        /// Replaces every read of the given field with a call to the named static method, which
        /// receives the object reference and must return the field's type.
        /// </summary>
        internal static IEnumerable<CodeInstruction> ReplaceRead(IEnumerable<CodeInstruction> instructions, FieldInfo field, string replacement)
        {
            var call = AccessTools.Method(typeof(ScrapDisplayPlugin), replacement);
            foreach (var instruction in instructions)
            {
                if (instruction.opcode == OpCodes.Ldfld && Equals(instruction.operand, field))
                {
                    instruction.opcode = OpCodes.Call; instruction.operand = call;
                }
                yield return instruction;
            }
        }

        internal static IEnumerable<CodeInstruction> TerminalPromptTranspiler(IEnumerable<CodeInstruction> instructions)
        {
            foreach (CodeInstruction instruction in instructions)
            {
                // Replaces only literals that match a terminalPhrases key exactly; all others pass
                // through unchanged.
                if (instruction.opcode == OpCodes.Ldstr && instruction.operand is string str && terminalPhrases.TryGetValue(str, out string replacement))
                {
                    instruction.operand = replacement;
                }

                yield return instruction;
            }
        }
        
        /// <summary>
        /// Unlike TerminalInputTranspiler, this matches the operand under any opcode and inserts no
        /// argument load, so TranslateTerminalUtilsInput takes only the string already on the
        /// stack.
        /// </summary>
        internal static IEnumerable<CodeInstruction> TerminalUtilsInputTranspiler(IEnumerable<CodeInstruction> instructions)
        {
            MethodInfo removePunctuation = AccessTools.Method(typeof(Terminal), "RemovePunctuation", new[] { typeof(string) });
            MethodInfo translateTerminalUtilsInput = AccessTools.Method(typeof(ScrapDisplayPlugin), "TranslateTerminalUtilsInput");

            foreach (CodeInstruction instruction in instructions)
            {
                if (Equals(instruction.operand, removePunctuation))
                {
                    var call = new CodeInstruction(OpCodes.Call, translateTerminalUtilsInput);
                    call.labels.AddRange(instruction.labels);
                    instruction.labels.Clear();
                    yield return call;
                    yield return instruction;
                }
                else yield return instruction;
            }
        }
    }
}

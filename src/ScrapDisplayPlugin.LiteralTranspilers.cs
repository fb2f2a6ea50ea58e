/*
 * Harmony transpilers that pass the game's text through the plugin's translation methods. Some
 * rewrite string literals (ldstr operands) in place when the patch is applied. Others insert a
 * call after a field load so the value read at runtime is translated, or redirect TMP_Text.text
 * setter calls to header-writing methods. Each yields the same CodeInstruction objects in their
 * original order, plus any inserted calls. MenuKeybindTranspiler runs its input through
 * VanillaMenuLiteralTranspiler first.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using BepInEx;
using HarmonyLib;
using TMPro;

namespace LCKP
{
	public sealed partial class ScrapDisplayPlugin : BaseUnityPlugin
	{
		internal static IEnumerable<CodeInstruction> TerminalUtilsScrollTranspiler(IEnumerable<CodeInstruction> instructions)
		{
			foreach (CodeInstruction instruction in instructions)
			{
				if (instruction.opcode == OpCodes.Ldstr && instruction.operand is string text)
				{
					// Only patterns with this exact prefix are widened: the ASCII class becomes
					// Unicode letters and digits, so "[A-Za-z0-9" turns into "[\p{L}\p{N}".
					if (text.StartsWith(@"(?>\n{1,2}|)[A-Za-z0-9", StringComparison.Ordinal))
					{
						instruction.operand = text.Replace("A-Za-z0-9", @"\p{L}\p{N}");
					}
				}
				yield return instruction;
			}
		}

		internal static IEnumerable<CodeInstruction> VanillaMenuLiteralTranspiler(IEnumerable<CodeInstruction> instructions)
		{
			foreach (CodeInstruction instruction in instructions)
			{
				if (instruction.opcode == OpCodes.Ldstr)
				{
					// The cast holds because an ldstr operand is always a string.
					instruction.operand = TranslateVanillaMenuText((string)instruction.operand);
				}
				yield return instruction;
			}
		}

		internal static IEnumerable<CodeInstruction> MenuKeybindTranspiler(IEnumerable<CodeInstruction> instructions)
		{
			var controlNameField = AccessTools.Field(typeof(RemappableKey), "ControlName");
			var translateMethod = AccessTools.Method(typeof(ScrapDisplayPlugin), nameof(TranslateVanillaMenuText));
			bool translationInserted = false;

			foreach (CodeInstruction instruction in VanillaMenuLiteralTranspiler(instructions))
			{
				yield return instruction;
				// The call is inserted only after the first ControlName load. At that point the
				// loaded string is on the stack, so the translated result replaces it before the
				// next instruction uses it.
				if (!translationInserted && instruction.opcode == OpCodes.Ldfld && Equals(instruction.operand, controlNameField))
				{
					yield return new CodeInstruction(OpCodes.Call, translateMethod);
					translationInserted = true;
				}
			}
		}

		internal static IEnumerable<CodeInstruction> GameplayLiteralTranspiler(IEnumerable<CodeInstruction> instructions)
		{
			foreach (CodeInstruction instruction in instructions)
			{
				if (instruction.opcode == OpCodes.Ldstr)
				{
					instruction.operand = TranslateVanillaGameplayText((string)instruction.operand);
				}
				yield return instruction;
			}
		}

		internal static IEnumerable<CodeInstruction> GameplayScrapTranspiler(IEnumerable<CodeInstruction> instructions)
		{
			var headerTextField = AccessTools.Field(typeof(ScrapItemHUDDisplay), "headerText");
			var textSetter = AccessTools.PropertySetter(typeof(TMP_Text), "text");
			var scrapHeaderMethod = AccessTools.Method(typeof(ScrapDisplayPlugin), nameof(WriteScrapHeader));
			var playerScrapHeaderMethod = AccessTools.Method(typeof(ScrapDisplayPlugin), nameof(WriteScrapPlayerHeader));

			bool seenHeaderText = false;
			bool seenPlayerUsername = false;
			foreach (CodeInstruction instruction in instructions)
			{
				// A headerText load starts a header sequence and clears the username flag. That
				// way a playerUsername load only counts when it comes after the current header
				// field.
				if (instruction.opcode == OpCodes.Ldfld && Equals(instruction.operand, headerTextField))
				{
					seenHeaderText = true;
					seenPlayerUsername = false;
				}

				if (seenHeaderText && instruction.opcode == OpCodes.Ldfld &&
					instruction.operand is FieldInfo field && field.Name == "playerUsername")
				{
					seenPlayerUsername = true;
				}

				if (instruction.opcode == OpCodes.Callvirt && Equals(instruction.operand, textSetter))
				{
					if (seenHeaderText)
					{
						// The setter's TMP_Text instance and string stay on the stack, so the
						// static replacement is called directly with those two values instead of
						// through callvirt.
						instruction.opcode = OpCodes.Call;
						instruction.operand = seenPlayerUsername ? playerScrapHeaderMethod : scrapHeaderMethod;
					}
					// The flag is cleared at every text setter, so later setters that follow no
					// headerText load are left unchanged.
					seenHeaderText = false;
				}

				// Only this exact literal is translated here; other literals in the method keep
				// their text.
				if (instruction.opcode == OpCodes.Ldstr && (string)instruction.operand == "Value: ${0}")
				{
					instruction.operand = TranslateVanillaGameplayText((string)instruction.operand);
				}

				yield return instruction;
			}
		}

		internal static IEnumerable<CodeInstruction> GameplayDialogueTranspiler(IEnumerable<CodeInstruction> instructions)
		{
			var speakerTextField = AccessTools.Field(typeof(DialogueSegment), "speakerText");
			var bodyTextField = AccessTools.Field(typeof(DialogueSegment), "bodyText");
			var translateMethod = AccessTools.Method(typeof(ScrapDisplayPlugin), nameof(TranslateVanillaGameplayText));

			foreach (CodeInstruction instruction in instructions)
			{
				yield return instruction;
				if (instruction.opcode == OpCodes.Ldfld &&
					(Equals(instruction.operand, speakerTextField) || Equals(instruction.operand, bodyTextField)))
				{
					// The call follows the speakerText or bodyText load, so the translation
					// applies to the value read at runtime, not to a literal.
					yield return new CodeInstruction(OpCodes.Call, translateMethod);
				}
			}
		}
	}
}

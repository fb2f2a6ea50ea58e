/*
 * Checks HUD translation: cursor and control tips, the clock, weight, vote count, scan nodes and
 * the sell list. Also pins the helpers for hover text, suit cursors, scan-name order and scan
 * descriptions. The status-text transpiler swaps ldstr string operands. Item-name lookup logs each
 * untranslated name once. Scrap and Node build bare Unity objects, and Scrap is shared with the
 * other test classes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using GameNetcodeStuff;
using HarmonyLib;
using LCKP;
using TMPro;
using UnityEngine;
using Xunit;

public class HudTests
{
    static readonly HUDManager Hud = Loaded.Hud;

    /// <summary>
    /// The default value of 40 is where the "$40" in many assertions comes from.
    /// </summary>
    internal static GrabbableObject Scrap(string name, int value = 40)
    {
        GrabbableObject scrap = new GameObject(name).AddComponent<GrabbableObject>();
        scrap.itemProperties = new Item { itemName = name };
        scrap.scrapValue = value;
        return scrap;
    }

    /// <summary>
    /// The optional parent lets a node sit on a grabbable's object, and ScanName then resolves it
    /// through that item.
    /// </summary>
    static ScanNodeProperties Node(string header, string sub, int type = 0, GameObject parent = null)
    {
        ScanNodeProperties node = new GameObject("ScanNode", parent).AddComponent<ScanNodeProperties>();
        node.headerText = header;
        node.subText = sub;
        node.nodeType = type;
        return node;
    }

    [Fact]
    public void CursorAndControlTipsClockAndStatusReadInKorean()
    {
        PlayerControllerB player = new GameObject("Player").AddComponent<PlayerControllerB>();
        player.cursorTip = new GameObject("CursorTip").AddComponent<TextMeshProUGUI>();
        InteractTrigger trigger = new GameObject("Trigger").AddComponent<InteractTrigger>();
        trigger.hoverTip = "Change: Bee suit [E]";
        player.SetHoverTipAndCurrentInteractTrigger(trigger);
        Assert.Equal("의상 교체: 벌 의상 [E]", player.cursorTip.text);
        trigger.hoverTip = "Climb : [E]";
        player.SetHoverTipAndCurrentInteractTrigger(trigger);
        Assert.Equal("오르기 : [E]", player.cursorTip.text);
        // A drop tip for the held item is put first, with the item's translated name and the [G]
        // key, ahead of the translated grab tip.
        Hud.ChangeControlTipMultiple(new[] { "Grab : [E]" }, true, new Item { itemName = "Shovel" });
        Assert.Equal("버리기 철제 삽 : [G]", Hud.controlTipLines[0].text);
        Assert.Equal("줍기 : [E]", Hud.controlTipLines[1].text);
        Hud.SetClock(7, 0);
        Assert.Equal("7:00 오전", Hud.clockNumber.text);
        Hud.UpdateWeightCounter(12);
        Assert.Equal("12 파운드", Hud.weightCounter.text);
        Hud.SetShipLeaveEarlyVotesText(2);
        Assert.Equal("(투표 2/4)", Hud.holdButtonToEndGameEarlyVotesText.text);
        Assert.Equal("상태: 3", ScrapDisplayPlugin.TranslateHud("STATUS: 3"));
    }

    [Fact]
    public void ScansAndSoldItemsReadInKorean()
    {
        GrabbableObject gold = Scrap("Gold bar");
        Hud.nodesOnScreen.Clear();
        // The gold node is type 2 on the gold's object; the other nodes have no parent.
        Hud.nodesOnScreen.AddRange(new[]
        {
            Node("Gold bar", "Value: $40", 2, gold.gameObject), Node("Terminal", "Buy flashlights and travel to new planets!"),
            Node("Mystery thing", "Usable"), Node("Quota", "Sell scrap for cash.")
        });
        Hud.UpdateScanNodes();
        // The unknown header stays in English, its known subtext "Usable" still translates, and
        // the Quota header is blanked.
        Assert.Equal(new[] { "금괴", "단말기", "Mystery thing", "" }, Hud.scanHeaderTexts.Take(4).Select(text => text.text));
        Assert.Equal(new[] { "Value: $40", "손전등을 사고 새로운 행성으로 떠나세요!", "사용 가능", "스크랩을 팔아 돈을 벌 수 있습니다." }, Hud.scanSubTexts.Take(4).Select(text => text.text));
        Hud.DisplayCreditsEarning(120, new[] { gold, Scrap("Flask") }, 500);
        Assert.Equal("금괴 : $40\n플라스크 : $40\n", Hud.moneyRewardsListText.text);
        // The total is the 120 passed in, not the sum of the listed values, which would be 80.
        Assert.Equal("합계: $120", Hud.moneyRewardsTotalText.text);
    }

    [Fact]
    public void TranslateHudIgnoresCaseAndKeepsWordBoundaries()
    {
        Assert.Equal("멈추기 : [E]", ScrapDisplayPlugin.TranslateHud("stop : [E]"));
        Assert.Equal("Stopped", ScrapDisplayPlugin.TranslateHud("Stopped"));
        // Only whole words match, ignoring case: "Stopped" and "Pushing" are left alone, while a
        // standalone "Pet" translates.
        Assert.Equal("Pushing a 쓰다듬기", ScrapDisplayPlugin.TranslateHud("Pushing a Pet"));
        Assert.Null(ScrapDisplayPlugin.TranslateHud(null));
    }

    [Theory]
    [InlineData("Change: Bunny suit: [E]", "의상 교체: 토끼 의상: [E]")]
    [InlineData("Change: Hazard suit", "의상 교체: 방호복")]
    [InlineData("Change: Unknown suit [E]", "의상 교체: Unknown suit [E]")]
    [InlineData("Grab : [E]", "Grab : [E]")]
    public void TranslateSuitCursorKeepsTheKeyBinding(string tip, string shown)
    {
        // A known suit name is translated, and the colon or key binding after it is kept; an
        // unknown suit and any non-suit tip are left unchanged.
        Assert.Equal(shown, ScrapDisplayPlugin.TranslateSuitCursor(tip));
    }

    [Fact]
    public void ScanNameFollowsItsOrder()
    {
        // The item on the node's object wins over the header: the header says Gold bar, but the
        // Shovel's name is shown.
        ScanNodeProperties held = Node("Gold bar", "", 0, Scrap("Shovel").gameObject);
        Assert.Equal("철제 삽", ScrapDisplayPlugin.ScanName(held));
        Assert.Equal("손전등", ScrapDisplayPlugin.ScanName(Node("Flashlight", "")));
        Assert.Equal("조명 스위치", ScrapDisplayPlugin.ScanName(Node("Light Switch", "")));
        // The same header translates as type 2 but not as type 0.
        Assert.Equal("금괴", ScrapDisplayPlugin.ScanName(Node("Gold bar", "", 2)));
        Assert.Equal("Gold bar", ScrapDisplayPlugin.ScanName(Node("Gold bar", "", 0)));
        // For type 1, "Body of X" becomes the body prefix plus the name, and a creature name
        // translates.
        Assert.Equal("시신: Bob", ScrapDisplayPlugin.ScanName(Node("Body of Bob", "", 1)));
        Assert.Equal("올무벼룩", ScrapDisplayPlugin.ScanName(Node("Snare flea", "", 1)));
        Assert.Equal("", ScrapDisplayPlugin.ScanName(Node("Quota", "Sell scrap for cash.")));
        LocalizationApi.ScanNodeText = (node, header) => header ? "덮어씀" : null;
        // The hook overrides even a header that would otherwise be blanked.
        try { Assert.Equal("덮어씀", ScrapDisplayPlugin.ScanName(Node("Quota", "Sell scrap for cash."))); }
        finally { LocalizationApi.ScanNodeText = null; }
    }

    [Fact]
    public void ScanDescriptionHasItsFixedTexts()
    {
        Assert.Equal("작전 거점", ScrapDisplayPlugin.ScanDescription(Node("Ship", "Home base")));
        Assert.Equal("함선을 착륙시킵니다.", ScrapDisplayPlugin.ScanDescription(Node("Brake lever", "Lands the ship.")));
        // The same subtext translates under "Brake lever" but not under "Lever", so descriptions
        // are keyed by header as well.
        Assert.Equal("Lands the ship.", ScrapDisplayPlugin.ScanDescription(Node("Lever", "Lands the ship.")));
        // A "Status:" prefix translates whatever follows it.
        Assert.Equal("상태: 위험", ScrapDisplayPlugin.ScanDescription(Node("Thing", "Status: 위험")));
    }

    [Theory]
    [InlineData("WEATHER:\n\n", "날씨:\n\n")]
    [InlineData("DAY'S PROFIT:\\n${0}", "오늘 수익:\\n${0}")]
    [InlineData("TIME:\\n(PENDING)\\n", "시간:\\n(대기 중)\\n")]
    [InlineData("Unknown literal", "Unknown literal")]
    public void StatusTextTranspilerKeepsNewlinesAndEscapes(string literal, string swapped)
    {
        // The literal "\\n" in the data is a backslash followed by n; both real and escaped
        // newlines must survive the swap, and an unknown literal stays.
        var instructions = ScrapDisplayPlugin.StatusTextTranspiler(new[] { new CodeInstruction(OpCodes.Ldstr, literal) }).ToList();
        Assert.Equal(swapped, instructions[0].operand);
    }

    [Fact]
    public void TranslatedNameLogsAnUntranslatedItemOnce()
    {
        var item = new Item { itemName = "Odd trinket" };
        // The first call returns null and logs, and the second call logs nothing more.
        string log = Loaded.Capture(() => { Assert.Null(ScrapDisplayPlugin.TranslatedName(item)); ScrapDisplayPlugin.TranslatedName(item); });
        Assert.Single(log.Split('\n'), line => line.Contains("Untranslated item: Odd trinket"));
        Assert.Equal("열쇠", ScrapDisplayPlugin.TranslatedName(new Item { itemName = "Key" }));
        // ItemName falls back to the English name when TranslatedName has none.
        Assert.Equal("Odd trinket", ScrapDisplayPlugin.ItemName(item));
    }
}

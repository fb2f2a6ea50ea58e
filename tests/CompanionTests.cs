/*
 * Checks the extension surface of LocalizationApi. Loading the companion plugin adds tables for
 * item names, cursor tips, moons, lore, scans and weather. Hook delegates set on LocalizationApi
 * override scan, page and cursor output. ClearExtension must undo all of this, including the
 * tables' key comparers. Only one extension can be registered at a time in a shared static slot,
 * so every block that opens it clears it in finally. Shown takes a snapshot of fixed outputs, so
 * the before and after states compare as whole arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Bootstrap;
using Companion;
using GameNetcodeStuff;
using LCKP;
using TMPro;
using UnityEngine;
using Xunit;

public class CompanionTests
{
    /// <summary>
    /// Builds a fresh player and trigger and returns what the game's hover-tip method wrote to the
    /// cursor label, so cursor translation is observed through the game's own entry point.
    /// </summary>
    static string Cursor(string tip)
    {
        PlayerControllerB player = new GameObject("Player").AddComponent<PlayerControllerB>();
        player.cursorTip = new GameObject("CursorTip").AddComponent<TextMeshProUGUI>();
        InteractTrigger trigger = new GameObject("Trigger").AddComponent<InteractTrigger>();
        trigger.hoverTip = tip;
        player.SetHoverTipAndCurrentInteractTrigger(trigger);
        return player.cursorTip.text;
    }

    static string Scan(string header)
    {
        ScanNodeProperties node = new GameObject("Scan").AddComponent<ScanNodeProperties>();
        node.headerText = header;
        return ScrapDisplayPlugin.ScanName(node);
    }

    /// <summary>
    /// Every entry is a non-null string: a missing name becomes "-", missing lore becomes an empty
    /// join, and the bool results are turned into strings with + "".
    /// </summary>
    static string[] Shown()
    {
        Terminal terminal = ShipTerminal.Create();
        return new[]
        {
            ScrapDisplayPlugin.TranslatedName(new Item { itemName = "Brass bell" }) ?? "-", Cursor("Ride : [E]"), Cursor("Change: Orbit suit [E]"),
            ShipTerminal.Submit(terminal, "위성").Contains("* 솔라스") + "", ShipTerminal.Submit(terminal, "시거드").Contains("* 두 번째 기록") + "",
            Scan("Old radio"),
            ScrapDisplayPlugin.TranslateWeatherLine("WEATHER: Meteor Shower"), string.Join("|", LocalizationApi.FindLore("LogFile2", null) ?? new string[0])
        };
    }

    [Fact]
    public void CompanionTablesAndHooksTakeEffectUntilCleared()
    {
        string[] before = Shown();
        // Loading the plugin registers its extension, and everything up to ClearExtension must see
        // its tables.
        Chainloader.LoadPlugin<CompanionPlugin>();
        try
        {
            Assert.Equal(new[] { "놋쇠 종", "타기 : [E]", "의상 교체: 궤도 의상 [E]", "True", "True", "낡은 라디오", "날씨: 유성우", "두 번째 기록|두 번째 기록\n\n바다가 너무 조용하다." }, Shown());
            LocalizationApi.ScanNodeText = (scan, header) => header ? "훅" : null;
            LocalizationApi.TerminalPage = (text, page, formatter) => "훅 페이지";
            // The hook turns a Climb tip into a Grab tip, which still comes out as "줍기", so hook
            // output goes through the normal table afterwards.
            LocalizationApi.Cursor = (trigger, tip) => "Grab : [E]";
            Assert.Equal("훅", Scan("Old radio"));
            Assert.Equal("훅 페이지", ShipTerminal.Submit(ShipTerminal.Create(), "위성"));
            Assert.Equal("줍기 : [E]", Cursor("Climb : [E]"));
            // A second registration while one is active throws.
            var error = Assert.Throws<InvalidOperationException>(LocalizationApi.BeginExtension);
            Assert.Equal("A mod localization extension is already registered.", error.Message);
        }
        finally { LocalizationApi.ClearExtension(); }
        // After clearing, every snapshot entry equals its value from before loading, and the hooks
        // are back to null.
        Assert.Equal(before, Shown());
        Assert.Null(LocalizationApi.Cursor);
        // A fresh register and clear cycle succeeds, which shows the slot was freed.
        LocalizationApi.BeginExtension();
        LocalizationApi.ClearExtension();
    }

    [Fact]
    public void RoundStartLogsUnknownItemsOnceAndSeesEveryGrabbable()
    {
        // One item has no translation and the other has one; only the first may be logged.
        Loaded.Round.allItemsList.itemsList = new List<Item> { new Item { itemName = "Mystery crate" }, new Item { itemName = "Gold bar" } };
        GrabbableObject active = HudTests.Scrap("Gold bar"), inactive = HudTests.Scrap("Flask");
        // The inactive grabbable must still reach the ItemSpawned hook, as the asserts after the
        // try show.
        inactive.gameObject.SetActive(false);
        var spawned = new List<GrabbableObject>();
        LocalizationApi.ItemSpawned = spawned.Add;
        try
        {
            // The round starts twice, but the warning appears once, because an unknown name is
            // logged only the first time it is seen.
            string log = Loaded.Capture(() => { Loaded.Round.Start(); Loaded.Round.Start(); });
            Assert.Single(log.Split('\n'), line => line.Contains("Untranslated item: Mystery crate"));
            Assert.DoesNotContain("Gold bar", log);
        }
        finally { LocalizationApi.ItemSpawned = null; }
        Assert.Contains(active, spawned);
        Assert.Contains(inactive, spawned);
    }

    [Fact]
    public void UndoRestoresTablesLoreAndTheirComparers()
    {
        TerminalNode node = new TerminalNode { name = "SomeNewFile", creatureFileID = 3, creatureName = "Glow bug" };
        LocalizationApi.BeginExtension();
        try
        {
            LocalizationApi.RegisterProducts(new Dictionary<string, string> { { "Glow lamp", "발광 램프" } });
            LocalizationApi.RegisterScans(new Dictionary<string, string> { { "Glow bug", "발광 벌레" } });
            LocalizationApi.RegisterExtensionData(typeof(CompanionPlugin).Assembly);
            LocalizationApi.RegisterLoreNode(node, "SnareFleaFile");
            // The product lookup matches a lower-case plural against the registered singular key.
            Assert.Equal("발광 램프", ScrapDisplayPlugin.TranslateProductLabel("glow lamps"));
            Assert.Equal("올무벼룩", ScrapDisplayPlugin.FindNodeLore(node).Title);
            Assert.Equal("올무벼룩", LocalizationApi.FindLore(null, "Glow bug")[0]);
            // This file ID is not one that was registered here, so its lore comes from the data
            // RegisterExtensionData read; the body starts with the title and a blank line.
            string[] reused = LocalizationApi.FindLore("OldSnareFleaFile", null);
            Assert.Equal("늙은 올무벼룩", reused[0]);
            Assert.StartsWith("늙은 올무벼룩\n\n천장에", reused[1]);
        }
        finally { LocalizationApi.ClearExtension(); }
        // After clearing, the registered product, node and creature lore are gone.
        Assert.Equal("glow lamps", ScrapDisplayPlugin.TranslateProductLabel("glow lamps"));
        Assert.Null(ScrapDisplayPlugin.FindNodeLore(node));
        Assert.Null(LocalizationApi.FindLore(null, "Glow bug"));
        // Companion entries such as "Brass bell" and "Solace" have gone, while base keys still
        // match in a different case, so the case-insensitive comparers came back along with the
        // contents.
        Assert.False(LocalizationApi.Names.ContainsKey("Brass bell"));
        Assert.True(LocalizationApi.Names.ContainsKey("GOLD BAR"));
        Assert.False(ScrapDisplayPlugin.terminalMoonNames.ContainsKey("Solace"));
        Assert.True(ScrapDisplayPlugin.terminalMoonNames.ContainsKey("company BUILDING"));
    }

    [Fact]
    public void TheWeatherTableIsOptionalAndTheOthersRequired()
    {
        int weathers = LocalizationApi.WeatherLabels.Count;
        LocalizationApi.BeginExtension();
        try
        {
            // An assembly with no weather table still registers and leaves the weather count
            // unchanged, while the main plugin assembly makes registration throw
            // ArgumentNullException.
            LocalizationApi.RegisterExtensionData(typeof(CompanionTests).Assembly);
            Assert.Equal(weathers, LocalizationApi.WeatherLabels.Count);
            Assert.Throws<ArgumentNullException>(() => LocalizationApi.RegisterExtensionData(typeof(ScrapDisplayPlugin).Assembly));
        }
        finally { LocalizationApi.ClearExtension(); }
        // The failed registration leaves the base names working after the clear.
        Assert.Equal("금괴", ScrapDisplayPlugin.TranslatedName(new Item { itemName = "Gold bar" }));
    }
}

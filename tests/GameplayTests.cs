/*
 * Checks the Korean rewrite of vanilla gameplay text on the HUD: round-end stats, the fired
 * screen, sell payout, scrap pickup boxes, notifications, status effects, tips, player level,
 * dialogue, penalty and loading text. Calls go through the shared HUD instance from Loaded, so
 * each assertion reads the label the patched HUD method has just written. Then the pure
 * translator, the optional Gameplay hook, report lines, death reasons, scrap headers and report
 * labels are pinned.
 */
using System.Linq;
using GameNetcodeStuff;
using LCKP;
using TMPro;
using UnityEngine;
using Xunit;

public class GameplayTests
{
    /// <summary>
    /// A single instance shared by the whole class, so labels keep their state between tests.
    /// </summary>
    static readonly HUDManager Hud = Loaded.Hud;

    static string[] Texts(Animator panel) { return panel.GetComponentsInChildren<TMP_Text>(true).Select(text => text.text).ToArray(); }

    [Fact]
    public void RoundEndAndNoticesReadInKorean()
    {
        Hud.FillEndGameStats(new[] { "The most paranoid employee.", "Unlisted note" });
        Assert.Contains("성과 보고서", Texts(Hud.endgameStatsAnimator));
        Assert.Contains("사망자", Texts(Hud.endgameStatsAnimator));
        // A known note translates and an unknown note is kept word for word under the translated
        // header.
        Assert.Equal("특이 사항:\n* 가장 겁이 많은 직원.\n* Unlisted note", Hud.statsNotesText.text);
        Hud.ShowPlayersFiredScreen(true);
        Assert.Equal(new[] { "해고되었습니다.", "기한 내에 수익 할당량을 달성하지 못했습니다." }, Texts(Hud.playersFiredAnimator));
        Hud.DisplayCreditsEarning(40, new[] { HudTests.Scrap("Gold bar") }, 100);
        Assert.Contains("판매 정산", Texts(Hud.moneyRewardsAnimator));
        Hud.DisplayNewScrapFound(HudTests.Scrap("Gold bar"), null);
        Assert.Equal("금괴 회수 완료!", Hud.ScrapItemBoxes[0].headerText.text);
        Assert.Equal("가치: $40", Hud.ScrapItemBoxes[0].valueText.text);
        PlayerControllerB bob = new GameObject("Bob").AddComponent<PlayerControllerB>();
        bob.playerUsername = "Gold bar";
        // When a player is given, the header uses the player's name unchanged, even though it
        // equals a known item name.
        Hud.DisplayNewScrapFound(HudTests.Scrap("Body"), bob);
        Assert.Equal("Gold bar 회수 완료!", Hud.ScrapItemBoxes[0].headerText.text);
        Hud.DisplayGlobalNotification("Found journal entry: 'First log'");
        Assert.Equal("기록 발견: '첫 번째 기록'", Hud.globalNotificationText.text);
        Hud.DisplayStatusEffect("HIGH FEVER DETECTED!\nREACHING 104°F");
        Assert.Equal("고열 감지!\n체온 104°F에 도달", Hud.statusEffectText.text);
        Hud.DisplayTip("Welcome!", "Something new");
        Assert.Equal(new[] { "환영합니다!", "Something new" }, new[] { Hud.tipsPanelHeader.text, Hud.tipsPanelBody.text });
        Hud.SetPlayerLevel(new PlayerLevel { levelName = "Intern" });
        Assert.Equal("인턴", Hud.playerLevelText.text);
        Hud.StartCoroutine(Hud.SetPlayerLevelSmoothly(new PlayerLevel { levelName = "Boss" }));
        Assert.Equal("관리자", Hud.playerLevelText.text);
        Hud.StartCoroutine(Hud.ReadOutDialogue(new[] { new DialogueSegment { speakerText = "PILOT COMPUTER", bodyText = "Warning! The autopilot ship will leave at midnight." } }));
        // The speaker and the body are translated separately.
        Assert.Equal("함선 컴퓨터: 경고! 자동 조종 함선이 자정에 이륙합니다.", Hud.dialogueSpeakerText.text + ": " + Hud.dialogueBodyText.text);
        Hud.ApplyPenalty(2, 40);
        Assert.Equal("사상자 2명: -40%", Hud.penaltyText.text);
        // The loading label is translated both on scene load and again when HUD Start runs.
        Loaded.Round.SceneManager_OnLoad("Level1");
        Assert.Equal("세계를 불러오는 중...", Hud.loadingText.text);
        Hud.loadingText.text = "Waiting for crew...";
        Hud.chatText.text = "Welcome!";
        Hud.Start();
        Assert.Equal("승무원을 기다리는 중...", Hud.loadingText.text);
        // Start leaves the chat label alone, even though "Welcome!" is a known phrase.
        Assert.Equal("Welcome!", Hud.chatText.text);
    }

    [Theory]
    [InlineData("Welcome!", "환영합니다!")]
    [InlineData("  Notes:\\n", "특이 사항:")]
    [InlineData("Routing autopilot to 20-Adamance.", "항로 설정 중: 아담스.")]
    [InlineData("Routing nowhere", "Routing nowhere")]
    [InlineData("Found journal entry: 'First log'", "기록 발견: '첫 번째 기록'")]
    [InlineData("Found journal entry: 'Bob's notes'", "기록 발견: 'Bob's notes'")]
    [InlineData("HEALTH RISK!\nAir filter overwhelmed by particulates;\n\nFilter quality: 35%", "건강 위험!\n공기 필터가 미립자를 감당하지 못합니다.\n\n필터 상태: 35%")]
    [InlineData("Random seed: -42", "랜덤 시드: -42")]
    [InlineData("Something new", "Something new")]
    public void TranslateVanillaGameplayTextRules(string text, string shown)
    {
        // A known phrase is matched after trimming spaces and a literal "\n". A routing line keeps
        // only the moon's translated name without its number, and an unknown moon leaves the whole
        // line in English. An unknown journal title is kept. Numbers survive, including a negative
        // seed.
        Assert.Equal(shown, ScrapDisplayPlugin.TranslateVanillaGameplayText(text));
    }

    [Fact]
    public void TheGameplayHookCountsOnlyWhenItChangesTheText()
    {
        // The hook returns its input for everything except seed 7.
        LocalizationApi.Gameplay = text => text == "Random seed: 7" ? "시드 7" : text;
        try
        {
            Assert.Equal("시드 7", ScrapDisplayPlugin.TranslateVanillaGameplayText("Random seed: 7"));
            // When the hook returns the text unchanged, the built-in translation still applies;
            // when it changes the text, its result is used as it is.
            Assert.Equal("랜덤 시드: 8", ScrapDisplayPlugin.TranslateVanillaGameplayText("Random seed: 8"));
            Assert.Equal("환영합니다!", ScrapDisplayPlugin.TranslateVanillaGameplayText("Welcome!"));
        }
        finally { LocalizationApi.Gameplay = null; }
    }

    [Fact]
    public void ReportsAndHeadersFollowTheirRules()
    {
        // A multi-line report comes back unchanged, while a single bullet line translates.
        Assert.Equal("Welcome!\n* Welcome!", ScrapDisplayPlugin.TranslateGameplayReport("Welcome!\n* Welcome!"));
        Assert.Equal("* 환영합니다!", ScrapDisplayPlugin.TranslateGameplayReport("* Welcome!"));
        // A known reason translates and its trailing space comes back as a leading space; an
        // unknown reason is returned unchanged.
        Assert.Equal(" 익사", ScrapDisplayPlugin.TranslateDeathReason("Drowning "));
        Assert.Equal("Falling ", ScrapDisplayPlugin.TranslateDeathReason("Falling "));
        TextMeshProUGUI label = new GameObject("Header").AddComponent<TextMeshProUGUI>();
        ScrapDisplayPlugin.WriteScrapHeader(label, "Key collected!");
        Assert.Equal("열쇠 회수 완료!", label.text);
        // "Body" maps to its own word, and an unknown item keeps its English name before the
        // Korean suffix.
        ScrapDisplayPlugin.WriteScrapHeader(label, "Body collected!");
        Assert.Equal("시신 회수 완료!", label.text);
        ScrapDisplayPlugin.WriteScrapHeader(label, "Odd thing collected!");
        Assert.Equal("Odd thing 회수 완료!", label.text);
        GameObject report = new GameObject("Report");
        TextMeshProUGUI[] labels = new[] { "Notes", "Deceased:", "Collected:", "Unknown:" }.Select(text =>
        {
            TextMeshProUGUI line = new GameObject("Label", report).AddComponent<TextMeshProUGUI>();
            line.text = text;
            return line;
        }).ToArray();
        ScrapDisplayPlugin.TranslateReportLabels(report);
        // The labels are found by their text under the parent; "Notes" is translated even without
        // a colon, and "Unknown:" is left unchanged.
        Assert.Equal(new[] { "특이 사항", "사망자", "회수량:", "Unknown:" }, labels.Select(line => line.text));
    }
}

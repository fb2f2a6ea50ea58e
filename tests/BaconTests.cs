/*
 * Checks that the Korean layer rewrites BaconTerminal's settings labels, pages, star map header,
 * prompt and hint. It does this on a live ship terminal and again through a scripted example run.
 * It also pins the pure helpers behind that output: table cell placement, store section spacing,
 * text and setting translation, and the preview of an unfinished IME syllable. The modern-pages
 * flag is a static shared by every terminal, so it is restored in a finally block before the
 * scripted run and the later tests.
 */
using System;
using System.Linq;
using BaconTerminal;
using LCKP;
using TMPro;
using Xunit;

public class BaconTests
{
    /// <summary>
    /// Takes the first text component, inactive ones included, whose own name or whose parent's
    /// name matches, so a label is found whether the name sits on the text object or on its
    /// container; First throws when nothing matches, which fails the test.
    /// </summary>
    static string Shown(Terminal terminal, string name)
    {
        return terminal.GetComponentsInChildren<TMP_Text>(true).First(text => text.name == name || text.transform.parent.name == name).text;
    }

    [Fact]
    public void BaconPagesSettingsAndStarMapReadInKorean()
    {
        // Set before the terminal is created and opened, so the pages render in the modern table
        // layout.
        TerminalLook.ModernPages = true;
        try
        {
            Terminal terminal = ShipTerminal.Create();
            terminal.BeginUsingTerminal();
            Assert.Equal(new[] { "기본", "현대식" }, new[] { Shown(terminal, "BaconTerminal Theme"), Shown(terminal, "BaconTerminal Pages") });
            // Each moon row is laid out as cells between percentage stops; the 2%, 43% and 62%
            // stops here match the Moons case of BaconTableCell below.
            Assert.StartsWith("<pos=2%>위성<pos=43%><pos=43%>날씨<pos=62%>\n<pos=2%>41-실험실<pos=43%><pos=43%>비<pos=62%>\n", ShipTerminal.Submit(terminal, "위성"));
            Assert.Equal("위성 3개  |  개방 3", Shown(terminal, "Header"));
            Assert.Equal("> 대기 중", Shown(terminal, "Prompt"));
            Assert.Contains("<pos=2%>철제 삽<pos=54%><pos=67%>$30<pos=85%>\n<pos=2%>프로 손전등<pos=54%><pos=67%>$20<pos=85%>\n\n<pos=2%>의상<pos=54%>", ShipTerminal.Submit(terminal, "상점"));
            // An unknown moon name leaves the page as it is and puts a coloured no-match message
            // in the hint bar, ahead of the navigation keys.
            ShipTerminal.Submit(terminal, "바나나");
            Assert.Equal("<color=#FF9C8A>일치하는 위성 없음: \"바나나\"</color>  |  ↑/↓ 탐색 | ←/→ 구역 이동", Shown(terminal, "Hint"));
            // The typed line is the last textAdded characters of the screen text; here those are
            // the two syllables "어슈".
            terminal.screenText.text += "\n어슈";
            terminal.textAdded = 2;
            terminal.screenText.isFocused = true;
            terminal.screenText.composition = "어";
            // The anchor lies past the end of the text, so the composing syllable is appended
            // after the typed text, giving "> 어슈어".
            terminal.screenText.selectionStringAnchorPosition = terminal.screenText.text.Length + 1;
            // Redraws only the prompt bar, so the composition shows up without submitting
            // anything.
            terminal.GetComponentsInChildren<StarMapUi>(true)[0].UpdatePromptBarOnly();
            Assert.Equal("> 어슈어", Shown(terminal, "Prompt"));
        }
        finally { TerminalLook.ModernPages = false; }
        // Each line of the script is one command; the returned transcript echoes every command
        // after "> " and then prints its page.
        string shown = Loaded.RunExample("도움말\n항로 실험실\n상점\n위성\n", new (string, string)[0], "--with", "BaconTerminal", "--with", "TerminalFormatter");
        Assert.Contains("\n위성 이름을 입력하면 항로를 설정합니다. 정보로 자세한 정보를 봅니다.\n", shown);
        // The route confirmation is followed by the weather block: the coloured weather name, its
        // multipliers, the symbol line with its glyphs swapped, the sell rate, the loot estimate,
        // the day length and the facility.
        Assert.Contains("<pos=2%>위성:<pos=30%>41-실험실\n<pos=2%>날씨:<pos=30%>비\n<pos=2%>총액:<pos=30%>$0 (항로 설정 후 $100)\n\n확인[C] 또는 취소[D]를 입력하세요.\n\n"
            + "<color=#FF0000>비</color>\n비: 매입가 1.2배\n비: 출현 수량 1.1배\n$ 수량 x\n회사에서 스크랩을 100%에 매입합니다.\n예상 수익: 약 $120 (2개)\n하루 길이: 12분\n시설 - 저택\n", shown);
        Assert.Contains("> 상점\n<pos=2%>장비<pos=54%><pos=67%>가격<pos=85%>\n", shown);
        Assert.Contains("> 위성\n<pos=2%>위성<pos=43%><pos=43%>날씨<pos=62%>\n", shown);
    }

    [Theory]
    [InlineData("Shovel  ", "Store", true, "<pos=2%>Shovel<pos=54%>")]
    [InlineData(" Vow", "Moons", true, "<pos=2%> Vow<pos=43%>")]
    [InlineData("  Rainy", "Moons", false, "<pos=43%>Rainy<pos=62%>")]
    [InlineData(" <b>$30</b>", "Store", false, "<pos=67%><b>$30</b><pos=85%>")]
    [InlineData("PRICE", "Store", false, "<pos=67%>PRICE<pos=85%>")]
    [InlineData(" 20%", "Store", false, "<pos=54%>20%")]
    [InlineData("", "Store", false, "<pos=54%>")]
    [InlineData("owned ", "Store", false, "<pos=85%>owned")]
    public void BaconTableCellColumns(string text, string page, bool first, string cell)
    {
        // Placement depends on the page and on whether the cell opens its row. Trailing spaces are
        // dropped, and a leading space survives only on a first cell (" Vow"). A price-like cell
        // spans 67–85%. A percentage or empty Store cell opens at 54% and closes nothing. "owned"
        // opens at 85%.
        Assert.Equal(cell, ScrapDisplayPlugin.BaconTableCell(text, 10, page, first));
    }

    [Fact]
    public void SpaceBaconStoreSectionsLeavesOneBlankLineBeforeLaterSections()
    {
        // A run of blank or whitespace-only lines before a later section header collapses to
        // exactly one blank line; the second case shows that no blank line is added where there
        // was none.
        Assert.Equal("<pos=2%>ITEMS<pos=54%>\na\n\n<pos=2%>SUITS<pos=54%>\nb",
            ScrapDisplayPlugin.SpaceBaconStoreSections("<pos=2%>ITEMS<pos=54%>\na\n\n\n \n<pos=2%>SUITS<pos=54%>\nb"));
        Assert.Equal("a\n<pos=2%>SUITS<pos=54%>", ScrapDisplayPlugin.SpaceBaconStoreSections("a\n<pos=2%>SUITS<pos=54%>"));
    }

    [Theory]
    [InlineData("<color=#FF0000>Stormy</color> ═─· …", "<color=#FF0000>폭풍</color> --- ...")]
    [InlineData("＄ ▪ ×", "$ 수량 x")]
    [InlineData("The Company and 71-Gordion buy scrap at 100%.", "회사와 71-고르디온에서 스크랩을 100%에 매입합니다.")]
    [InlineData("LOOT: about $1,200 (24 items)", "예상 수익: 약 $1,200 (24개)")]
    [InlineData("a<b", "a<b")]
    public void TranslateBaconTextKeepsTagsAndSwapsSymbols(string text, string shown)
    {
        // Markup tags pass through while the words inside them translate, decorative glyphs become
        // plain ASCII, and a "<" that opens no tag is left as it is.
        Assert.Equal(shown, ScrapDisplayPlugin.TranslateBaconText(text));
    }

    [Theory]
    [InlineData("3 MOONS", "위성 3개")]
    [InlineData("2/5 OPEN  LOCKED T2", "개방 2/5  잠김 T2")]
    [InlineData("BUYS SCRAP AT 80%", "스크랩 매입률 80%")]
    [InlineData("SECRET · T3", "비밀 - T3")]
    [InlineData("TIER 2  12 items  3.5 min  +4 more", "등급 2  12개  3.5분  +4개 더")]
    [InlineData("<b>CLEAR SKIES 3d</b>", "<b>맑은 날씨 3일</b>")]
    [InlineData("Snare flea  ", "올무벼룩  ")]
    public void TranslateBaconStarMapTextNumbers(string text, string shown)
    {
        // The numbers are kept and the word order changes around them: "2/5 OPEN" becomes "개방 2/5"
        // and "3d" becomes "3일".
        Assert.Equal(shown, ScrapDisplayPlugin.TranslateBaconStarMapText(text));
    }

    [Fact]
    public void PreviewBaconStarMapCompositionInsertsWhereTheComposingSyllableIs()
    {
        Terminal terminal = ShipTerminal.Create();
        terminal.terminalInUse = true;
        terminal.screenText.isFocused = true;
        terminal.screenText.composition = "ㅂ";
        terminal.screenText.text = "PAGE\n보\n우";
        terminal.textAdded = 3;
        terminal.screenText.selectionStringAnchorPosition = 8;
        // With the anchor at 8, the composing jamo is inserted between the two syllables.
        Assert.Equal("보ㅂ우", ScrapDisplayPlugin.PreviewBaconStarMapComposition("보우", terminal));
        terminal.screenText.selectionStringAnchorPosition = 5;
        // With the anchor at 5, nothing is inserted.
        Assert.Equal("보우", ScrapDisplayPlugin.PreviewBaconStarMapComposition("보우", terminal));
        terminal.screenText.readOnly = true;
        terminal.screenText.selectionStringAnchorPosition = 8;
        // A read-only field shows no composition, even at the anchor that inserted one above.
        Assert.Equal("보우", ScrapDisplayPlugin.PreviewBaconStarMapComposition("보우", terminal));
    }

    [Fact]
    public void FormatterPagesKeepTheirMoonInfoBlockInEnglish()
    {
        // Only the lines before the "MOON INFO" line get localized moon names; below it the name
        // stays in English while the weather is still translated, and only "INFO" of the header is
        // translated.
        Assert.Equal("* 실험실 (비)\nMOON 정보\n* Experimentation (비)",
            ScrapDisplayPlugin.LocalizeTerminalPage("* Experimentation (Rainy)\nMOON INFO\n* Experimentation (Rainy)", null, "Moons"));
        Assert.Equal("* 실험실 (비)", ScrapDisplayPlugin.LocalizeTerminalPage("* Experimentation (Rainy)", null, "Moons"));
    }

    [Theory]
    [InlineData("Original", "기본")]
    [InlineData("classic", "기존 방식")]
    [InlineData("ByRisk", "위험도별")]
    [InlineData("MOONS", "위성")]
    [InlineData(null, null)]
    public void TranslateBaconSettingTextRules(string text, string shown)
    {
        // Matching ignores case ("classic", "MOONS"), and null comes back as null.
        Assert.Equal(shown, ScrapDisplayPlugin.TranslateBaconSettingText(text));
    }
}

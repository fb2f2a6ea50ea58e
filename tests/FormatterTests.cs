/*
 * Checks the Korean layer over TerminalFormatter and TerminalUtils. A scripted session drives the
 * store, moons, sort, buy, route, bestiary, scan and storage pages. Pure helpers are then pinned:
 * column stops, cell fitting, cell and detail translation, and typed-command translation. Typed
 * Korean commands are rewritten to the English keywords that TerminalUtils parses. The formatter's
 * rendered cells are translated by page, column and field label.
 */
using System.Text;
using LCKP;
using TerminalUtils.Patches;
using Xunit;

public class FormatterTests
{
    [Fact]
    public void FormatterPagesAndInputReadInKorean()
    {
        // "확" confirms each pending purchase or route; the final lines open the bestiary, scan and
        // storage pages.
        string shown = Loaded.RunExample("상점\n위성\n정렬 가격\n구매 철제삽 2\n확\n구매 철제삽 3\n확\n항로 실험실\n확\n항로 엠브리온\n생물도감\n스캔\n보관함\n",
            new (string, string)[0], "--with", "TerminalFormatter");
        Assert.Contains("  위성 목록\n", shown);
        // Two shovels at $30 cost $60 and leave $40, so credits started at $100.
        Assert.Contains("  구매 확인\n\n<pos=2%>상품:<pos=30%>철제 삽\n<pos=2%>수량:<pos=30%>2\n<pos=2%>총액:<pos=30%>$60 (구매 후 $40)\n", shown);
        Assert.Contains("  구매 완료\n\n<pos=2%>상품:<pos=30%>철제 삽\n<pos=2%>수량:<pos=30%>2\n<pos=2%>총액:<pos=30%>$60\n<pos=2%>크레딧:<pos=30%>$40\n", shown);
        // Three more shovels would cost $90, which is more than the remaining $40, so the
        // insufficient-credits page appears.
        Assert.Contains("  크레딧 부족\n\n<pos=2%>총액:<pos=30%>$90\n<pos=2%>크레딧:<pos=30%>$40\n", shown);
        Assert.Contains("  항로 설정 확인\n\n<pos=2%>위성:<pos=30%>41-실험실\n<pos=2%>날씨:<pos=30%>비\n<pos=2%>총액:<pos=30%>$0 (항로 설정 후 $40)\n", shown);
        Assert.Contains("  항로 설정 완료\n\n<pos=2%>위성:<pos=30%>41-실험실\n", shown);
        Assert.Contains("  잠긴 항로\n\n<pos=2%>위성:<pos=30%>5-엠브리온\n", shown);
        Assert.Contains("  생물도감\n\n스캔 #0: 올무벼룩\n", shown);
        // The two scrap values, $40 and $80, add up to the roughly $120 in the summary line.
        Assert.Contains("<pos=2%>금괴<pos=61%>$40\n<pos=2%>큰 차축<pos=61%>$80\n\n스크랩 2개 발견 (약 $120).", shown);
        Assert.Contains("  보관함\n\n<pos=2%>레코드 플레이어\n<pos=2%>아늑한 조명\n", shown);
        Assert.Contains("<pos=2%>이름<pos=61%>가격\n<pos=2%>* 무전기<pos=61%>$12", shown);
        Assert.Contains("<pos=2%>* 철제 삽<pos=61%>$30", shown);
        Assert.Contains("<pos=2%>41-실험실<pos=43%>비", shown);
        // After "정렬 가격", the list is ordered by ascending price: $12, then $15.
        Assert.Contains("정렬: 가격\n\n<pos=2%>이름<pos=61%>가격\n<pos=2%>* 무전기<pos=61%>$12\n<pos=2%>* 손전등<pos=61%>$15\n<pos=2%>* 프로 손전등", shown);
        Terminal terminal = ShipTerminal.Create();
        terminal.screenText.text = "정렬 가격";
        terminal.textAdded = 5;
        TerminalNode page = null;
        // The parser patch receives the Korean sort command, returns false and stores the sort
        // option as "price".
        Assert.False(TerminalParsePlayerSentencePatch.GameMethodPatch(terminal, ref page));
        Assert.Equal("price", TerminalParsePlayerSentencePatch.Options["sort"]);
        // The sample has three lines, mixing Korean and ASCII, and the result is 3.
        Assert.Equal(3, TerminalScrollMousePatch.ScrollMouse_performed("가나다\n라마바\nabc"));
        Assert.True(LocalizationApi.FormatterInputPatched && LocalizationApi.FormatterScrollPatched);
    }

    [Theory]
    [InlineData(2, "Store", new[] { 2, 61 })]
    [InlineData(4, "Store", new[] { 2, 61, 72, 83 })]
    [InlineData(3, "Moons", new[] { 2, 43, 62 })]
    [InlineData(2, "Buy", new[] { 2, 30 })]
    [InlineData(0, "Store", new int[0])]
    public void FormatterColumnStopsRules(int count, string page, int[] stops)
    {
        // Stops depend on the page and column count: two Store columns are 2 and 61, four add 72
        // and 83, and zero columns give an empty array.
        Assert.Equal(stops, ScrapDisplayPlugin.FormatterColumnStops(count, page));
    }

    [Fact]
    public void AppendTerminalCellShrinksOnlyWhatDoesNotFit()
    {
        var output = new StringBuilder();
        ScrapDisplayPlugin.AppendTerminalCell(output, "<b>Short</b>", 2, 61);
        ScrapDisplayPlugin.AppendTerminalCell(output, new string('x', 40), 2, 61);
        ScrapDisplayPlugin.AppendTerminalCell(output, "abcd", 0, 1);
        // A cell that fits gets only its pos tag, and the bold markup does not stop "Short" from
        // fitting. Forty characters between 2 and 61 are wrapped in size 62%. Four characters in a
        // width of 1 get 75%.
        Assert.Equal("<pos=2%><b>Short</b><pos=2%><size=62%>" + new string('x', 40) + "</size><pos=0%><size=75%>abcd</size>", output.ToString());
    }

    [Theory]
    [InlineData("Experimentation", 0, "Moons", "", "실험실")]
    [InlineData("Rainy, Foggy", 2, "Moons", "", "비, 안개")]
    [InlineData("Stormy", 1, "Route", "WEATHER:", "폭풍")]
    [InlineData("56-Vow", 1, "Route", "PLANET:", "56-보우")]
    [InlineData("Shovels", 1, "Buy", "ITEM:", "철제 삽")]
    [InlineData("Moon rebooted.", 0, "Route", "", "현지 시스템이 최근에 재시작되었습니다.")]
    [InlineData("Two-handed?", 3, "Scan", "", "양손 사용")]
    [InlineData("* Shovel", 0, "Store", "", "* 철제 삽")]
    [InlineData("Shovel", 1, "Store", "", "Shovel")]
    [InlineData("Price", 1, "Store", "", "가격")]
    [InlineData("[SUITS]", 0, "Store", "", "[의상]")]
    [InlineData("* Pro-flashlight   <i>-20%", 0, "Store", "", "* 프로 손전등 <i>-20%")]
    [InlineData("Gold bar -10% (sale)", 0, "Scan", "", "금괴 -10% (sale)")]
    [InlineData("Gold bar", 0, "Storage", "", "Gold bar")]
    public void TranslateFormatterCellRules(string cell, int column, string page, string label, string shown)
    {
        // Store column 1 keeps its raw name ("Shovel") while the header "Price" translates.
        // Bullets and brackets keep their markers. Extra spaces before a discount tag collapse to
        // one. The ITEM: label turns the plural "Shovels" into the singular name. Storage names
        // stay in English.
        Assert.Equal(shown, ScrapDisplayPlugin.TranslateFormatterCell(cell, column, page, label));
    }

    [Theory]
    [InlineData("SORT: price", "SORT: 가격")]
    [InlineData("FILTER: <color=red>weather</color>", "FILTER: <color=red>날씨</color>")]
    [InlineData("PREVIEW: name none", "PREVIEW: 이름 없음")]
    [InlineData("CREDITS: price", "CREDITS: price")]
    public void TranslateFormatterDetailRules(string detail, string shown)
    {
        // Only the value after a known label translates; the label stays in English, colour tags
        // survive, and the CREDITS value is left alone.
        Assert.Equal(shown, ScrapDisplayPlugin.TranslateFormatterDetail(detail));
    }

    [Theory]
    [InlineData("정렬 가격", "sort price")]
    [InlineData("필터 날씨", "filter weather")]
    [InlineData("미리보기 번호와 이름", "preview namenumbered")]
    [InlineData("sort 난이도", "sort difficulty")]
    [InlineData("정렬가격", "정렬가격")]
    [InlineData("상점", "상점")]
    public void TranslateTerminalUtilsInputRules(string typed, string sent)
    {
        // The first word picks the command and the rest is its argument; a Korean argument becomes
        // its English keyword, even after an English command. Without a space ("정렬가격"), or for
        // other words such as "상점", the input passes through unchanged.
        Assert.Equal(sent, ScrapDisplayPlugin.TranslateTerminalUtilsInput(typed));
    }
}

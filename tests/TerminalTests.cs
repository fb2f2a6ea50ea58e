/*
 * Submits typed lines to one shared terminal and checks that Korean commands reach the parser in
 * English and that pages and replies come back in Korean. The terminal is static, and orders and
 * credits carry over from one submit to the next, so the steps of the command test depend on their
 * order.
 */
using LCKP;
using Xunit;

public class TerminalTests
{
    /// <summary>
    /// Shared by every test in the class, so credits and pending orders persist across calls.
    /// </summary>
    static readonly Terminal Terminal = ShipTerminal.Create();

    static string Type(string line) { return ShipTerminal.Submit(Terminal, line); }

    [Fact]
    public void PagesShowInKorean()
    {
        string store = Type("상점");
        Assert.Contains("<pos=2%>* 철제 삽<pos=57%>가격: $30", store);
        Assert.Contains("(20% 할인!)", store);
        Assert.Contains("* 실험실 (비)", Type("위성"));
        Assert.Contains("생물 파일을 보려면 이름 뒤에 \"정보\"를 입력하세요.\n---------------------------------\n\n* 올무벼룩", Type("생물도감"));
    }

    [Fact]
    public void KoreanCommandsReachTheParserInEnglish()
    {
        Assert.Contains("주문 요청: 무전기 수량: 2.", Type("구매 무전기 2"));
        Assert.Contains("주문 완료: 무전기 2개 남은 크레딧: $76.", Type("확"));
        // After the radio purchase, three shovels cost more than the remaining credits, so the
        // next confirm reports the shortfall with both amounts.
        Type("구매 철제삽 3");
        Assert.Contains("크레딧이 부족하여 주문할 수 없습니다!\n보유 크레딧: $76. 총 주문 금액: $90.", Type("확"));
        Assert.Contains("41-실험실 항로 설정 비용", Type("항로 실험실"));
        Assert.Contains("주문이 취소되었습니다.", Type("ㄴㄴ"));
        Assert.Contains("거대한 개미가 있으니 조심하세요.", Type("실험실 정보"));
        Assert.Contains("오늘 처음으로 함선에 탔다.", Type("보기 첫 번째 기록"));
        Assert.Contains("명령 대상이 없거나", Type("바나나"));
        // An empty line gets the same unknown-command reply as an unmatched word.
        Assert.Contains("명령 대상이 없거나", Type(""));
    }

    /// <summary>
    /// Short Korean yes and no forms, in both compatibility and conjoining jamo, map to confirm and
    /// deny. An item name alone implies buy, and a moon name alone implies route. An info word
    /// after the noun moves before it, a sort argument with no match passes through untranslated,
    /// and English input is left as it is.
    /// </summary>
    [Theory]
    [InlineData("ㅇㅇ", "confirm")]
    [InlineData("ᄀᄀ", "confirm")]
    [InlineData("ㄴㄴ", "deny")]
    [InlineData("해고", "eject")]
    [InlineData("철제삽 3", "buy shovel 3")]
    [InlineData("구매 프로 손전등 2", "buy pro-flashlight 2")]
    [InlineData("어슈어런스 정보", "info assurance")]
    [InlineData("보우", "route vow")]
    [InlineData("정렬 가격", "sort 가격")]
    [InlineData("hello", "hello")]
    public void TranslateTerminalInputRules(string typed, string sent)
    {
        Assert.Equal(sent, ScrapDisplayPlugin.TranslateTerminalInput(typed, Terminal));
    }

    /// <summary>
    /// A Korean fragment must be at least two syllables long and match exactly one noun of the
    /// verb. A single syllable gives null, and a fragment that fits two nouns gives null until more
    /// words narrow it to one.
    /// </summary>
    [Fact]
    public void ResolveTerminalNounNeedsTwoSyllablesAndOneMatch()
    {
        TerminalKeyword[] keywords = Terminal.terminalNodes.allKeywords;
        Assert.Null(ScrapDisplayPlugin.ResolveTerminalNoun(keywords, "buy", "삽", false));
        Assert.Equal("shovel", ScrapDisplayPlugin.ResolveTerminalNoun(keywords, "buy", "철제", false));
        Assert.Equal("vow", ScrapDisplayPlugin.ResolveTerminalNoun(keywords, "route", "보우", true));
        Assert.Null(ScrapDisplayPlugin.ResolveTerminalNoun(keywords, "route", "보", true));
        var buy = new TerminalKeyword { word = "buy", isVerb = true, compatibleNouns = new[]
        {
            new CompatibleNoun { noun = new TerminalKeyword { word = "bunny suit" }, result = new TerminalNode() },
            new CompatibleNoun { noun = new TerminalKeyword { word = "bun" }, result = new TerminalNode() }
        } };
        Assert.Null(ScrapDisplayPlugin.ResolveTerminalNoun(new[] { buy }, "buy", "토끼", false));
        Assert.Equal("bun", ScrapDisplayPlugin.ResolveTerminalNoun(new[] { buy }, "buy", "토끼 귀", false));
    }
}

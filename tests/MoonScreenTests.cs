/*
 * Lands on moons with a fixed description and weather, and checks the Korean orbit screen, landing
 * header, risk label and quota monitors. It then pins the helpers behind them one rule at a time.
 * Each Land call sets a new current level, refreshes the map screen, clears the planet header and
 * starts the opening-doors coroutine, so every landing text is rebuilt from scratch. The moon-name
 * setting is static, so the test that turns it off restores it in a finally block so that later
 * tests do not see English names.
 */
using System;
using LCKP;
using TMPro;
using UnityEngine;
using Xunit;

public class MoonScreenTests
{
    /// <summary>
    /// The description has three labelled lines. A known moon gets a Korean summary in their place,
    /// while an unknown moon keeps the lines with translated labels and mostly English values.
    /// </summary>
    static SelectableLevel Land(string planet, string weather = "Foggy")
    {
        Loaded.Round.currentLevel = new SelectableLevel
        {
            PlanetName = planet, currentWeather = weather, riskLevel = "Safe",
            LevelDescription = "POPULATION: Abandoned.\nCONDITIONS: Forested canyon.\nFAUNA: Varied."
        };
        Loaded.Round.SetMapScreenInfoToCurrentLevel();
        // The header is cleared so the assertions see only the text written by the doors sequence.
        Loaded.Hud.planetInfoHeaderText.text = "";
        Loaded.Round.StartCoroutine(Loaded.Round.openingDoorsSequence());
        return Loaded.Round.currentLevel;
    }

    /// <summary>
    /// Finds the hazard caption by object name among the intro animator's text children, including
    /// inactive ones.
    /// </summary>
    static string Hazard() { return Array.Find(Loaded.Hud.planetIntroAnimator.GetComponentsInChildren<TMP_Text>(true), text => text.name == "HazardLabel").text; }

    [Fact]
    public void MapScreenLandingAndMonitorsReadInKorean()
    {
        Land("20-Adamance");
        Assert.StartsWith("궤도 비행 중: 20-아담스 (Adamance)\n유해생물이 적었던 이전 시즌들과 달리 생명체가 우글거립니다.", Loaded.Round.screenLevelDescription.text);
        Assert.EndsWith("\n날씨: 안개", Loaded.Round.screenLevelDescription.text);
        Assert.Equal("행성: 20-아담스 (Adamance)", Loaded.Hud.planetInfoHeaderText.text);
        Assert.StartsWith("유해생물이 적었던", Loaded.Hud.planetInfoSummaryText.text);
        Assert.Equal("안전", Loaded.Hud.planetRiskLevelText.text);
        Assert.Equal("위험도:", Hazard());
        Land("68-Artifice");
        Assert.Contains("\n지상은 지금 매우 황량하고 적대적입니다. 생각보다 이쪽이 안전합니다.\n날씨: 안개", Loaded.Round.screenLevelDescription.text);
        Assert.StartsWith("지상은 지금 매우 황량하고 적대적입니다. 생각보다 이쪽이 안전합니다.\n", Loaded.Hud.planetInfoSummaryText.text);
        // An unknown weather name stays in English after the translated label.
        Land("20-Adamance", "Meteor Shower");
        Assert.EndsWith("날씨: Meteor Shower", Loaded.Round.screenLevelDescription.text);
        // A new time-of-day object refreshes the quota monitors, which are rebuilt in Korean with
        // the amounts and day count kept.
        new GameObject("TimeOfDay").AddComponent<TimeOfDay>().UpdateProfitQuotaCurrentTime();
        Assert.Equal("수익 할당량:\n$0 / $130", Loaded.Round.profitQuotaMonitorText.text);
        Assert.Equal("마감:\n3일", Loaded.Round.deadlineMonitorText.text);
        Loaded.Hud.DisplayDaysLeft(3);
        Assert.Equal("3일 남음", Loaded.Hud.profitQuotaDaysLeftText.text);
        Assert.Contains(Loaded.Hud.reachedProfitQuotaAnimator.GetComponentsInChildren<TMP_Text>(true), text => text.text == "수익 할당량 달성까지");
    }

    [Fact]
    public void EnglishNamesStayWhenTheSettingIsOffOrTheMoonIsUnknown()
    {
        ScrapDisplayPlugin.translateMoonNames.Value = false;
        try
        {
            Land("20-Adamance");
            Assert.StartsWith("궤도 비행 중: 20-Adamance\n", Loaded.Round.screenLevelDescription.text);
            Assert.Equal("행성: 20-Adamance", Loaded.Hud.planetInfoHeaderText.text);
        }
        finally { ScrapDisplayPlugin.translateMoonNames.Value = true; }
        // For an unknown moon the name stays as given, and only known values such as the
        // population word are translated.
        Land("7-Dusk");
        Assert.Equal("궤도 비행 중: 7-Dusk\n인구: 버려짐.\n환경: Forested canyon.\n동물상: Varied.\n날씨: 안개", Loaded.Round.screenLevelDescription.text);
    }

    /// <summary>
    /// The bilingual form, a Korean name with the English one in brackets, is used only when the
    /// displayed name matches the planet and the moon is known. A mismatch or an unknown moon
    /// returns the displayed text unchanged.
    /// </summary>
    [Theory]
    [InlineData("20-Adamance", "20-Adamance", "20-아담스 (Adamance)")]
    [InlineData("20-Adamance", "6-Experimentation", "20-Adamance")]
    [InlineData("7-Dusk", "7-Dusk", "7-Dusk")]
    [InlineData("Researcher_6_x1753B", "Researcher_6_x1753B", "연구 기지 xB (ResearcherxB)")]
    public void BilingualMoonNameRules(string displayed, string planet, string shown)
    {
        Assert.Equal(shown, ScrapDisplayPlugin.BilingualMoonName(displayed, planet));
    }

    /// <summary>
    /// The leading number, a hyphen or en dash, and a following number group with its space are
    /// stripped, along with leading spaces. A null planet gives an empty string.
    /// </summary>
    [Theory]
    [InlineData("20-Adamance", "Adamance")]
    [InlineData("41–Experimentation", "Experimentation")]
    [InlineData("8-1 Name", "Name")]
    [InlineData(" 5 Embrion", "Embrion")]
    [InlineData(null, "")]
    public void GetMoonNameDropsTheNumber(string planet, string moon)
    {
        Assert.Equal(moon, ScrapDisplayPlugin.GetMoonName(planet));
    }

    /// <summary>
    /// The English text is found even though the screen breaks it over lines with extra spaces and
    /// a different first-letter case, and the whole wrapped span is replaced by the Korean line. An
    /// empty English text leaves the input as it was.
    /// </summary>
    [Fact]
    public void ReplaceMoonDescriptionMatchesRewrappedText()
    {
        Assert.Equal("A\n번역\nB", ScrapDisplayPlugin.ReplaceMoonDescription("A\nfirst  line\n  wraps here\nB", "First line wraps here", "번역"));
        Assert.Equal("same", ScrapDisplayPlugin.ReplaceMoonDescription("same", "", "번역"));
    }

    /// <summary>
    /// Each row is checked in both directions, so an already Korean line must come back unchanged.
    /// The value may follow a literal backslash-n or sit inside a color tag, and an unknown weather
    /// keeps its English word.
    /// </summary>
    [Theory]
    [InlineData("WEATHER: Rainy", "날씨: 비")]
    [InlineData("WEATHER:\\nEclipsed", "날씨:\\n일식")]
    [InlineData("WEATHER: <color=#FF0000>Stormy</color>", "날씨: <color=#FF0000>폭풍</color>")]
    [InlineData("WEATHER: Meteor", "날씨: Meteor")]
    [InlineData("날씨: 비", "날씨: 비")]
    public void TranslateWeatherLineRules(string line, string shown)
    {
        Assert.Equal(shown, ScrapDisplayPlugin.TranslateWeatherLine(line));
        Assert.Equal(shown, ScrapDisplayPlugin.TranslateWeatherLine(shown));
    }

    /// <summary>
    /// The day count gets the Korean day suffix whether it reads DAY or days, and the two-line
    /// quota label is merged into one Korean label.
    /// </summary>
    [Theory]
    [InlineData("DEADLINE:\n1 DAY", "마감:\n1일")]
    [InlineData("PROFIT\nQUOTA:\n$0 / $130", "수익 할당량:\n$0 / $130")]
    [InlineData("DEADLINE:\n12 days", "마감:\n12일")]
    [InlineData("DEADLINE:\n NOW", "마감:\n지금")]
    public void TranslateQuotaTextCountsDays(string monitor, string shown)
    {
        Assert.Equal(shown, ScrapDisplayPlugin.TranslateQuotaText(monitor));
    }

    /// <summary>
    /// A second call after landing changes nothing: the risk text set back to English stays
    /// English, and the header keeps its landing value.
    /// </summary>
    [Fact]
    public void TranslateLandingInfoRunsOnce()
    {
        Land("20-Adamance");
        Loaded.Hud.planetRiskLevelText.text = "Safe";
        ScrapDisplayPlugin.TranslateLandingInfo();
        Assert.Equal("행성: 20-아담스 (Adamance)", Loaded.Hud.planetInfoHeaderText.text);
        Assert.Equal("Safe", Loaded.Hud.planetRiskLevelText.text);
    }
}

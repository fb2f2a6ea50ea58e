/*
 * Checks that loading leaves the banner and no warning in the log and registers the plugin
 * instance. It then runs the example twice to show that the settings file switches moon names and
 * command labels back to English.
 */
using LCKP;
using Xunit;

public class LoadTests
{
    [Fact]
    public void LoadingInstallsEveryPatchAndLogsTheBanner()
    {
        Assert.Contains("LCKP 1.0.15: vanilla localization, fonts and TerminalFormatter compatibility.", Loaded.Log);
        Assert.DoesNotContain("[Warning", Loaded.Log);
        Assert.Contains("BaconTerminal compatibility: Korean pages", Loaded.Log);
        Assert.Same(Loaded.Plugin, ScrapDisplayPlugin.instance);
    }

    [Fact]
    public void TheSettingsFileTurnsTheSettingsOff()
    {
        Assert.True(ScrapDisplayPlugin.translateMoonNames.Value);
        string english = Loaded.RunExample("위성\n도움말\n", new[] { ("dravatia.lckp.cfg", "[Terminal]\nTranslateMoonNames = false\nTranslateCommandLabels = false\n") });
        Assert.Contains("* Experimentation (비)", english);
        Assert.Contains(">MOONS", english);
        // An empty file list means default settings, so both moon names and command labels come
        // out in Korean.
        string korean = Loaded.RunExample("위성\n도움말\n", new (string, string)[0]);
        Assert.Contains("* 실험실 (비)", korean);
        Assert.DoesNotContain("BaconTerminal", korean);
        Assert.Contains(">위성", korean);
    }
}

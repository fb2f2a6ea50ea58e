/*
 * Drives the main menu, pause menu, save slot, key remap and settings components through their
 * start and update calls, and checks that each visible label is replaced with its Korean text.
 * Labels are bare text components under ad-hoc parents. The expected results show that lobby
 * names, input-field text and player-list entries are left alone even when they match a known
 * phrase. A rule table pins the string translator on its own, and a last test shows that dropdowns
 * are chosen by object name as well as by option text.
 */
using System.Linq;
using LCKP;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Creates a named TextMeshPro label under parent with the given starting text, and returns it
    /// so a test can assign it to a component field and read it back after translation.
    /// </summary>
    static TextMeshProUGUI Label(GameObject parent, string text, string name = "Label")
    {
        TextMeshProUGUI label = new GameObject(name, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// Builds a dropdown whose options are the given strings and whose caption starts as the first
    /// one, so a test can check options and caption together. At least one option is required
    /// because options[0] is read.
    /// </summary>
    static TMP_Dropdown Dropdown(GameObject parent, string name, params string[] options)
    {
        TMP_Dropdown dropdown = new GameObject(name, parent).AddComponent<TMP_Dropdown>();
        dropdown.options.AddRange(options.Select(option => new TMP_Dropdown.OptionData(option)));
        dropdown.captionText = Label(dropdown.gameObject, options[0], "Caption");
        return dropdown;
    }

    /// <summary>
    /// Adds a T component on a fresh object named after the type, placed under parent when one is
    /// given.
    /// </summary>
    static T Add<T>(GameObject parent = null) where T : Component, new() { return new GameObject(typeof(T).Name, parent).AddComponent<T>(); }

    [Fact]
    public void MenusReadInKorean()
    {
        SceneManager.LoadScene("MainMenu");
        MenuManager menu = Add<MenuManager>();
        menu.loadingText = Label(menu.gameObject, "");
        menu.menuNotificationText = Label(menu.gameObject, "");
        menu.menuNotificationButtonText = Label(menu.gameObject, "");
        GameObject canvas = new GameObject("Canvas");
        // Two known phrases and one phrase with no entry; the last must come back unchanged.
        TextMeshProUGUI host = Label(canvas, "> Host"), back = Label(canvas, "[ Back ]"), unknown = Label(canvas, "Mystery label");
        // The lobby slot name and the input-field text both match menu phrases but are expected to
        // stay in English after Start.
        LobbySlot slot = Add<LobbySlot>(canvas);
        slot.LobbyName = Label(slot.gameObject, "Host");
        slot.playerCount = Label(slot.gameObject, "");
        TMP_InputField input = Add<TMP_InputField>(canvas);
        input.textComponent = Label(input.gameObject, "Back");
        TMP_Dropdown fullscreen = Dropdown(canvas, "FullscreenMode", "Fullscreen", "Windowed");
        // Every label checked below is built before this call, because Start is what rewrites
        // them.
        menu.Start();
        Assert.Equal(new[] { "> 호스트", "[ 뒤로 ]", "Mystery label", "Host", "Back" }, new[] { host, back, unknown, slot.LobbyName, input.textComponent }.Select(text => text.text));
        Assert.Equal(new[] { "전체 화면", "창 모드" }, fullscreen.options.Select(option => option.text));
        Assert.Equal("전체 화면", fullscreen.captionText.text);
        // The notification is a formatted message, and both version numbers must carry into the
        // Korean sentence. The button label is translated separately.
        menu.DisplayMenuNotification("The server host is playing on version 50 while you are on version 49.", "[ Back ]");
        Assert.Equal("방장은 버전 50을 사용 중입니다. 내 버전은 49입니다.", menu.menuNotificationText.text);
        Assert.Equal("[ 뒤로 ]", menu.menuNotificationButtonText.text);
        // A count of 3 of 4 players is rebuilt in the Korean count format.
        slot.OnLobbyDataRefresh(3, 4);
        Assert.Equal("인원: 3 / 4", slot.playerCount.text);
        // The loading text changes twice, once when hosting starts and again when the delayed
        // scene coroutine starts, and each step has its own Korean line.
        menu.StartHosting();
        Assert.Equal("서버를 시작하는 중...", menu.loadingText.text);
        menu.StartCoroutine(menu.delayedStartScene());
        Assert.Equal("불러오는 중...", menu.loadingText.text);

        QuickMenuManager pause = Add<QuickMenuManager>();
        pause.menuContainer = new GameObject("MenuContainer", pause.gameObject);
        pause.playerListPanel = new GameObject("PlayerList", pause.menuContainer);
        pause.kickNotificationText = Label(pause.gameObject, "");
        // The player-list entry reads Resume like the menu button, but only the copy under the
        // menu container is translated, so player-list text is skipped.
        TextMeshProUGUI resume = Label(pause.menuContainer, "Resume"), crew = Label(pause.playerListPanel, "CREW:"), player = Label(pause.playerListPanel, "Resume");
        pause.Start();
        Assert.Equal(new[] { "계속하기", "승무원:", "Resume" }, new[] { resume, crew, player }.Select(text => text.text));
        // The kicked player's name is kept as given, and the Korean suffix follows it.
        pause.KickUserFromServer("Bob");
        Assert.Equal("Bob 님이 추방되었습니다.", pause.kickNotificationText.text);

        SaveFileUISlot save = Add<SaveFileUISlot>();
        save.fileStatsText = Label(save.gameObject, "");
        // Days spent is formatted into the stats text when the slot is enabled, so it must be set
        // before OnEnable.
        save.daysSpent = 12;
        save.OnEnable();
        Assert.Equal("12일", save.fileStatsText.text);
        KepRemapPanel keys = Add<KepRemapPanel>();
        // A remappable control named Jump gets its Korean label from the control name when the
        // keybind UI loads.
        keys.remappableKeys.Add(new RemappableKey { ControlName = "Jump" });
        keys.LoadKeybindsUI();
        Assert.Equal("점프", keys.keySlots[0].text);
        IngamePlayerSettings settings = Add<IngamePlayerSettings>();
        settings.settingsOptionText = Label(settings.gameObject, "");
        // The settings option text is translated with the same words as the fullscreen dropdown.
        settings.SetSettingsOptionsText(0, "Windowed");
        Assert.Equal("창 모드", settings.settingsOptionText.text);
    }

    /// <summary>
    /// Each row pairs raw text with the translator's result. Surrounding spaces and newlines
    /// survive, and prompt or bracket marks stay around the translated word. The version and
    /// player-count messages keep their values in place, and the collected-amount line moves the
    /// dollar value after a Korean label. Text with no entry, or only whitespace, comes back
    /// unchanged.
    /// </summary>
    [Theory]
    [InlineData("Back", "뒤로")]
    [InlineData("  Back \n", "  뒤로 \n")]
    [InlineData("> Host", "> 호스트")]
    [InlineData("[Back]", "[뒤로]")]
    [InlineData("The server host is playing on version v1 while you are on version v2.", "방장은 버전 v1을 사용 중입니다. 내 버전은 v2입니다.")]
    [InlineData("Players: 3 / 4", "인원: 3 / 4")]
    [InlineData("$1,250 Collected", "수집액: $1,250")]
    [InlineData("Do you want to delete File 2?", "저장 파일 2을 삭제하시겠습니까?")]
    [InlineData("Mystery label", "Mystery label")]
    [InlineData(" ", " ")]
    public void TranslateVanillaMenuTextRules(string text, string shown)
    {
        Assert.Equal(shown, ScrapDisplayPlugin.TranslateVanillaMenuText(text));
    }

    /// <summary>
    /// In the menu test the Fullscreen option was translated under the name FullscreenMode. Here
    /// the same option under a generic name, and Windowed under the name Quality, both stay
    /// English, while sort options are translated despite the generic name.
    /// </summary>
    [Fact]
    public void OnlySettingsAndLobbySortDropdownsAreTranslated()
    {
        GameObject root = new GameObject("Root");
        TMP_Dropdown sort = Dropdown(root, "Dropdown", "Sort: near", "Sort: far");
        TMP_Dropdown other = Dropdown(root, "Dropdown", "Fullscreen");
        TMP_Dropdown named = Dropdown(root, "Quality", "Windowed");
        ScrapDisplayPlugin.TranslateMenuTree(root, null);
        Assert.Equal(new[] { "정렬: 가까운 순", "정렬: 먼 순" }, sort.options.Select(option => option.text));
        Assert.Equal("Fullscreen", other.options[0].text);
        Assert.Equal("Windowed", named.options[0].text);
    }
}

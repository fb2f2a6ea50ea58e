// Stand-in for the game's own classes (global namespace and GameNetcodeStuff): plain bodies that
// show their texts on the fields the plugin reads, holding the literals, field reads and calls that
// its patches look for. The host (the example or a test) builds the scene, the terminal's content
// and the items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GameNetcodeStuff;
using TMPro;
using UnityEngine;

public class Item : ScriptableObject
{
    public string itemName;
}

public class AllItemsList : ScriptableObject
{
    public List<Item> itemsList = new List<Item>();
}

public class GrabbableObject : MonoBehaviour
{
    public Item itemProperties;
    public int scrapValue;

    /// <summary>
    /// Empty in this stub, while the game's GrabbableObject.Start sets the item up when it spawns,
    /// so none of that setup happens here.
    /// </summary>
    public void Start() { }
}

public class InteractTrigger : MonoBehaviour
{
    public string hoverTip;
}

public class ScanNodeProperties : MonoBehaviour
{
    public string headerText;
    public string subText;
    public int nodeType;
}

public class SelectableLevel : ScriptableObject
{
    public string PlanetName;
    public string LevelDescription;
    public string riskLevel;
    /// <summary>
    /// A string in this stub, while the game's SelectableLevel holds the weather as a
    /// LevelWeatherType enum value, whose None member means no weather.
    /// </summary>
    public string currentWeather = "None";
}

[Serializable]
public class PlayerLevel
{
    public string levelName;
}

[Serializable]
public class DialogueSegment
{
    public string speakerText;
    public string bodyText;
}

[Serializable]
public class ScrapItemHUDDisplay
{
    public TextMeshProUGUI headerText;
    public TextMeshProUGUI valueText;
}

public class HUDManager : MonoBehaviour
{
    public static HUDManager Instance;

    public Animator HUDAnimator, LoadingScreen, gameOverAnimator, endgameStatsAnimator, playersFiredAnimator,
        playerLevelBoxAnimator, reachedProfitQuotaAnimator, meteorShowerGraphicAnimator, radiationGraphicAnimator,
        planetIntroAnimator, moneyRewardsAnimator;
    public TextMeshProUGUI chatText, clockNumber, totalValueText, moneyRewardsListText, moneyRewardsTotalText,
        playerLevelText, planetInfoHeaderText, planetInfoSummaryText, planetRiskLevelText, buildModeControlTip,
        weightCounter, profitQuotaDaysLeftText, holdButtonToEndGameEarlyVotesText, spectatorTipText, spectatingPlayerText,
        tipsPanelHeader, tipsPanelBody, globalNotificationText, statusEffectText, loadingText, statsNotesText,
        penaltyText, challengeResultText, dialogueSpeakerText, dialogueBodyText;
    public TMP_InputField chatTextField;
    public TextMeshProUGUI[] controlTipLines;
    public ScrapItemHUDDisplay[] ScrapItemBoxes;
    public readonly List<ScanNodeProperties> nodesOnScreen = new List<ScanNodeProperties>();
    public readonly List<TextMeshProUGUI> scanHeaderTexts = new List<TextMeshProUGUI>();
    public readonly List<TextMeshProUGUI> scanSubTexts = new List<TextMeshProUGUI>();
    public int totalScrapScanned;
    public int playersAlive = 4;

    /// <summary>
    /// Builds the HUD the game's prefab holds: each panel under its animator, with its labels.
    /// </summary>
    void Awake()
    {
        Instance = this;
        HUDAnimator = Panel("HUD");
        clockNumber = Text(HUDAnimator, "ClockNumber");
        weightCounter = Text(HUDAnimator, "WeightCounter");
        controlTipLines = new[] { Text(HUDAnimator, "ControlTip1"), Text(HUDAnimator, "ControlTip2"), Text(HUDAnimator, "ControlTip3") };
        buildModeControlTip = Text(HUDAnimator, "BuildModeControlTip");
        holdButtonToEndGameEarlyVotesText = Text(HUDAnimator, "VotesText");
        spectatorTipText = Text(HUDAnimator, "SpectatorTip");
        spectatingPlayerText = Text(HUDAnimator, "SpectatingPlayer");
        tipsPanelHeader = Text(HUDAnimator, "TipHeader");
        tipsPanelBody = Text(HUDAnimator, "TipBody");
        globalNotificationText = Text(HUDAnimator, "GlobalNotification");
        statusEffectText = Text(HUDAnimator, "StatusEffect");
        dialogueSpeakerText = Text(HUDAnimator, "DialogueSpeaker");
        dialogueBodyText = Text(HUDAnimator, "DialogueBody");
        chatText = Text(HUDAnimator, "ChatText");
        chatTextField = new GameObject("ChatTextField", HUDAnimator.gameObject).AddComponent<TMP_InputField>();
        chatTextField.textComponent = Text(chatTextField, "Text");
        GameObject scan = new GameObject("ScanInfo", HUDAnimator.gameObject);
        totalValueText = Text(scan.transform, "TotalValue");
        Text(scan.transform, "TotalText", "TOTAL:");
        ScrapItemBoxes = new[] { new ScrapItemHUDDisplay { headerText = Text(HUDAnimator, "ScrapHeader"), valueText = Text(HUDAnimator, "ScrapValue") } };
        LoadingScreen = Panel("LoadingScreen");
        loadingText = Text(LoadingScreen, "LoadingText");
        gameOverAnimator = Panel("GameOverScreen");
        endgameStatsAnimator = Panel("EndgameStats");
        Text(endgameStatsAnimator, "Header", "Performance Report");
        Text(endgameStatsAnimator, "DeceasedLabel", "Deceased");
        statsNotesText = Text(endgameStatsAnimator, "Notes");
        penaltyText = Text(endgameStatsAnimator, "Penalty");
        challengeResultText = Text(endgameStatsAnimator, "ChallengeResult");
        playersFiredAnimator = Panel("PlayersFired");
        Text(playersFiredAnimator, "FiredHeader", "YOU ARE FIRED.");
        Text(playersFiredAnimator, "FiredReason", "You did not meet the profit quota\nbefore the deadline.");
        playerLevelBoxAnimator = Panel("PlayerLevelBox");
        playerLevelText = Text(playerLevelBoxAnimator, "LevelText");
        reachedProfitQuotaAnimator = Panel("ReachedProfitQuota");
        Text(reachedProfitQuotaAnimator, "QuotaLabel", "TO MEET\nPROFIT QUOTA");
        profitQuotaDaysLeftText = Text(reachedProfitQuotaAnimator, "DaysLeft");
        meteorShowerGraphicAnimator = Panel("MeteorShower");
        radiationGraphicAnimator = Panel("Radiation");
        planetIntroAnimator = Panel("PlanetIntro");
        planetInfoHeaderText = Text(planetIntroAnimator, "PlanetHeader");
        planetInfoSummaryText = Text(planetIntroAnimator, "PlanetSummary");
        Text(planetIntroAnimator, "HazardLabel", "HAZARD LEVEL:");
        planetRiskLevelText = Text(planetIntroAnimator, "RiskLevel");
        moneyRewardsAnimator = Panel("MoneyRewards");
        Text(moneyRewardsAnimator, "Title", "Paycheck!");
        moneyRewardsListText = Text(moneyRewardsAnimator, "ItemList");
        moneyRewardsTotalText = Text(moneyRewardsAnimator, "Total");
    }

    Animator Panel(string name) { return new GameObject(name, gameObject).AddComponent<Animator>(); }

    static TextMeshProUGUI Text(Component parent, string name, string text = "")
    {
        TextMeshProUGUI label = new GameObject(name, parent.gameObject).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    public void Start() { }

    /// <summary>
    /// Only the scanned total is written here, while the game's HUDManager.Update drives much more
    /// of the HUD each frame.
    /// </summary>
    public void Update() { totalValueText.text = string.Format("${0}", totalScrapScanned); }

    public void SetClock(int hour, int minute)
    {
        clockNumber.text = string.Format("{0}:{1:00} {2}", (hour + 11) % 12 + 1, minute, hour < 12 ? "AM" : "PM");
    }

    public void ChangeControlTip(int toolTipNumber, string changeTo) { controlTipLines[toolTipNumber].text = changeTo; }

    public void ChangeControlTipMultiple(string[] toolTips, bool holdingItem, Item itemProperties)
    {
        if (holdingItem) controlTipLines[0].text = "Drop " + itemProperties.itemName + " : [G]";
        for (int index = 0; index < toolTips.Length && index + 1 < controlTipLines.Length; index++)
            controlTipLines[index + 1].text = toolTips[index];
    }

    public void UpdateScanNodes()
    {
        for (int index = 0; index < nodesOnScreen.Count; index++)
        {
            if (scanHeaderTexts.Count <= index)
            {
                scanHeaderTexts.Add(Text(HUDAnimator, "ScanHeader"));
                scanSubTexts.Add(Text(HUDAnimator, "ScanSubText"));
            }
            scanHeaderTexts[index].text = nodesOnScreen[index].headerText;
            scanSubTexts[index].text = nodesOnScreen[index].subText;
        }
    }

    public void DisplayCreditsEarning(int creditsEarned, GrabbableObject[] objectsSold, int newGroupCreditsAmount)
    {
        var list = new StringBuilder();
        foreach (GrabbableObject sold in objectsSold)
            list.Append(sold.itemProperties.itemName).Append(" : $").Append(sold.scrapValue).Append('\n');
        moneyRewardsListText.text = list.ToString();
        moneyRewardsTotalText.text = "TOTAL: $" + creditsEarned;
    }

    public void UpdateWeightCounter(float weight) { weightCounter.text = string.Format("{0} lb", weight); }

    public void SetShipLeaveEarlyVotesText(int votes)
    {
        holdButtonToEndGameEarlyVotesText.text = string.Format("({0}/{1} Votes)", votes, playersAlive);
    }

    public void DisplaySpectatorVoteTip() { spectatorTipText.text = "Tell autopilot ship to leave early : [RMB] (Hold)"; }

    public void SetSpectatingTextToPlayer(PlayerControllerB playerScript)
    {
        spectatingPlayerText.text = "(Spectating: " + playerScript.playerUsername + ")";
    }

    public void DisplayNewDeadline(int overtimeBonus)
    {
        globalNotificationText.text = string.Format("Overtime bonus: ${0}", overtimeBonus);
    }

    public void DisplayDaysLeft(int daysLeft)
    {
        profitQuotaDaysLeftText.text = string.Format(daysLeft == 1 ? "{0} Day Left" : "{0} Days Left", daysLeft);
    }

    public void FillEndGameStats(string[] notes)
    {
        statsNotesText.text = "Notes:\n" + string.Join("\n", notes.Select(note => "* " + note));
    }

    public void ShowPlayersFiredScreen(bool show) { playersFiredAnimator.gameObject.SetActive(show); }

    public void DisplayTip(string headerText, string bodyText)
    {
        tipsPanelHeader.text = headerText;
        tipsPanelBody.text = bodyText;
    }

    public void DisplayGlobalNotification(string displayText) { globalNotificationText.text = displayText; }

    public void DisplayStatusEffect(string statusEffect) { statusEffectText.text = statusEffect; }

    public void OnDeviceChange() { controlTipLines[0].text = "Scan : [RMB]"; }

    public void FillChallengeResultsStats(int scrapCollected)
    {
        challengeResultText.text = string.Format("Your scrap collected: ${0}", scrapCollected);
    }

    public void ApplyPenalty(int playersDead, int penaltyPercent)
    {
        penaltyText.text = string.Format("{0} casualties: -{1}%", playersDead, penaltyPercent);
    }

    /// <summary>
    /// A body brought back names the player it was; anything else names the item.
    /// </summary>
    public void DisplayNewScrapFound(GrabbableObject scrap, PlayerControllerB deadPlayer)
    {
        ScrapItemHUDDisplay box = ScrapItemBoxes[0];
        if (deadPlayer != null) box.headerText.text = deadPlayer.playerUsername + " collected!";
        else box.headerText.text = scrap.itemProperties.itemName + " collected!";
        box.valueText.text = string.Format("Value: ${0}", scrap.scrapValue);
    }

    public IEnumerator ReadOutDialogue(DialogueSegment[] dialogueArray)
    {
        foreach (DialogueSegment segment in dialogueArray)
        {
            dialogueSpeakerText.text = segment.speakerText;
            dialogueBodyText.text = segment.bodyText;
            yield return new WaitForSecondsRealtime(2);
        }
    }

    public void SetPlayerLevel(PlayerLevel level) { playerLevelText.text = level.levelName; }

    public IEnumerator SetPlayerLevelSmoothly(PlayerLevel level)
    {
        yield return new WaitForSecondsRealtime(1);
        playerLevelText.text = level.levelName;
    }
}

public class StartOfRound : MonoBehaviour
{
    public static StartOfRound Instance;

    public SelectableLevel currentLevel;
    public AllItemsList allItemsList;
    public TextMeshProUGUI screenLevelDescription, profitQuotaMonitorText, deadlineMonitorText;

    void Awake()
    {
        Instance = this;
        allItemsList = new AllItemsList();
        screenLevelDescription = new GameObject("ScreenLevelDescription", gameObject).AddComponent<TextMeshProUGUI>();
        profitQuotaMonitorText = new GameObject("ProfitQuotaMonitor", gameObject).AddComponent<TextMeshProUGUI>();
        deadlineMonitorText = new GameObject("DeadlineMonitor", gameObject).AddComponent<TextMeshProUGUI>();
    }

    public void Start() { }

    public void SetMapScreenInfoToCurrentLevel()
    {
        screenLevelDescription.text = "Orbiting: " + currentLevel.PlanetName + "\n" + currentLevel.LevelDescription
            + "\nWEATHER: " + currentLevel.currentWeather;
    }

    public IEnumerator openingDoorsSequence()
    {
        yield return new WaitForSecondsRealtime(1);
        HUDManager hud = HUDManager.Instance;
        hud.planetInfoHeaderText.text = "CELESTIAL BODY: " + currentLevel.PlanetName;
        hud.planetInfoSummaryText.text = currentLevel.LevelDescription + "\nWEATHER: " + currentLevel.currentWeather;
        hud.planetRiskLevelText.text = currentLevel.riskLevel;
        yield return new WaitForSecondsRealtime(3);
    }

    public void SceneManager_OnLoad(string sceneName) { HUDManager.Instance.loadingText.text = "LOADING WORLD..."; }

    public void SceneManager_OnLoadComplete1(string sceneName) { HUDManager.Instance.loadingText.text = "Waiting for crew..."; }

    public void FirePlayersAfterDeadlineClientRpc() { HUDManager.Instance.DisplayGlobalNotification("The crew has been fired."); }

    public void SetShipReadyToLand() { HUDManager.Instance.DisplayGlobalNotification("The ship is ready to land."); }

    public IEnumerator waitingForOtherPlayersToRevive()
    {
        yield return new WaitForSecondsRealtime(1);
        HUDManager.Instance.loadingText.text = "Waiting for crew...";
    }
}

public class TimeOfDay : MonoBehaviour
{
    public int profitQuota = 130;
    public int quotaFulfilled;
    public int daysUntilDeadline = 3;

    public void UpdateProfitQuotaCurrentTime()
    {
        StartOfRound.Instance.profitQuotaMonitorText.text = string.Format("PROFIT QUOTA:\n${0} / ${1}", quotaFulfilled, profitQuota);
        StartOfRound.Instance.deadlineMonitorText.text = "DEADLINE:\n" + daysUntilDeadline + (daysUntilDeadline == 1 ? " DAY" : " DAYS");
    }

    public void SetShipLeaveEarlyClientRpc(string timeToLeave)
    {
        HUDManager.Instance.DisplayGlobalNotification("WARNING! Please return by " + timeToLeave + ". A vote has been cast, and the autopilot ship will leave early.");
    }

    public void ShipFullCapacityMidnightClientRpc()
    {
        HUDManager.Instance.DisplayGlobalNotification("ALERT! The ship has reached full carrying capacity and cannot leave until items are removed!");
    }
}

public class ShipBuildModeManager : MonoBehaviour
{
    public void CreateGhostObjectAndHighlight()
    {
        HUDManager.Instance.buildModeControlTip.text = "Confirm: [B] | Rotate: [R] | Store: [X]";
    }
}

public class TerminalNode : ScriptableObject
{
    public string displayText;
    public int storyLogFileID = -1;
    public int creatureFileID = -1;
    public string creatureName;
    public int itemCost;
    /// <summary>
    /// Loading this node orders what the page before it asked for: its total is taken off the group's credits.
    /// </summary>
    public bool buyItems;
    public CompatibleNoun[] terminalOptions;
}

public class TerminalKeyword : ScriptableObject
{
    public string word;
    public bool isVerb;
    public CompatibleNoun[] compatibleNouns;
    public TerminalNode specialKeywordResult;
}

[Serializable]
public class CompatibleNoun
{
    public TerminalKeyword noun;
    public TerminalNode result;
}

public class TerminalNodesList : ScriptableObject
{
    public TerminalKeyword[] allKeywords = new TerminalKeyword[0];
    /// <summary>
    /// The not-found page, then the cannot-afford page.
    /// </summary>
    public List<TerminalNode> specialNodes = new List<TerminalNode>();
}

public class Terminal : MonoBehaviour
{
    public TerminalNodesList terminalNodes;
    public TMP_InputField screenText;
    public bool terminalInUse;
    public int textAdded;
    public int playerDefinedAmount = 1;
    public int groupCredits;
    public int totalCost;
    public TerminalNode currentNode;

    void Awake()
    {
        terminalNodes = new TerminalNodesList();
        screenText = new GameObject("ScreenText", gameObject).AddComponent<TMP_InputField>();
        screenText.textComponent = new GameObject("Text", screenText.gameObject).AddComponent<TextMeshProUGUI>();
    }

    public void BeginUsingTerminal()
    {
        terminalInUse = true;
        screenText.text = "Welcome to the FORTUNE-9 OS\nCourtesy of the Company\n\nType \"Help\" for a list of commands.\n\n";
        textAdded = 0;
    }

    /// <summary>
    /// The player pressed enter: the typed words choose the next page.
    /// </summary>
    public void OnSubmit()
    {
        TerminalNode node = ParsePlayerSentence();
        if (node != null) LoadNewNode(node);
    }

    public TerminalNode ParsePlayerSentence()
    {
        string typed = screenText.text.Substring(screenText.text.Length - Math.Min(textAdded, screenText.text.Length));
        string[] words = RemovePunctuation(typed).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return null;
        if (currentNode != null && currentNode.terminalOptions != null)
            foreach (CompatibleNoun option in currentNode.terminalOptions)
                if (option.noun.word.StartsWith(words[0], StringComparison.OrdinalIgnoreCase)) return option.result;
        TerminalKeyword first = Keyword(words[0]);
        if (first != null && first.isVerb && words.Length > 1)
        {
            TerminalKeyword noun = Keyword(string.Join(" ", words.Skip(1).TakeWhile(word => !int.TryParse(word, out _))));
            CompatibleNoun chosen = first.compatibleNouns?.FirstOrDefault(compatible => compatible.noun == noun);
            if (chosen != null)
            {
                playerDefinedAmount = int.TryParse(words[words.Length - 1], out int amount) ? amount : 1;
                return chosen.result;
            }
        }
        else if (first != null && first.specialKeywordResult != null) return first.specialKeywordResult;
        return terminalNodes.specialNodes.FirstOrDefault();
    }

    TerminalKeyword Keyword(string word)
    {
        return terminalNodes.allKeywords.FirstOrDefault(keyword => string.Equals(keyword.word, word, StringComparison.OrdinalIgnoreCase));
    }

    public string RemovePunctuation(string s)
    {
        return new string(s.Where(character => character == '-' || !char.IsPunctuation(character)).ToArray()).ToLowerInvariant();
    }

    public void LoadNewNode(TerminalNode node)
    {
        if (!node.buyItems) totalCost = node.itemCost * playerDefinedAmount;
        else if (totalCost > groupCredits) node = terminalNodes.specialNodes[1];
        else groupCredits -= totalCost;
        currentNode = node;
        screenText.text = TextPostProcess(node.displayText, node);
        textAdded = 0;
    }

    public string TextPostProcess(string modifiedDisplayText, TerminalNode node)
    {
        GrabbableObject[] scrap = UnityEngine.Object.FindObjectsOfType<GrabbableObject>(false).Where(item => item.scrapValue > 0).ToArray();
        return modifiedDisplayText.Replace("[variableAmount]", playerDefinedAmount.ToString())
            .Replace("[scrapCount]", scrap.Length.ToString()).Replace("[scrapValue]", scrap.Sum(item => item.scrapValue).ToString())
            .Replace("[totalCost]", totalCost.ToString()).Replace("[playerCredits]", groupCredits.ToString());
    }
}

public class SaveFileUISlot : MonoBehaviour
{
    public TextMeshProUGUI fileStatsText;
    public int daysSpent;

    public void OnEnable() { fileStatsText.text = "Days: " + daysSpent; }

    public void SetChallengeFileSettings() { }
}

public class PreInitSceneScript : MonoBehaviour
{
    public TextMeshProUGUI launchText;

    public void Start() { }

    public void PressContinueButton() { launchText.text = "Loading..."; }

    public void SkipToFinalSetting() { launchText.text = "Launch in online mode"; }
}

public class MenuManager : MonoBehaviour
{
    public TextMeshProUGUI menuNotificationText, menuNotificationButtonText, leaderboardHeaderText, loadingText;

    public void Start() { }

    public void DisplayMenuNotification(string notificationText, string buttonText)
    {
        menuNotificationText.text = notificationText;
        menuNotificationButtonText.text = buttonText;
    }

    public void StartAClient() { loadingText.text = "Connecting to server..."; }

    public void StartHosting() { loadingText.text = "Starting server..."; }

    public void HostSetLobbyPublic() { loadingText.text = "Public"; }

    public void DisplayLeaderboardSlots() { leaderboardHeaderText.text = "No entries to display!"; }

    public IEnumerator GetLeaderboardForChallenge()
    {
        yield return null;
        leaderboardHeaderText.text = "Loading ranking...";
    }

    public IEnumerator delayedStartScene()
    {
        yield return new WaitForSecondsRealtime(1);
        loadingText.text = "Loading...";
    }
}

public class SteamLobbyManager : MonoBehaviour
{
    public TextMeshProUGUI serverListBlankText;

    public IEnumerator LoadServerList()
    {
        serverListBlankText.text = "Refreshing...";
        yield return null;
        serverListBlankText.text = "No available servers to join.";
    }
}

public class QuickMenuManager : MonoBehaviour
{
    public GameObject menuContainer, settingsPanel, KeybindsPanel, playerListPanel;
    public TextMeshProUGUI kickNotificationText;

    public void Start() { }

    public void KickUserFromServer(string playerName) { kickNotificationText.text = playerName + " was kicked."; }
}

public class LobbySlot : MonoBehaviour
{
    public TextMeshProUGUI LobbyName;
    public TextMeshProUGUI playerCount;

    public void Awake() { }

    public void OnLobbyDataRefresh(int members, int maxMembers) { playerCount.text = string.Format("Players: {0} / {1}", members, maxMembers); }
}

public class IngamePlayerSettings : MonoBehaviour
{
    public TextMeshProUGUI micDeviceText, micPushToTalkText, changesNotAppliedText, settingsOptionText;

    public void SetSettingsOptionsText(int optionType, string setToText) { settingsOptionText.text = setToText; }

    public void RefreshAndDisplayCurrentMicrophone() { micDeviceText.text = "No device selected"; }

    public void SwitchMicrophoneSetting() { micDeviceText.text = "Push to talk"; }

    public void SetMicPushToTalk(bool pushToTalk) { micPushToTalkText.text = pushToTalk ? "Push to talk" : "Voice activation"; }

    public void UpdateMicPushToTalkButton() { micPushToTalkText.text = "Push to talk:"; }

    public void SetChangesNotAppliedTextVisible(bool visible) { changesNotAppliedText.text = visible ? "You have unsaved changes!" : ""; }
}

public class SettingsOption : MonoBehaviour
{
    public TextMeshProUGUI textElement;

    public void ToggleEnabledImage(bool enabled) { textElement.text = enabled ? "Enabled" : "Disabled"; }
}

[Serializable]
public class RemappableKey
{
    public string ControlName;
}

public class KepRemapPanel : MonoBehaviour
{
    public List<RemappableKey> remappableKeys = new List<RemappableKey>();
    public readonly List<TextMeshProUGUI> keySlots = new List<TextMeshProUGUI>();

    public void LoadKeybindsUI()
    {
        keySlots.Clear();
        foreach (RemappableKey key in remappableKeys)
        {
            TextMeshProUGUI slot = new GameObject("KeybindSlot", gameObject).AddComponent<TextMeshProUGUI>();
            slot.text = key.ControlName;
            keySlots.Add(slot);
        }
    }
}

namespace GameNetcodeStuff
{
    public class PlayerControllerB : MonoBehaviour
    {
        public string playerUsername = "Player";
        public TextMeshProUGUI cursorTip;
        public InteractTrigger hoveringOverTrigger;

        public void SetHoverTipAndCurrentInteractTrigger(InteractTrigger trigger)
        {
            hoveringOverTrigger = trigger;
            cursorTip.text = trigger == null ? "" : trigger.hoverTip;
        }
    }
}

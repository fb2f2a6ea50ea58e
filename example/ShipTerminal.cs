/*
 * Builds a working ship terminal and drives it the way a player would. Create fills the terminal's
 * keyword list with one-word pages, with verbs whose nouns lead to result pages, and with order
 * and route pages that offer confirm and deny. The two special pages go in last: not-found first,
 * then cannot-afford. Submit appends a typed line to the screen and records its length, so the
 * parser reads back only that line. It then runs the terminal's submit and returns whatever the
 * screen shows afterwards, which means a terminal from Create must exist before Submit is called.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The host's part: the ship's terminal with a small English content of its own.
/// </summary>
public static class ShipTerminal
{
    public static Terminal Create()
    {
        // Adding the component runs the terminal's Awake, which creates terminalNodes and
        // screenText; the lines below depend on both existing.
        Terminal terminal = new GameObject("Terminal").AddComponent<Terminal>();
        var keywords = new List<TerminalKeyword>();
        // Confirm and deny never go into the keyword list. They are reached only through a node's
        // terminalOptions, which the parser checks by prefix before any keyword lookup, so typing
        // "c" confirms. Every confirmation page shares the one denied page.
        TerminalKeyword confirm = Word("confirm"), deny = Word("deny");
        TerminalNode denied = Node("CancelledOrder", "Cancelled order.\n\n");

        // One word opens the page through the keyword's specialKeywordResult, with no verb or noun
        // involved.
        void Page(string word, string name, string text) { keywords.Add(Word(word, Node(name, text))); }
        TerminalKeyword Verb(string word, params (string noun, TerminalNode result)[] nouns)
        {
            TerminalKeyword verb = Word(word);
            verb.isVerb = true;
            // A noun keyword that already exists is reused, so "experimentation" under route and
            // under info is one object. The parser picks the first keyword with the typed word and
            // compares nouns by reference, so a second copy would never match.
            verb.compatibleNouns = nouns.Select(noun => new CompatibleNoun { noun = keywords.FirstOrDefault(known => known.word == noun.noun) ?? Add(Word(noun.noun)), result = noun.result }).ToArray();
            return Add(verb);
        }
        TerminalKeyword Add(TerminalKeyword keyword) { keywords.Add(keyword); return keyword; }
        TerminalNode Ask(string name, string text, int cost, string done)
        {
            TerminalNode node = Node(name, text), confirmed = Node(name + "Confirmed", done);
            // The cost sits on the asking page. Loading that page sets the total: with "buy
            // flashlight 3", the total is 15 × 3 = 45.
            node.itemCost = cost;
            // Only the confirmed page of a paid order deducts credits, so confirming a route costs
            // nothing. Worked example: 45 against 100 credits leaves 55, while 7 flashlights at
            // 105 show the cannot-afford page instead.
            confirmed.buyItems = cost > 0;
            node.terminalOptions = new[] { new CompatibleNoun { noun = confirm, result = confirmed }, new CompatibleNoun { noun = deny, result = denied } };
            return node;
        }
        TerminalNode Buy(string plural, int price)
        {
            // The bracketed placeholders are filled in by the terminal's TextPostProcess when the
            // page loads.
            return Ask("buy " + plural, "You have requested to order " + plural + ". Amount: [variableAmount].\nTotal cost of items: $[totalCost].\n\nPlease CONFIRM or DENY.\n\n", price,
                "Ordered [variableAmount] " + plural + ". Your new balance is $[playerCredits].\n\nOur contractors enjoy fast, free shipping while on the job! Any purchased items will arrive hourly at your approximate location.\n\n");
        }
        TerminalNode Route(string moon, string weather)
        {
            // The wording "route to NAME is ... currently WEATHER on this moon" is what the
            // BaconTerminal route pattern reads. Changing it, or putting a space in the moon's
            // name, drops that moon from the mod's moons list.
            return Ask("route " + moon, "The cost to route to " + moon + " is [totalCost]. It is \ncurrently " + weather + " on this moon.\n\nPlease CONFIRM or DENY.\n\n", 0,
                "Routing autopilot to " + moon + ".\n\nPlease enjoy your flight.\n\n");
        }
        TerminalNode Moon(string moon, string description) { return Node("info " + moon, moon + "\n----------------------\n\n" + description + "\n\n"); }

        Page("help", "HelpCommands", ">MOONS\nTo see the list of moons the autopilot can route to.\n\n>STORE\nTo see the company store's selection of useful items.\n\n>BESTIARY\nTo see the list of wildlife on record.\n\n>STORAGE\nTo access objects placed into storage.\n\n>OTHER\nTo see the list of other commands\n\n");
        // The moons page must keep "Buying at N%", because the route details read the sell rate
        // from this page through the "moons" keyword.
        Page("moons", "MoonsCatalogue", "Welcome to the exomoons catalogue.\nTo route the autopilot to a moon, use the word ROUTE.\nTo learn about any moon, use INFO.\n____________________________\n\n* The Company building   //   Buying at 100%.\n\n* Experimentation (Rainy)\n* Assurance (None)\n* Vow (Foggy)\n* Solace (Meteor Shower)\n\n");
        // The page names 0_StoreHub, HelpCommands and MoonsCatalogue are what the BaconTerminal
        // postfix matches when deciding what to rewrite.
        Page("store", "0_StoreHub", "Welcome to the Company store.\nUse words BUY and INFO on any item.\nOrder items in bulk by typing a number.\n____________________________\n\n* Walkie-talkie  //  Price: $12\n* Flashlight  //  Price: $15\n* Shovel  //  Price: $30\n* Pro-flashlight  //  Price: $25 (20% OFF!)\n\n");
        Page("bestiary", "0_Bestiary", "BESTIARY\n\nTo access a creature file, type \"INFO\" after its name.\n---------------------------------\n\n* Snare flea\n\n");
        Page("other", "OtherCommands", "Other commands:\n\n>VIEW MONITOR\nTo toggle on AND off the main monitor's map cam\n\n>SCAN\nTo scan for the number of items left on the current planet.\n\n");
        Page("scan", "ScanInfo", "There are [scrapCount] objects outside the ship, totalling at an approximate value of $[scrapValue].\n\n");
        Page("storage", "ItemsInStorage", "STORAGE\n\n* Record player\n* Cozy lights\n\n");
        Page("sigurd", "0_LogsHub", "SIGURD\n\n* First log\n* Second log\n\n");
        TerminalNode second = Node("LogFile2", "Second log\n\nThe sea is far too quiet.\n\n");
        // File IDs default to -1 on a node; only the log pages and the flea file set one.
        second.storyLogFileID = 1;
        TerminalNode log = Node("LogFile1", "First log\n\nToday I boarded the ship for the first time. The terminal is old, but it still works.\n\n");
        log.storyLogFileID = 0;
        TerminalNode flea = Node("SnareFleaFile", "Snare flea\n\nIt waits on the ceiling and drops onto the head of whoever walks below.\n\n");
        flea.creatureFileID = 0;
        flea.creatureName = "Snare flea";
        Verb("view", ("first", log), ("second", second));
        // The pro-flashlight is ordered at 20, which is the store page's $25 with 20% off (25 ×
        // 0.8 = 20). The mod's store page shows this itemCost, not the listed price.
        Verb("buy", ("walkie-talkie", Buy("walkie-talkies", 12)), ("flashlight", Buy("flashlights", 15)), ("shovel", Buy("shovels", 30)), ("pro-flashlight", Buy("pro-flashlights", 20)));
        // Embrion leads to a plain page with no options and no cost, so nothing can be confirmed
        // from it.
        Verb("route", ("experimentation", Route("41-Experimentation", "Rainy")), ("assurance", Route("220-Assurance", "None")), ("vow", Route("56-Vow", "Foggy")),
            ("embrion", Node("RouteLocked", "Route to 5-Embrion is currently locked.\n\n")),
            ("company", Ask("route company", "Do you want to route the autopilot to the Company building?\n\nPlease CONFIRM or DENY.\n\n", 0, "Routing autopilot to the Company building.\n\n")));
        // "snare flea" is a two-word noun. The parser joins every word after the verb up to the
        // first number, so "info snare flea" finds it.
        Verb("info", ("experimentation", Moon("41-Experimentation", "POPULATION: Abandoned.\nCONDITIONS: Arid. Thick haze, worsened by industrial artifacts.\nFAUNA: Dominated by a few species.")),
            ("assurance", Moon("220-Assurance", "POPULATION: Abandoned.\nCONDITIONS: Rocky plains with strong winds.\nFAUNA: Unknown.")),
            ("vow", Moon("56-Vow", "POPULATION: Abandoned.\nCONDITIONS: Humid forests and rivers.\nFAUNA: Diverse and dangerous.")),
            ("snare flea", flea));
        // The array is taken once, after every page and verb has added its keywords; keywords
        // added later would not be seen.
        terminal.terminalNodes.allKeywords = keywords.ToArray();
        // Order matters here: the parser falls back to the first special page, and an unaffordable
        // order loads the second.
        terminal.terminalNodes.specialNodes.Add(Node("NotFound", "There was no object supplied with the action, or your word was typed incorrectly or does not exist.\n\n"));
        terminal.terminalNodes.specialNodes.Add(Node("CannotAfford", "You could not afford these items!\nYour balance is $[playerCredits]. Total cost of these items is $[totalCost].\n\n"));
        // The starting credits are the balance that orders are checked against and taken from.
        terminal.groupCredits = 100;
        return terminal;
    }

    /// <summary>
    /// The player types a line on the terminal and presses enter.
    /// </summary>
    public static string Submit(Terminal terminal, string line)
    {
        // The line is appended without a newline. textAdded then marks how many trailing
        // characters the parser should read as the command.
        terminal.screenText.text += line;
        terminal.textAdded = line.Length;
        terminal.OnSubmit();
        // If the line holds no words, no page loads, and the returned text is the old screen with
        // the typed line on its end.
        return terminal.screenText.text;
    }

    /// <summary>
    /// The keyword's name and its matched word are the same string.
    /// </summary>
    static TerminalKeyword Word(string word, TerminalNode result = null) { return new TerminalKeyword { name = word, word = word, specialKeywordResult = result }; }

    static TerminalNode Node(string name, string text) { return new TerminalNode { name = name, displayText = text }; }
}

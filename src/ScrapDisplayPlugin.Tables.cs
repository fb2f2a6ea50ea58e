/*
 * Holds the plugin's static lookup data for showing game text in Korean. The dictionaries map
 * English store items, terminal replies, status and report labels, weather, commands, death
 * reasons and menu or setting values to Korean. The compiled regexes split terminal, store,
 * monitor and menu strings into named parts, so a name can be swapped while its bullets, tags,
 * prices and numbers stay as they are. Most maps ignore case, but TerminalResponses, StatusText,
 * WesleyStoryLogTitles and VanillaSettingsDropdowns match exact ordinal text. All fields are
 * static initializers, run in textual order before the class is first used, so a throwing loader
 * such as ReadTerminalTable surfaces as a TypeInitializationException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Text.RegularExpressions;
using BepInEx;
using HarmonyLib;
using TMPro;
using UnityEngine;

namespace LCKP
{
    public sealed partial class ScrapDisplayPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Matches a numeric prefix at the start of a name, with its trailing separator. "41 Name"
        /// yields "41 ", and "5-Name" yields "5-", where the dash is consumed by the separator
        /// group because "-N" is not digits. Compound forms such as "-7-2 " are covered by the
        /// optional leading dash and the repeated dash-digit group, and en dashes are accepted like
        /// hyphens.
        /// </summary>
        static readonly Regex MoonNumber = new Regex(@"^\s*[-–]?\d+(?:[-–]\d+)*(?:\s*[-–]\s*|\s+)");
        /// <summary>
        /// English store product names mapped to Korean, looked up case-insensitively, so "shovel"
        /// and "SHOVEL" both find the "Shovel" entry.
        /// </summary>
        internal static readonly Dictionary<string, string> StoreNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Walkie-talkie", "무전기" },
            { "Flashlight", "손전등" },
            { "Shovel", "철제 삽" },
            { "Lockpicker", "자물쇠 따개" },
            { "Pro-flashlight", "프로 손전등" },
            { "Stun grenade", "기절 수류탄" },
            { "Boombox", "붐박스" },
            { "TZP-Inhalant", "TZP 흡입제" },
            { "Zap gun", "잽건" },
            { "Jetpack", "제트팩" },
            { "Extension ladder", "연장 사다리" },
            { "Radar-booster", "레이더 부스터" },
            { "Spray paint", "스프레이 페인트" },
            { "Weed killer", "제초제" },
            { "Belt bag", "벨트 가방" },
            { "Cruiser", "크루저" },
            { "Teleporter", "순간이동기" },
            { "Inverse Teleporter", "역방향 순간이동기" },
            { "Loud horn", "대형 경적" },
            { "Signal translator", "신호 해석기" },
            { "Disco Ball", "디스코 볼" },
            { "Dog house", "개집" },
            { "Record player", "레코드 플레이어" },
            { "Sofa chair", "소파 의자" },
            { "Cozy lights", "아늑한 조명" },
            { "Romantic table", "낭만적인 테이블" },
            { "Shower", "샤워기" },
            { "Table", "테이블" },
            { "Television", "텔레비전" },
            { "Toilet", "변기" },
            { "Jack-o'-lantern", "호박등" },
            { "Welcome mat", "현관 매트" },
            { "Goldfish", "금붕어" },
            { "Plushie pajama man", "잠옷 인형" },
            { "Mapper tool", "지도 작성기" },
            { "Survival kit", "생존 키트" },
            { "Bee suit", "벌 의상" },
            { "Bunny suit", "토끼 의상" },
            { "Bunkbeds", "이층 침대" },
            { "Cupboard", "찬장" },
            { "File cabinet", "파일 캐비닛" },
            { "Classic painting", "고전 회화" },
            { "Electric chair", "전기의자" },
            { "Fridge", "냉장고" },
            { "Green suit", "초록색 작업복" },
            { "Orange suit", "주황색 작업복" },
            { "Hazard suit", "방호복" },
            { "Microwave", "전자레인지" },
            { "Pajama suit", "잠옷" },
            { "Purple suit", "보라색 작업복" }
        };
        /// <summary>
        /// Parses a typed store command into an optional verb, a name and an optional trailing
        /// count. For "buy shovel 3" the lazy name stops at "shovel" because the remaining " 3"
        /// satisfies the amount group before the end anchor. A lone "buy" has no whitespace after
        /// it, so it is captured as the name, not the verb.
        /// </summary>
        static readonly Regex ProductCommand = new Regex(@"^\s*(?:(?<verb>buy|info|route|view)\s+)?(?<name>.+?)(?:\s+(?<amount>[0-9]+))?\s*$", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches every character that is neither a letter nor a digit in any script. Replacing
        /// the matches with empty text would turn "Walkie-talkie" into "Walkietalkie".
        /// </summary>
        internal static readonly Regex ProductKey = new Regex(@"[^\p{L}\p{N}]");
        /// <summary>
        /// Both "[SUITS]" and a bare "SUITS" are listed, so the heading is found with or without
        /// brackets.
        /// </summary>
        internal static readonly Dictionary<string, string> StoreHeadings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "COMPANY STORE", "회사 상점" },
            { "[ITEMS]", "[장비]" },
            { "[VEHICLES]", "[차량]" },
            { "[UNLOCKABLES]", "[함선 설비]" },
            { "[DECORATIONS]", "[장식품]" },
            { "[SUITS]", "[의상]" },
            { "SUITS", "의상" }
        };
        static readonly Dictionary<string, string> ScanLabels = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Light Switch", "조명 스위치" },
            { "Terminal", "단말기" },
            { "Brake lever", "브레이크 레버" },
            { "Coil", "충전 코일" },
            { "Training manual", "교육 지침서" },
            { "Door control", "출입문 제어 장치" },
            { "Quota", "할당량" },
            { "Ship", "함선" },
            { "Clear skies", "맑은 하늘" },
            { "Main entrance", "정문" },
            { "Key", "열쇠" },
            { "Apparatice", "장치" }
        };
        /// <summary>
        /// Finds each store line's item name across a multi-line block. The prefix takes indent, an
        /// optional "* " bullet and any rich-text tags. The lazy name ends at the first spot
        /// followed by optional tags and then a percentage, a dollar sign with a digit, or the end
        /// of the line. For "* Shovel  $30", prefix is "* " and name is "Shovel". "\r?$" lets CRLF
        /// lines end the same way as LF lines.
        /// </summary>
        internal static readonly Regex StoreLine = new Regex(@"(?m)^(?<prefix>[ \t]*(?:\* )?(?:<[^>\r\n]+>[ \t]*)*)(?<name>[^<\r\n]+?)(?=[ \t]*(?:<[^>\r\n]+>[ \t]*)*(?:\(?-?\d+%|\$\d|\r?$))");
        /// <summary>
        /// Matches a plain store row of the form "* Flashlight  //  Price: $15 (50% OFF!)". That
        /// example yields prefix "* ", name "Flashlight", price "$15" and discount " (50% OFF!)".
        /// The discount part is optional, and a row must end right after the price or discount.
        /// </summary>
        static readonly Regex VanillaStoreRow = new Regex(@"(?m)^(?<prefix>[ \t]*(?:\* )?)(?<name>[^\r\n]+?)[ \t]+//[ \t]+Price:[ \t]*(?<price>\$[\d,.]+)(?<discount>[ \t]*\(\d+% OFF!\))?[ \t]*(?=\r?$)");
        /// <summary>
        /// Group 1 captures the opening parenthesis and the number, "(50" in "(50% OFF!)", so a
        /// replacement can keep it and rewrite only the "% OFF!)" wording.
        /// </summary>
        static readonly Regex VanillaStoreDiscount = new Regex(@"(\(\d+)% OFF!\)");
        /// <summary>
        /// Built by CreateStoreProductKeys during type initialization. Because initializers run in
        /// textual order, every table declared above this line in this file is already filled when
        /// it runs.
        /// </summary>
        internal static readonly Dictionary<string, string> StoreProductKeys = CreateStoreProductKeys();
        /// <summary>
        /// Whole terminal sentences matched with the default case-sensitive comparer. The route
        /// question appears twice, once with an English destination and once with a Korean one, so
        /// it is found whether or not the name has already been replaced.
        /// </summary>
        static readonly Dictionary<string, string> TerminalResponses = new Dictionary<string, string>
        {
            { "Welcome to the FORTUNE-9 OS", "FORTUNE-9 OS에 오신 것을 환영합니다." },
            { "Courtesy of the Company", "회사 제공" },
            { "Type \"Help\" for a list of commands.", "명령어 목록을 보려면 HELP를 입력하세요." },
            { "To see the list of moons the autopilot can route to.", "항로를 설정할 수 있는 행성 목록을 표시합니다." },
            { "To see the company store's selection of useful items.", "회사 상점에서 판매하는 상품을 표시합니다." },
            { "To see the list of wildlife on record.", "기록된 생물 목록을 표시합니다." },
            { "To access objects placed into storage.", "보관함에 넣은 물품을 확인합니다." },
            { "To see the list of other commands", "기타 명령어 목록을 표시합니다." },
            { "Other commands:", "기타 명령어:" },
            { ">SWITCH [Player name]", ">SWITCH [플레이어 이름]" },
            { ">PING [Radar booster name]", ">PING [레이더 부스터 이름]" },
            { ">TRANSMIT [message]", ">TRANSMIT [메시지]" },
            { "To toggle on AND off the main monitor's map cam", "메인 모니터의 지도 카메라를 켜거나 끕니다." },
            { "To switch view to a player on the main monitor", "메인 모니터에서 지정한 플레이어의 화면으로 전환합니다." },
            { "To make a radar booster play a noise.", "지정한 레이더 부스터에서 소리를 냅니다." },
            { "To transmit a message with the signal translator", "신호 해석기로 메시지를 전송합니다." },
            { "To scan for the number of items left on the current planet.", "현재 행성에 남아 있는 물품 수를 확인합니다." },
            { "Welcome to the exomoons catalogue.", "행성 목록입니다." },
            { "To route the autopilot to a moon, use the word ROUTE.", "항로를 설정하려면 ROUTE와 행성 이름을 입력하세요." },
            { "To learn about any moon, use INFO.", "행성 정보를 보려면 INFO와 행성 이름을 입력하세요." },
            { "Unable to route the ship currently. It must be in orbit around a moon to route the autopilot.", "지금은 항로를 설정할 수 없습니다. 함선이 행성 궤도에 있어야 합니다." },
            { "Use the main lever at the front desk to enter orbit.", "전방 조종석의 레버를 당겨 궤도로 올라가세요." },
            { "The autopilot ship is already orbiting this moon!", "이미 이 행성의 궤도를 돌고 있습니다!" },
            { "You can't route to another moon during the challenge.", "도전 중에는 다른 행성으로 이동할 수 없습니다." },
            { "Do you want to route the autopilot to 회사 건물?", "회사 건물로 항로를 설정하시겠습니까?" },
            { "Do you want to route the autopilot to the Company building?", "The Company building(으)로 항로를 설정하시겠습니까?" },
            { "Do you want to eject all crew members, including yourself? You must be in orbit around a moon.", "본인을 포함한 모든 승무원을 방출하시겠습니까? 함선이 행성 궤도에 있어야 합니다." },
            { "Please CONFIRM or DENY.", "CONFIRM 또는 DENY를 입력하세요." },
            { "Please enjoy your flight.", "편안한 비행 되십시오." },
            { "Good luck.", "행운을 빕니다." },
            { "This item is not in stock!", "이 상품은 현재 재고가 없습니다!" },
            { "There was no action supplied with the word.", "실행할 명령어가 입력되지 않았습니다." },
            { "There was no object supplied with the action, or your word was typed incorrectly or does not exist.", "명령 대상이 없거나 입력한 이름을 찾을 수 없습니다." },
            { "You cannot purchase items until it arrives.", "배송이 완료된 뒤에 상품을 구매할 수 있습니다." },
            { "Our contractors enjoy fast, free shipping while on the job! Any purchased items will arrive hourly at your approximate location.", "근무 중에는 빠른 무료 배송이 제공됩니다! 구매한 물품은 매시간 현재 위치 부근으로 배송됩니다." },
            { "SHIP UPGRADES:", "함선 설비:" },
            { "The selection of ship decor rotates per-quota. Be sure to check back next week:", "할당량 갱신 때마다 판매 장식품이 바뀝니다. 다음 주에 다시 확인하세요." }
        };
        /// <summary>
        /// Keys are exact, case-sensitive source texts, many of them composite format strings. Some
        /// Korean values reorder or drop placeholders: "{0}% OFF {1}" becomes "{1} {0}% 할인", and
        /// "{0} SALE{1}:\n{2}" and "{0} DAY{1} WITHOUT DEATHS" leave out {1}. string.Format ignores
        /// unused arguments, so the same argument list still fits.
        /// </summary>
        internal static readonly Dictionary<string, string> StatusText = new Dictionary<string, string>(StringComparer.Ordinal)
        {
            { "AVERAGE SCRAP:", "일평균 스크랩:" },
            { "COMPANY RATE:", "회사 매입률:" },
            { "LANDED ON", "착륙 중" },
            { "ORBITING", "궤도 비행 중" },
            { "SHIP SCRAP:", "함선 스크랩:" },
            { "${0}\n({1} ITEMS)", "${0}\n({1}개)" },
            { "{0} ITEMS\n{1}", "{0}개\n{1}" },
            { "(PENDING)", "(대기 중)" },
            { "SCRAP LEFT:", "남은 스크랩:" },
            { "NO EXTERNAL SCRAP DETECTED", "함선 밖\n스크랩 없음" },
            { "OVERTIME ESTIMATE:", "예상 초과 달성 보너스:" },
            { "SOLD SCRAP:", "판매한 스크랩:" },
            { "DAY'S PROFIT:\n${0}", "오늘 수익:\n${0}" },
            { "TIME:", "시간:" },
            { "TIME:\n(PENDING)", "시간:\n(대기 중)" },
            { "WEATHER:", "날씨:" },
            { "{0}% OFF {1}", "{1} {0}% 할인" },
            { "NO SALES TODAY", "오늘 할인 없음" },
            { "{0} SALE{1}:\n{2}", "할인 상품 {0}개:\n{2}" },
            { "CREDITS:", "크레딧:" },
            { "DOOR POWER:", "출입문 전력:" },
            { "DAY {0}", "{0}일차" },
            { "QUOTA {0}", "할당량 {0}회차" },
            { "TOTAL DEATHS:", "누적 사망:" },
            { "{0} DAY{1} WITHOUT DEATHS", "무사망 {0}일" },
            { "ZERO DEATHS (YET)", "현재까지 사망 없음" },
            { "SAFE", "안전" },
            { "WARNING", "주의" },
            { "HAZARDOUS", "위험" },
            { "DANGEROUS", "매우 위험" },
            { "LETHAL", "치명적" },
            { "DANGER LEVEL:", "위험도:" },
            { "PLAYER HEALTH:", "팀원 체력:" },
            { "\n\n{0}PAGE {1} OF {2}", "\n\n{0}{1}/{2} 페이지" },
            { "PLAYERS ALIVE:", "생존자:" },
            { "{0} Day Left", "{0}일 남음" },
            { "{0} Days Left", "{0}일 남음" },
            { "{0} lb", "{0} 파운드" },
            { "Ship leaving in one hour", "1시간 후 함선 이륙" },
            { "({0}/{1} Votes)", "(투표 {0}/{1})" },
            { "(Spectating: ", "(관전: " },
            { "Overtime bonus: ${0}", "초과 달성 보너스: ${0}" },
            { "WARNING! Please return by ", "경고! 다음 시각까지 복귀하세요: " },
            { ". A vote has been cast, and the autopilot ship will leave early.", ". 투표 결과에 따라 함선이 자동으로 조기 이륙합니다." },
            { "ALERT! The ship has reached full carrying capacity and cannot leave until items are removed!", "경고! 함선이 가득 찼습니다. 물건을 내려야 이륙할 수 있습니다." },
            { "Tell autopilot ship to leave early : [R-trigger] (Hold)", "조기 이륙 투표: [R-trigger] 길게 누르기" },
            { "TIP!: Hold [R-Trigger] to vote for the autopilot ship to leave early.", "팁! [R-Trigger]을 길게 눌러 조기 이륙에 투표하세요." },
            { "Tell autopilot ship to leave early : [RMB] (Hold)", "조기 이륙 투표: [RMB] 길게 누르기" },
            { "TIP!: Hold [RMB] to vote for the autopilot ship to leave early.", "팁! [RMB]을 길게 눌러 조기 이륙에 투표하세요." }
        };
        /// <summary>
        /// Both the joined "DustClouds" and the spaced "Dust Clouds" spellings, and both "None" and
        /// "Clear", lead to the same Korean word.
        /// </summary>
        internal static readonly Dictionary<string, string> WeatherNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "None", "맑음" },
            { "Clear", "맑음" },
            { "DustClouds", "먼지 구름" },
            { "Dust Clouds", "먼지 구름" },
            { "Foggy", "안개" },
            { "Rainy", "비" },
            { "Flooded", "홍수" },
            { "Stormy", "폭풍" },
            { "Eclipsed", "일식" }
        };
        /// <summary>
        /// Anchored at the very start of the text. It splits a monitor heading such as
        /// "ORBITING:\n41 Name" into heading "ORBITING:\n" and name "41 Name", allowing at most one
        /// line break between the two. The Korean labels are also accepted, so text whose label was
        /// already translated still yields the name.
        /// </summary>
        internal static readonly Regex MonitorMoonHeading = new Regex(@"\A(?<heading>[ \t]*(?:Orbiting|Landed on|궤도 비행 중|착륙 중):[ \t]*(?:\r?\n[ \t]*)?)(?<name>[^\r\n]+)", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
        static readonly Dictionary<string, string> LandingRiskNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Safe", "안전" },
            { "I see you", "네가 보인다" },
            { "QUACK", "꽥" },
            { "B.. for Bees", "B… 벌의 B" }
        };
        /// <summary>
        /// "Notes" is listed with and without a colon, so either form of the label is found.
        /// </summary>
        internal static readonly Dictionary<string, string> ReportLabels = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Performance Report", "성과 보고서" },
            { "Notes", "특이 사항" },
            { "Notes:", "특이 사항:" },
            { "Deceased", "사망자" },
            { "Missing", "실종자" },
            { "Collected:", "회수량:" },
            { "Grade:", "등급:" },
            { "Scrap Lost", "잃어버린 스크랩" },
            { "All Dead", "전원 사망" }
        };
        /// <summary>
        /// Command words mapped to Korean. "view monitor" is its own entry, separate from "view",
        /// so the two-word command has its own translation.
        /// </summary>
        internal static readonly Dictionary<string, string> TerminalCommands = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "help", "도움말" },
            { "moons", "위성" },
            { "store", "상점" },
            { "bestiary", "생물도감" },
            { "storage", "보관함" },
            { "other", "기타" },
            { "sigurd", "시거드" },
            { "view monitor", "모니터 보기" },
            { "view", "보기" },
            { "scan", "스캔" },
            { "switch", "전환" },
            { "ping", "핑" },
            { "flash", "섬광" },
            { "transmit", "전송" },
            { "route", "항로" },
            { "info", "정보" },
            { "buy", "구매" },
            { "confirm", "확인" },
            { "deny", "취소" },
            { "eject", "방출" },
            { "preview", "미리보기" },
            { "sort", "정렬" },
            { "filter", "필터" }
        };
        /// <summary>
        /// Finds upper-case command words only, with no IgnoreCase, bounded by
        /// non-ASCII-alphanumerics, so "VIEWS" and "REVIEW" do not match. Alternation is tried left
        /// to right, and "VIEW MONITOR" comes before "VIEW", so the longer phrase is taken whole.
        /// </summary>
        static readonly Regex CommandLabels = new Regex(@"(?<![A-Za-z0-9])(?:VIEW MONITOR|HELP|MOONS|STORE|BESTIARY|STORAGE|OTHER|SIGURD|VIEW|SCAN|SWITCH|PING|FLASH|TRANSMIT|ROUTE|INFO|BUY|CONFIRM|DENY|EJECT|PREVIEW|SORT|FILTER)(?![A-Za-z0-9])");
        /// <summary>
        /// Captures one of nine command words when it stands alone inside double quotes, in any
        /// case; for example "\"Switch\"" yields "Switch".
        /// </summary>
        static readonly Regex CommandInQuotes = new Regex("\"(?<command>transmit|switch|ping|flash|view|info|help|confirm|deny)\"", RegexOptions.IgnoreCase);
        /// <summary>
        /// A page counts as moon-related if any single phrase appears. Multiline makes
        /// "^\s*PLANET:" test every line start, and ".+" in the locked-route phrase cannot cross a
        /// line break.
        /// </summary>
        static readonly Regex MoonPage = new Regex("exomoons catalogue|MOONS CATALOGUE|The cost to route to |Routing autopilot to |CONFIRM ROUTE|currently headed to:|Route to .+ is currently locked\\.|Do you want to route the autopilot|^\\s*PLANET:", RegexOptions.IgnoreCase | RegexOptions.Multiline);
        /// <summary>
        /// Finds a weather word in three settings: inside parentheses, where "locked" is also
        /// allowed; in "currently X on this moon"; or after "WEATHER:" with one to 32 spaces or
        /// tabs. "dust ?clouds" accepts both "dustclouds" and "dust clouds".
        /// </summary>
        static readonly Regex MoonWeather = new Regex(@"(?<=\()(?:mild weather|none|clear|rainy|stormy|foggy|flooded|eclipsed|dust ?clouds|locked)(?=\))|(?<=currently )(?:mild weather|none|clear|rainy|stormy|foggy|flooded|eclipsed|dust ?clouds)(?= on this moon)|(?<=WEATHER:[ \t]{1,32})(?:mild weather|none|clear|rainy|stormy|foggy|flooded|eclipsed|dust ?clouds)\b", RegexOptions.IgnoreCase);
        /// <summary>
        /// Has a key for every word MoonWeather can match, including both dust-cloud spellings.
        /// Lookups ignore case, so a matched "Rainy" finds "rainy".
        /// </summary>
        internal static readonly Dictionary<string, string> WeatherLabels = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "mild weather", "맑음" }, { "none", "맑음" }, { "clear", "맑음" },
            { "rainy", "비" }, { "stormy", "폭풍" }, { "foggy", "안개" },
            { "flooded", "홍수" }, { "eclipsed", "일식" }, { "dust clouds", "먼지 구름" },
            { "dustclouds", "먼지 구름" }, { "locked", "잠김" }
        };
        internal static readonly Dictionary<string, string> TerminalUtilsOptions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "name", "이름" }, { "namenumbered", "번호와 이름" }, { "price", "가격" },
            { "weather", "날씨" }, { "difficulty", "난이도" }, { "constellation", "별자리" },
            { "none", "없음" }, { "lunar", "루나" }
        };
        /// <summary>
        /// Immutable pair of a Korean lore title and its body text, set once in the constructor.
        /// </summary>
        internal sealed class TerminalLoreEntry
        {
            internal readonly string Title;
            internal readonly string Text;
            internal TerminalLoreEntry(string title, string text)
            {
                Title = title;
                Text = text;
            }
        }
        /// <summary>
        /// Both lore indexes start empty here and ignore case on lookup; one is keyed by asset
        /// name, the other by English title.
        /// </summary>
        internal static readonly Dictionary<string, TerminalLoreEntry> LoreByAsset = new Dictionary<string, TerminalLoreEntry>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<string, TerminalLoreEntry> LoreByEnglishTitle = new Dictionary<string, TerminalLoreEntry>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Ties a lore entry to a TerminalNode instance without keeping the node alive. When a node
        /// is collected, its entry goes with it.
        /// </summary>
        internal static readonly ConditionalWeakTable<TerminalNode, TerminalLoreEntry> RegisteredLore = new ConditionalWeakTable<TerminalNode, TerminalLoreEntry>();
        /// <summary>
        /// Splits one lore list line into lead, title and tail. The lead takes an optional "* "
        /// bullet or a "scanID #3: " prefix. The lazy title stops before an optional " (NEW)"
        /// marker, also in Korean, and before any ";" suffix. "* Title (NEW)" yields lead "* ",
        /// title "Title" and tail " (NEW)".
        /// </summary>
        static readonly Regex LoreListLine = new Regex(@"^(?<lead>[ \t]*(?:\*[ \t]+|scanID #[ \t]*\d+:[ \t]*)?)(?<title>[^;\r\n]+?)(?<tail>(?:[ \t]+\((?:NEW|새 기록)\))?(?:;[^\r\n]*)?[ \t]*)(?=\r?$)", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase | RegexOptions.Multiline);
        /// <summary>
        /// Starts empty and uses the default case-sensitive comparer, unlike the other title maps.
        /// </summary>
        internal static readonly Dictionary<string, string> WesleyStoryLogTitles = new Dictionary<string, string>();
        /// <summary>
        /// Copies ReadTerminalTable's result into a case-insensitive dictionary. Two keys that
        /// differ only by case make the copy throw during type initialization.
        /// </summary>
        static readonly Dictionary<string, string> VanillaMenuLabels = new Dictionary<string, string>(ReadTerminalTable("VanillaMenuText.tsv"), StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Matches a whole label decorated as "&gt; Host" or "[ Quit ]". The lazy label leaves
        /// trailing spaces and "]" to the tail, so "[ Quit ]" yields "[ ", "Quit", " ]".
        /// </summary>
        static readonly Regex MenuDecoratedLabel = new Regex(@"\A(?<lead>>[ \t]*|\[[ \t]*)(?<label>[^]\r\n]+?)(?<tail>[ \t]*\]?)\z");
        /// <summary>
        /// Anchored with \A and \z, so only the complete message matches; the two lazy groups
        /// capture the host's version and the local version.
        /// </summary>
        static readonly Regex MenuVersionMismatch = new Regex(@"\AThe server host is playing on version (.+?) while you are on version (.+?)\.\z");
        /// <summary>
        /// "Players: 3 / 4" captures "3 / 4", spacing included, so the count is kept as written.
        /// </summary>
        static readonly Regex MenuPlayerCount = new Regex(@"\APlayers:[ \t]*(\d+[ \t]*/[ \t]*\d+)\z");
        /// <summary>
        /// "$1,200 Collected" captures "$1,200", commas and dots included.
        /// </summary>
        static readonly Regex MenuCollectedScore = new Regex(@"\A(\$[\d,.]+) Collected\z");
        /// <summary>
        /// Captures only the file number, for example "2" from "Do you want to delete File 2?".
        /// </summary>
        static readonly Regex MenuDeleteFile = new Regex(@"\ADo you want to delete File (\d+)\?\z");
        /// <summary>
        /// Exact, case-sensitive names of the five settings dropdowns.
        /// </summary>
        static readonly HashSet<string> VanillaSettingsDropdowns = new HashSet<string>(StringComparer.Ordinal)
        {
            "FullscreenMode", "FramerateCap", "TerrainDetail", "MotionBlur", "PixelRes"
        };
        /// <summary>
        /// Filled the same way as VanillaMenuLabels, with the same case-insensitive duplicate rule.
        /// </summary>
        internal static readonly Dictionary<string, string> VanillaGameplayLabels = new Dictionary<string, string>(ReadTerminalTable("VanillaGameplayText.tsv"), StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Death-cause words mapped to Korean, matched case-insensitively.
        /// </summary>
        internal static readonly Dictionary<string, string> DeathReasons = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Unknown", "불명" }, { "Bludgeoning", "둔기 타격" }, { "Gravity", "추락" },
            { "Blast", "폭발" }, { "Strangulation", "목 졸림" }, { "Suffocation", "질식" },
            { "Mauling", "생물의 공격" }, { "Gunshots", "총상" }, { "Crushing", "압사" },
            { "Drowning", "익사" }, { "Abandoned", "버려짐" }, { "Electrocution", "감전" },
            { "Kicking", "발길질" }, { "Burning", "화상" }, { "Stabbing", "자상" },
            { "Fan", "환풍기" }, { "Inertia", "충돌" }, { "Snipping", "절단" },
            { "Scratching", "할퀴임" }
        };
        static readonly Dictionary<string, string> GameplayRankNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Intern", "인턴" }, { "Part-timer", "시간제 직원" }, { "Employee", "직원" },
            { "Leader", "팀장" }, { "Boss", "관리자" }
        };
        /// <summary>
        /// The greedy group runs to the last quote before the end, so apostrophes inside the entry
        /// title stay in the capture.
        /// </summary>
        static readonly Regex NewJournalNotice = new Regex(@"\AFound journal entry: '(.+)'\z");
        /// <summary>
        /// In multi-line text, matches each non-empty line and separates an optional "* " bullet
        /// and indent from the rest. Empty lines produce no match.
        /// </summary>
        static readonly Regex GameplayReportLine = new Regex(@"(?m)^(?<lead>[ \t]*(?:\*[ \t]+)?)(?<body>[^\r\n]+)");
        /// <summary>
        /// The newline must be a single "\n", so CRLF text does not match. "HIGH FEVER
        /// DETECTED!\nREACHING 104.5°F" captures "104.5".
        /// </summary>
        static readonly Regex FeverStatus = new Regex(@"\AHIGH FEVER DETECTED!\nREACHING (.+?)°F\z");
        /// <summary>
        /// Both filter alerts need their exact line layout, including the blank lines, and capture
        /// only the percentage digits.
        /// </summary>
        static readonly Regex FilterStatus = new Regex(@"\AHEALTH RISK!\nAir filter overwhelmed by particulates;\n\nFilter quality: (\d+)%\z");
        static readonly Regex WesleyFilterBlockage = new Regex(@"\AHEALTH RISK!\n\nForeign matter in the air filter\n\nFilter blockage: (\d+)%\z");
        /// <summary>
        /// "3 uses left" captures "3"; text without a leading number does not match.
        /// </summary>
        static readonly Regex WesleyItemUses = new Regex(@"\A(\d+) uses left\z");
        /// <summary>
        /// Allows a negative seed, so "Random seed: -42" captures "-42".
        /// </summary>
        static readonly Regex DisplayedSeed = new Regex(@"\ARandom seed: (-?\d+)\z");
        /// <summary>
        /// Mutable record for one texture entry, filled field by field instead of through a
        /// constructor.
        /// </summary>
        internal sealed class VanillaTextureEntry
        {
            internal string Material;
            internal string Original;
            internal string Resource;
            internal int Width;
            internal int Height;
            internal Texture2D Loaded;
        }
        /// <summary>
        /// Built by ReadVanillaTextures while the type initializes, after every table declared
        /// above it in this file.
        /// </summary>
        static readonly List<VanillaTextureEntry> VanillaTextures = ReadVanillaTextures();
        /// <summary>
        /// Four private TMP_Text size fields looked up by name through Harmony's AccessTools. A
        /// name that the loaded TextMeshPro does not have leaves a null slot in the array.
        /// </summary>
        static readonly FieldInfo[] RenderFontSizeFields =
        {
            AccessTools.Field(typeof(TMP_Text), "m_fontSize"),
            AccessTools.Field(typeof(TMP_Text), "m_fontSizeBase"),
            AccessTools.Field(typeof(TMP_Text), "m_fontSizeMin"),
            AccessTools.Field(typeof(TMP_Text), "m_fontSizeMax")
        };
        /// <summary>
        /// Holder for a float array, kept as a class so the array reference can be stored and
        /// replaced as one object.
        /// </summary>
        internal sealed class RenderFontSizeState
        {
            internal float[] Sizes;
        }
        /// <summary>
        /// Holds each TMP_Text at most once, by strong reference, until it is removed.
        /// </summary>
        static readonly HashSet<TMP_Text> ReducedFontRenders = new HashSet<TMP_Text>();
        /// <summary>
        /// Splits one store cell, with no Multiline, into prefix, name and an optional discount.
        /// The discount requires a minus sign before the percentage. "* Shovel   -20%" yields "* ",
        /// "Shovel" and "   -20%". Without a discount, the lazy name still runs to the end because
        /// of the "$" anchor.
        /// </summary>
        static readonly Regex FormatterStoreCell = new Regex(@"^(?<prefix>(?:\* )?(?:<[^>]+>[ \t]*)*)(?<name>.*?)(?<discount>[ \t]+(?:<[^>]+>[ \t]*)*\(?-\d+%.*)?$");
        /// <summary>
        /// Matches any rich-text tag that stays on one line, so removing the matches leaves only
        /// the visible text.
        /// </summary>
        static readonly Regex FormatterTags = new Regex(@"<[^>\r\n]+>");
        /// <summary>
        /// True only for a whole string made of hyphens or box-drawing bars; an empty string fails
        /// because at least one is required.
        /// </summary>
        static readonly Regex FormatterDivider = new Regex(@"^[-─═]+$");
        /// <summary>
        /// Tokenizes text into tags, plain runs, or a lone "&lt;" that has no closing "&gt;". Every
        /// character lands in exactly one match, so joining the matches in order rebuilds the
        /// input. "a&lt;b&gt;c&lt;" gives "a", "&lt;b&gt;", "c", "&lt;".
        /// </summary>
        static readonly Regex BaconTextRuns = new Regex(@"<[^>]*>|[^<]+|<");
        /// <summary>
        /// Settings option values mapped to Korean, matched case-insensitively.
        /// </summary>
        static readonly Dictionary<string, string> BaconSettingValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Original", "기본" }, { "Amber", "호박색" }, { "Ice", "얼음색" },
            { "Company", "회사" }, { "Vapor", "분홍/보라" }, { "Mono", "흑백" },
            { "Modern", "현대식" }, { "Compact", "작게" }, { "Retro", "복고풍" },
            { "Classic", "기존 방식" }, { "Normal", "보통" }, { "High", "높음" },
            { "Max", "최대" }, { "Off", "끄기" }, { "ByRisk", "위험도별" }, { "ByMod", "모드별" }
        };
    }
}

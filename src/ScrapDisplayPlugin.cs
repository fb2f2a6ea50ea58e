/*
 * Translates in-game text into Korean: HUD labels, cursor tips, control hints, scan-node names,
 * store listings, terminal responses and moon names and descriptions. Static tables map English
 * strings to Korean, and regexes find the English fragments inside longer text and send each match
 * to a table or a helper. The methods whose parameters are named __instance or __result follow
 * Harmony's hook naming, and the two transpilers turn field reads into calls to ScanName,
 * ScanDescription or GetMoonDescription through ReplaceRead. Shared helpers sit under several
 * paths: TranslateProductLabel serves the terminal, store and suit cursor, and GetMoonName
 * normalises every moon lookup.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Reflection.Emit;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using GameNetcodeStuff;
using TMPro;
using UnityEngine;

namespace LCKP
{
    [BepInPlugin("dravatia.lckp", "LCKP", "1.0.15")]
    [BepInIncompatibility("quaroren.korean.scrapdisplay")]
    [BepInDependency("TerminalFormatter", BepInDependency.DependencyFlags.SoftDependency)]
    [BepInDependency("baconterminal", BepInDependency.DependencyFlags.SoftDependency)]
    public sealed partial class ScrapDisplayPlugin : BaseUnityPlugin
    {
        const float GeneralTextScale = 0.8f;
        /// <summary>
        /// Lookups ignore case. The three hazard-level phrases keep a trailing space in both key
        /// and value, so the space the match consumes comes back in the Korean text.
        /// </summary>
        internal static readonly Dictionary<string, string> HudNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"Group Credits", "그룹 크레딧"}, {"Scrap Left", "남은 회수품"}, {"Time of Day", "시간"},
            {"Status", "상태"}, {"Weight", "무게"}, {"Sold", "판매완료"}, {"Returned", "반송됨"},
            {"Battery", "배터리"}, {"CRIT.", "손상"}, {"DIAG", "진단"}, {"USE PRO", "손전등 사용"},
            {"PRESS LMB", "좌클릭"}, {"PRESS RMB", "우클릭"}, {"STORE", "상점"}, {"INTERACTIONS", "상호작용"},
            {"Change", "교체"}, {"Select", "선택"}, {"Throw", "던지기"}, {"Attack", "공격"},
            {"Drop", "버리기"}, {"Pocket", "주머니"}, {"Read", "읽기"}, {"Climb", "오르기"},
            {"Vent", "환기구"}, {"Scan", "스캔"}, {"Scroll", "스크롤"}, {"Crouch", "웅크리기"},
            {"Inspect", "살펴보기"}, {"Pet", "쓰다듬기"}, {"Stop", "멈추기"}, {"Push", "밀기"},
            {"NEXT FLOOR", "다음 층"}, {"REST", "휴식"}, {"CONTROLS", "조작법"},
            {"HOLD", "길게 누르기"}, {"STAY INSTEAD", "머물기"},
            {"SPECIAL MOVE", "특수 이동"}, {"Jump", "점프"},
            {"Tip", "단서"}, {"Key:", "열쇠:"}, {"Type:", "종류:"}, {"Unit:", "단위:"},
            {"View:", "시점:"}, {"Report:", "보고서:"}, {"STORY LOG", "기록"}, {"LORE", "기록"},
            {"(need an enemy)", "(적이 필요함)"}, {"(need to be outside)", "(밖에 있어야 함)"},
            {"Property of the Company", "회사 소유물"}, {"Sale ends", "할인 종료"},
            {"Rolling Blackout", "연쇄 정전"}, {"Alert can be removed remotely", "원격 경보 해제 가능"},
            {"Alert can only be removed on-site", "현장에서만 경보 해제 가능"},
            {"Dangerous for all life ", "모든 생명체에게 위험 "},
            {"Dangerous for unprotected life ", "보호받지 않는 생명체에게 위험 "},
            {"Safe for most life ", "대부분 생명체에게 안전 "}
        };
        /// <summary>
        /// The lookbehind stops a match that follows a Latin or Hangul letter. The lookahead needs
        /// a colon or parenthesis, the end of the string, or any non-Latin character after the
        /// term. So "Weight: 3" matches "Weight", but "Weightless" does not, because "l" follows.
        /// Keep this list in step with the HudNames keys.
        /// </summary>
        internal static Regex hudPattern = new Regex(
            "(?<![A-Za-z가-힣])(?:Group Credits|Scrap Left|Time of Day|Status|Weight|Sold|Returned|Battery|CRIT\\.|DIAG|USE PRO|PRESS LMB|PRESS RMB|STORE|INTERACTIONS|Change|Select|Throw|Attack|Drop|Pocket|Read|Climb|Vent|Scan|Scroll|Crouch|Inspect|Pet|Stop|Push|NEXT FLOOR|REST|CONTROLS|HOLD|STAY INSTEAD|SPECIAL MOVE|Jump|Tip|Key:|Type:|Unit:|View:|Report:|STORY LOG|LORE|\\(need an enemy\\)|\\(need to be outside\\)|Property of the Company|Sale ends|Rolling Blackout|Alert can be removed remotely|Alert can only be removed on-site|Dangerous for all life |Dangerous for unprotected life |Safe for most life )(?=\\s*[:(]|\\s*$|[^A-Za-z])",
            RegexOptions.CultureInvariant);
        /// <summary>
        /// This table and MoonInfoDescriptions are keyed by the name GetMoonName returns, so
        /// "20-Adamance" is found under "Adamance".
        /// </summary>
        internal static readonly Dictionary<string, string> MoonDescriptions = new Dictionary<string, string>(StringComparer.Ordinal)
        {
            {"GordionIndustries-41-Titan", "회사의 수석 잠금 해제 전문가가 중요한 메커니즘 재설계를 완료했습니다. 또한 제품으로서의 도난 방지를 극대화하기 위해 유형 I 능동 제어 시스템이 도난 시도를 더욱 정확하게 분류하고 중화합니다."},
            {"Gordion", "이 행성으로 직원을 배정하지 않습니다. 3구역 필수 소방관을 제외하고 이곳으로 보내는 것은 명령입니다. 회사는 어떤 경우에도 간섭에 대해 책임을 묻지 않습니다. 회사 소유의 건설물 주변은 안전하지만, 권장할 수는 없습니다."},
            {"ResearcherxB", "위성 관측 상 이상 현상으로 수사관은 폐허가 된 주둔지의 연구 기지를 점거하게 되었습니다. 유해생물의 공동체입니다. 조심하세요. 이곳은 보수주의자에 의해 우연히 발견된 곳입니다."},
            {"Experimentation", "이 분야에 대한 실험적이고 비공식적인 위험 조사 후에 더 나은 날 스티어링 시스템이 제작되었습니다. 폐허가 된 2구역 기지가 처음 끔찍한 위험을 보상적으로 노출하기 전까지는 이상하게 안정적이었습니다. 꼭 필요하지 않다면 이곳에 가지 마시기 바랍니다. 거대한 개미가 있으니 조심하세요."},
            {"March-Above", "지상에 문제가 있다는 것이 항상 좋은 일은 아닙니다. 지난 몇 분기 동안 생존자가 귀환한 전례가 없습니다. 이 임무가 단기간 수명을 연장할 수 있을 것입니다."},
            {"Adamance", "유해생물이 적었던 이전 시즌들과 달리 생명체가 우글거립니다. 개인이 혼자 다니는 것을 권하지 않습니다. 섬뜩한 무리와 함께 다니면 무사할 것입니다. 단, 소리를 지르지 않도록 확인해야 합니다."},
            {"Artifice", "지상은 지금 매우 황량하고 적대적입니다. 생각보다 이쪽이 안전합니다."},
            {"Dine", "상층에서는 본사와의 모든 통신이 두절된 것으로 보고되었습니다. 직원은 잠겨서 비상시 2구역의 호텔을 뜯어내야 합니다. 탐색 중 당신을 괴롭히려는 형태가 나타날 수 있습니다."},
            {"Embrion", "지리적 문제입니다. 비상 항공기는 이 장소에 상륙하지 말 것을 강력히 권고합니다. 조난 신호가 감지된 경우, 연락관이 광산 깊숙한 곳에서 극심한 소음을 보고했습니다."},
            {"Liquidation", "조각들이 다시 모이기도 전에 곤두박질쳤습니다. 이것이 걸작이라는 소문이 있습니다. 우리의 가치, 그리고 같은 이름이 붙은 행성을 믿으십시오. 주의하세요: 최고의 재료는 무한이 아닙니다. 줄어드는 것을 보면 구명보트를 찾으십시오. 생존자 중 한 명이 그 곳에서 비명을 들었다고 주장합니다."}
        };
        /// <summary>
        /// TranslateMoonInfo uses this table to replace the whole body below the info header. A
        /// moon with no entry here falls back to swapping only the description sentence, using
        /// MoonDescriptions.
        /// </summary>
        internal static readonly Dictionary<string, string> MoonInfoDescriptions = new Dictionary<string, string>(StringComparer.Ordinal)
        {
            {"EGyptian", "회사의 수석 잠금 해제 전문가가 중요한 메커니즘 재설계를 완료했습니다. 또한 제품으로서의 도난 방지를 극대화하기 위해 유형 I 능동 제어 시스템이 도난 시도를 더욱 정확하게 분류하고 중화합니다."},
            {"Gordion", "이 행성으로 직원을 배정하지 않습니다. 3구역 필수 소방관을 제외하고 이곳으로 보내는 것은 명령입니다. 회사는 어떤 경우에도 간섭에 대해 책임을 묻지 않습니다. 회사 소유의 건설물 주변은 안전하지만, 권장할 수는 없습니다."},
            {"ResearcherxB", "위성 관측 상 이상 현상으로 수사관은 폐허가 된 주둔지의 연구 기지를 점거하게 되었습니다. 유해생물의 공동체입니다. 조심하세요. 이곳은 보수주의자에 의해 우연히 발견된 곳입니다."},
            {"Experimentation", "이 분야에 대한 실험적이고 비공식적인 위험 조사 후에 더 나은 날 스티어링 시스템이 제작되었습니다. 폐허가 된 2구역 기지가 처음 끔찍한 위험을 보상적으로 노출하기 전까지는 이상하게 안정적이었습니다. 꼭 필요하지 않다면 이곳에 가지 마시기 바랍니다. 거대한 개미가 있으니 조심하세요."},
            {"March-Above", "지상에 문제가 있다는 것이 항상 좋은 일은 아닙니다. 지난 몇 분기 동안 생존자가 귀환한 전례가 없습니다. 이 임무가 단기간 수명을 연장할 수 있을 것입니다."},
            {"Adamance", "유해생물이 적었던 이전 시즌들과 달리 생명체가 우글거립니다. 개인이 혼자 다니는 것을 권하지 않습니다. 섬뜩한 무리와 함께 다니면 무사할 것입니다. 단, 소리를 지르지 않도록 확인해야 합니다."},
            {"Artifice", "지상은 지금 매우 황량하고 적대적입니다. 생각보다 이쪽이 안전합니다."},
            {"Dine", "상층에서는 본사와의 모든 통신이 두절된 것으로 보고되었습니다. 직원은 잠겨서 비상시 2구역의 호텔을 뜯어내야 합니다. 탐색 중 당신을 괴롭히려는 형태가 나타날 수 있습니다."},
            {"Embrion", "지리적 문제입니다. 비상 항공기는 이 장소에 상륙하지 말 것을 강력히 권고합니다. 조난 신호가 감지된 경우, 연락관이 광산 깊숙한 곳에서 극심한 소음을 보고했습니다."},
            {"Liquidation", "조각들이 다시 모이기도 전에 곤두박질쳤습니다. 이것이 걸작이라는 소문이 있습니다. 우리의 가치, 그리고 같은 이름이 붙은 행성을 믿으십시오. 주의하세요: 최고의 재료는 무한이 아닙니다. 줄어드는 것을 보면 구명보트를 찾으십시오. 생존자 중 한 명이 그 곳에서 비명을 들었다고 주장합니다."}
        };
        /// <summary>
        /// Static hooks reach the plugin through this field for Logger and StartCoroutine.
        /// TranslatedName and CheckRegisteredScrap use it without a null check, so it must be set
        /// before either one runs.
        /// </summary>
        internal static ScrapDisplayPlugin instance;
        /// <summary>
        /// Item names already reported as untranslated, so each name is logged once. The default
        /// comparer is case-sensitive, so a name in a different case is logged again.
        /// </summary>
        internal static readonly HashSet<string> MissingNames = new HashSet<string>();
        /// <summary>
        /// Item display names with case-insensitive keys. TranslatedName checks this table before
        /// StoreNames. ScanName uses it only for nodeType 2 headers, and the store methods use it
        /// as a fallback.
        /// </summary>
        internal static readonly Dictionary<string, string> Names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"Gold bar", "금괴"}, {"Cash register", "금전 등록기"}, {"Clipboard", "클립보드"}, {"Scissors", "가위"}, {"Skeleton leg", "해골 다리"}, {"Ring", "반지"}, {"Tea kettle", "주전자"}, {"Bell", "종"}, {"ListingPaper", "알림 문서"}, {"Chemical jug", "화학 물질 병"},
            {"Gift bag", "선물 가방"}, {"3 gallon Airhorn", "3갤런 에어혼"}, {"Stun grenade", "섬광 수류탄"}, {"Spare key", "예비 열쇠"}, {"VG-020 Cookie", "VG-020 쿠키"}, {"Propane tank", "프로판 탱크"}, {"Metal sheet", "금속판"}, {"Deck of cards", "카드 묶음"}, {"Comedy", "희극 가면"}, {"Tragedy", "비극 가면"}, {"Egg beater", "거품기"}, {"Homemade flashbang", "수제 섬광탄"}, {"Robot toy", "장난감 로봇"}, {"Water pump", "워터 펌프"}, {"Perfume bottle", "향수병"}, {"Hive", "벌집"}, {"Big bolt", "큰 볼트"}, {"Axolotl", "우파루파"},
            {"Dust pan", "쓰레받기"}, {"Molar", "어금니"}, {"Dentures", "의치"}, {"Candy", "사탕"}, {"Old phone", "낡은 전화기"}, {"Rubber Ducky", "고무 오리"}, {"Weed killer bottle", "제초제 통"}, {"Bottles", "병"}, {"Painting", "그림"}, {"Magic 7 ball", "매직 7볼"}, {"Rubber boots", "고무 장화"}, {"Toothpastes", "치약"}, {"Tooth paste", "치약"},
            {"Brush", "솔"}, {"Hair brush", "빗"}, {"Tv remote", "TV 리모컨"}, {"Remote", "리모컨"}, {"V-type engine", "V형 엔진"}, {"Ammo Crate", "탄약 상자"}, {"Art supplies", "미술 용품"}, {"Brush pen", "붓펜"},
            {"Big axe", "큰 도끼"}, {"Boxing glove", "권투 장갑"}, {"Bucket", "양동이"}, {"Metal fence", "금속 울타리"}, {"Cooking pot", "냄비"}, {"Cog", "톱니바퀴"}, {"Tablefoot", "탁자 다리"}, {"Bacon strip", "베이컨 조각"}, {"Whoopee Cushion", "방귀 방석"},
            {"Body tackle belt bag", "허리 전술 벨트 가방"}
        };
        /// <summary>
        /// This is the last fallback of TranslateProductLabel. It is looked up with a normalised
        /// key that has had any "suit"/"suits" ending removed, and lookups ignore case.
        /// </summary>
        internal static readonly Dictionary<string, string> CustomSuitNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"Mask", "가면"}, {"Capbackwards", "거꾸로 쓴 모자"}, {"Detectivebig", "탐정 모자"}, {"Dogpaw", "개 발바닥 모자"}, {"Hamhat", "양동이 모자"}, {"Hardhat", "안전모"}, {"HarmonySHaircut", "하모니의 머리"}, {"Headshot", "머리 띠"}, {"Headsweatband", "두건"}, {"LightBerm", "빛나는 혹"}, {"Springhead", "용수철 머리"}, {"Tattler", "폭로자"}, {"Thatballonboiinsuit", "무언가"}, {"Witch", "마녀 모자"},
            {"Jellylegs", "젤리 다리"}, {"bun", "토끼 귀"}, {"Emokid", "이모 중학생"}, {"Lizardman", "도마뱀 인간 수트"}, {"M9A8S", "두건 마스크"}, {"Mothershipmask", "마더쉽 가면"}, {"Mutant", "변이 몸"}, {"Oni", "오니"}, {"PGOMask", "화난 가면"}, {"Porterbody", "집꾼 몸체"}, {"Headband", "머리띠"}, {"BunnySuitMine", "거대한 토끼 몸체"}, {"BikerSuit", "신사의 풀 세트"},
            {"Scuba", "스쿠버 복장"}, {"SkinnedMan", "살아있는 신상"}, {"Suitandtie", "정장"}, {"SupercircuitProd", "슈퍼서킷 생산자 세트"}, {"SuperheroSuit", "비자아카데미 정장"}, {"ToastSuit", "구운 빵 세트"}, {"Timmy", "티미 양복"}, {"Seamstress", "재봉사의 대작"}, {"A115", "A-115"}, {"Hawaiian", "하와이안 셔츠"}, {"Thriftydash", "절약의 사나이 정장"}
        };
        /// <summary>
        /// BilingualMoonName reads .Value without a null check, while TranslateRoutingLines tests
        /// for null first. So the entry must be bound before monitor text is translated.
        /// </summary>
        internal static ConfigEntry<bool> translateMoonNames;
        internal static ConfigEntry<bool> translateTerminalCommands;
        /// <summary>
        /// Uses the default comparer, so it is case-sensitive. That is why both casings of "Company
        /// building" have their own key.
        /// </summary>
        internal static Dictionary<string, string> terminalMoonNames = new Dictionary<string, string>
        {
            {"Experimentation", "실험실"}, {"Assurance", "어슈어런스"}, {"Vow", "보우"}, {"Offense", "오펜스"}, {"March", "마치 상층"}, {"Adamance", "아담스"}, {"Rend", "렌드"}, {"Dine", "다인"}, {"Titan", "타이탄"}, {"Artifice", "아티피스"}, {"Embrion", "엠브리온"}, {"Vengeance", "벤전스"}, {"Liquidation", "청산소"}, {"Gordion", "고르디온"}, {"Company Building", "회사 건물"}, {"Company building", "회사 건물"}, {"Echo", "에코"}
        };
        /// <summary>
        /// Keys are case-sensitive and exact. The two cooldown keys differ only by a trailing
        /// space. "on sale." maps to an empty string, which deletes the phrase.
        /// </summary>
        internal static Dictionary<string, string> terminalPhrases = new Dictionary<string, string>
        {
            {"Currently on cooldown. Try again in about", "현지 재시작 지연. 대기 시간:"},
            {"Currently on cooldown. Try again in about ", "현지 재시작 지연. 대기 시간:"},
            {"Moon rebooted.", "현지 시스템이 최근에 재시작되었습니다."},
            {"The fee to route with the autopilot is", "자동 항법 비용:"},
            {"It is currently", "현지 날씨:"},
            {"for traveling to", "여행:"},
            {"but is currently reduced to", "현재 할인 적용:"},
            {"on sale.", ""},
            {"The cost to route to", "항로 설정 비용:"},
            {"to travel to the company employee facility on the Company building.", "... 회사 건물 위에 있는 회사 승무원 시설로 여행합니다."},
            {"to travel to the company employee facility on the company building.", "... 회사 건물 위에 있는 회사 승무원 시설로 여행합니다."},
            {"It is currently day time, so the store is closed.", "상점은 닫혀 있습니다. 변화의 시간은 해 질 녘에 여행하세요."},
            {"run \"DONATE\" to donate all items", "모든 아이템을 기부하려면 \"DONATE\"를 실행하세요"},
            {"run \"SELL\" to sell all items", "모든 아이템을 판매하려면 \"SELL\"을 실행하세요"},
            {"Vessel taking off.", "우주선이 발진합니다."},
            {"arrived at", "도착했습니다:"},
            {"Is this ship ready to be brought back to orbit?", "이 우주선의 궤도 귀환을 승인하시겠습니까?"},
            {"Welcome to the Company store.", "회사 상점에 오신 것을 환영합니다."},
            {"Use words BUY and INFO on any item.", "구매는 BUY, 상품 정보는 INFO와 함께 상품명을 입력하세요. 한글 상품명도 사용할 수 있습니다."},
            {"Order items in bulk by typing a number.", "여러 개를 주문하려면 수량을 입력하세요."},
            {"Order tools in bulk by typing a number.", "여러 개를 주문하려면 수량을 입력하세요."}
        };
        /// <summary>
        /// Bracketed placeholders such as [orderName] stay inside the Korean values, so they can
        /// still be filled in after translation.
        /// </summary>
        internal static Dictionary<string, string> terminalPages = new Dictionary<string, string>
        {
            {"Error destination does not exist. Use the word \"moons\" to view a list of moons that can be routed to.", "목적지가 없습니다. \"행성\"을 입력하면 이동 가능한 행성의 목록을 볼 수 있습니다."},
            {"Do you confirm the order of [orderName]? Please CONFIRM or DENY.", "[orderName] 주문을 확정하시겠습니까? CONFIRM 또는 DENY를 입력하세요."},
            {"You have requested to order [orderName]. Amount: [amount] Total cost of items: [totalCost].Your new balance is [newTotal]Our contractors enjoy fast and free shipping on any order.\n", "수령으로부터 [orderName] 주문을 요청하셨습니다. 수량: [amount] 상품 총액: [totalCost]. 남은 크레딧: [newTotal]계약자는 모든 주문에 대해 빠르고 무료 배송을 받을 수 있습니다.\n"}
        };
        /// <summary>
        /// Each of the three alternatives captures its moon name in a different group (1, 2 or 3),
        /// and only that one group is set per match. For example, "Rend orbited" fills group 2.
        /// </summary>
        internal static Regex moonDisplayPattern = new Regex("(?i)(?:this is|at) ([A-Za-z0-9_ -]+)(?:\\.|,)|([A-Za-z0-9_ -]+) orbited|At ([A-Za-z0-9_ -]+),");
        internal static readonly Dictionary<string, string> QuarorenStoryLogTitles;
        internal static readonly Regex QuarorenFilterBlockage;
        internal static readonly Regex QuarorenItemUses;
        internal static bool baconTerminalInstalled;
        internal static Func<bool> baconModernPages;
        internal static Dictionary<string, string> baconTerminalText;
        internal static Regex baconTerminalPhrases;
        internal static Dictionary<string, string> baconStarMapText;
        internal static Regex baconStarMapPhrases;
        internal static Func<TMP_InputField, string> baconStarMapComposition;

        /// <summary>
        /// Replaces only the whole HUD terms that hudPattern accepts, and leaves numbers and other
        /// text as they are. For example, "Weight: 12 lb" becomes "무게: 12 lb".
        /// </summary>
        internal static string TranslateHud(string value)
        {
            // Regex.Replace throws on null, so null and empty input are returned as they are.
            if (string.IsNullOrEmpty(value))
                return value;
            // Every alternative in hudPattern must exist as an exact key in HudNames. The indexer
            // throws KeyNotFoundException on a match that has no entry. The pattern ignores case,
            // and so does HudNames, so a match in any case finds its key.
            return hudPattern.Replace(value, match => HudNames[match.Value]);
        }

        /// <summary>
        /// Runs the external cursor hook first, then the suit rewrite, then the HUD terms. The
        /// result is written back to the same text component.
        /// </summary>
        internal static void TranslateCursor(PlayerControllerB __instance)
        {
            // Nothing to translate when the player has no cursor-tip component.
            if (__instance.cursorTip == null)
                return;
            string tip = __instance.cursorTip.text;
            // When an external Cursor handler is registered, it gets the raw tip and the trigger
            // being hovered, and its output feeds the built-in steps.
            if (LocalizationApi.Cursor != null)
                tip = LocalizationApi.Cursor(__instance.hoveringOverTrigger, tip);
            // The suit rewrite must run before TranslateHud. Otherwise "Change: Bee suit" would
            // first become "교체: Bee suit", and the "Change: " prefix that TranslateSuitCursor
            // looks for would already be gone.
            __instance.cursorTip.text = TranslateHud(TranslateSuitCursor(tip));
        }

        internal static void TranslateControls(HUDManager __instance)
        {
            // Each control-tip line gets the general gameplay translation first and then the HUD
            // terms. Null slots in the array are skipped.
            foreach (TextMeshProUGUI line in __instance.controlTipLines)
            {
                if (line != null)
                    line.text = TranslateHud(TranslateVanillaGameplayText(line.text));
            }
        }

        internal static void TranslateScanTotal(HUDManager __instance)
        {
            // The scan total shares the HUD term table, for example the "Scrap Left"-style labels.
            if (__instance.totalValueText != null)
                __instance.totalValueText.text = TranslateHud(__instance.totalValueText.text);
        }

        /// <summary>
        /// Attaches a transpiler from this class, chosen by method name, to the target. Any failure
        /// is logged as a warning instead of thrown, so the caller goes on to its next patch.
        /// </summary>
        private void Patch(Harmony harmony, MethodInfo target, string transpiler)
        {
            // A null target means the reflection lookup found nothing, so the patch is skipped and
            // logged.
            if (target == null)
            {
                Logger.LogWarning("Display method not found for " + transpiler);
                return;
            }
            try
            {
                // HarmonyMethod resolves the transpiler by name on ScrapDisplayPlugin, so the
                // string must match a static method here exactly.
                harmony.Patch(target, transpiler: new HarmonyMethod(typeof(ScrapDisplayPlugin), transpiler));
            }
            catch (Exception e)
            {
                Logger.LogWarning("Could not patch " + target.Name + ": " + e);
            }
        }

        /// <summary>
        /// A static hook cannot start a coroutine itself, so the plugin instance runs
        /// ReportRegisteredScrap for it.
        /// </summary>
        internal static void CheckRegisteredScrap(StartOfRound __instance)
        {
            instance.StartCoroutine(instance.ReportRegisteredScrap(__instance));
        }

        /// <summary>
        /// Returns the Korean item name, or null when there is none. Callers treat null as "fall
        /// back to something else".
        /// </summary>
        internal static string TranslatedName(Item item)
        {
            if (item == null || string.IsNullOrWhiteSpace(item.itemName))
                return null;
            // "Key" is answered before any table lookup, so no table entry can override it.
            if (item.itemName == "Key")
                return "열쇠";
            string translated;
            // Names wins over StoreNames when both have the same item.
            if (Names.TryGetValue(item.itemName, out translated) || StoreNames.TryGetValue(item.itemName, out translated))
                return translated;
            // HashSet.Add returns false for a repeat, so each missing name is logged only once.
            if (MissingNames.Add(item.itemName))
                instance.Logger.LogInfo("Untranslated item: " + item.itemName);
            return null;
        }

        /// <summary>
        /// Unlike TranslatedName, this returns the original itemName when there is no translation.
        /// It returns null only when the item is null or its name is null.
        /// </summary>
        internal static string ItemName(Item item)
        {
            if (item != null && item.itemName == "Key")
                return "열쇠";
            string translated = TranslatedName(item);
            if (translated == null && item != null)
                return item.itemName;
            return translated;
        }

        /// <summary>
        /// Resolves a scan node's title through a fixed order of fallbacks. The first source that
        /// gives an answer wins, so adding a table changes results only for headers no earlier step
        /// handles.
        /// </summary>
        internal static string ScanName(ScanNodeProperties node)
        {
            // A non-null result from the external ScanNodeText hook wins outright, even an empty
            // string.
            string external = LocalizationApi.ScanNodeText != null ? LocalizationApi.ScanNodeText(node, true) : null;
            if (external != null)
                return external;
            // The quota monitor's scan node gets an empty title.
            if (IsQuotaMonitorScan(node))
                return "";
            // A node under a grabbable object is named after the object's item definition,
            // whatever its header says.
            GrabbableObject grabbable = node.GetComponentInParent<GrabbableObject>();
            string translated = TranslatedName(grabbable != null ? grabbable.itemProperties : null);
            if (translated != null)
                return translated;
            string header = node.headerText ?? "";
            // Null headers are looked up as "". Store names come before scan labels and before
            // names from the external table.
            if (StoreNames.TryGetValue(header, out translated))
                return translated;
            if (ScanLabels.TryGetValue(header, out translated) || LocalizationApi.ExtraScanNames.TryGetValue(header, out translated))
                return translated;
            // Item names are tried against the header text only for nodeType 2.
            if (node.nodeType == 2 && Names.TryGetValue(header, out translated))
                return translated;
            // Headers of any type other than 1 that are still untranslated are returned as they
            // are, which may be null.
            if (node.nodeType != 1)
                return node.headerText;
            // nodeType 1 headers go to the entity-name translator.
            return TranslateScanEntityName(node.headerText);
        }

        /// <summary>
        /// Builds the lookup behind TranslateProductLabel. Each StoreNames key has every ProductKey
        /// match removed, then short aliases are added that point to the Korean text of a full
        /// store name.
        /// </summary>
        internal static Dictionary<string, string> CreateStoreProductKeys()
        {
            var keys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Keys that become equal after normalisation overwrite each other, and the later entry
            // wins.
            foreach (KeyValuePair<string, string> entry in StoreNames)
                keys[ProductKey.Replace(entry.Key, "")] = entry.Value;
            // Aliases map a short typed key to a full StoreNames key, for example "pro" to the
            // Korean value stored under "Pro-flashlight".
            var aliases = new Dictionary<string, string>
            {
                {"pro", "Pro-flashlight"}, {"tzp", "TZP-Inhalant"}, {"boost", "Radar-booster"}, {"mapper", "Mapper tool"},
                {"lockpick", "Lockpicker"}, {"tacticalbeltbag", "Belt bag"}, {"companycruiser", "Cruiser"},
                {"spraypaintcan", "Spray paint"}, {"weedkillerspraybottle", "Weed killer"}, {"jackolantern", "Jack-o'-lantern"},
                {"cam", "Polaroid"}, {"bee", "Bee suit"}, {"bunny", "Bunny suit"}
            };
            foreach (KeyValuePair<string, string> alias in aliases)
            {
                // An alias is added only when its target exists in StoreNames, and it overrides
                // any normalised key with the same text.
                if (StoreNames.ContainsKey(alias.Value))
                    keys[alias.Key] = StoreNames[alias.Value];
            }
            return keys;
        }

        /// <summary>
        /// Rewrites a suit rack tip. For example, "Change: Bee suit [E]" gives rest "Bee suit [E]".
        /// The binding " [E]" is kept as it is, and the result is "의상 교체: " plus the translated
        /// suit name plus " [E]".
        /// </summary>
        internal static string TranslateSuitCursor(string tip)
        {
            if (string.IsNullOrEmpty(tip) || !tip.StartsWith("Change: ", StringComparison.OrdinalIgnoreCase))
                return tip;
            string rest = tip.Substring("Change: ".Length);
            // Matches a bracketed key binding at the very end of the text, with optional spaces
            // and an optional colon before it.
            Match binding = Regex.Match(rest, "[ \\t]*(?::[ \\t]*)?\\[[^\\]\\r\\n]+\\][ \\t]*\\z");
            string suit = binding.Success ? rest.Substring(0, binding.Index) : rest;
            // The suit name is trimmed before the lookup, but binding.Value is added back
            // untouched, so its leading spacing survives.
            return "의상 교체: " + TranslateProductLabel(suit.Trim()) + binding.Value;
        }

        /// <summary>
        /// Normalises a product label and looks it up in the store keys, retrying in a singular
        /// form and then as a custom suit. If nothing matches, the original label is returned
        /// unchanged, not the trimmed one.
        /// </summary>
        internal static string TranslateProductLabel(string label)
        {
            // Strips a leading "a", "an" or "the", a trailing " ship upgrade" and any ", which
            // comes with ..." tail, then removes every ProductKey match.
            string key = ProductKey.Replace(Regex.Replace(label.Trim(), "^(?:an?|the)\\s+|\\s+ship upgrade$|, which comes with .*$", "", RegexOptions.IgnoreCase), "");
            string translated;
            // A plural retries once with a single trailing "s" dropped. The && binds tighter than
            // ||, so this retry runs only after the first lookup fails.
            if (StoreProductKeys.TryGetValue(key, out translated)
                || key.EndsWith("s", StringComparison.OrdinalIgnoreCase) && StoreProductKeys.TryGetValue(key.Substring(0, key.Length - 1), out translated))
                return translated;
            // Drops a trailing "suit" or "suits", so a suit name matches the bare keys in
            // CustomSuitNames.
            string suitKey = Regex.Replace(key, "suits?$", "", RegexOptions.IgnoreCase);
            return CustomSuitNames.TryGetValue(suitKey, out translated) ? translated : label;
        }

        /// <summary>
        /// Applies line-based regex rewrites for routing, orders and bulleted item lists, then
        /// fixed phrase swaps, and finally the TerminalResponses replacements over the
        /// already-rewritten text. Each per-line pattern keeps the leading indentation in group 1.
        /// </summary>
        internal static string TranslateTerminalResponses(string text)
        {
            // For example, "The cost to route to Rend is 550. It is currently Rainy on this moon."
            // becomes "Rend 항로 설정 비용: 550. 현지 날씨: Rainy.". The \s+ lets the sentence wrap after
            // "It is".
            text = Regex.Replace(text, "(?m)^([ \\t]*)The cost to route to (.+?) is ([^\\r\\n.]+)\\. It is\\s+currently (.+?) on this moon\\.",
                match => match.Groups[1].Value + match.Groups[2].Value + " 항로 설정 비용: " + match.Groups[3].Value + ". 현지 날씨: " + match.Groups[4].Value + ".");
            text = TranslateRoutingLines(text);
            // The order text ends at a period or colon followed by whitespace or the end.
            // TranslateProductLabel drops the ", which comes with..." tail, so the bowl note is
            // added separately when that phrase is present.
            text = Regex.Replace(text, "(?m)^([ \\t]*)You have requested to order (.+?)(?:\\.|:)(?=\\s|$)",
                match => match.Groups[1].Value + "주문 요청: " + TranslateProductLabel(match.Groups[2].Value)
                    + (match.Groups[2].Value.IndexOf("which comes with a complementary glass bowl", StringComparison.Ordinal) >= 0 ? " (유리 어항 포함)" : ""));
            // "Ordered 3 shovels." keeps the count as a suffix: "주문 완료: <name> 3개". Without a
            // number, no suffix is added.
            text = Regex.Replace(text, "(?m)^([ \\t]*)Ordered (?:(\\d+) )?(.+?)[.!](?=\\s|$)",
                match => match.Groups[1].Value + "주문 완료: " + TranslateProductLabel(match.Groups[3].Value)
                    + (match.Groups[2].Success ? " " + match.Groups[2].Value + "개" : ""));
            // Bulleted rows such as "* Shovel   x2" keep the bullet and the spacing and quantity
            // suffix, and only the product name in between is translated.
            text = Regex.Replace(text, "(?m)^([ \\t]*\\*\\s+)(.+?)(\\s+x\\d+[ \\t]*)$",
                match => match.Groups[1].Value + TranslateProductLabel(match.Groups[2].Value) + match.Groups[3].Value);
            text = Regex.Replace(text, "\\b(\\d+) purchased items on route\\.", "배송 중인 상품: $1개");
            text = Regex.Replace(text, "The Company is buying at ([^\\r\\n.]+)\\.", "현재 회사 매입률: $1");
            // These are plain ordinal, case-sensitive replacements, so they apply anywhere in the
            // text, not just at the start of a line.
            text = text.Replace("Your new balance is ", "남은 크레딧: ")
                .Replace("Total cost of items:", "총 주문 금액:")
                .Replace("Total cost of item:", "총 주문 금액:")
                .Replace("Amount:", "수량:");
            // These run last, over text the regexes above have already turned into Korean.
            foreach (KeyValuePair<string, string> response in TerminalResponses)
                text = text.Replace(response.Key, response.Value);
            return text;
        }

        /// <summary>
        /// Turns "Routing autopilot to: Rend..." into "항로 설정 중: " plus the moon name, keeping the
        /// trailing punctuation and spaces.
        /// </summary>
        internal static string TranslateRoutingLines(string text)
        {
            // In Multiline mode, $ matches only before \n, so the lookahead (?=\r?$) also ends a
            // line correctly when it uses CRLF. The lazy name group leaves any trailing
            // punctuation for group 3.
            return Regex.Replace(text, "^([ \\t]*)Routing[ \\t]+(?:autopilot[ \\t]+)?to[ \\t]*:?[ \\t]+([^\\r\\n]+?)([.!…]+)?([ \\t]*)(?=\\r?$)", match =>
            {
                string moon = match.Groups[2].Value;
                // The moon name is translated only when the setting is on. Otherwise the English
                // name stays after the Korean prefix.
                if (translateMoonNames != null && translateMoonNames.Value && terminalMoonNames != null)
                    moon = MoonNounLabel(moon);
                return match.Groups[1].Value + "항로 설정 중: " + moon + match.Groups[3].Value + match.Groups[4].Value;
            }, RegexOptions.IgnoreCase | RegexOptions.Multiline);
        }

        /// <summary>
        /// Works only on text that looks like the store page, meaning it has the welcome line, the
        /// header, or at least one row match. Other text is returned unchanged.
        /// </summary>
        internal static string TranslateVanillaStore(string text)
        {
            if (string.IsNullOrEmpty(text)
                || !Regex.IsMatch(text, "Welcome to the Company store\\.|COMPANY STORE", RegexOptions.IgnoreCase) && !VanillaStoreRow.IsMatch(text))
                return text;
            text = VanillaStoreRow.Replace(text, match =>
            {
                string name = match.Groups["name"].Value;
                string translated;
                // Row names try StoreNames, then Names, then TranslateProductLabel, which hands
                // back the name unchanged if nothing matches.
                if (!StoreNames.TryGetValue(name, out translated) && !Names.TryGetValue(name, out translated))
                    translated = TranslateProductLabel(name);
                var row = new StringBuilder();
                // Rebuilds each row from three cells with column bounds 2–57, 57–78 and 78–100, so
                // the Korean name, the price and the discount are laid out again instead of using
                // the English spacing.
                AppendTerminalCell(row, match.Groups["prefix"].Value.TrimStart() + translated, 2, 57);
                AppendTerminalCell(row, "가격: " + match.Groups["price"].Value, 57, 78);
                // The discount cell is written only when the row had one, rewritten into the "N%
                // 할인!)" form.
                if (match.Groups["discount"].Success)
                    AppendTerminalCell(row, VanillaStoreDiscount.Replace(match.Groups["discount"].Value.Trim(), "$1% 할인!)"), 78, 100);
                return row.ToString();
            });
            // Discount text outside the rebuilt rows and the fixed store sentences are replaced
            // here, all with case-sensitive matches.
            text = VanillaStoreDiscount.Replace(text, "$1% 할인!)")
                .Replace("Welcome to the Company store.", "회사 상점에 오신 것을 환영합니다.")
                .Replace("Use words BUY and INFO on any item.", "구매는 BUY, 상품 정보는 INFO와 함께 상품명을 입력하세요. 한글 상품명도 사용할 수 있습니다.")
                .Replace("Order items in bulk by typing a number.", "여러 개를 주문하려면 수량을 입력하세요.")
                .Replace("Order tools in bulk by typing a number.", "여러 개를 주문하려면 수량을 입력하세요.")
                .Replace("[No items in stock!]", "[재고 없음!]")
                .Replace("[No items available]", "[구매 가능한 상품 없음]");
            // Heading and item lines that VanillaStoreRow did not handle still go through
            // StoreLine.
            TranslateStore(ref text);
            return text;
        }

        /// <summary>
        /// Translates StoreLine names through StoreHeadings, StoreNames or Names, using the name
        /// with trailing spaces removed. Lines with no match in any table are left exactly as they
        /// were.
        /// </summary>
        internal static void TranslateStore(ref string __result)
        {
            if (string.IsNullOrEmpty(__result))
                return;
            __result = StoreLine.Replace(__result, match =>
            {
                string name = match.Groups["name"].Value;
                string trimmed = name.TrimEnd();
                string translated;
                if (!StoreHeadings.TryGetValue(trimmed, out translated) && !StoreNames.TryGetValue(trimmed, out translated) && !Names.TryGetValue(trimmed, out translated))
                    return match.Value;
                // Pads to the original name's character count so text after it keeps its place. If
                // the translation is longer, no padding is added and the line grows.
                return match.Groups["prefix"].Value + translated.PadRight(name.Length);
            });
        }

        /// <summary>
        /// Nested passes: first, reads of headerText become ScanName calls, then reads of subText
        /// in that result become ScanDescription calls.
        /// </summary>
        internal static IEnumerable<CodeInstruction> ScanTranspiler(IEnumerable<CodeInstruction> instructions)
        {
            return ReplaceRead(ReplaceRead(instructions, AccessTools.Field(typeof(ScanNodeProperties), "headerText"), "ScanName"),
                AccessTools.Field(typeof(ScanNodeProperties), "subText"), "ScanDescription");
        }

        /// <summary>
        /// Accepts an English or already-Korean label. Between the label and the name there may be
        /// spaces and either a real newline or a literal backslash-n. The name must be Latin
        /// letters and spaces.
        /// </summary>
        internal static string TranslateWeatherLine(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            // The lazy name stops before trailing spaces and before any closing </color>. That tag
            // is not consumed, so it stays in the output.
            return Regex.Replace(text, "(?im)^(?<label>WEATHER:|날씨:)(?<space>[ \\t]*(?:\\\\n|\\r?\\n)?[ \\t]*)(?<open><color=[^>]+>)?(?<name>[A-Za-z ]+?)(?=[ \\t]*(?:</color>)?(?:\\r?$|\\\\n))", match =>
            {
                string weather;
                if (!WeatherNames.TryGetValue(match.Groups["name"].Value, out weather))
                    weather = match.Groups["name"].Value;
                // The label always comes out as "날씨:". A weather name missing from WeatherNames is
                // kept in English.
                return "날씨:" + match.Groups["space"].Value + match.Groups["open"].Value + weather;
            });
        }

        /// <summary>
        /// Only the first heading match is replaced, because the count argument is 1.
        /// </summary>
        internal static string TranslateMonitorMoonName(string text, string planetName)
        {
            return MonitorMoonHeading.Replace(text,
                match => match.Groups["heading"].Value + BilingualMoonName(match.Groups["name"].Value, planetName), 1);
        }

        /// <summary>
        /// Returns the number prefix, the Korean name and the original in parentheses. The
        /// displayed name is returned unchanged when translation is off, when planetName gives an
        /// empty name, when the displayed text names a different moon, or when MoonNounLabel has no
        /// translation.
        /// </summary>
        internal static string BilingualMoonName(string displayedName, string planetName)
        {
            if (!translateMoonNames.Value)
                return displayedName;
            string moon = GetMoonName(planetName);
            // Both names go through GetMoonName, so a displayed name with or without its number
            // still matches its planet.
            if (moon.Length == 0 || !string.Equals(GetMoonName(displayedName), moon, StringComparison.OrdinalIgnoreCase))
                return displayedName;
            string translated = MoonNounLabel(moon);
            if (translated == moon)
                return displayedName;
            // Substring(number.Length) assumes any MoonNumber match starts at index 0 of
            // planetName. A match found later in the string would cut the wrong characters.
            Match number = MoonNumber.Match(planetName);
            // ResearcherxB is shown by its short name instead of the raw planet name
            // "Researcher_6_x1753B".
            string original = string.Equals(moon, "ResearcherxB", StringComparison.OrdinalIgnoreCase)
                ? "ResearcherxB"
                : planetName.Substring(number.Length).Trim();
            return number.Value + translated + " (" + original + ")";
        }

        /// <summary>
        /// Every read of SelectableLevel.LevelDescription in the patched method becomes a call to
        /// GetMoonDescription.
        /// </summary>
        internal static IEnumerable<CodeInstruction> MoonDescriptionTranspiler(IEnumerable<CodeInstruction> instructions)
        {
            return ReplaceRead(instructions, AccessTools.Field(typeof(SelectableLevel), "LevelDescription"), "GetMoonDescription");
        }

        /// <summary>
        /// Falls back to the level's own description when the moon has no entry.
        /// </summary>
        internal static string GetMoonDescription(SelectableLevel level)
        {
            string description;
            return MoonDescriptions.TryGetValue(GetMoonName(level.PlanetName), out description) ? description : level.LevelDescription;
        }

        /// <summary>
        /// Removes every MoonNumber match and trims the result. Null gives "", which callers treat
        /// as "no moon".
        /// </summary>
        internal static string GetMoonName(string planetName)
        {
            string name = MoonNumber.Replace(planetName ?? "", "").Trim();
            // This planet's raw name is folded to the short key the description tables use.
            if (string.Equals(name, "Researcher_6_x1753B", StringComparison.OrdinalIgnoreCase))
                return "ResearcherxB";
            return name;
        }

        /// <summary>
        /// When MoonInfoDescriptions has the moon, the page is cut down to its header plus the
        /// Korean body. Otherwise only the original description sentence is swapped in place.
        /// </summary>
        internal static string TranslateMoonInfo(string text, SelectableLevel level)
        {
            string description;
            if (MoonInfoDescriptions.TryGetValue(GetMoonName(level.PlanetName), out description))
            {
                // The header is the first non-empty line followed by a line of five or more
                // dashes. Everything after that dash line is dropped in favour of the table text.
                Match header = Regex.Match(text, "\\A\\s*[^\\r\\n]+\\r?\\n-{5,}[^\\S\\r\\n]*\\r?\\n");
                if (header.Success)
                    return header.Value + "\n" + description + "\n\n";
            }
            // This path is also taken when there is a table entry but the text has no dashed
            // header.
            return ReplaceMoonDescription(text, level.LevelDescription, GetMoonDescription(level));
        }

        /// <summary>
        /// Finds the original description even when the display re-wraps it, and replaces only its
        /// first occurrence. It does nothing when there is no original text or the translation is
        /// identical.
        /// </summary>
        internal static string ReplaceMoonDescription(string text, string original, string translated)
        {
            if (string.IsNullOrWhiteSpace(original) || original == translated)
                return text;
            // Splitting on whitespace and joining with \s+ lets "cold and windy" match "cold and\n
            // windy". Regex.Escape keeps punctuation in the words literal.
            string[] words = Regex.Split(original.Trim(), "\\s+");
            string pattern = string.Join("\\s+", Array.ConvertAll(words, Regex.Escape));
            // Using an evaluator stops "$" in the Korean text from being read as a substitution
            // reference.
            return new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant).Replace(text, match => translated, 1);
        }
    }
}

/*
 * Holds the game's UI text as public static string fields and arrays, each with a built-in
 * default, and can replace them with text from a per-language data asset. Init loads the encrypted
 * asset for the chosen language and decrypts it. It then reads tab-separated lines whose first
 * column is a numeric key and whose third column is the text, and a switch assigns each known key
 * to one field or array slot. Fields whose key never appears keep their current value, so
 * translated text only shows for code that reads the fields after Init has run. GetDateString
 * formats durations using the unit words, and GetBuildingName picks a building word by index; both
 * read the fields at call time and so reflect the latest Init.
 */
using UnityEngine;

using System;
using System.IO;
using System.Collections.Generic;

public class StringContent
{
	private static Dictionary<string, int> ng;

	/// <summary>
	/// Defaults to english until Init runs. Init assigns it before loading, and its enum name
	/// becomes part of the asset name, so it holds the requested language even when loading or
	/// decrypting then fails.
	/// </summary>
	static Language currentLanguage = Language.english;

	/// <summary>
	/// These three tokens appear inside many templates below, such as "{value}" and "{value2}". A
	/// template can use two or three of them, and their order in the text can differ by language:
	/// msgAttackCountDown puts {value} before {value2}. None of the three has a key in Init, so
	/// they never change.
	/// </summary>
	public static string strValue = "{value}";
	public static string strValue2 = "{value2}";
	public static string strValue3 = "{value3}";

	/// <summary>
	/// This default and the rest of this group down to msgFreeCharge are replaced by keys 1001
	/// through 1018, in declaration order. When no asset line carries a key, the string below stays
	/// as written here.
	/// </summary>
	public static string msgQuestExitGame = "게임을 종료합니까?";
	public static string msgNotEnoughGold = "Not enough gold.";
	public static string msgNotEnoughCash = "Not enough cash.";
	public static string msgNotEnoughGoldToCharge = "골드가 부족합니다. 골드를 지금 충전할까요?";
	public static string msgNotEnoughCashToCharge = "캐쉬가 부족합니다. 캐쉬를 지금 충전할까요?";
	/// <summary>
	/// The level number is spliced in at the {value} token. A translation loaded by key 1006 has to
	/// keep that token, or the level will not show.
	/// </summary>
	public static string msgHeroRequired = "Required hero lv.{value}";
	public static string msgSettingQuestReset = "게임의 모든 내용과 유료 구매한 아이템이 모두 삭제됩니다.\n모든 데이터를 초기화 하시겠습니까?";
	public static string msgSettingQuestReset2 = "초기화시 절대 복구 불가합니다.\n정말 초기화 하시겠습니까?";
	public static string msgSettingQuestReset3 = "게임 기록 초기화에 동의합니다.";
	public static string msgSettingQuestReset4 = "게임 기록 초기화 동의를 선택해주세요.";
	public static string msgIntroSkip = "Touch to skip.";
	public static string msgSettingLanguageChange = "사용언어를 변경하신 경우 게임을 재시작 하시기 바랍니다.";
	public static string msgAlphaAdTitle = "무료충전소";
	public static string msgAlphaAdNotify = "아래 배너를 클릭하면 캐쉬 또는 골드를 \n무료로 얻을 수 있습니다.";
	public static string msgAlphaAdError = "무료충전오류! 인터넷 연결을 확인하세요.";
	public static string msgAlphaAdAlready = "이미 무료 충전된 배너입니다.";
	public static string msgAlphaAdNoMore = "지금은 준비된 무료충전이 없습니다.\n다음 기회에 이용해 주세요.";
	public static string msgFreeCharge = "무료충전";
	/// <summary>
	/// Keys 1030 to 1032 cover this line and the next two. Key numbering has a gap between 1018 and
	/// 1030, and lines with keys in that gap are ignored.
	/// </summary>
	public static string msgNoExternalStorage = "External storage is not available!";
	public static string msgUnpackDownload = "Unpack download files..";
	/// <summary>
	/// The download size in megabytes goes into {value}. This template is replaced by key 1032.
	/// </summary>
	public static string msgDownloadExtContent = "The game needs to download {value}MB of game content.";
	/// <summary>
	/// No case in Init's switch targets this field, so it keeps this default whatever language
	/// asset is loaded.
	/// </summary>
	public static string msgConnectFail = "Connection Fail!!";
	/// <summary>
	/// The map messages from here to msgMapNotFoodPopup use keys 1101 to 1154. They are not all in
	/// declaration order: 1148 to 1150 fill the three popup fields at the end, 1151 fills
	/// msgMapAlreadyMaxHeroLevel, and 1152 to 1154 fill the star and World War prompts.
	/// </summary>
	public static string msgMapConstructMineralMine = "미네랄 광산을 건설하겠습니까?";
	public static string msgMapConstructRefinery = "정유소를 건설하겠습니까?";
	public static string msgMapConstructFoodFactory = "식량 공장을 건설하겠습니까?";
	public static string msgMapBuildSite = "Build Site - 건설할 건물을 선택하세요.";
	/// <summary>
	/// Takes the soldier or item name at {value}. The Korean particle suffix is part of the
	/// template, so a translation can reword around the token freely.
	/// </summary>
	public static string msgMapQuestRecruit = "{value}을(를) 모집하시겠습니까?";
	public static string msgMapQuestUpgrade = "{value}을(를) 업그레이드하시겠습니까?";
	public static string msgMapUnderConstruction = "{value} 건축중..";
	public static string msgMapRecruitSoldier = "{value} 모집중..";
	public static string msgMapUpgradeSoldier = "{value} 업그레이드중..";
	public static string msgMapUpgradeWeapon = "{value} 업그레이드중..";
	public static string msgMapUpgrading = "업그레이드중..";
	public static string msgMapNotEnoughMineral = "미네랄이 부족합니다.";
	public static string msgMapNotEnoughGas = "가스가 부족합니다.";
	public static string msgMapNotEnoughFood = "식량이 부족합니다.";
	public static string msgMapNotEnoughSupply = "서플라이 디폿이 부족합니다.";
	public static string msgMapAlreadyMaxLevel = "이미 최고레벨입니다. 더 이상 없그레이드 할 수 없습니다.";
	public static string msgMapZombieGaugeFull = "좀비게이지가 높아 모든 기능이 마비되었습니다.";
	public static string msgMapResourceBldg = "좀비 게이지가 높으면\n자원 생산량이 감소합니다.\n\n자원 게이지가 0이 되면\n모든 시설이 정지됩니다.";
	/// <summary>
	/// This chat template and the harvest templates after it carry two tokens: {value2} for the
	/// amount and {value} for the sector, with the amount appearing first in the text. The token is
	/// named by role, not by position, so a translation may reorder them.
	/// </summary>
	public static string msgChatMsgHarvestMineral = "미네랄 {value2} 생산 (섹터 {value})";
	public static string msgChatMsgHarvestGas = "가스 {value2} 생산 (섹터 {value})";
	public static string msgChatMsgHarvestFood = "식량 {value2} 생산 (섹터 {value})";
	public static string msgChatMsgFinishConstruction = "{value2} 건설 완료 (섹터 {value})";
	public static string msgChatMsgFinishRecruit = "{value2} 모집 완료 (섹터 {value})";
	public static string msgChatMsgFinishUpgrade = "{value2} 업그레이드 완료 (섹터 {value})";
	/// <summary>
	/// {value2} is followed by a literal percent sign in the template. The number placed there is
	/// shown as a percentage with no further formatting.
	/// </summary>
	public static string msgChatMsgZombieGaugeWarning = "좀비게이지 {value2}% (섹터 {value})";
	public static string msgChatMsgResourceDontHarvest = "자원을 생산할 수 없습니다. (섹터 {value})";
	public static string msgChatMsgAttackEnemy = "섹터 {value}에 좀비가 침입했습니다.";
	public static string msgChatMsgRequireMission = "미션을 수행해서 좀비게이지를 낮추세요.";
	public static string msgChatMsgDonotAttack = "인접섹터만 공격할 수 있습니다.";
	/// <summary>
	/// Here {value} is the countdown in seconds and {value2} the sector. This is the reverse of the
	/// harvest messages, where {value} was the sector.
	/// </summary>
	public static string msgAttackCountDown = "{value}초후에 방어전이 시작됩니다. (섹터 {value2})";
	public static string msgTitleCommandCenter = "Command Center - 미션을 수행해서 좀비게이지를 낮추세요.";
	public static string msgTitleMineralMine = "Mineral Mine - 미네랄을 생산합니다.";
	public static string msgTitleRefinery = "Refinery - 가스를 생산합니다.";
	public static string msgTitleFoodFactory = "Food Factory - 식량을 생산합니다.";
	public static string msgTitleSupplyDepot = "Supply Depot - 병력을 늘리려면 서플라이가 필요합니다.";
	public static string msgTitleBarrack = "Barracks - 모집할 군인을 선택하세요. ";
	public static string msgTitleArmory = "Armory - 업그레이드할 군인을 선택하세요.";
	public static string msgTitleScienceLab = "Science Lab - 업그레이드할 장비를 선택하세요.";
	public static string msgChatMsgCanNotMission = "방어전이 시작되어 미션을 시작할 수 없습니다.";
	public static string msgQuestDestroy = "{value}을(를) 해체합니까?";
	public static string msgChatMsgNoMissionForGauge = "좀비 게이지가 꽉차 미션을 시작할 수 없습니다.";
	public static string msgCashShopDesc = "멀티 플레이 모드인 World War에서 획득한 스타는 캐쉬로 교환됩니다.";
	public static string msgGoldShopDesc = "멀티 플레이 모드인 World War에서 획득한 스타는 골드로 교환됩니다.";
	public static string msgQuestStarToCash = "스타 {value}개를 캐쉬 {value2}개로 교환하시겠습니까?";
	public static string msgQuestStarToGold = "스타 {value}개를 골드 {value2}개로 교환하시겠습니까?";
	/// <summary>
	/// Uses all three tokens: {value} for the cash count, {value2} for the resource name and
	/// {value3} for the amount. This is the only template shown that needs strValue3.
	/// </summary>
	public static string msgQuestCashToResource = "캐쉬 {value}개를 {value2} {value3}개로 교환하시겠습니까?";
	public static string msgQuestGotoWorldWar = "월드워로 이동합니까?";
	public static string msgMapAlreadyMaxHeroLevel = "플레이어 레벨을 초과해서\n업그레이드 할 수 없습니다.";	// 히어로 레벨 초과
	public static string msgShowUserStar = "{value}님은 스타 {value2}개를 보유하고 있습니다.";
	public static string msgShowNoStar = "스타가 부족합니다.\n스타를 얻으시려면 월드워에 참가하세요.\n지금 월드워로 이동합니까?";
	public static string msgShowJoinWorldWar = "회원가입을 하시려면 월드워로 가셔야합니다.\n지금 월드워로 이동합니까?";
	public static string msgMapNotMineralPopup = "미네랄이 부족합니다.\n미네랄을 지금 충전할까요?";
	public static string msgMapNotGasPopup = "가스가 부족합니다.\n가스를 지금 충전할까요?";
	public static string msgMapNotFoodPopup = "식량이 부족합니다.\n식량을 지금 충전할까요?";
	
	/// <summary>
	/// The shop messages from here through msgItemDesc use keys 1201 to 1211.
	/// </summary>
	public static string msgNotEnoughHeroLevel = "레벨이 낮아서 구매할 수 없습니다.";
	public static string msgAlreadyBought = "이미 보유하고 있는 아이템입니다.";
	public static string msgQuestItemBuy = "{value}을(를) 구매합니까?";
	public static string msgQuestBuyAndEquip = "{value}이(가) 구매되었습니다.\n지금 바로 장착하실래요?";
	public static string msgChargedGold = "골드가 충전되었습니다.";
	public static string msgChargedCash = "캐쉬가 충전되었습니다.";
	/// <summary>
	/// Fixed at five entries. Keys 1207 to 1211 overwrite slots 0 to 4 in place, so the array's
	/// length and identity never change. Code holding a reference to this array sees the new text
	/// after Init without re-reading the field.
	/// </summary>
	public static string[] msgItemDesc = { "HP를 회복시킵니다.", "잠시 동안 전투력이 증가\n됩니다.", "강한 빛으로 잠시동안\n적을 무력화 시킵니다.", "적에게 강한 데미지를\n줄 수 있습니다."
		, "수류탄 보다 매우 강한\n데미지를 줄 수 있습니다." };
	/// <summary>
	/// The mission-goal texts through msgOccupySuccess map one to one onto keys 1301 to 1321, in
	/// declaration order.
	/// </summary>
	public static string msgGMDescOccupyUntilTimeLimit = "제한시간내에 모든 좀비를 제거하세요.";
	public static string msgGMDescSurviveTimeLimit = "제한시간 동안 생존하세요.";
	public static string msgGMDescDefenseUntilTimeLimit = "기지를 공격하는 모든 좀비를 제거하세요.";
	public static string msgGMDescSurviveSkyUntilTimeLimit = "제한시간 동안 대공포와 좀비를 제거하세요.";
	public static string msgGMDescSurviveHumveeUntilTimeLimit = "제한시간 동안 도로의 좀비를 제거하세요.";
	public static string msgGMDescMoveToOperationArea = "작전 지역으로 이동합니다. 이동중 적의 공격에 대비하세요.";
	public static string msgGMDescSniperRescueSurvivor = "생존자가 탈출할 수 있도록 엄호하세요.";
	public static string msgGMDescRescueSurvivor = "생존자를 찾아 구출하세요.";
	public static string msgGMDescDeadSurvivor = "생존자가 사망했습니다.";
	public static string msgGMDescSuccessRescuedSurvivor = "생존자를 구출했습니다.";
	public static string msgGMDescKillBoss = "보스를 찾아 제거하세요.";
	public static string msgGMDescDeadBoss = "보스를 제거했습니다.";
	public static string msgGMDescReturnToHeliportForSurvivor = "생존자를 헬기착륙장으로 이동하시키세요.";
	public static string msgGMDescReturnToHeliport = "헬기착륙장으로 이동하세요.";
	public static string msgGMDescVirusBoom = "바이러스 폭탄을 찾아 해체하세요.";
	public static string msgGMDescClearVirusBoom = "바이러스 폭탄이 해체되었습니다.";
	/// <summary>
	/// A progress display: the percentage goes in {value}, after an embedded line break. The break
	/// is kept when text is loaded, because Init turns the two characters backslash and n into a
	/// real newline.
	/// </summary>
	public static string msgGMDescTimeVirusBoom = "해체중\n{value}%";
	public static string msgGMDescDeadAllSoldier = "모든 병사가 사망했습니다.";
	public static string msgPMDescNoBullets = "총알이 없습니다!!";
	public static string msgLostEarnGems = "게임중 획득한 보석을 잃습니다.";
	public static string msgOccupySuccess = "섹터 {value} 점령!";
	
	/// <summary>
	/// The button labels down to buttonMultiplay use keys 1401 to 1423, in order. Some defaults are
	/// Korean and some English, so an English UI needs the asset to supply every key.
	/// </summary>
	public static string buttonClose = "닫기";
	public static string buttonOk = "확인";
	public static string buttonCancel = "취소";
	public static string buttonYes = "예";
	public static string buttonNo = "아니오";
	public static string buttonSubmit = "적용";
	public static string buttonGameStart = "게임시작";
	public static string buttonSetting = "Option";
	public static string buttonUpgrade = "업그레이드";
	public static string buttonInstant = "즉시";
	public static string buttonRecruit = "모집";
	public static string buttonMissionStart = "미션시작";
	public static string buttonAttack = "공격";
	public static string buttonEquip = "장착";
	public static string buttonBuy = "구입";
	public static string buttonResume = "Resume";
	public static string buttonHelp = "Help";
	public static string buttonMap = "Map";
	public static string buttonExitGame = "Exit Game";
	public static string buttonRanking = "Ranking";
	public static string buttonBuild = "Build";
	public static string buttonStandalone = "Scenario";
	public static string buttonMultiplay = "World War";
	/// <summary>
	/// Eight mission titles, overwritten in place at indices 0 to 7 by keys 1501 to 1508. A line
	/// for any other index has no case, so adding a title means growing this array and adding a
	/// key.
	/// </summary>
	public static string[] msgMissionTitle = { "섹터 방어전", "섹터 점령전", "제한시간내 생존", "좀비 제거", "보스 제거",
		"생존자 구출", "군인 구출", "폭탄 제거" };
	
	/// <summary>
	/// Four ranks, written at indices 0 to 3 by keys 1509 to 1512.
	/// </summary>
	public static string[] wordSoldierName = { "Private", "Sergeant", "Captain", "Colonel" };
	/// <summary>
	/// Three entries, written at indices 0 to 2 by keys 1513 to 1515.
	/// </summary>
	public static string[] wordSpecialWeaponName = { "Humvee", "helicopter", "Sniper" };
	
	/// <summary>
	/// These eight building words are in the order GetBuildingName uses for indices 0 to 7. They
	/// are set by keys 1516 to 1523 in the same order.
	/// </summary>
	public static string wordCommandCenter = "Command Center";
	public static string wordMineralMine = "Mineral Mine";
	public static string wordRefinery = "Refinery";
	public static string wordFoodFactory = "Food Factory";
	public static string wordSupplyDepot = "Supply Depot";
	public static string wordBarrack = "Barracks";
	public static string wordArmory = "Armory";
	public static string wordScienceLab = "Science Lab";
	
	/// <summary>
	/// Keys 1524 to 1526 set these three resource names.
	/// </summary>
	public static string wordResourceMineral = "Mineral";
	public static string wordResourceGas = "Gas";
	public static string wordResourceFood = "Food";

	/// <summary>
	/// Sector title with the sector number at {value}. It is set by key 1601.
	/// </summary>
	public static string titleSector = "Sector {value}";
	
	public static string wordBoss = "보스";
	public static string wordBomb = "폭탄";
	public static string wordSurvivor = "생존자";
	public static string wordRestSoldier = "남은병력";
	/// <summary>
	/// Prefix placed before a level number. Keys 1602 to 1606 cover the five words ending here.
	/// </summary>
	public static string wordLevelPre = "Lv.";
	
	public static string wordSurvivors = "Survivors";
	public static string wordSoldiers = "Soldiers";
	public static string wordTimeLimit = "제한시간";
	public static string wordObjective = "Objective";
	public static string wordTax = "Tax";
	public static string wordCurrentSurvivors = "현재수용";
	public static string wordCapacity = "최대수용";
	public static string wordZombies = "Zombies";
	public static string wordRank = "Rank";
	
	public static string wordWeapon = "Weapon";
	public static string wordArmor = "Armor";
	public static string wordZombieGauge = "좀비 게이지";
	public static string wordResourceGauge = "자원 게이지";

	public static string wordEquipped = "장착됨";
	public static string wordOwned = "보유중";

	public static string wordAttack = "공격력";
	public static string wordHP = "HP";

	public static string wordFree = "FREE";
	public static string wordCurrentResource = "보유량";
	public static string wordCollectResource = "추출량";

	public static string wordLife = "체력";
	public static string wordSupplyMax = "최대모집가능";
	public static string wordSupplyCurrent = "현재전체병력";
	public static string wordSupplyAvailable = "모집가능병력";
	
	public static string wordBag = "가방";
	public static string wordShop = "상점";
	public static string wordShopResource = "자원상점";
	public static string wordShopGold = "골드상점";
	public static string wordShopCash = "캐쉬상점";
	
	public static string wordSGold = "골드";
	public static string wordSCash = "캐쉬";

	public static string wordCurrentSoldiers = "현재\n병력수";
	public static string wordMaxRecruitment = "최대\n모집가능";
	public static string wordTotalSurvivors = "현재\n민간인";
	
	public static string wordDamage = "Damage";
	public static string wordAccuracy = "Accuracy";
	public static string wordRange = "Range";
	public static string wordFireRate = "FireRate";
	public static string wordClip = "Clip";
	public static string wordBullets = "Bullets";
	public static string wordLuck = "Luck";
	public static string wordDefense = "Defense";	// 방어
	public static string wordHPMax = "HP Max";
	
	public static string wordZombiesKilled = "좀비사살";
	public static string wordTimeRemained = "남은시간";
	public static string wordTotalHeadshots = "헤드샷";
	public static string wordZombieGaugeChanged = "좀비게이지";
	public static string wordRescueCount = "구출인원";
	public static string wordDeadCount = "사망인원";
	
	/// <summary>
	/// Unit suffixes appended directly after the number by GetDateString, with no space in between,
	/// e.g. "3" followed by wordDay. Keys 1656 to 1659 set them.
	/// </summary>
	public static string wordDay = "일";
	public static string wordHour = "시간";
	public static string wordMinute = "분";
	public static string wordSecond = "초";
	
	public static string wordSettings = "환경설정";
	public static string wordBGMVolume = "배경음";
	public static string wordFXSVolume = "효과음";
	public static string wordGraphicQuality = "그래픽효과";
	public static string wordLanguage = "언어";
	public static string wordResetAll = "게임초기화";
	public static string wordResetButton = "초기화";
	public static string wordSettingLow = "Low";
	public static string wordSettingHigh = "High";
	public static string wordNewMission = "New Mission";
	public static string wordAimSensitivity = "Aim Sensitivity";
	/// <summary>
	/// The short tour captions through msgTourCloseHelp use keys 1723 to 1728.
	/// </summary>
	public static string msgTourTouch = "터치";
	public static string msgTourMove = "이동버튼";
	public static string msgTourRotate = "시점변경";
	public static string msgTourChangeWeapon = "무기교체";
	public static string msgTourShoot = "사격버튼";
	public static string msgTourCloseHelp = "도움말닫기";
	
	/// <summary>
	/// Tutorial titles and descriptions alternate here, taking keys 1900 to 1907 in declaration
	/// order. Key 1908 sets the tip heading, and 1909 to 1912 set the headshot texts.
	/// </summary>
	public static string msgTourGameTitle1 = "캐릭터 이동 버튼";
	public static string msgTourGameDesc1 = "화면 왼쪽 버튼을\n상하좌우로 움직이세요.";
	public static string msgTourGameTitle2 = "무기 발사 버튼";
	public static string msgTourGameDesc2 = "화면 오른쪽 버튼을\n누르면 총알이 발사됩니다.";
	public static string msgTourGameTitle3 = "무기 교체";
	public static string msgTourGameDesc3 = "화면 오른쪽에 있는 버튼을 눌러서\n권총, 소총, 샷건으로 교체하세요.";
	public static string msgTourGameTitle4 = "타겟 포인트 조준하기";
	public static string msgTourGameDesc4 = "손가락으로 화면을 좌우로 움직여서\n타겟 포인트를 움직이세요.";
	public static string msgTourGameTip = "게임팁";

	public static string msgTourHeadShotDesc = "좀비의 머리를 쏘면 헤드샷이 됩니다.\n헤드샷은 좀비를 1발에 죽일 수 있습니다.";
	public static string msgTourHeadShotAim1 = "명중 불가능\n(사정거리 밖)";
	public static string msgTourHeadShotAim2 = "명중 가능\n(사정거리 안)";
	public static string msgTourHeadShotAim3 = "헤드샷 가능";

	/// <summary>
	/// The gold reward amount goes in {value}. This message is set by key 1930, which sits outside
	/// the 1900 to 1912 run.
	/// </summary>
	public static string msgHelpMsgLevelUp = "좀비 마스터! 레벨 업을 축하드립니다! \n 본부에서 레벨 업을 축하하는 뜻에서, \n 골드 {value}개를 지급해 드렸습니다.";
	/// <summary>
	/// For the tour steps the key is the step number plus 1999: step 1 is 2000, and step 84 is
	/// 2083.
	/// </summary>
	public static string msgTourStep1 = "마스터, 좀비들이 기지를 공격하기 위해서 \n 다가오고 있습니다. \n\n마지막 남은 기지를 빼앗기면 인류에게는 희망이 없습니다.";
	public static string msgTourStep2 = "모든 부대원들은 목숨을 걸고 \n 이 기지를 사수할 각오 입니다. \n\n 출동 명령을 내려 주십시오!";
	public static string msgTourStep3 = "좀비들로부터 기지를 사수하라.";
	/// <summary>
	/// No field exists for step 4, so key 2003 matches no case and is skipped. Following the
	/// offset, step 5 reads key 2004.
	/// </summary>
	public static string msgTourStep5 = "사격 버튼을 눌러서 총을 발사하세요.";
	public static string msgTourStep6 = "마스터, 좀비들을 모두 물리치고 \n기지 방어에 성공하였습니다. \n\n 이 틈에 파괴된 기지를 재건하고 \n병력을 보충해야 합니다.";
	public static string msgTourStep7 = "생산 건물은 자원 채취를 위해서, \n군사 건물은 병력 모집과 업그레이드를 위해서 \n반드시 건설해야 합니다. \n\n 기지 재건 작업에 대해서 안내하겠습니다.";
	public static string msgTourStep8 = "Sector 1을 터치하십시오.";
	public static string msgTourStep9 = "Mineral Mine을 터치하십시오.";
	public static string msgTourStep10 = "하단에 있는 건설 버튼을 터치하십시오.";
	public static string msgTourStep11 = "즉시 버튼을 눌러서 즉시 건설하십시오.";
	public static string msgTourStep12 = "Gas를 터치하십시오.";
	public static string msgTourStep13 = "하단에 있는 건설 버튼을 터치하십시오.";
	public static string msgTourStep14 = "즉시 버튼을 눌러서 즉시 건설하십시오.";
	public static string msgTourStep15 = "건설 지역을 터치하십시오.";
	public static string msgTourStep16 = "Supply Depot을 선택하십시오.";
	public static string msgTourStep17 = "즉시 버튼을 터치하십시오.";
	public static string msgTourStep18 = "건설 지역을 터치하십시오.";
	public static string msgTourStep19 = "Barracks를 선택하십시오.";
	public static string msgTourStep20 = "즉시 버튼을 터치하십시오.";
	public static string msgTourStep21 = "Barracks에서 Private 병사를 선택하십시오.";
	public static string msgTourStep22 = "모집 버튼을 눌러서 병사를 모집하십시오.";
	public static string msgTourStep23 = "즉시 버튼을 터치하십시오.";
	public static string msgTourStep24 = "Sector 1 버튼을 누른 후 전체 지도를 보십시오.";
	public static string msgTourStep25 = "빨간 색으로 표시된 Sector 2를 선택하십시오.";
	public static string msgTourStep26 = "공격 버튼을 눌러서 좀비 지역을 공격하십시오.";
	/// <summary>
	/// No field exists for step 27, so key 2026 is skipped. Step 28 reads key 2027, which keeps the
	/// plus-1999 offset.
	/// </summary>
	public static string msgTourStep28 = "마스터, 좀비 지역을 점령한 것을 축하합니다. \n\n 좀비 지역을 점령한 후에는 반드시 생산 건물과  \n군사 건물을 건설해야 합니다.";
	public static string msgTourStep29 = "이번에는 병사와 무기를 강력하게 만드는 \n군사 시설을 건설할 것입니다. \n\n Aromry는 병사를, Science Lab은 무기를 \n강력하게 만드는 시설입니다.";
	public static string msgTourStep30 = "특히, 험비를 업그레이드하면 기지 방어전에 \n사용되는 미니 건의 위력이 강력해집니다. \n\n병사와 전술 무기를 지속적으로 업그레이드를 \n해야지만 전투에서 쉽게 승리할 수 있습니다.";
	public static string msgTourStep31 = "새롭게 점령한 Sector2를 선택하세요.";
	public static string msgTourStep32 = "Mineral Mine을 터치하십시오.";
	public static string msgTourStep33 = "하단에 있는 Build 버튼을 터치하십시오.";
	public static string msgTourStep34 = "Instant 버튼을 눌러 즉시 건설하십시오.";
	public static string msgTourStep35 = "Gas를 터치하십시오.";
	public static string msgTourStep36 = "Build 버튼을 터치하십시오.";
	public static string msgTourStep37 = "Instant 버튼을 눌러 즉시 건설하십시오.";
	public static string msgTourStep38 = "건축 지역을 터치하십시오.";
	public static string msgTourStep39 = "군사들을 강력하게 만드는 \n Armory를 선택하십시오.";
	public static string msgTourStep40 = "Instant 버튼을 눌러 즉시 건설하십시오.";
	public static string msgTourStep41 = "Private 병사를 선택해서 \n 업그레이드를 시키십시오.";
	public static string msgTourStep42 = "건축 지역을 터치하십시오.";
	public static string msgTourStep43 = "스나이퍼총, 헬리콥터, 험비를 업그레이드하는 \n Science Lab을 선택하십시오.";
	public static string msgTourStep44 = "Instant 버튼을 눌러 즉시 건설하십시오.";
	public static string msgTourStep45 = "기지 방어전에 사용되는 Humvee를 \n 선택해서 업그레이드를 시키십시오.";
	public static string msgTourStep46 = "Sector 2 버튼을 누른 후 전체 지도를 보십시오.";
	public static string msgTourStep47 = "마스터, Sector 2에 Armory와 Science Lab이 \n 완료되었습니다. \n\n 건물마다 완성되는 시간이 각각 다릅니다.";
	public static string msgTourStep48 = "가장 중요한 사실을 알려드리겠습니다. \n 각 섹터의 Command Center를 누르면, \n 해당 섹터의 좀비 게이지가 표시됩니다.";
	public static string msgTourStep49 = "좀비 게이지가 높으면 자원 생산량은 감소하고 \n 좀비들이 기지를 공격하게 됩니다. \n\n 좀비 게이지가 일정 수치 이상 초과하면 좀비들이 기지로 쳐들어 옵니다.";
	public static string msgTourStep50 = "좀비 게에지를 낮추기 위해서는 \n 각 섹터에 있는 커맨드 센터를 누르면 \n 나오면 미션을 성공시켜야 합니다. \n\n 실정을 통해서 알아보겠습니다.";
	public static string msgTourStep51 = "현재, 섹터 1과 2의 좀비 게이지는 50%를 \n 초과했습니다. 이 상태로 두면 좀비들이 기지를 \n 습격할 것입니다. \n\n 우선 Sector1의 좀비 게이지를 낮춰 보겠습니다.";
	public static string msgTourStep52 = "건설된 건물 아이콘의 위에 있는 것이 \n 좀비 게이지입니다. Sector1을 선택하십시오.";
	public static string msgTourStep53 = "가운데 있는 건물이 커맨드 센터입니다. \n 맨 아래에 있는 Start 버튼을 누르십시오.";
	public static string msgTourStep54 = "마스터, 미션 성공을 축하합니다. \n Sector1의 좀비 게이지가 대폭 감소했습니다. \n\n 하지만, 방심하지 마십시오. 높은 번호의 \n 섹터에는 무시무시한 좀비들이 출현합니다.";
	public static string msgTourStep55 = "중요한 정보! 권총 무기를 자주 사용하십시오. \n\n 좀비의 머리를 쏴서 헤드샷 판정이 나오면 보석을 획득할 수 있습니다. 샷건과 라이플은 \n 파괴력은 좋지만 보석을 획득하기 힘듭니다.";
	public static string msgTourStep56 = "이번에는 마스터의 무기와 방어구를 \n 업그레이드하는 방법에 대해서 안내하겠습니다. \n\n 장비 구매 및 업그에이드는 \n 상점에서만 가능합니다.";
	public static string msgTourStep57 = "마스터의 장비 구매 및 업그레이드를 위해서 \n 상점 아이콘을 선택하십시오.";
	public static string msgTourStep58 = "헤드샷으로 보석을 가장 많이 획득하는 \n 권총을 업그레이드 하십시오.";
	public static string msgTourStep59 = "동시에 여러 명의 적을 공격하는 샷건을 \n 선택하십시오.";
	public static string msgTourStep60 = "업그레이드 버튼을 눌러서 \n 현재 장비중인 샷건을 업그레이드 하십시오.";
	public static string msgTourStep61 = "연사속도가 가장 짧은 라이플을 \n 선택하십시오.";
	public static string msgTourStep62 = "업그레이드 버튼을 눌러서 \n 현재 장비중인 라이플을 업그레이드 하십시오.";
	public static string msgTourStep63 = "다음 단계는 방어구를 선택하십시오.";
	public static string msgTourStep64 = "업그레이드 버튼을 눌러서, \n 현재 장비중인 방어구를 업그레이드 하십시오.";
	public static string msgTourStep65 = "업그레이드 완료! \n 닫기 버튼을 눌러서 지도로 돌아가십시오.";
	public static string msgTourStep66 = "마스터, 긴급사태입니다! \n 섹터 2의 좀비 게이지가 급상승하고 있습니다. \n\n미션을 수행해서 좀비 게이지를 낮춰 주십시오.";
	public static string msgTourStep67 = "좀비 게이지가 급상승중인 \n Sector2를 선택하십시오.";
	public static string msgTourStep68 = "가운데에 있는 커맨드 센터를 선택하고 \n 미션을 읽은 후 Start 버튼을 누르십시오.";
	public static string msgTourStep69 = "미션 성공! 훌륭하십니다! \n 이 기세를 몰아서 섹터 3을 점령하시죠! \n\n 우선 전투에서 손실된 벙력을 충원해야 합니다.";
	public static string msgTourStep70 = "병력 모집은 오로지 Barrack에서만 가능합니다 \n\n Barrack가 건설되어 있는 Sector1으로 \n 이동해야 합니다.";
	public static string msgTourStep71 = "병력을 충원하기 위해서 \n barracks가 있는 Sector1을 선택하여 주십시오.";
	public static string msgTourStep72 = "신규 병력을 모집하기 위해서 \n Barrcks를 선택하십시오.";
	public static string msgTourStep73 = "새로운 병사를 모집하기 위해서 \n sergeant를 눌러서 잠금장치를 해제하십시오.";
	public static string msgTourStep74 = "해제된 Sergeant 아래에 있는 \n Recruit 버튼을 누르십시오.";
	public static string msgTourStep75 = "Recruit버튼을 눌러서 병사를 모집하십시오.";
	public static string msgTourStep76 = "Instant 버튼을 선택하십시오.";
	public static string msgTourStep77 = "Sector 1 버튼을 누른 후 전체 지도를 보십시오.";
	public static string msgTourStep78 = "병력의 최대 수치를 높이기 위해서는 \n Supply Depot를 많이 건설해야 합니다. \n\n 하지만, 현재는 건설할 지역이 없습니다. Sector3를 점령해서 건물들을 건설하십시오.";
	public static string msgTourStep79 = "건설 부지와 자원을 확보하기 위해서 영토를 \n 넓혀야 합니다. Sector3를 선택해서 공격하십시오.";
	public static string msgTourStep80 = "ATTACK 버튼을 눌러서 좀비 지역을 공격하십시오.";
	public static string msgTourStep81 = "Sector 3 점령 완료! 마스터, 축하합니다! \n\n 이제부터는 혼자서 작전을 수행해야 합니다. \n 이미 점령한 Sector는 Command Center의 미션을, \n 좀비 Sector는 공격을 해서 점령해야 합니다.";
	public static string msgTourStep82 = "멀티 플레이어 모드인 World War에 접속해서 \n 스타를 많이 확보하십시오. \n\n 스타는 군사 자금으로 전환할 수 있으니 \n 큰 도움이 됩니다.";
	public static string msgTourStep83 = "마지막으로 지금부터 레벨 업이 될 때마다 \n 본부로부터 포상금이 지급될 것입니다. \n\n 장비 구매 또는 병력 업그레이드에 사용하십시오.";
	public static string msgTourStep84 = "점령한 Sector 3를 선택해서, \n 건설 부지에 Barracks와 Supply Depot을 \n 건설할 것을 추천합니다. \n\n 그럼, 건투를 빕니다.";
	
	/// <summary>
	/// The game tips down to msgGameTip12 take keys 2200 to 2219, one each in declaration order.
	/// That is twenty fields for twenty keys, lettered pairs included.
	/// </summary>
	public static string msgGameTip1a = "마스터, 병력을 증원하는 것을 잊지 마십시오. \n 많은 병력을 보유하려면 Supply Depot을 \n 많이 건설해야 합니다.";
	public static string msgGameTip1b = "또한, 동시에 많은 병력을 증원하려면 \n Barracks을 많이 건설하는 것이 졸습니다. \n\n 그러나, 보유 자원의 수량을 고려하면서 \n 건물들을 건설해야 합니다.";
	public static string msgGameTip2a = "본부로부터 World War에 참전하라는 명령이 \n 왔습니다. 3개팀이 7일 동안 전투를 벌여서 \n 가장 많은 트로피를 가진 팀이 우승을 \n 하게 됩니다.";
	public static string msgGameTip2b = "우승팀에게는 7일간의 혜택이 주어집니다. \n 왼쪽에 있는 지구 아이콘을 터치하면 \n World War에 접속할 수 있습니다.";
	public static string msgGameTip3a = "마스터, 각 무기에는 행운이라는 속성이 있습니다. \n 행운 수치가 높을 수록 좀비를 헤드샷으로 죽일 때 \n 보석을 얻을 확률이 높아집니다. \n\n 보석은 전투 종료 후 자동으로 골드로 전환됩니다.";
	public static string msgGameTip3b = "권총이 다른 무기보다 위력은 떨어지지만, \n 행운 수치가 높기 때문에 자금을 확보하려면 \n 권총을 자주 사용하는 것이 좋습니다.";
	public static string msgGameTip4a = "마스터, 자금이 부족하지 않습니까? \n World War에 참전하면 스타를 획득할 수 있습니다. \n\n 스타는 캐쉬로 교환되기 때문에 \n 많이 보유할수록 유리합니다.";
	public static string msgGameTip4b = "시나리오와 World War는 별도로 운영되기 때문에 \n 무기와 병력을 공유할 수 없습니다. \n\n 단, World War의 데이터는 서버에 저장되기 \n 때문에 다른 폰에서도 같은 정보를 공유합니다.";
	public static string msgGameTip5 = "마스터, 좀비 게이지가 높은 섹터에서는 \n 자원 획득량이 감소됩니다. \n\n 커맨드 센터에서 주어진 미션을 성공적으로 \n 수행하면 좀비 게이지가 감소됩니다.";
	public static string msgGameTip6a = "마스터, Science Lab에서 무기를 지속적으로 \n 업그레이드 시켜야 합니다. \n\n 특히, 험비를 업그레이드하면 기지 방어전에서 큰 도움이 됩니다.";
	public static string msgGameTip6b = "스나이퍼 총과 헬리콥터도 업그레이드를 하면 \n 미션을 보다 손쉽게 수행할 수 있습니다. \n\n 자원이 충분하면 Science Lab을 최대 3개까지 \n 건설하시는 것이 좋습니다.";
	public static string msgGameTip7 = "마스터, 장비 구매와 업그레이드를 지속적으로 \n 체크하셔야 합니다. \n\n 상점에 자주 방문해서 전투력을 \n 업그레이드 하십시오.";
	public static string msgGameTip8a = "마스터, 멀티플레이어 모드와 World War에 \n 접속하신 적이 있습니까? \n\n 만일, 없으시다면 왼쪽에 있는 지구 아이콘을 \n 눌러서 World War에 접속하십시오.";
	public static string msgGameTip8b = "World War는 팀과 국가의 명예를 걸고 \n 7일간 전투를 펼쳐서 \n 우승팀을 선별하는 글로벌 배틀 시스템입니다. \n\n 마스터라면 World War에 참가할 자격이 됩니다.";
	public static string msgGameTip9a = "마스터, 오랜 만입니다. \n\n 요즘 세상에서 화제가 되는 게임을 알고 있습니까? \n 수백만 다운로드를 기록한 캐슬마스터와 \n 패션마스터가 바로 그 게임입니다.";
	public static string msgGameTip9b = "특히, 캐슬마스터는 남녀노소 모두 좋아하는 \n 판타지 게임으로 전세계적으로 유명한 게임입니다. \n\n 패션마스터는 여성들에게 화려한 꿈을 선물하는 \n 아름다운 게임이라는 소문입니다.";
	public static string msgGameTip10a = "마스터, World War에 접속할 때 사용하는 ID를 \n 잊지 않도록 주의하십시오. \n\n 그 ID로 노바게임즈가 제작한 온라인 게임을 \n 같이 사용할 수 있습니다.";
	public static string msgGameTip10b = "머지않아 수백만 다운로드를 기록한 캐슬마스터가 \n 2탄을 선보일 예정이라는 소문입니다. \n\n 캐슬마스터2를 이용할 때도 좀비 마스터에 \n 사용하던 ID를 그대로 사용할 수 있습니다.";
	public static string msgGameTip11 = "마스터, 높은 번호의 섹터에는 더욱 강력한 \n 좀비들이 출현합니다. \n\n 또한 아군의 섹터가 좀비 섹터에 인접한 경우엔 \n 좀비 게이지가 더 빨리 상승합니다.";
	public static string msgGameTip12 = "마스터, Stimpack을 사용하면 공격력이 일시적으로 \n 증가됩니다. \n\n 좀비 보스들과 전투할 때는 자주 사용하십시오.";
	
	public static void Init(Language lang) {
		// Set first, so the field reflects the request even if the steps below return early.
		currentLanguage = lang;
		
		// The asset name is "string_" plus the enum member's name; Language.english gives
		// "string_english" under "GameData". If the load yields null or a non-TextAsset, the as
		// cast produces null, and reading txt.text on the next line throws a
		// NullReferenceException.
		TextAsset txt = ResourceManager.Load ("GameData", "string_" + currentLanguage.ToString(), typeof(TextAsset)) as TextAsset;
		bool success = false;
		// The out flag, not the returned string, decides whether the data is used.
		string decryptedData = DataSecurity.Decrypt (txt.text, "YOUR_AES128_KEY", out success);
		// On failure only an error is logged. Every field keeps whatever it held before, which
		// means the defaults on a first call or the previous language's text on a later one.
		if( success == false )
		{
			Debug.LogError("Decrypt Error!!");
			return;
		}
		
		StringReader reader = new StringReader(decryptedData);
		string line;
		// Reads one line at a time until ReadLine returns null at the end of the data. Each line
		// stands alone: a bad line is skipped without affecting the others.
		while ((line = reader.ReadLine()) != null)
		{
			// Lines that are empty or only whitespace are skipped before splitting.
			if( line.Trim().Length == 0 ) continue;
			char[] delimiter = new char[]{'\t'};
			string[] ss = line.Split(delimiter);
			if( ss == null ) continue;
			// A line needs at least three tab-separated columns, or it is ignored. Column 0 is the
			// key and column 2 the text, while column 1 is never read; columns past the third are
			// ignored too. For example, "1002\tnote\tNo gold" sets msgNotEnoughGold to "No gold",
			// and "1002\tNo gold" is dropped.
			if( ss.Length < 3 ) continue;
			string key = ss[0].Trim();
			// Trim runs before the newline conversion, so spaces around the whole text are
			// removed. Spaces next to an escaped line break inside the text survive.
			string content = ss[2].Trim();
			// Turns the two-character sequence backslash plus n into a real line break. A cell
			// holding "Line one\nLine two" written literally thus becomes two display lines. This
			// replaces every occurrence, not just the first.
			content = content.Replace("\\n", "\n");
			
			// Keys are matched as exact strings after trimming; a key with no case, such as
			// "1019", is silently ignored. If the same key appears on several lines, each one
			// overwrites the field, so the last line wins.
			switch( key ) {
			case "1001": msgQuestExitGame = content; break;
			case "1002": msgNotEnoughGold = content; break;
			case "1003": msgNotEnoughCash = content; break;
			case "1004": msgNotEnoughGoldToCharge = content; break;
			case "1005": msgNotEnoughCashToCharge = content; break;
			case "1006": msgHeroRequired = content; break;
			case "1007": msgSettingQuestReset = content; break;
			case "1008": msgSettingQuestReset2 = content; break;
			case "1009": msgSettingQuestReset3 = content; break;
			case "1010": msgSettingQuestReset4 = content; break;
			case "1011": msgIntroSkip = content; break;
			case "1012": msgSettingLanguageChange = content; break;
			case "1013": msgAlphaAdTitle = content; break;
			case "1014": msgAlphaAdNotify = content; break;
			case "1015": msgAlphaAdError = content; break;
			case "1016": msgAlphaAdAlready = content; break;
			case "1017": msgAlphaAdNoMore = content; break;
			case "1018": msgFreeCharge = content; break;
			
			case "1030": msgNoExternalStorage = content; break;
			case "1031": msgUnpackDownload = content; break;
			case "1032": msgDownloadExtContent = content; break;
				
			case "1101": msgMapConstructMineralMine = content; break;
			case "1102": msgMapConstructRefinery = content; break;
			case "1103": msgMapConstructFoodFactory = content; break;
			case "1104": msgMapBuildSite = content; break;
			case "1105": msgMapQuestRecruit = content; break;
			case "1106": msgMapQuestUpgrade = content; break;
			case "1107": msgMapUnderConstruction = content; break;
			case "1108": msgMapRecruitSoldier = content; break;
			case "1109": msgMapUpgradeSoldier = content; break;
			case "1110": msgMapUpgradeWeapon = content; break;
			case "1111": msgMapUpgrading = content; break;
			case "1112": msgMapNotEnoughMineral = content; break;
			case "1113": msgMapNotEnoughGas = content; break;
			case "1114": msgMapNotEnoughFood = content; break;
			case "1115": msgMapNotEnoughSupply = content; break;
			case "1116": msgMapAlreadyMaxLevel = content; break;
			case "1117": msgMapZombieGaugeFull = content; break;
			case "1118": msgMapResourceBldg = content; break;
			case "1119": msgChatMsgHarvestMineral = content; break;
			case "1120": msgChatMsgHarvestGas = content; break;
			case "1121": msgChatMsgHarvestFood = content; break;
			case "1122": msgChatMsgFinishConstruction = content; break;
			case "1123": msgChatMsgFinishRecruit = content; break;
			case "1124": msgChatMsgFinishUpgrade = content; break;
			case "1125": msgChatMsgZombieGaugeWarning = content; break;
			case "1126": msgChatMsgResourceDontHarvest = content; break;
			case "1127": msgChatMsgAttackEnemy = content; break;
			case "1128": msgChatMsgRequireMission = content; break;
			case "1129": msgChatMsgDonotAttack = content; break;
			case "1130": msgAttackCountDown = content; break;
			case "1131": msgTitleCommandCenter = content; break;
			case "1132": msgTitleMineralMine = content; break;
			case "1133": msgTitleRefinery = content; break;
			case "1134": msgTitleFoodFactory = content; break;
			case "1135": msgTitleSupplyDepot = content; break;
			case "1136": msgTitleBarrack = content; break;
			case "1137": msgTitleArmory = content; break;
			case "1138": msgTitleScienceLab = content; break;
			case "1139": msgChatMsgCanNotMission = content; break;
			case "1140": msgQuestDestroy = content; break;
			case "1141": msgChatMsgNoMissionForGauge = content; break;
			case "1142": msgCashShopDesc = content; break;
			case "1143": msgGoldShopDesc = content; break;
			case "1144": msgQuestStarToCash = content; break;
			case "1145": msgQuestStarToGold = content; break;
			case "1146": msgQuestCashToResource = content; break;
			case "1147": msgQuestGotoWorldWar = content; break;
			case "1148": msgMapNotMineralPopup = content; break;
			case "1149": msgMapNotGasPopup = content; break;
			case "1150": msgMapNotFoodPopup = content; break;
			case "1151": msgMapAlreadyMaxHeroLevel = content; break;
			case "1152": msgShowUserStar = content; break;
			case "1153": msgShowNoStar = content; break;
			case "1154": msgShowJoinWorldWar = content; break;
				
			case "1201": msgNotEnoughHeroLevel = content; break;
			case "1202": msgAlreadyBought = content; break;
			case "1203": msgQuestItemBuy = content; break;
			case "1204": msgQuestBuyAndEquip = content; break;
			case "1205": msgChargedGold = content; break;
			case "1206": msgChargedCash = content; break;
			case "1207": msgItemDesc[0] = content; break;
			case "1208": msgItemDesc[1] = content; break;
			case "1209": msgItemDesc[2] = content; break;
			case "1210": msgItemDesc[3] = content; break;
			case "1211": msgItemDesc[4] = content; break;

			case "1301": msgGMDescOccupyUntilTimeLimit = content; break;
			case "1302": msgGMDescSurviveTimeLimit = content; break;
			case "1303": msgGMDescDefenseUntilTimeLimit = content; break;
			case "1304": msgGMDescSurviveSkyUntilTimeLimit = content; break;
			case "1305": msgGMDescSurviveHumveeUntilTimeLimit = content; break;
			case "1306": msgGMDescMoveToOperationArea = content; break;
			case "1307": msgGMDescSniperRescueSurvivor = content; break;
			case "1308": msgGMDescRescueSurvivor = content; break;
			case "1309": msgGMDescDeadSurvivor = content; break;
			case "1310": msgGMDescSuccessRescuedSurvivor = content; break;
			case "1311": msgGMDescKillBoss = content; break;
			case "1312": msgGMDescDeadBoss = content; break;
			case "1313": msgGMDescReturnToHeliportForSurvivor = content; break;
			case "1314": msgGMDescReturnToHeliport = content; break;
			case "1315": msgGMDescVirusBoom = content; break;
			case "1316": msgGMDescClearVirusBoom = content; break;
			case "1317": msgGMDescTimeVirusBoom = content; break;
			case "1318": msgGMDescDeadAllSoldier = content; break;
			case "1319": msgPMDescNoBullets = content; break;
			case "1320": msgLostEarnGems = content; break;
			case "1321": msgOccupySuccess = content; break;
				
			case "1401": buttonClose = content; break;
			case "1402": buttonOk = content; break;
			case "1403": buttonCancel = content; break;
			case "1404": buttonYes = content; break;
			case "1405": buttonNo = content; break;
			case "1406": buttonSubmit = content; break;
			case "1407": buttonGameStart = content; break;
			case "1408": buttonSetting = content; break;
			case "1409": buttonUpgrade = content; break;
			case "1410": buttonInstant = content; break;
			case "1411": buttonRecruit = content; break;
			case "1412": buttonMissionStart = content; break;
			case "1413": buttonAttack = content; break;
			case "1414": buttonEquip = content; break;
			case "1415": buttonBuy = content; break;
			case "1416": buttonResume = content; break;
			case "1417": buttonHelp = content; break;
			case "1418": buttonMap = content; break;
			case "1419": buttonExitGame = content; break;
			case "1420": buttonRanking = content; break;
			case "1421": buttonBuild = content; break;
			case "1422": buttonStandalone = content; break;
			case "1423": buttonMultiplay = content; break;
				
			case "1501": msgMissionTitle[0] = content; break;
			case "1502": msgMissionTitle[1] = content; break;
			case "1503": msgMissionTitle[2] = content; break;
			case "1504": msgMissionTitle[3] = content; break;
			case "1505": msgMissionTitle[4] = content; break;
			case "1506": msgMissionTitle[5] = content; break;
			case "1507": msgMissionTitle[6] = content; break;
			case "1508": msgMissionTitle[7] = content; break;
			case "1509" : wordSoldierName[0] = content; break;
			case "1510" : wordSoldierName[1] = content; break;
			case "1511" : wordSoldierName[2] = content; break;
			case "1512" : wordSoldierName[3] = content; break;
			case "1513" : wordSpecialWeaponName[0] = content; break;
			case "1514" : wordSpecialWeaponName[1] = content; break;
			case "1515" : wordSpecialWeaponName[2] = content; break;
				
			case "1516": wordCommandCenter = content; break;
			case "1517": wordMineralMine = content; break;
			case "1518": wordRefinery = content; break;
			case "1519": wordFoodFactory = content; break;
			case "1520": wordSupplyDepot = content; break;
			case "1521": wordBarrack = content; break;
			case "1522": wordArmory = content; break;
			case "1523": wordScienceLab = content; break;
			case "1524": wordResourceMineral = content; break;
			case "1525": wordResourceGas = content; break;
			case "1526": wordResourceFood = content; break;
			
			case "1601": titleSector = content; break;

			case "1602": wordBoss = content; break;
			case "1603": wordBomb = content; break;
			case "1604": wordSurvivor = content; break;
			case "1605": wordRestSoldier = content; break;
			case "1606": wordLevelPre = content; break;
				
			case "1607" : wordSurvivors = content; break;
			case "1608" : wordSoldiers = content; break;
			case "1609" : wordTimeLimit = content; break;
			case "1610" : wordObjective = content; break;
			case "1611" : wordTax = content; break;
			case "1612" : wordCurrentSurvivors = content; break;
			case "1613" : wordCapacity = content; break;
			case "1614" : wordZombies = content; break;
			case "1615" : wordRank = content; break;
			case "1616" : wordWeapon = content; break;
			case "1617" : wordArmor = content; break;
			case "1618" : wordZombieGauge = content; break;
			case "1619" : wordResourceGauge = content; break;
			case "1620" : wordEquipped = content; break;
			case "1621" : wordOwned = content; break;
			case "1622" : wordAttack = content; break;
			case "1623" : wordHP = content; break;
			case "1624" : wordFree = content; break;
			case "1625" : wordCurrentResource = content; break;
			case "1626" : wordCollectResource = content; break;
			case "1627" : wordLife = content; break;
			case "1628" : wordSupplyMax = content; break;
			case "1629" : wordSupplyCurrent = content; break;
			case "1630" : wordSupplyAvailable = content; break;
			case "1631" : wordBag = content; break;
			case "1632" : wordShop = content; break;
			case "1633" : wordShopResource = content; break;
			case "1634" : wordShopGold = content; break;
			case "1635" : wordShopCash = content; break;
			case "1636" : wordSGold = content; break;
			case "1637" : wordSCash = content; break;
			case "1638" : wordCurrentSoldiers = content; break;
			case "1639" : wordMaxRecruitment = content; break;
			case "1640" : wordTotalSurvivors = content; break;
			case "1641" : wordDamage = content; break;
			case "1642" : wordAccuracy = content; break;
			case "1643" : wordRange = content; break;
			case "1644" : wordFireRate = content; break;
			case "1645" : wordClip = content; break;
			case "1646" : wordBullets = content; break;
			case "1647" : wordLuck = content; break;
			case "1648" : wordDefense = content; break;
			case "1649" : wordHPMax = content; break;
			case "1650" : wordZombiesKilled = content; break;
			case "1651" : wordTimeRemained = content; break;
			case "1652" : wordTotalHeadshots = content; break;
			case "1653" : wordZombieGaugeChanged = content; break;
			case "1654" : wordRescueCount = content; break;
			case "1655" : wordDeadCount = content; break;
			
			case "1656" : wordDay = content; break;
			case "1657" : wordHour = content; break;
			case "1658" : wordMinute = content; break;
			case "1659" : wordSecond = content; break;
			
			case "1660" : wordSettings = content; break;
			case "1661" : wordBGMVolume = content; break;
			case "1662" : wordFXSVolume = content; break;
			case "1663" : wordGraphicQuality = content; break;
			case "1664" : wordLanguage = content; break;
			case "1665" : wordResetAll = content; break;
			case "1666" : wordResetButton = content; break;
			case "1667" : wordSettingLow = content; break;
			case "1668" : wordSettingHigh = content; break;
			case "1669" : wordNewMission = content; break;
			case "1670" : wordAimSensitivity = content; break;
				
			case "1723" : msgTourTouch = content; break;
			case "1724" : msgTourMove = content; break;
			case "1725" : msgTourRotate = content; break;
			case "1726" : msgTourChangeWeapon = content; break;
			case "1727" : msgTourShoot = content; break;
			case "1728" : msgTourCloseHelp = content; break;
				
			case "1900" : msgTourGameTitle1 = content; break;
			case "1901" : msgTourGameDesc1 = content; break;
			case "1902" : msgTourGameTitle2 = content; break;
			case "1903" : msgTourGameDesc2 = content; break;
			case "1904" : msgTourGameTitle3 = content; break;
			case "1905" : msgTourGameDesc3 = content; break;
			case "1906" : msgTourGameTitle4 = content; break;
			case "1907" : msgTourGameDesc4 = content; break;
			case "1908" : msgTourGameTip = content; break;
			case "1909" : msgTourHeadShotDesc = content; break;
			case "1910" : msgTourHeadShotAim1 = content; break;
			case "1911" : msgTourHeadShotAim2 = content; break;
			case "1912" : msgTourHeadShotAim3 = content; break;
			case "1930" : msgHelpMsgLevelUp = content; break;
			
			case "2000" : msgTourStep1 = content; break;
			case "2001" : msgTourStep2 = content; break;
			case "2002" : msgTourStep3 = content; break;
			case "2004" : msgTourStep5 = content; break;
			case "2005" : msgTourStep6 = content; break;
			case "2006" : msgTourStep7 = content; break;
			case "2007" : msgTourStep8 = content; break;
			case "2008" : msgTourStep9 = content; break;
			case "2009" : msgTourStep10 = content; break;
			case "2010" : msgTourStep11 = content; break;
			case "2011" : msgTourStep12 = content; break;
			case "2012" : msgTourStep13 = content; break;
			case "2013" : msgTourStep14 = content; break;
			case "2014" : msgTourStep15 = content; break;
			case "2015" : msgTourStep16 = content; break;
			case "2016" : msgTourStep17 = content; break;
			case "2017" : msgTourStep18 = content; break;
			case "2018" : msgTourStep19 = content; break;
			case "2019" : msgTourStep20 = content; break;
			case "2020" : msgTourStep21 = content; break;
			case "2021" : msgTourStep22 = content; break;
			case "2022" : msgTourStep23 = content; break;
			case "2023" : msgTourStep24 = content; break;
			case "2024" : msgTourStep25 = content; break;
			case "2025" : msgTourStep26 = content; break;
			case "2027" : msgTourStep28 = content; break;
			case "2028" : msgTourStep29 = content; break;
			case "2029" : msgTourStep30 = content; break;
			case "2030" : msgTourStep31 = content; break;
			case "2031" : msgTourStep32 = content; break;
			case "2032" : msgTourStep33 = content; break;
			case "2033" : msgTourStep34 = content; break;
			case "2034" : msgTourStep35 = content; break;
			case "2035" : msgTourStep36 = content; break;
			case "2036" : msgTourStep37 = content; break;
			case "2037" : msgTourStep38 = content; break;
			case "2038" : msgTourStep39 = content; break;
			case "2039" : msgTourStep40 = content; break;
			case "2040" : msgTourStep41 = content; break;
			case "2041" : msgTourStep42 = content; break;
			case "2042" : msgTourStep43 = content; break;
			case "2043" : msgTourStep44 = content; break;
			case "2044" : msgTourStep45 = content; break;
			case "2045" : msgTourStep46 = content; break;
			case "2046" : msgTourStep47 = content; break;
			case "2047" : msgTourStep48 = content; break;
			case "2048" : msgTourStep49 = content; break;
			case "2049" : msgTourStep50 = content; break;
			case "2050" : msgTourStep51 = content; break;
			case "2051" : msgTourStep52 = content; break;
			case "2052" : msgTourStep53 = content; break;
			case "2053" : msgTourStep54 = content; break;
			case "2054" : msgTourStep55 = content; break;
			case "2055" : msgTourStep56 = content; break;
			case "2056" : msgTourStep57 = content; break;
			case "2057" : msgTourStep58 = content; break;
			case "2058" : msgTourStep59 = content; break;
			case "2059" : msgTourStep60 = content; break;
			case "2060" : msgTourStep61 = content; break;
			case "2061" : msgTourStep62 = content; break;
			case "2062" : msgTourStep63 = content; break;
			case "2063" : msgTourStep64 = content; break;
			case "2064" : msgTourStep65 = content; break;
			case "2065" : msgTourStep66 = content; break;
			case "2066" : msgTourStep67 = content; break;
			case "2067" : msgTourStep68 = content; break;
			case "2068" : msgTourStep69 = content; break;
			case "2069" : msgTourStep70 = content; break;
			case "2070" : msgTourStep71 = content; break;
			case "2071" : msgTourStep72 = content; break;
			case "2072" : msgTourStep73 = content; break;
			case "2073" : msgTourStep74 = content; break;
			case "2074" : msgTourStep75 = content; break;
			case "2075" : msgTourStep76 = content; break;
			case "2076" : msgTourStep77 = content; break;
			case "2077" : msgTourStep78 = content; break;
			case "2078" : msgTourStep79 = content; break;
			case "2079" : msgTourStep80 = content; break;
			case "2080" : msgTourStep81 = content; break;
			case "2081" : msgTourStep82 = content; break;
			case "2082" : msgTourStep83 = content; break;
			case "2083" : msgTourStep84 = content; break;
				
			case "2200" : msgGameTip1a = content; break;
			case "2201" : msgGameTip1b = content; break;
			case "2202" : msgGameTip2a = content; break;
			case "2203" : msgGameTip2b = content; break;
			case "2204" : msgGameTip3a = content; break;
			case "2205" : msgGameTip3b = content; break;
			case "2206" : msgGameTip4a = content; break;
			case "2207" : msgGameTip4b = content; break;
			case "2208" : msgGameTip5 = content; break;
			case "2209" : msgGameTip6a = content; break;
			case "2210" : msgGameTip6b = content; break;
			case "2211" : msgGameTip7 = content; break;
			case "2212" : msgGameTip8a = content; break;
			case "2213" : msgGameTip8b = content; break;
			case "2214" : msgGameTip9a = content; break;
			case "2215" : msgGameTip9b = content; break;
			case "2216" : msgGameTip10a = content; break;
			case "2217" : msgGameTip10b = content; break;
			case "2218" : msgGameTip11 = content; break;
			case "2219" : msgGameTip12 = content; break;
			}
		}
	}
	
	public static string GetDateString(int seconds)
	{
		// Negative durations are clamped, so -5 formats the same as 0.
		if( seconds < 0 )
		{
			seconds = 0;
		}
		
		// Breaks total seconds into whole units. For 90061 seconds: totalMinutes is 1501, and day
		// is 1501 / 1440 = 1. Hour is (1501 % 1440) / 60 = 61 / 60 = 1, minute is 1501 % 60 = 1,
		// and sec is 1. Since the day is nonzero, the result is "1" plus wordDay, a space, "1"
		// plus wordHour, a space, and "1" plus wordMinute, with the seconds dropped.
		int totalMinutes = seconds / 60;
		int day = totalMinutes / 1440; int hour = (totalMinutes % 1440) / 60;
		// Taking minutes modulo 60 from the total gives the same result as taking them from the
		// remainder after whole days, because 1440 is a multiple of 60.
		int minute = (totalMinutes % 60);
		int sec = seconds % 60;

		// Seconds are passed by name to the four-argument overload. That overload prints them only
		// when the day, hour and minute are all zero, so 45 seconds gives "45" plus wordSecond,
		// and 60 gives "1" plus wordMinute alone.
		return GetDateString(day, hour, minute, second: sec);
	}
	
	public static string GetDateString(int day, int hour, int minute)
	{
		// Passes zero seconds. When day, hour and minute are all zero, the result is therefore "0"
		// followed by wordSecond rather than an empty string.
		return GetDateString(day, hour, minute, 0);
	}
	public static string GetDateString(int day, int hour, int minute, int second)
	{
		// Builds the text from the largest unit down. Each part is a number followed by its unit
		// word, and each part after the first is preceded by a single space.
		string s = string.Empty;
		
		// Only positive values are printed; a zero component is left out entirely, so (0, 2, 0, 0)
		// gives "2" plus wordHour. A negative day, hour or minute is not printed either.
		if( day > 0 )
		{
			s += day.ToString();
			s += wordDay;
		}
		
		if( hour > 0 )
		{
			if( s.Length > 0 )
				s += " ";
			
			s += hour.ToString();
			s += wordHour;
		}
		
		if( minute > 0 )
		{
			if( s.Length > 0 )
				s += " ";
			
			s += minute.ToString();
			s += wordMinute;
		}
		
		// Seconds appear only when the day, hour and minute are all exactly zero. With any larger
		// unit present, seconds are dropped, even if nonzero. Because the test is equality with
		// zero, a negative larger unit also suppresses the seconds, so (-1, 0, 0, 5) returns an
		// empty string.
		if( day == 0 && hour == 0 && minute == 0 )
		{
			if( s.Length > 0 )
				s += " ";
			
			s += second.ToString();
			s += wordSecond;
		}
		
		return s;
	}
	/// <summary>
	/// 건물 이름
	/// </summary>
	/// <returns>The building name.</returns>
	/// <param name="idx">Index.</param>
	public static string GetBuildingName(int idx) {
		// The array is rebuilt from the fields on every call, so it always returns the text from
		// the latest Init. Index 0 is the command center and 1 to 7 follow the declaration order
		// of the building words.
		string[] a = new string[]{
			wordCommandCenter,
			wordMineralMine, 
			wordRefinery,
			wordFoodFactory,
			wordSupplyDepot,
			wordBarrack,
			wordArmory,
			wordScienceLab
		};
		
		// Valid indices are 0 to 7. Any other value, including a negative one, throws
		// IndexOutOfRangeException.
		return a[idx];
	}
}

/*
 * Keeps every piece of multiplayer user-interface text as a public static string whose starting
 * value is a built-in Korean default, and replaces those values with one language's text when Init
 * is called. Init loads a resource named after the language, decrypts it, and reads it line by
 * line as tab-separated columns. The first column is a numeric key that a single switch maps to
 * one field or to one slot of the team-name array. Fields whose keys are absent from the file keep
 * whatever they held before the call, and a failed decryption leaves all of them untouched.
 * GetDateShortString reads four of these same shared fields as templates, so its wording follows
 * the last successful Init.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Every member is static, so the class acts as a single process-wide text table and no member
/// needs an instance. Strings are immutable, so a caller that copied a field before Init keeps the
/// old text and has to read the field again to see the loaded one.
/// </summary>
public class MultiStrContent
{
    static Dictionary<string, int> mx;

	/// <summary>
	/// Init writes this before the resource is loaded, so it names the requested language even when
	/// decryption then fails. Its enum name, via ToString, is appended to "multistr_" to form the
	/// resource name: Language.english becomes multistr_english.
	/// </summary>
	private static Language currentLanguage = Language.english;

	#region Values

	/// <summary>
	/// Init overwrites the fields from here through msgRankingRefresh from keys 1000 to 1083, one
	/// key per field in declaration order. The blank line before msgErrorUnknown is not a gap in
	/// the keys: msgLoginErrorBlockGame takes 1043 and msgErrorUnknown takes 1044.
	/// </summary>
	public static string msgCheckClientVersion = "새로운 버전으로 업데이트해주세요.";
	public static string msgAlertSignupBenefit = "telsaza 정식 계정으로 로그인하시면\n멀티플레이 게임 데이터를 서버에 보존할 수 있습니다.\n최초 로그인시 스타 20개를 선물로 드립니다.\n회원 가입 버튼을 눌러서 정식 계정을 만드세요.";
	public static string msgNotifySignupOurGame = "회원이 되시면 1개의 ID로\n알파클라우드가 제작한 모든 게임을 이용할 수 있습니다.";
	public static string msgNotifyGuestPlay = "임시 ID이기 때문에\n게임 데이터가 저장되지 않습니다.\n회원가입을 하시면\n친구간 협동 플레이,랭킹 등의 서비스를\n이용하실 수 있습니다.";
	public static string msgSignupDescUserID = "이메일은 변경이 불가능하니, 신중하게 선택해주세요.";
	/// <summary>
	/// This is a separate field from msgSignupDescUserID, even though the two names differ only in
	/// letter case. Init fills this one from key 1005 and the one above from key 1004.
	/// </summary>
	public static string msgSignupDescUserId = "영어 또는 숫자: (4~12자)";
	public static string msgSignupDescPassword = "영어 또는 숫자: (4~12자)";
	public static string msgSignupDescFriendCode = "영어 또는 숫자: (4~12자)";
	public static string msgSignupDescBuddyCode = "영어 또는 숫자: (4~12자)";
	public static string msgSignupDescFriendCodeInfo = "친구 코드는 친구 등록을 하는데 필요한 코드입니다.\n변경이 불가능하니, 기억하기 쉽게 작성해 주세요.";
	public static string msgSignupDescNickName = "영어 또는 숫자: (4~12자)";
	public static string msgSignupDescNickNameInfo = "별명은 INFO 메뉴에서 수정할 수 있습니다.";
	public static string msgFinishSignup = "알파클라우드의 회원 가입을 축하 드립니다.";
	public static string msgSignupErrorAlreadyEmail = "이미 등록된 이메일입니다.";
	public static string msgSignupErrorInvalidEmail = "유효하지 않는 이메일 주소입니다.";
	public static string msgSignupErrorInvalidEmailShort = "이메일을 입력해주세요.";
    public static string msgSignupErrorInvalidEmailLong = "이메일이 너무 깁니다.";
    public static string msgSignupErrorInvalidPass = "비밀번호는 영어와 숫자만 사용할 수 있습니다.";
	public static string msgSignupErrorEmptyPassword = "비밀번호를 입력하세요.";
	public static string msgSignupErrorEmptyRetypePassword = "비밀번호확인을 입력하세요.";
	/// <summary>
	/// The 4~12 length range is written into this text and its siblings rather than built from a
	/// number. Changing the range means editing each default and each loaded translation by hand.
	/// </summary>
	public static string msgSignupErrorInvalidPassLengthShort = "비밀번호가 너무 짧습니다. 4~12자";
    public static string msgSignupErrorInvalidPassLengthLong = "비밀번호가 너무 깁니다. 4~12자";
    public static string msgSignupErrorInvalidPassLengthSpace = "비밀번호에 띄어쓰기를 사용할 수 없습니다.";
    public static string msgSignupErrorAlreadyBuddyCode = "이미 사용중인 친구코드입니다.";
	public static string msgSignupErrorEmptyBuddyCode = "친구코드를 입력하세요.";
    public static string msgSignupErrorInvalidBuddyCodeShort = "친구코드가 너무 짧습니다. 4~12자";
    public static string msgSignupErrorInvalidBuddyCodeLong = "친구코드가 너무 깁니다. 4~12자";
    public static string msgSignupErrorInvalidBuddyCode = "친구코드는 영어와 숫자만 사용할 수 있습니다.";
    public static string msgSignupErrorInvalidBuddyCodeSpace = "친구코드에 띄어쓰기를 사용할 수 없습니다.";
    public static string msgSignupErrorAlreadyNickName = "이미 사용중인 별명 이름입니다.";
    public static string msgSignupErrorInvalidNickNameShort = "별명이 너무 짧습니다. 4~12자";
    public static string msgSignupErrorInvalidNickNameLong = "별명이 너무 깁니다. 4~12자";
    public static string msgSignupErrorInvalidNickName = "별명은 영어와 숫자만 사용할 수 있습니다.";
    public static string msgSignupErrorInvalidNickNameCodeSpace = "별명은 띄어쓰기를 사용할 수 없습니다.";
    public static string msgSignupErrorEmptyNickName = "별명을 입력해주세요.";
	public static string msgSignupErrorInvalidMatchPW = "비밀번호 확인이 틀립니다.";
	public static string msgSignupErrorInvalidCountry = "국가를 선택해주세요.";
	public static string msgSignupErrorInvalidPhoneNo = "전화번호를 다시 입력해주세요.";
	public static string msgLoginErrorId = "이메일이 잘못 입력되었습니다.";
	public static string msgLoginErrorPw = "비밀번호가 잘못 입력되었습니다.";
	public static string msgLoginErrorNotId = "이메일이 없습니다.";
	public static string msgLoginErrorNotPw = "비밀번호가 틀립니다.";
	public static string msgLoginErrorOutUser = "탈퇴된 회원입니다.";
	public static string msgLoginErrorBlockGame = "이용이 정지된 회원입니다.";

	/// <summary>
	/// The two unknown-error texts differ only in layout: the popup variant breaks the sentence
	/// onto two lines. They load from keys 1044 and 1045.
	/// </summary>
	public static string msgErrorUnknown = "서버오류입니다. 잠시후 재시도 바랍니다.";
	public static string msgErrorUnknownPopup = "서버오류입니다.\n잠시후 재시도 바랍니다.";
	public static string msgRecvSignupRewardStart = "알파클라우드로부터\n스타 100개를 선물 받았습니다.";
	public static string msgSignupWelcome = "축하합니다!";
	public static string msgSelectYourTeam = "팀을 신중하게 선택하세요.";
	public static string msgGameWithoutSignup = "회원가입없이 게임하기.";
	public static string msgNotEnoughStarToCharge = "스타가 부족합니다. 스타를 지금 충전할까요?";
	public static string msgNotEnoughStar = "스타가 부족합니다.";
	public static string msgSoldierUpgradeDesc = "업그레이드할 군인을 선택하세요.";
	public static string msgSoldierUpgradeLimit = "플레이어 레벨을 초과해서\n업그레이드 할 수 없습니다.";
	public static string msgWinningBenefits = "승리팀혜택";
	public static string msgLastWeekWinner = "지난주 우승팀";
	public static string msgCurrentWinRate = "현재 승률";
	public static string msgCannotBuyMinLevel = "계급이 낮아 구매할 수 없습니다.";
	public static string msgTipAddBuddy = "친구 추가 버튼을 눌러\n새로운 친구를 등록하세요.";
	public static string msgQuestAcceptBuddy = "친구등록을 수락합니까?";
	public static string msgTipAddBuddyTop = "추가하고 싶은 친구의 친구 코드를 입력한 후\n검색 버튼을 누르세요.";
	/// <summary>
	/// This template has a {value} token inside its second hint. The text loaded for key 1061
	/// replaces the whole template, so a translation has to keep the same token where the value
	/// should appear.
	/// </summary>
	public static string msgTipAddBuddyBottom = "힌트! 친구를 많이 모으는 방법\n1. 나의 친구 코드를 트위터나 페이스북을 통해 친구들에게 알리세요.\n(나의 친구 코드 : {value})\n2. 타인의 친구 코드를 친구 추가 메뉴에서 직접 입력하세요.";
	public static string msgFinishBuddyAdd = "친구등록이 완료되었습니다.";
	public static string msgBuddyAddErrorEmpty = "친구코드를 찾을 수 없습니다.";
	public static string msgBuddyAddErrorExist = "이미 등록된 친구입니다.";
	public static string msgBuddyAddErrorOver = "최대 등록 인원을 초과했습니다.";
	public static string msgSendMessageSupport = "아군의 승리를 위해서 당신의 지원이 절실합니다.\n빨리 전투에 복귀하십시오.";
	public static string msgSendMessageInstall = "당신과 함께 좀비 마스터를 할 수 있다면 너무나 행복할 것 같습니다.\n좀비 마스터에서 만나실래요?";
	public static string msgSendMessageSMS = "가입하신 전화요금제에 따라 SMS요금이 부과될 수 있습니다.";
	public static string msgNoGameInstall = "게임을 설치하지 않았습니다.";
	/// <summary>
	/// Loaded from key 1070. Init copies column three as it stands apart from trimming and newline
	/// escapes, so the {value} token survives only if the translated line contains it.
	/// </summary>
	public static string msgNoGameInstallDetail = "{value}님은 게임을 설치하지 않았습니다.\n초대하기를 눌러 메시지를 전송할 수 있습니다.";
	public static string msgNotifyNewBuddy = "새로운 친구가 있습니다. 친구 리스트를 확인해주세요.";
	public static string msgNationalRankDesc = "상위 100명을 기준으로 산출한 순위";
	/// <summary>
	/// Keys 1073 and 1077 load this template and msgBattlePassTime. Each holds a single {value}
	/// token set inside surrounding words, so where the token sits is part of the translation.
	/// </summary>
	public static string msgRankClearDate = "초기화 {value}";
	public static string msgBattleBuddyDDesc1 = "친구와 함께 전투를!";
	public static string msgBattleBuddyDDesc2 = "- 친구 추가하기 -";
	public static string msgAttackSelectYourBuddy = "전투에 참가할 친구를 선택하십시오.";
	public static string msgBattlePassTime = "{value}전";
	public static string msgNotFoundBattleList = "최근 전투기록이 없습니다.";
	public static string msgMemberInfoBuddyDesc = "친구 등록시 사용되는\n코드입니다.";
	public static string msgEnterYourEmailAddress = "회원가입시에 입력한 이메일주소를 입력하세요.";
	public static string msgSentYourEmailAddress = "입력하신 이메일 주소로 임시 비밀번호를 알려드렸습니다.";
    public static string msgGotoStandalone = "시나리오 모드로 이동합니까?";
	public static string msgRankingRefresh = "순위는 5분 간격으로 갱신됩니다.";

    /// <summary>
    /// Keys 1100 to 1108 load the fields from here through msgAttackZombie in declaration order.
    /// Keys 1084 to 1099 have no field.
    /// </summary>
    public static string msgButtonKillZombie = "좀비제거";
    public static string msgButtonAttackToOther = "공격";
    public static string msgWarCountDown = "전쟁종료";
    /// <summary>
    /// GetDateShortString fills the four msgDateShortType templates with String.Replace on
    /// StringContent.strValue, strValue2 and strValue3, largest unit first. Each template, and each
    /// translation loaded for keys 1103 to 1106, must therefore contain exactly the tokens those
    /// fields hold. A template that lacks one simply omits that number, because Replace then
    /// changes nothing.
    /// </summary>
    public static string msgDateShortTypeDHM = "{value}일 {value2}시 {value3}분";
    public static string msgDateShortTypeHM = "{value}시 {value2}분";
    public static string msgDateShortTypeMS = "{value}분 {value2}초";
    /// <summary>
    /// GetDateShortString picks this template only for durations under one minute. It needs a
    /// single token and shows just the seconds count, from 0 to 59.
    /// </summary>
    public static string msgDateShortTypeS = "{value}초";
    public static string msgAttackTeam = "{value} 공격중";
    public static string msgAttackZombie = "좀비 토벌중";
    /// <summary>
    /// Keys 1200 to 1228 load the fields from here through msgChampStarNotify in declaration order.
    /// </summary>
    public static string msgGameErrorServerConnection = "게임서버에 연결할 수 없습니다.";
    public static string msgGameErrorMaxUser = "게임 참가인원이 초과되었습니다.";
    public static string msgGameErrorJoinRoom = "게임에 참가할 수 없습니다.";
    public static string msgGameErrorAlreadyFinish = "게임이 이미 종료되었습니다.";
    public static string msgGameClickButtonRegen = "부활 버튼을 클릭하세요.";
    public static string msgGameErrorServerInGame = "게임서버에 연결할 수 없어 게임을 중지합니다.";
    /// <summary>
    /// The line break is part of the default. A translation can carry it as the two characters
    /// backslash and n, because Init turns that pair into a real newline.
    /// </summary>
    public static string msgGameRegenTime = "부활 {value}초전\n아래 버튼을 누르면 즉시 부활합니다.";
    public static string msgGameErrorDisconnection = "접속오류로 게임이 중지되었습니다.";
    /// <summary>
    /// The join and leave templates, keys 1208 and 1209, each begin with the {value} token followed
    /// by a suffix. Word order is therefore fixed by the template text alone.
    /// </summary>
    public static string msgGameEnterNewPlayer = "{value}님이 게임에 참가하였습니다.";
    public static string msgGameLeavePlayer = "{value}님이 퇴장하였습니다.";
    public static string msgGameTurretMission = "상대팀의 대공포와 미사일 터렛을 폭파하세요.";
    public static string msgGameAppearBoss = "보스가 나타났습니다. 보스를 제거해 공격력을 올리세요.";
    /// <summary>
    /// The percent sign follows the token in the template itself, here and in
    /// msgGameOtherKilledBoss below. Whatever replaces the token needs no sign of its own.
    /// </summary>
    public static string msgGameAllyKilledBoss = "보스를 제거했습니다. 아군 공격력 {value}% 향상";
    public static string msgGameOtherKilledBoss = "상대편이 보스를 제거했습니다. 적군 공격력 {value}% 향상";
    public static string msgGameLevelDown = "레벨이 강등 되었습니다.";
    /// <summary>
    /// Holds a line break between the label and its {value} token; key 1215 replaces the whole
    /// template.
    /// </summary>
    public static string msgChampTime = "갱신 남은 시간\n{value}";
    public static string msgChampWinTeam = "우승팀";
    public static string msgChampBenefit = "7일간의 우승팀 특권!";
    public static string msgChampBenefitBig = "전투 승리 포상이 대폭 증가됨";
    /// <summary>
    /// The default ends with a space, but Init trims every loaded value at both ends. Text loaded
    /// for key 1219 therefore cannot keep a trailing space.
    /// </summary>
    public static string msgChampBenefitStar = "스타(기존의  {value}배) ";
    public static string msgChampBenefitXp = "경험치(기존의 {value}%)";
    public static string msgChampWinner = "챔피온";
    public static string msgChampPersonalRank = "(개인순위)";
    public static string msgChampRewardStar = "{value}개 포상";
    public static string msgChampHidden = "7일 동안 다시 보고 싶지 않다!";
    public static string msgChampNotify1 = "당신은 70억 인류 중의 No. 1입니다.";
    public static string msgChampRewardQst = "아래의 버튼을 눌러서 챔피언 포상금을 받으십시오!";
    public static string msgChampTakeReward = "챔피언 포상금 받기";
    public static string msgChampStarNotify = "스타 {value}개가 지급되었습니다.";
	/// <summary>
	/// Loaded from keys 1129, 1130 and 1131, which fall in the 11xx range even though these fields
	/// sit after the 12xx block. Those three keys are taken and cannot be used for new 11xx text.
	/// </summary>
	public static string msgNumLastWeekRanking = "{value}주전 순위";
    public static string msgCurrentWeekRanking = "이번주 순위";
    public static string msgLastWeekRanking = "지난주 순위";
    #endregion

    #region Word
    /// <summary>
    /// Init writes keys 1300, 1301 and 1302 into slots 0, 1 and 2 of this same array rather than
    /// assigning a new one. A reference to the array taken before Init therefore sees the loaded
    /// names. The array holds three names, and Init touches no other index.
    /// </summary>
    public static string[] wordTeamName = { "라이온팀", "스콜피온팀", "이글팀" };
    #endregion

    #region Question
    /// <summary>
    /// Keys 1400 to 1405 load the question texts from here through qstLogout in declaration order.
    /// </summary>
    public static string qstQuitSignup = "회원가입울 중지하시겠습니까?\n입력한 내용이 초기화됩니다.";
    /// <summary>
    /// This template and qstBuddyRemove, keys 1401 and 1402, each carry one {value} token that a
    /// translation must keep.
    /// </summary>
    public static string qstBuddyDeny = "{value}님의 친구 등록을 거부합니까?";
    public static string qstBuddyRemove = "{value}님을 친구에서 삭제합니까?";
    public static string qstSendMessageInstall = "위의 내용으로 친구에게 초대장을 보내겠습니까?";
    public static string qstSendMessageSupport = "위의 내용으로 친구에게 지원 요청을 보내겠습니까?";
    public static string qstLogout = "로그아웃 하시겠습니까?";
    #endregion

    #region Guide
    /// <summary>
    /// Keys 1500 to 1508 load guideStep1 through guideStep9. The defaults put spaces around their
    /// line breaks. Init trims only the ends of a loaded value, so spaces inside it, including any
    /// beside an escaped newline, stay as written.
    /// </summary>
    public static string guideStep1 = "World War에 오신 것을 환영합니다. \n\n 이 곳에서는 7일 간격으로 \n전쟁이 진행됩니다. \n 승률이 제일 높은 팀이 우승하게 됩니다.";
    public static string guideStep2 = "1등한 팀에게는 7일간 혜택이 주어집니다. \n 스타와 경험치를 2배씩 받게 됩니다. \n\n 스타는 World War에서 통용되는 게임머니입니다.";
    public static string guideStep3 = "스타는 장비 구매 또는 업그레이드에 사용되며, \n 시나리오 모드에서 사용되는 캐쉬로 \n 교환이 가능합니다.";
    public static string guideStep4 = "지금부터 월드 워 플레이 가이드를 \n 알려 드리겠습니다. \n\n 주목해 주십시오.";
    public static string guideStep5 = "가운데 있는 것이 아군의 심볼 마크입니다. \n 아래 쪽의 2개 심볼 마크는 적군을 뜻합니다.";
    public static string guideStep6 = "적군의 심볼 마크 옆에 있는 공격을 선택하면 \n 해당 적군과의 전투가 발생합니다.";
    public static string guideStep7 = "아군의 심볼 마크 옆에 있는 방어 버튼을 누르면 \n 좀비들과의 전투가 발생하게 됩니다.";
    public static string guideStep8 = "공격과 방어 버튼 중에서 1개를 선택하여 \n 전투를 시작하십시오.";
    public static string guideStep9 = "'정복'과 '토벌' 중에서 1개를 선택하여 \n 전투를 시작하십시오.";
    /// <summary>
    /// guideBattle1 through guideBattle12 come from keys 1600 to 1611, in order.
    /// </summary>
    public static string guideBattle1 = "마스터, 지금 당장 상점에서 무기와 방어구를 \n 업그레이드 해야 합니다. \n\n 상점은 카트 아이콘을 누르면 이용할 수 있습니다.";
    public static string guideBattle2 = "다른 팀과의 전투 중에 좀비 보스가 출현합니다. \n 보스를 죽인 팀은 일시적으로 공격력이 증가됩니다. \n\n 시간이 지날수록 더욱 강한 보스가 출현하고, \n 그만큼 아군의 공격력도 증가합니다.";
    public static string guideBattle3 = "등록된 친구들이 많을수록 전투에 유리합니다. \n 가장 쉽게 친구들을 확보하는 것은, \n 마스터 본인의 친구 코드를 SNS로 알리는 것입니다. \n\n 지금 당장 친구들을 확보하십시오.";
    public static string guideBattle4 = "마스터가 자리를 비운 사이에 적군으로부터 \n 공격을 받습니다. \n 화면 좌측의 메일 아이콘을 누르면, \n 아군을 공격한 적군에게 반격할 수 있습니다.";
    public static string guideBattle5 = "마스터, 7일간의 전쟁이 종료되면 \n 트로피를 가장 많이 보유한 팀이 우승하게 됩니다. \n\n 우승팀에게는 7일간의 혜택이 주어지고, \n 새로운 전쟁이 7일간 진행됩니다.";
    public static string guideBattle6 = "마스터보다 약한 친구들과 함께 전투에 승리하면 \n 보다 좋은 보상을 받습니다. \n\n 친구가 많이 약할수록 보상도 커집니다.";
    public static string guideBattle7 = "승리의 비결은 지속적으로 병력과 장비를 \n 업그레이드하는 것입니다. \n\n 특히, 아군 병력을 업그레이드 하지 않으면 \n 전투에서 많이 불리합니다.";
    public static string guideBattle8 = "현재 사용하는 ID를 잊지 않도록 주의하십시오. \n 알파클라우드가 제작한 게임에서 공통으로 \n 사용되기 때문에 친구 리스트를 공유할 수 \n 있습니다.";
    public static string guideBattle9 = "마스터, World War에서 잠깐 쉬고 싶을 때는 \n 시나리오 모드에 도전해 보십시오. \n\n 또 다른 긴장감을 즐기실 수 있습니다.";
    public static string guideBattle10 = "캐슬마스터, 패션마스터 등의 시리즈를 \n 알고 계신가요? \n\n 네? 모르신다고요? 지금 바로 앱스토어에서 \n 검색해보십시오.";
    public static string guideBattle11 = "승리의 비결은 우수한 동맹자를 확보하는 것입니다. \n\n 동맹을 맺는 방법을 모른다고요? \n 메뉴에서 사람 모양의 아이콘을 누르십시오. \n 다른 사람의 동맹 코드를 빈 칸에 입력하세요.";
    /// <summary>
    /// This field has its own key, 1611, so its loaded text can differ from guideBattle11 even
    /// though the two defaults are identical.
    /// </summary>
    public static string guideBattle12 = "승리의 비결은 우수한 동맹자를 확보하는 것입니다. \n\n 동맹을 맺는 방법을 모른다고요? \n 메뉴에서 사람 모양의 아이콘을 누르십시오. \n 다른 사람의 동맹 코드를 빈 칸에 입력하세요.";
    /// <summary>
    /// Keys 1700 to 1702 load this template, guideFinishWar and guideNotifyRevenge. Only this one
    /// holds a {value} token.
    /// </summary>
    public static string guideWinnerTeam = "지난 주 우승팀은 {value} 입니다. \n\n 새로운 전쟁이 다시 시작되었습니다. \n 건투를 빕니다.";
    public static string guideFinishWar = "전쟁 종료 시간이 얼마 남지 않았습니다. \n\n 1등의 혜택을 받기 위해서는 다른 팀과의 \n 전투에서 승리해야 합니다. 서둘러 주십시오.";
    public static string guideNotifyRevenge = "긴급사태! 마스터 자리를 비운 사이에, \n 적에게 공격을 당했습니다. \n\n 적에게 복수하기 위해서 \n 왼쪽에 있는 배틀 리포트를 확인해 주십시오.";
    #endregion

    #region Buttons
    /// <summary>
    /// Button captions load from keys 1800 to 1813 in declaration order.
    /// </summary>
    public static string btnLogin = "로그인";
    public static string btnSignup = "회원가입";
    public static string btnPassFind = "비밀번호찾기";
    public static string btnGuestPlay = "손님으로 로그인";
    public static string btnSignupSubmit = "약관 동의하고 가입";
    public static string btnSignupAgree = "이용약관 및 개인정보 취급방침";
    public static string btnSoldierUpgrade = "병력 업그레이드";
    public static string btnEdit = "수정";
    public static string btnChange = "변경";
    public static string btnAddBuddy = "친구추가";
    public static string btnGameStart = "게임시작";
    public static string btnRevenge = "복수하기";
    public static string btnLogout = "로그아웃";
    public static string btnGetPass = "확인";
    #endregion

    #region Titles
    /// <summary>
    /// Keys 1900 to 1902 load these titles. The 19xx block then continues without a break into the
    /// word fields below, which start at 1903.
    /// </summary>
    public static string wordTitleSignup = "회원가입";
    public static string wordTitleSignupExt = "회원가입 추가정보";
    public static string wordTitleEditMember = "회원정보 수정";
    #endregion

    #region WordId
    /// <summary>
    /// Keys 1903 to 1948 load wordEmail through wordRefillHealth, one per field in declaration
    /// order, 46 fields in all.
    /// </summary>
    public static string wordEmail = "이메일";
    public static string wordPassword = "비밀번호";
    public static string wordRetypePassword = "비밀번호확인";
    public static string wordBuddyCode = "친구코드";
    public static string wordNickName = "별명";
    public static string wordAgreement = "게임 이용 약관";
    public static string wordNationalty = "국가";
    public static string wordPhone = "전화번호";
    public static string wordBuddyCount = "친구인원수";
    public static string wordWin = "승";
    public static string wordLose = "패";
    public static string wordRank = "순위";
    public static string wordScore = "점수";
    public static string wordBuddy = "친구";
    public static string wordAll = "전체";
    public static string wordQuickPlay = "빠른시작";
    /// <summary>
    /// Some defaults are plain Latin text, such as this one, wordNew, wordYou and wordCPU. Each
    /// still has its own key (1919, 1924, 1941, 1942) and is replaced like any other.
    /// </summary>
    public static string wordXP = "XP";
    public static string wordShopStar = "스타 상점";
    public static string wordSStar = "스타";
    public static string wordBuddyList = "친구리스트";
    public static string wordSearch = "검색";
    public static string wordNew = "New";
    public static string wordRemove = "삭제";
    public static string wordSupport = "지원요청";
    public static string wordInstall = "초대하기";
    public static string wordSend = "보내기";
    public static string wordTitleRank = "순위";
    public static string wordPersonal = "개인순위";
    public static string wordNational = "국가순위";
    public static string wordYourStar = "보유스타";
    public static string wordRegen = "부활";
    public static string wordInstantRegen = "즉시부활";
    public static string wordTotalKills = "전체 사살수";
    public static string wordClearTime = "게임 진행시간";
    public static string wordTotalScore = "총점";
    public static string wordBattleScore = "전투점수";
    public static string wordBuddyScore = "친구보너스";
    public static string wordHeadCount = "해드카운트";
    public static string wordYou = "You";
    public static string wordCPU = "CPU";
    public static string wordAttack = "공격";
    public static string wordBattleList = "전투기록";
    public static string wordZombie = "좀비";
    public static string wordKillZombie = "좀비제거";
    public static string wordOthersBuddyCode = "동맹코드";
    public static string wordRefillHealth = "HP회복";
    #endregion

    /// <summary>
    /// Replaces the text fields with the entries for lang. It records the language, loads and
    /// decrypts the resource, then applies each well-formed line's third column to the field its
    /// key names. The call is not all-or-nothing: lines take effect as they are read, and entries
    /// absent from the file leave their fields as they were. Calling Init again with another
    /// language overwrites only the keys that language's file contains.
    /// </summary>
    public static void Init(Language lang)
	{
		// Assigned before anything can fail. After an early return from a decryption error, the
		// stored language and the field texts can disagree.
		currentLanguage = lang;

        // The resource has to exist and be a TextAsset. Otherwise the as-cast yields null, and the
        // t.text read below throws before any text field has changed.
        TextAsset t = ResourceManager.Load("GameData/Multi", "multistr_" + currentLanguage.ToString(), typeof(TextAsset)) as TextAsset;
        bool isDecrypted = false;
        // Decrypt reports success through the out flag. The returned string is read only when that
        // flag is true.
        string decrypted = DataSecurity.Decrypt(t.text, "YOUR_SECURE_KEY_BASE64", out isDecrypted);

        // On failure every text field keeps its current value, whether that is the built-in
        // default or text from an earlier load. The error is only logged; the method returns
        // nothing that tells the caller.
        if (isDecrypted == false)
        {
            Debug.LogError("Decrypt Error!!");
            return;
        }

        // StringReader.ReadLine accepts \n, \r\n and \r line endings and returns null at the end,
        // which ends the loop. Each line is handled on its own, so a malformed line is skipped
        // rather than stopping the load.
        StringReader strReader = new StringReader(decrypted);
        string lineStr;
        while ((lineStr = strReader.ReadLine()) != null)
        {
            // Blank lines, including lines made only of spaces or tabs, are skipped before
            // splitting.
            if (lineStr.Trim().Length == 0)
            {
                continue;
            }

            // Columns are separated by single tab characters, and empty columns still count. For
            // example, "1000", tab, tab, "Hello" splits into three entries with an empty middle
            // one, so it passes the check below and sets the field to Hello.
            string[] splitedStr = lineStr.Split('\t');

            if (splitedStr == null)
            {
                continue;
            }

            // A line needs at least three columns because the value is read from index 2. Columns
            // past the third are ignored, and the second column is never read.
            if (splitedStr.Length < 3)
            {
                continue;
            }

            // Trimming lets a key with stray spaces match, but otherwise the match is on exact
            // text. Keys such as "01000" or "1000.0" fall through the switch and are ignored.
            string valueKey = splitedStr[0].Trim();
            // The value is trimmed at both ends, so leading or trailing spaces cannot be loaded.
            // An empty third column sets the field to an empty string rather than leaving the
            // default in place.
            string value = splitedStr[2].Trim();
            // Turns each two-character sequence of backslash followed by n into a real newline, so
            // a file line holding A, backslash, n, B becomes two display lines. No other escape
            // sequence is translated, so a literal backslash followed by n cannot be expressed.
            value = value.Replace(@"\n", "\n");

            // Each known key assigns one field, and an unknown key matches no case and is ignored
            // without a log. When the same key appears on several lines, each assignment
            // overwrites the one before, so the last occurrence wins.
            switch (valueKey)
            {
                // Cases 1000 to 1083 follow the field order of the first text block.
                case "1000":
                    msgCheckClientVersion = value;
                    break;
                case "1001":
                    msgAlertSignupBenefit = value;
                    break;
                case "1002":
                    msgNotifySignupOurGame = value;
                    break;
                case "1003":
                    msgNotifyGuestPlay = value;
                    break;
                case "1004":
                    msgSignupDescUserID = value;
                    break;
                case "1005":
                    msgSignupDescUserId = value;
                    break;
                case "1006":
                    msgSignupDescPassword = value;
                    break;
                case "1007":
                    msgSignupDescFriendCode = value;
                    break;
                case "1008":
                    msgSignupDescBuddyCode = value;
                    break;
                case "1009":
                    msgSignupDescFriendCodeInfo = value;
                    break;
                case "1010":
                    msgSignupDescNickName = value;
                    break;
                case "1011":
                    msgSignupDescNickNameInfo = value;
                    break;
                case "1012":
                    msgFinishSignup = value;
                    break;
                case "1013":
                    msgSignupErrorAlreadyEmail = value;
                    break;
                case "1014":
                    msgSignupErrorInvalidEmail = value;
                    break;
                case "1015":
                    msgSignupErrorInvalidEmailShort = value;
                    break;
                case "1016":
                    msgSignupErrorInvalidEmailLong = value;
                    break;
                case "1017":
                    msgSignupErrorInvalidPass = value;
                    break;
                case "1018":
                    msgSignupErrorEmptyPassword = value;
                    break;
                case "1019":
                    msgSignupErrorEmptyRetypePassword = value;
                    break;
                case "1020":
                    msgSignupErrorInvalidPassLengthShort = value;
                    break;
                case "1021":
                    msgSignupErrorInvalidPassLengthLong = value;
                    break;
                case "1022":
                    msgSignupErrorInvalidPassLengthSpace = value;
                    break;
                case "1023":
                    msgSignupErrorAlreadyBuddyCode = value;
                    break;
                case "1024":
                    msgSignupErrorEmptyBuddyCode = value;
                    break;
                case "1025":
                    msgSignupErrorInvalidBuddyCodeShort = value;
                    break;
                case "1026":
                    msgSignupErrorInvalidBuddyCodeLong = value;
                    break;
                case "1027":
                    msgSignupErrorInvalidBuddyCode = value;
                    break;
                case "1028":
                    msgSignupErrorInvalidBuddyCodeSpace = value;
                    break;
                case "1029":
                    msgSignupErrorAlreadyNickName = value;
                    break;
                case "1030":
                    msgSignupErrorInvalidNickNameShort = value;
                    break;
                case "1031":
                    msgSignupErrorInvalidNickNameLong = value;
                    break;
                case "1032":
                    msgSignupErrorInvalidNickName = value;
                    break;
                case "1033":
                    msgSignupErrorInvalidNickNameCodeSpace = value;
                    break;
                case "1034":
                    msgSignupErrorEmptyNickName = value;
                    break;
                case "1035":
                    msgSignupErrorInvalidMatchPW = value;
                    break;
                case "1036":
                    msgSignupErrorInvalidCountry = value;
                    break;
                case "1037":
                    msgSignupErrorInvalidPhoneNo = value;
                    break;
                case "1038":
                    msgLoginErrorId = value;
                    break;
                case "1039":
                    msgLoginErrorPw = value;
                    break;
                case "1040":
                    msgLoginErrorNotId = value;
                    break;
                case "1041":
                    msgLoginErrorNotPw = value;
                    break;
                case "1042":
                    msgLoginErrorOutUser = value;
                    break;
                case "1043":
                    msgLoginErrorBlockGame = value;
                    break;
                case "1044":
                    msgErrorUnknown = value;
                    break;
                case "1045":
                    msgErrorUnknownPopup = value;
                    break;
                case "1046":
                    msgRecvSignupRewardStart = value;
                    break;
                case "1047":
                    msgSignupWelcome = value;
                    break;
                case "1048":
                    msgSelectYourTeam = value;
                    break;
                case "1049":
                    msgGameWithoutSignup = value;
                    break;
                case "1050":
                    msgNotEnoughStarToCharge = value;
                    break;
                case "1051":
                    msgNotEnoughStar = value;
                    break;
                case "1052":
                    msgSoldierUpgradeDesc = value;
                    break;
                case "1053":
                    msgSoldierUpgradeLimit = value;
                    break;
                case "1054":
                    msgWinningBenefits = value;
                      break;
                case "1055":
                    msgLastWeekWinner = value;
                      break;
                case "1056":
                    msgCurrentWinRate = value;
                      break;
                case "1057":
                    msgCannotBuyMinLevel = value;
                      break;
                case "1058":
                    msgTipAddBuddy = value;
                      break;
                case "1059":
                    msgQuestAcceptBuddy = value;
                      break;
                case "1060":
                    msgTipAddBuddyTop = value;
                      break;
                case "1061":
                    msgTipAddBuddyBottom = value;
                      break;
                case "1062":
                    msgFinishBuddyAdd = value;
                      break;
                case "1063":
                    msgBuddyAddErrorEmpty = value;
                      break;
                case "1064":
                    msgBuddyAddErrorExist = value;
                      break;
                case "1065":
                    msgBuddyAddErrorOver = value;
                      break;
                case "1066":
                    msgSendMessageSupport = value;
                      break;
                case "1067":
                    msgSendMessageInstall = value;
                      break;
                case "1068":
                    msgSendMessageSMS = value;
                      break;
                case "1069":
                    msgNoGameInstall = value;
                      break;
                case "1070":
                    msgNoGameInstallDetail = value;
                      break;
                case "1071":
                    msgNotifyNewBuddy = value;
                      break;
                case "1072":
                    msgNationalRankDesc = value;
                      break;
                case "1073":
                    msgRankClearDate = value;
                      break;
                case "1074":
                    msgBattleBuddyDDesc1 = value;
                      break;
                case "1075":
                    msgBattleBuddyDDesc2 = value;
                      break;
                case "1076":
                    msgAttackSelectYourBuddy = value;
                      break;
                case "1077":
                    msgBattlePassTime = value;
                      break;
                case "1078":
                    msgNotFoundBattleList = value;
                      break;
                case "1079":
                      msgMemberInfoBuddyDesc = value;
                      break;
                case "1080":
                      msgEnterYourEmailAddress = value;
                      break;
                case "1081":
                      msgSentYourEmailAddress = value;
                      break;
                case "1082":
                    msgGotoStandalone = value;
                      break;
                case "1083":
                    msgRankingRefresh = value;
                      break;
                // Numbering jumps from 1083 to 1100 here, so keys 1084 to 1099 match no case.
                case "1100":
                      msgButtonKillZombie = value;
                      break;
                case "1101":
                      msgButtonAttackToOther = value;
                      break;
                case "1102":
                      msgWarCountDown = value;
                      break;
                case "1103":
                      msgDateShortTypeDHM = value;
                      break;
                case "1104":
                      msgDateShortTypeHM = value;
                      break;
                case "1105":
                      msgDateShortTypeMS = value;
                      break;
                case "1106":
                      msgDateShortTypeS = value;
                      break;
                case "1107":
                      msgAttackTeam = value;
                      break;
                case "1108":
                      msgAttackZombie = value;
                      break;
                // The 12xx block starts here. Within 11xx, only 1100 to 1108 and the 1129 to 1131
                // cases placed further down are handled.
                case "1200":
                      msgGameErrorServerConnection = value;
                      break;
                case "1201":
                      msgGameErrorMaxUser = value;
                      break;
                case "1202":
                      msgGameErrorJoinRoom = value;
                      break;
                case "1203":
                      msgGameErrorAlreadyFinish = value;
                      break;
                case "1204":
                      msgGameClickButtonRegen = value;
                      break;
                case "1205":
                      msgGameErrorServerInGame = value;
                      break;
                case "1206":
                      msgGameRegenTime = value;
                      break;
                case "1207":
                      msgGameErrorDisconnection = value;
                      break;
                case "1208":
                      msgGameEnterNewPlayer = value;
                      break;
                case "1209":
                      msgGameLeavePlayer = value;
                      break;
                case "1210":
                      msgGameTurretMission = value;
                      break;
                case "1211":
                      msgGameAppearBoss = value;
                      break;
                case "1212":
                      msgGameAllyKilledBoss = value;
                      break;
                case "1213":
                      msgGameOtherKilledBoss = value;
                      break;
                case "1214":
                      msgGameLevelDown = value;
                      break;
                case "1215":
                      msgChampTime = value;
                      break;
                case "1216":
                      msgChampWinTeam = value;
                      break;
                case "1217":
                      msgChampBenefit = value;
                      break;
                case "1218":
                      msgChampBenefitBig = value;
                      break;
                case "1219":
                      msgChampBenefitStar = value;
                      break;
                case "1220":
                      msgChampBenefitXp = value;
                      break;
                case "1221":
                      msgChampWinner = value;
                      break;
                case "1222":
                      msgChampPersonalRank = value;
                      break;
                case "1223":
                      msgChampRewardStar = value;
                      break;
                case "1224":
                      msgChampHidden = value;
                      break;
                case "1225":
                      msgChampNotify1 = value;
                      break;
                case "1226":
                      msgChampRewardQst = value;
                      break;
                case "1227":
                      msgChampTakeReward = value;
                      break;
                case "1228":
                      msgChampStarNotify = value;
                      break;
                // The order of cases in a C# switch has no effect on matching, so these 11xx keys
                // work the same placed after 1228. Only the key text decides which field is set.
                case "1129":
                      msgNumLastWeekRanking = value;
                      break;
                case "1130":
                      msgCurrentWeekRanking = value;
                      break;
                case "1131":
                      msgLastWeekRanking = value;
                      break;
                // These three cases write into the team-name array's slots rather than to a field.
                // They depend on the array still having at least three entries.
                case "1300":
                      wordTeamName[0] = value;
                      break;
                case "1301":
                      wordTeamName[1] = value;
                      break;
                case "1302":
                      wordTeamName[2] = value;
                      break;
                case "1400":
                      qstQuitSignup = value;
                      break;
                case "1401":
                      qstBuddyDeny = value;
                      break;
                case "1402":
                      qstBuddyRemove = value;
                      break;
                case "1403":
                      qstSendMessageInstall = value;
                      break;
                case "1404":
                      qstSendMessageSupport = value;
                      break;
                case "1405":
                      qstLogout = value;
                      break;
                case "1500":
                      guideStep1 = value;
                      break;
                case "1501":
                      guideStep2 = value;
                      break;
                case "1502":
                      guideStep3 = value;
                      break;
                case "1503":
                      guideStep4 = value;
                      break;
                case "1504":
                      guideStep5 = value;
                      break;
                case "1505":
                      guideStep6 = value;
                      break;
                case "1506":
                      guideStep7 = value;
                      break;
                case "1507":
                      guideStep8 = value;
                      break;
                case "1508":
                      guideStep9 = value;
                      break;
                case "1600":
                      guideBattle1 = value;
                      break;
                case "1601":
                      guideBattle2 = value;
                      break;
                case "1602":
                      guideBattle3 = value;
                      break;
                case "1603":
                      guideBattle4 = value;
                      break;
                case "1604":
                      guideBattle5 = value;
                      break;
                case "1605":
                      guideBattle6 = value;
                      break;
                case "1606":
                      guideBattle7 = value;
                      break;
                case "1607":
                      guideBattle8 = value;
                      break;
                case "1608":
                      guideBattle9 = value;
                      break;
                case "1609":
                      guideBattle10 = value;
                      break;
                case "1610":
                      guideBattle11 = value;
                      break;
                case "1611":
                     guideBattle12 = value;
                     break;
                case "1700":
                      guideWinnerTeam = value;
                      break;
                case "1701":
                      guideFinishWar = value;
                      break;
                case "1702":
                      guideNotifyRevenge = value;
                      break;
                case "1800":
                      btnLogin = value;
                      break;
                case "1801":
                      btnSignup = value;
                      break;
                case "1802":
                      btnPassFind = value;
                      break;
                case "1803":
                      btnGuestPlay = value;
                      break;
                case "1804":
                      btnSignupSubmit = value;
                      break;
                case "1805":
                      btnSignupAgree = value;
                      break;
                case "1806":
                      btnSoldierUpgrade = value;
                      break;
                case "1807":
                      btnEdit = value;
                      break;
                case "1808":
                      btnChange = value;
                      break;
                case "1809":
                      btnAddBuddy = value;
                      break;
                case "1810":
                      btnGameStart = value;
                      break;
                case "1811":
                      btnRevenge = value;
                      break;
                case "1812":
                    btnLogout = value;
                      break;
                case "1813":
                    btnGetPass = value;
                      break;
                case "1900":
                      wordTitleSignup = value;
                      break;
                case "1901":
                      wordTitleSignupExt = value;
                      break;
                case "1902":
                      wordTitleEditMember = value;
                      break;
                case "1903":
                      wordEmail = value;
                      break;
                case "1904":
                      wordPassword = value;
                      break;
                case "1905":
                      wordRetypePassword = value;
                      break;
                case "1906":
                      wordBuddyCode = value;
                      break;
                case "1907":
                      wordNickName = value;
                      break;
                case "1908":
                      wordAgreement = value;
                      break;
                case "1909":
                      wordNationalty = value;
                      break;
                case "1910":
                      wordPhone = value;
                      break;
                case "1911":
                      wordBuddyCount = value;
                      break;
                case "1912":
                      wordWin = value;
                      break;
                case "1913":
                      wordLose = value;
                      break;
                case "1914":
                      wordRank = value;
                      break;
                case "1915":
                      wordScore = value;
                      break;
                case "1916":
                      wordBuddy = value;
                      break;
                case "1917":
                      wordAll = value;
                      break;
                case "1918":
                      wordQuickPlay = value;
                      break;
                case "1919":
                      wordXP = value;
                      break;
                case "1920":
                      wordShopStar = value;
                      break;
                case "1921":
                      wordSStar = value;
                      break;
                case "1922":
                      wordBuddyList = value;
                      break;
                case "1923":
                      wordSearch = value;
                      break;
                case "1924":
                      wordNew = value;
                      break;
                case "1925":
                      wordRemove = value;
                      break;
                case "1926":
                      wordSupport = value;
                      break;
                case "1927":
                      wordInstall = value;
                      break;
                case "1928":
                      wordSend = value;
                      break;
                case "1929":
                      wordTitleRank = value;
                      break;
                case "1930":
                      wordPersonal = value;
                      break;
                case "1931":
                      wordNational = value;
                      break;
                case "1932":
                      wordYourStar = value;
                      break;
                case "1933":
                      wordRegen = value;
                      break;
                case "1934":
                      wordInstantRegen = value;
                      break;
                case "1935":
                      wordTotalKills = value;
                      break;
                case "1936":
                      wordClearTime = value;
                      break;
                case "1937":
                      wordTotalScore = value;
                      break;
                case "1938":
                      wordBattleScore = value;
                      break;
                case "1939":
                      wordBuddyScore = value;
                      break;
                case "1940":
                      wordHeadCount = value;
                      break;
                case "1941":
                      wordYou = value;
                      break;
                case "1942":
                      wordCPU = value;
                      break;
                case "1943":
                      wordAttack = value;
                      break;
                case "1944":
                      wordBattleList = value;
                      break;
                case "1945":
                    wordZombie = value;
                      break;
                case "1946":
                    wordKillZombie = value;
                      break;
                case "1947":
                      wordOthersBuddyCode = value;
                      break;
                case "1948":
                      wordRefillHealth = value;
                      break;
            }
        }
	}

    /// <summary>
    /// Formats a duration in seconds as a short localized string. It splits the seconds into days,
    /// hours, minutes and seconds, picks the template for the largest nonzero unit, and fills it
    /// with that unit and the next one or two smaller ones. Smaller units beyond what the template
    /// shows are dropped, not rounded.
    /// </summary>
    public static string GetDateShortString(int seconds)
    {
        // Each unit is taken modulo the next larger one, so no unit spills into another. For 90061
        // seconds: seconds 90061 % 60 = 1; minutes (90061 % 3600) / 60 = 61 / 60 = 1; hours (90061
        // % 86400) / 3600 = 3661 / 3600 = 1; days 1. Days have no upper bound. C# % keeps the sign
        // of the dividend, so a negative input gives components that are zero or negative.
        int validSecond = seconds % 60;
        int validMin = (seconds % 3600) / 60;
        int validHour = (seconds % 86400) / 3600;
        int validDay = seconds / 86400;

        // Under one minute, including zero: 45 fills the seconds template with 45, and 0 fills it
        // with 0.
        if (validHour == 0 && validDay == 0 && validMin == 0)
        {
            return msgDateShortTypeS.Replace(StringContent.strValue, validSecond.ToString());
        }

        // Under one hour: 125 seconds gives minutes 2 and seconds 5.
        if (validHour == 0 && validDay == 0)
        {
            return msgDateShortTypeMS.Replace(StringContent.strValue, validMin.ToString())
                .Replace(StringContent.strValue2, validSecond.ToString());
        }

        // Under one day: 3725 seconds gives hours 1 and minutes 2, and the remaining 5 seconds are
        // not shown.
        if (validDay == 0)
        {
            return msgDateShortTypeHM.Replace(StringContent.strValue, validHour.ToString())
                .Replace(StringContent.strValue2, validMin.ToString());
        }

        // A day or more: 90061 seconds gives days 1, hours 1 and minutes 1, and the final second
        // is dropped. Exactly 86400 gives 1, 0 and 0, because the zero checks above only choose
        // the template and do not hide zero units inside it.
        return msgDateShortTypeDHM.Replace(StringContent.strValue, validDay.ToString())
            .Replace(StringContent.strValue2, validHour.ToString())
            .Replace(StringContent.strValue3, validMin.ToString());
    }
}

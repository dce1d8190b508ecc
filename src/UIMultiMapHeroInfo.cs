/*
 * Show turns the panel on and fills it from the lobby's AlphaGame. The team icon's frame is the
 * team number. The flag and grade icons swap their first cell for the lobby's image for the
 * country code and user level, then show frame 0. The info button's handler is only set here, so
 * it does nothing before the first Show.
 */
using UnityEngine;

// The panel of the World War map that shows the player's hero: team, flag, grade, name, level, XP and stars; touching it opens the hero info window.
public class UIMultiMapHeroInfo : MonoBehaviour
{
	public AuiSprite iconTeam;
	public AuiSprite iconFlag;
	public AuiSprite iconGrade;
	public AuiSprite barXP;

	public TextMesh textName;
	public TextMesh textLevel;
	public TextMesh textStar;

	public AuiButton buttonInfo;

	public ProcMultiLobby procLobby;

	public void Show()
	{
		gameObject.SetActiveRecursively(true);

		AlphaGame alphaGame = procLobby.alphaGame;
		iconTeam.SetFrame(alphaGame.myInfo.team);
		iconFlag.cells[0] = procLobby.GetNationalFlagIcon(alphaGame.myInfo.countryCode);
		iconFlag.SetFrame(0);
		iconGrade.cells[0] = procLobby.GetUserGradeIcon(alphaGame.myInfo.userLevel);
		iconGrade.SetFrame(0);

		textName.text = alphaGame.myInfo.userName;
		textLevel.text = alphaGame.myInfo.userLevel.ToString();
		textStar.text = alphaGame.starMoney.ToString();

		barXP.isCrop = true;
		if (alphaGame.myInfo.userLevel >= HeroLevel.maxLevel)
		{
			barXP.crop.width = 0f;
		}
		else
		{
			// The bar's crop width is the share of the next level's XP already earned, kept within
			// 0 to 1. For example, 300 of 1200 XP gives 0.25. At the top level the bar is empty.
			float ratio = (float)alphaGame.userXp / (float)HeroLevel.GetNextXP(alphaGame.myInfo.userLevel);
			barXP.crop.width = Mathf.Clamp01(ratio);
		}
		barXP.SetFrame(0);

		buttonInfo.onButtonClick = OnInfoClick;
	}

	public void Hide()
	{
		gameObject.SetActiveRecursively(false);
	}

	void OnInfoClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click", 0, false);
		procLobby.uiHeroInfo.Show();
	}
}

/*
 * Shows the local player's profile window. Show opens it and fills labels, team, flag and grade
 * icons, level, user id, name and buddy code from procLobby.alphaGame. It then wires both buttons
 * and calls RefreshSoldier, which writes each soldier kind's stats and next upgrade cost. The
 * update button hides this window and opens the member editor.
 */
using UnityEngine;

public class UIMultiHeroInfo : AuiWindow{
	public AuiSprite iconNational;
	public AuiSprite iconGrade;
	public AuiSprite iconTeam;
    public TextMesh textEmail;
    public TextMesh textName;
    public TextMesh textBuddyCode;
    public TextMesh textLevel;
    public AuiSprite iconHero;
    public AuiButton buttonUpdate;
	public AuiButton buttonClose;
	public UIMultiSoldierInfo[] soldiers;
	public TextMesh labelEmail;
	public TextMesh labelBuddyCode;
	public TextMesh labelEdit;
	public TextMesh labelUpgradeDesc;
	
	public ProcMultiLobby procLobby;
	
	public void Show ( ){
		ShowTopWindow();
		ProcBase.ChangeTextMeshLanguage();
		
		labelEmail.text		=	MultiStrContent.wordEmail;
		labelBuddyCode.text =	MultiStrContent.wordBuddyCode;
		labelEdit.text		=	MultiStrContent.btnEdit;
		labelUpgradeDesc.text = MultiStrContent.msgSoldierUpgradeDesc;
		
		iconTeam.SetFrame( procLobby.alphaGame.myInfo.team );
		iconNational.cells[0] = procLobby.GetNationalFlagIcon( procLobby.alphaGame.myInfo.countryCode );
		iconNational.SetFrame( 0 );
		iconGrade.cells[0] = procLobby.GetUserGradeIcon( procLobby.alphaGame.myInfo.userLevel );
		iconGrade.SetFrame( 0 );
		textLevel.text = procLobby.alphaGame.myInfo.userLevel.ToString();
		textEmail.text = procLobby.alphaGame.userId;
		textName.text = procLobby.alphaGame.myInfo.userName;
		textBuddyCode.text = procLobby.alphaGame.buddyCode;
		
		ArmorInfo armor = ArmorList.GetInfoFromCode( procLobby.alphaGame.myInfo.armorCode );
		int code = 0;
		// Offset of the armor's icon code from the first armor's. It stays 0 when the code matches
		// no armor.
		if( armor != null ) code = armor.iconCode - ArmorList.armors[0].iconCode;
				
		buttonUpdate.onButtonClick = OnUpdateClick;
		buttonClose.onButtonClick = OnCloseClick;
		
		RefreshSoldier();
	}
	
	public void Hide (){
		HideWindow();
	}
	
	public void RefreshSoldier (){
		// soldiers must have at least SoldierLevel.maxKind entries. Stats come from levelData at
		// the kind's current level.
		for( int i = 0 ; i < SoldierLevel.maxKind ; ++i ){
			int soldierLevel = procLobby.alphaGame.myInfo.soldierLevel[i];
			// The cost passed is the star price of the next level, so level 3 reads
			// upgradeStar[i,4]. At max level the cost is 0.
			soldiers[i].SetDetail( i, StringContent.wordSoldierName[i], soldierLevel, 
				SoldierLevel.levelData[i,soldierLevel].health,
				SoldierLevel.levelData[i,soldierLevel].attack,
				SoldierLevel.levelData[i,soldierLevel].defense,
				soldierLevel < SoldierLevel.maxLevel ? MultiSoldierUpgrade.upgradeStar[i,soldierLevel+1] : 0 );
		}
	}
	
	void OnUpdateClick ( AuiButton sender ){
		ExtSoundManager.PlayDirectUI("efs_button_click", 0, false);
		Hide();
		// Opens the member editor in place of this window.
		procLobby.uiEditMember.Show();
	}
	
	void OnCloseClick ( AuiButton sender ){
		ExtSoundManager.PlayDirectUI("efs_button_click", 0, false);
		Hide();
	}
}

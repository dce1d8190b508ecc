/*
 * Draws one player row in either the create-game or the defense-game window: armor, flag, grade,
 * level, name and score, plus a select or add-buddy button. Whichever of uiCreateGame or
 * uiDefenseGame is set supplies the flag and grade icons and receives the button actions. The row
 * keeps its index and the shown member's useridx, so the change button can open the player picker
 * for that slot.
 */
using UnityEngine;

public class UIMultiCreateGamePlayer : AuiWindow {

	//UI
	public AuiSprite iconArmor;
	public AuiSprite iconFlag;
	public AuiSprite iconGrade;
	public AuiSprite iconTrophy;
	
	public TextMesh textName;
	public TextMesh textLevel;
	public TextMesh textScore;

	public AuiButton buttonSelect;
	public TextMesh labelSelect;
	
	public AuiButton buttonBuddy;
	public TextMesh labelBuddyA;
	public TextMesh labelBuddyB;
	
	//Data 
	public UIMultiCreateGame uiCreateGame;
	public UIMultiDefenseGame uiDefenseGame;
	
	/// <summary>
	/// Slot index and member id captured by Show, for OnChangeBuddyClick.
	/// </summary>
	private int idx;
	private string useridx = string.Empty;
	
	/// <summary>
	/// A null player shows an empty slot with the member fields hidden and the add-buddy button
	/// shown. For a member, an ally row gets a disabled "you" label for the player's own row, a
	/// hidden button for the computer, and a change button for others. Enemy rows hide the select
	/// button.
	/// </summary>
	public void Show(int idx, AlphaGame.Member player, bool isMine, bool isCom, bool isAlly)
	{
		this.idx = idx;
	
		bool show = player != null;
		
		gameObject.SetActiveRecursively(true);
		
		iconArmor.gameObject.SetActiveRecursively(show);
		iconFlag.gameObject.SetActiveRecursively(show);
		iconGrade.gameObject.SetActiveRecursively(show);
		iconTrophy.gameObject.SetActiveRecursively(show);
		
		textName.gameObject.SetActiveRecursively(show);
		textLevel.gameObject.SetActiveRecursively(show);
		textScore.gameObject.SetActiveRecursively(show);
		
		if(buttonSelect != null)
		{
			buttonSelect.gameObject.SetActiveRecursively(show);
		}	
		if(buttonBuddy != null)
		{
			buttonBuddy.gameObject.SetActiveRecursively(!show);			
		}
		
		if(player == null)
		{
			if(buttonBuddy != null)
			{
				labelBuddyA.text = MultiStrContent.msgBattleBuddyDDesc1;
				labelBuddyB.text = MultiStrContent.msgBattleBuddyDDesc2;				
				buttonBuddy.onButtonClick = OnAddBuddyClick;
			}
		}
		else
		{
			
			useridx = player.useridx;
			
			ArmorInfo aInfo = ArmorList.GetInfoFromCode(player.armorCode);
			int armorFrame = 0;
			if (aInfo != null) {
				// The armor frame is an offset from the first armor's icon code; an unknown code
				// shows frame 0.
				armorFrame = aInfo.iconCode - ArmorList.armors[0].iconCode;
			}
			
			float oriHeight = iconArmor.crop.height;
			iconArmor.crop.height = 0.1f;
			iconArmor.SetFrame(armorFrame);
			iconArmor.crop.height = oriHeight;
			
			iconArmor.SetFrame(armorFrame);
			
			// The flag comes from whichever owning window is set; if both are set, the defense
			// window's lookup wins.
			if(uiCreateGame != null)
				iconFlag.cells[0] = uiCreateGame.procLobby.GetNationalFlagIcon(player.countryCode);
			if(uiDefenseGame != null)
				iconFlag.cells[0] = uiDefenseGame.procLobby.GetNationalFlagIcon(player.countryCode);
			iconFlag.SetFrame(0);
			
			if(uiCreateGame != null)
				iconGrade.cells[0] = uiCreateGame.procLobby.GetUserGradeIcon(player.userLevel);
			if(uiDefenseGame != null)
				iconGrade.cells[0] = uiDefenseGame.procLobby.GetUserGradeIcon(player.userLevel);
			iconGrade.SetFrame(0);
			
			textLevel.text = player.userLevel.ToString();
			textName.text = player.userName;
			textScore.text = player.score.ToString();
			
			if(buttonSelect != null)
			{
				if(isAlly)
				{
					buttonSelect.gameObject.SetActiveRecursively(true);
					if(isMine)
					{
						buttonSelect.gameObject.SetActiveRecursively(true);
						buttonSelect.enabled = false;
						labelSelect.text = MultiStrContent.wordYou;
					}
					else if(isCom)
					{
						buttonSelect.gameObject.SetActiveRecursively(false);
						buttonSelect.enabled = false;
						labelSelect.text = MultiStrContent.wordCPU;
					}
					else
					{
						buttonSelect.gameObject.SetActiveRecursively(true);
						buttonSelect.enabled = true;
						labelSelect.text = MultiStrContent.btnChange;
						buttonSelect.onButtonClick = OnChangeBuddyClick;
					}
				}
				else
				{
					buttonSelect.gameObject.SetActiveRecursively(false);	
				}
			}
		}
	}
	
	/// <summary>
	/// Reuses the row for a monster: the armor frame is the monster code minus a fixed base, and
	/// the name becomes the zombie word. The other fields keep whatever was shown last.
	/// </summary>
	public void ShowMonster(int monsterCode)
	{
		gameObject.SetActiveRecursively(true);
		iconArmor.SetFrame(monsterCode - 1101);
		textName.text = MultiStrContent.wordZombie;
	}
	
	/// <summary>
	/// Hides the owning window and opens its lobby's buddy list.
	/// </summary>
	void OnAddBuddyClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		if(uiCreateGame != null)
		{
			uiCreateGame.Hide();
			uiCreateGame.procLobby.uiBuddyList.Show();
		}
		if(uiDefenseGame != null)
		{
			uiDefenseGame.Hide();
			uiDefenseGame.procLobby.uiBuddyList.Show();
		}
	}
	
	/// <summary>
	/// Opens the picker with true from the create window and false from the defense window, passing
	/// this slot's index and the member currently in it.
	/// </summary>
	void OnChangeBuddyClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		if(uiCreateGame != null)
		{
			uiCreateGame.uiSelectGamePlayer.Show(true, idx, useridx);
		}
		if(uiDefenseGame != null)
		{
			uiDefenseGame.uiSelectGamePlayer.Show(false, idx, useridx);
		}
	}
}

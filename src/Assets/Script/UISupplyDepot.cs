/*
 * Shows a supply-depot panel that lists four soldier types with their level stats and owned
 * counts, and lets the player demolish the depot. Show stores the sector, the build area and the
 * construction record, which OnDestroyMessageClick later uses to clear the slot.
 */
using UnityEngine;

public class UISupplyDepot : AuiWindow
{
	public AuiButton buttonDestroy;
	
	public UIUnitDesc[] panelSoldier;
	
	public ProcLobby procLobby;
	
	SectorInfo sector;
	SectorInfo.ConstructionInfo constInfo;
	int buildArea;
	
	public UISupplyDepot()
	{
	}
	
	public void ResetPosition()
	{
		Vector3 pos = transform.position;
		// Moves the window so its origin sits half a screen height below the centre.
		pos.y = -ScreenAdjust.height * 0.5f;
		transform.position = pos;
	}
	
	public void Show(int sectorIndex, int buildArea, SectorInfo.ConstructionInfo constInfo)
	{
		sector = GameData.sectorData.sectors[sectorIndex];
		this.buildArea = buildArea;
		this.constInfo = constInfo;
		
		// On first use, one scene panel becomes four: copies are cloned under the same parent,
		// each 163 units right of the last, so a template at x 0 gives 0, 163, 326 and 489. Later
		// calls find four panels and skip this step.
		if(panelSoldier.Length==1)
		{
			UIUnitDesc prefab = panelSoldier[0];
			panelSoldier = new UIUnitDesc[4];
			Vector3 pos = prefab.transform.localPosition;
			for(int i=0; i<4; i++)
			{
				if(i==0)
				{
					panelSoldier[i] = prefab;
				}
				else
				{
					panelSoldier[i] = Instantiate(prefab) as UIUnitDesc;
					panelSoldier[i].transform.parent = prefab.transform.parent;
					pos.x += 163f;
					panelSoldier[i].transform.localPosition = pos;
				}
			}
		}
		
		ShowWindow();
		
		ProcBase.ChangeTextMeshLanguageAllChild(transform);
		
		//build name
		procLobby.uiSectorHud.labelBuildingName.text = StringContent.msgTitleSupplyDepot;
		
		//set button action
		buttonDestroy.onButtonClick = OnDestroyClick;
		
		//set title
		for(int soldierId=0; soldierId<4; soldierId++)
		{
			UIUnitDesc panel = panelSoldier[soldierId];
			
			panel.textName.text = StringContent.wordSoldierName[soldierId];
			panel.icon.SetFrame(soldierId);

			//set state value
			int level = GameData.playerData.soldierLevel[soldierId];
			// Stats are looked up by soldier type and by that type's current level.
			int attack = SoldierLevel.levelData[soldierId, level].attack;
			int health = SoldierLevel.levelData[soldierId, level].health;
			int defense = SoldierLevel.levelData[soldierId, level].defense;
			panel.textLevel.text = level.ToString();
			panel.textLife.text = health.ToString();
			panel.textAttack.text = attack.ToString();
			panel.textDefense.text = defense.ToString();
			
			//set owned
			panel.labelCount.text = StringContent.wordOwned;
			panel.textCount.text = GameData.playerData.soldierCount[soldierId].ToString();
		}
	}
	
	public void Hide()
	{
		HideWindow();
	}
	
	private void OnDestroyClick(AuiButton button)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		ProcBase.ShowMsg(StringContent.msgQuestDestroy.Replace(StringContent.strValue, StringContent.wordSupplyDepot), false, new MessageView.MsgButton[]{MessageView.MsgButton.yes, MessageView.MsgButton.no}, OnDestroyMessageClick);
	}
	
	private void OnDestroyMessageClick(MessageView.MsgButton button)
	{
		if(button==MessageView.MsgButton.yes)
		{
			// Marks the construction slot empty, removes the building model in that build area and
			// deselects it.
			constInfo.status = SectorInfo.ConstructionStatus.empty;
			procLobby.worldMapArea.selectedSector.worldMapBuilding.DestroyBuilding(buildArea);
			procLobby.worldMapArea.SelectBuilding(buildArea, false);
			ExtSoundManager.PlayDirectUI("efs_button_demolition");
		}
	}
}

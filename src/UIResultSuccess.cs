/*
 * Runs the stage-clear result window. Show fills the statistic rows, the stars and the earned XP,
 * gold and cash from GameData.stageInfo and the hero, then starts PlayGamAnimation, which reveals
 * each earned gem type and then the headshot gold and cash bonuses in turn. Each reveal enlarges
 * the icon, plays sounds and counts the number up. Start must run before that animation, because
 * it creates the sparkle effects the animation switches on. Closing returns to the lobby, except
 * after an occupy mission, where WaitForNextScene shows a capture message for two seconds and then
 * loads either the good ending or the lobby.
 */
using UnityEngine;
using System.Collections;

public class UIResultSuccess : AuiWindow
{
	// child objects.
	public GameObject[] panelResultDesc;
	public TextMesh[] labelResultDesc;
	public TextMesh[] textResultCount;
		
	public AuiSprite[] iconGem;
	public AuiSprite iconGold;
	public AuiSprite iconCash;
	public AuiSprite[] iconStar;
	
	public TextMesh textEarnXP;
	public TextMesh textEarnGold;
	public TextMesh textEarnCash;
	public TextMesh[] textEarnGemCount;	
	public TextMesh textBonusGold;
	public TextMesh textBonusCash;
	public TextMesh textColorGray;	
	public GameObject panelOccupy;
	public TextMesh labelOccupyMsg;
	
	public AuiButton buttonClose;
	public TextMesh labelClose;
	
	private GameObject[] effectGem;
	private GameObject effectGold;
	private GameObject effectCash;

	void Start()
	{
		ScreenAdjust.AutoConfig();
		
		buttonClose.onButtonClick = OnCloseClick;
		
		// Makes one sparkle effect per gem count label; iconGem must have at least as many
		// entries, since its positions are read by the same index.
		effectGem = new GameObject[textEarnGemCount.Length];
		for (int i = 0; i < textEarnGemCount.Length; i++) {
			effectGem[i] = Instantiate(ResourceManager.Load("Effect/Prefab", "fab_post_jewelry_star", typeof(GameObject))) as GameObject;
			ExtUtil.SetLayerChildAll(effectGem[i].transform, 8);
			
			Vector3 pos = iconGem[i].transform.position;
			// Each effect sits at its icon's position moved 3 units lower on z.
			pos.z -= 3.0f;
			effectGem[i].transform.position = pos;
			
			// Effects start hidden, and PlayGamAnimation switches on only those whose reward is
			// above zero.
			effectGem[i].SetActiveRecursively(false);
		}
		
		effectGold = Instantiate(ResourceManager.Load("Effect/Prefab", "fab_post_jewelry_star", typeof(GameObject))) as GameObject;
		ExtUtil.SetLayerChildAll(effectGold.transform, 8);
		
		Vector3 pos1 = iconGold.transform.position;
		pos1.z -= 3.0f;
		effectGold.transform.position = pos1;
		
		effectGold.SetActiveRecursively(false);		
		
		effectCash = Instantiate(ResourceManager.Load("Effect/Prefab", "fab_post_jewelry_star", typeof(GameObject))) as GameObject;
		ExtUtil.SetLayerChildAll(effectCash.transform, 8);
		
		Vector3 pos2 = iconCash.transform.position;
		pos2.z -= 3.0f;
		effectCash.transform.position = pos2;
		
		effectCash.SetActiveRecursively(false);		
	}

	/// <summary>
	/// hero may be null, and then the kill and headshot rows keep whatever text they already had.
	/// </summary>
	public void Show(HeroController hero)
	{
		ShowModalWindow();
		
		StoreLib.ShowAd(AdPosition.topRight);
		
		ProcBase.ChangeTextMeshLanguageAllChild(transform);
		
		labelClose.text = StringContent.buttonClose;
		
		if (panelOccupy != null) {
			ProcBase.ChangeTextMeshLanguageAllChild(panelOccupy.transform);
		}
		
		StageInfo stage = GameData.stageInfo;
		SectorInfo sector = GameData.sectorData.sectors[GameData.stageInfo.sectorIndex];
		MissionInfo mission = stage.missionInfo;
		
		// Rows fill from index 0 in a fixed order: kills, time left, headshots, then zombie gauge
		// change.
		int i = 0;
		panelResultDesc[i].SetActiveRecursively(true);
		labelResultDesc[i].text = StringContent.wordZombiesKilled;
		if (hero != null) {
			textResultCount[i].text = hero.zombiesKilled.ToString();
		}
		
		i++;
		panelResultDesc[i].SetActiveRecursively(true);
		labelResultDesc[i].text = StringContent.wordTimeRemained;
		textResultCount[i].text = stage.remainedTime.ToString();
		
		i++;
		panelResultDesc[i].SetActiveRecursively(true);
		labelResultDesc[i].text = StringContent.wordTotalHeadshots;
		if (hero != null) {
			textResultCount[i].text = hero.totalHeadshots.ToString();		
		}
		
		// Occupy missions leave out the gauge row, so they show three rows instead of four.
		if (mission.type != MissionInfo.MissionType.occupy) {
			i++;
			panelResultDesc[i].SetActiveRecursively(true);
			labelResultDesc[i].text = StringContent.wordZombieGaugeChanged;
			textResultCount[i].text = stage.zombieGaugeChange.ToString();	
		}
			
		// Moves past the last filled row so every row after it is hidden; for example, with five
		// panels and a non-occupy mission, rows 0 to 3 are filled and only row 4 is hidden.
		i++;
		for (int j = i; j < panelResultDesc.Length; j++) {
			panelResultDesc[j].SetActiveRecursively(false);
		}
	
		textEarnXP.text = "0";
		textEarnGold.text = "0";	
		textEarnCash.text = "0";
		// Loops over stage.earnGem, so textEarnGemCount needs at least that many entries.
		for (i = 0; i < stage.earnGem.Length; i++) {
			textEarnGemCount[i].text = "0";
		}
		textBonusGold.text = "0";
		textBonusCash.text = "0";

		// Star i is shown only when i is below starCount; with three stars and starCount 2, stars
		// 0 and 1 show and star 2 is hidden.
		for (i = 0; i < iconStar.Length; i++) {
			iconStar[i].gameObject.SetActiveRecursively(i < stage.starCount);
		}
		
		// XP, gold and cash are written straight away; only gems and headshot bonuses are
		// animated.
		textEarnXP.text = stage.earnXp.ToString();
		textEarnGold.text = stage.earnGold.ToString();
		textEarnCash.text = stage.earnCash.ToString();

		StartCoroutine("PlayGamAnimation");
	}

	IEnumerator PlayGamAnimation()
	{
		yield return new WaitForSeconds(0.5f);
		
		StageInfo stage = GameData.stageInfo;
		
		// Keeps the first gem label's original material before the labels are turned gray, so
		// revealed labels can be switched back to it.
		Material mtrWhite = textEarnGemCount[0].renderer.material;
		for (int i = 0; i < iconGem.Length; i++) {
			iconGem[i].SetFrame(1);
			textEarnGemCount[i].renderer.material = textColorGray.renderer.material;
		}
		textBonusGold.renderer.material = textColorGray.renderer.material;
		textBonusCash.renderer.material = textColorGray.renderer.material;
		
		iconGold.SetFrame(1);
		iconCash.SetFrame(1);
		
		// The gray sample text only supplies its material, so it is hidden after being copied.
		textColorGray.gameObject.active = false;
		
		// Gems whose quantity is zero are skipped and stay gray, at SetFrame(1), with their count
		// left at 0.
		for (int i = 0; i < stage.earnGem.Length; i++) {
			int qty = stage.earnGem[i];
			float cur = 0.0f;
			if (qty > 0) {
				iconGem[i].SetFrame(0);
				iconGem[i].transform.localScale = new Vector3(1.5f, 1.5f, 1.0f);
				textEarnGemCount[i].transform.localScale = new Vector3(1.5f, 1.5f, 1.0f);
				textEarnGemCount[i].renderer.material = mtrWhite;
				effectGem[i].SetActiveRecursively(true);
				// The effect object is destroyed 0.8 seconds after being shown.
				Destroy(effectGem[i], 0.8f);
				
				ExtSoundManager.PlayDirectUI("efs_ingame_gem");
				yield return new WaitForSeconds(0.2f);
				
				// Starts the coin sound in a loop, which is stopped once the count reaches its
				// target.
				AudioSource audioSrc = ExtSoundManager.PlayDirectUI("efs_ingame_coin", 0.0f, true);
				
				while (cur < qty) {
					// Counts at 10 per second, so a quantity of 5 takes about half a second; the
					// clamp keeps the shown value from passing qty.
					cur += Time.deltaTime * 10.0f;
					if (cur > qty) cur = qty;
					textEarnGemCount[i].text = ((int)cur).ToString();
					yield return null;
				}
				// Writes the exact total once counting stops.
				textEarnGemCount[i].text = qty.ToString();
				audioSrc.Stop();			
				yield return new WaitForSeconds(0.2f);
				iconGem[i].transform.localScale = Vector3.one;	
				textEarnGemCount[i].transform.localScale = Vector3.one;
				yield return new WaitForSeconds(0.5f);
			}
		}

		int qty2 = stage.headShotBonusGold;
		{
			float cur = 0.0f;
			if (qty2 > 0) {
				iconGold.SetFrame(0);
				iconGold.transform.localScale = new Vector3(1.5f, 1.5f, 1.0f);
				textBonusGold.transform.localScale = new Vector3(1.5f, 1.5f, 1.0f);
				textBonusGold.renderer.material = mtrWhite;
				effectGold.SetActiveRecursively(true);
				Destroy(effectGold, 0.8f);
				
				ExtSoundManager.PlayDirectUI("efs_ingame_gem");
				yield return new WaitForSeconds(0.2f);
				
				AudioSource audioSrc = ExtSoundManager.PlayDirectUI("efs_ingame_coin", 0.0f, true);
				
				while (cur < qty2) {
					// Counts at 300 per second when the bonus is above 100 and at 100 otherwise;
					// for example, 250 takes about 0.83 s and 80 about 0.8 s.
					cur += Time.deltaTime * (qty2 > 100 ? 300 : 100);
					if (cur > qty2) cur = qty2;
					textBonusGold.text = ((int)cur).ToString();
					yield return null;
				}
				
				audioSrc.Stop();
				yield return new WaitForSeconds(0.2f);
				iconGold.transform.localScale = Vector3.one;	
				textBonusGold.transform.localScale = Vector3.one;
				yield return new WaitForSeconds(0.5f);
			}
		}

		int qty3 = stage.headShotBonusCash;
		{
			float cur = 0.0f;
			if (qty3 > 0) {
				iconCash.SetFrame(0);
				iconCash.transform.localScale = new Vector3(1.5f, 1.5f, 1.0f);
				textBonusCash.transform.localScale = new Vector3(1.5f, 1.5f, 1.0f);
				textBonusCash.renderer.material = mtrWhite;
				effectCash.SetActiveRecursively(true);
				Destroy(effectCash, 0.8f);
				
				ExtSoundManager.PlayDirectUI("efs_ingame_gem");
				yield return new WaitForSeconds(0.2f);
				
				AudioSource audioSrc = ExtSoundManager.PlayDirectUI("efs_ingame_coin", 0.0f, true);
				
				while (cur < qty3) {
					// Counts at 150 per second when the bonus is above 50 and at 50 otherwise; 50
					// takes about one second and 60 about 0.4 s.
					cur += Time.deltaTime * (qty3 > 50 ? 150 : 50);
					if (cur > qty3) cur = qty3;
					textBonusCash.text = ((int)cur).ToString();
					yield return null;
				}
				audioSrc.Stop();			
				yield return new WaitForSeconds(0.2f);
				
				// As the last reveal, this one has no closing half-second pause.
				iconCash.transform.localScale = Vector3.one;	
				textBonusCash.transform.localScale = Vector3.one;
			}
		}
	}
	
	public void Hide()
	{
		HideWindow();
	}	
	
	void OnCloseClick(AuiButton sender)
	{
		MissionInfo mission = GameData.stageInfo.missionInfo;

		// Occupy missions go through the capture message before the scene changes.
		if (mission.type == MissionInfo.MissionType.occupy) {
			StartCoroutine("WaitForNextScene");			
		}
		else {
			Hide();
			ProcBase.LoadScene("Scene Lobby");
		}
	}
	
	IEnumerator WaitForNextScene()
	{
		// Turns the close button component off for the two-second wait.
		buttonClose.enabled = false;
		
		SectorInfo sector = GameData.sectorData.sectors[GameData.stageInfo.sectorIndex];
		// Fills the message placeholder with the sector number counted from 1, so sector index 2
		// is shown as 3.
		labelOccupyMsg.text = StringContent.msgOccupySuccess.Replace(StringContent.strValue, (sector.index + 1).ToString());
		panelOccupy.SetActiveRecursively(true);
		
		yield return new WaitForSeconds(2.0f);
			
		Hide();
		// The good ending is loaded only when GetEnemySector returns 0.
		if (GameData.sectorData.GetEnemySector() == 0) {
			// success ending
			ProcBase.LoadScene("Scene EndingGood");
		}
		else {
			ProcBase.LoadScene("Scene Lobby");
		}
	}	
}

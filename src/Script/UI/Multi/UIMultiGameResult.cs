/*
 * Runs the end-of-match result window. Show opens it and starts StartShow, which fills team icons,
 * rewards, kill and time totals and one row per player. StartShow applies the rewards to the local
 * player's AlphaGame data and starts a chain of server saves: SaveBattle, then SavePersonalData,
 * then SaveRegistryGameFinish. Only the last success reveals the close button. On a win the
 * coroutine meanwhile plays crown, star and trophy effects with counting numbers. Closing ends the
 * attack or defense stage, depending on the stage type.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIMultiGameResult : AuiWindow{
	const float rowHeight = 40;
	public UIMultiGameResultRow rowObject;
	public AuiSprite[]		iconTeam;
    public AuiSprite[]		iconCrown;
    public AuiButton 		buttonClose;
    public TextMesh    		textStar;
    public TextMesh    		textXP;
    public TextMesh    		textTrophy;
    public TextMesh    		textTotalKills;
    public TextMesh    		textClearTime;
    public TextMesh    		labelTotalKills;
    public TextMesh    		labelClearTime;
    public Transform		iconStar;
    public Transform		iconTrophy;
    public GameObject   	labelColorRed;
			
	public ProcMultiGame procGame;
	/// <summary>
	/// Rows are built only while this list is empty. A later StartShow skips the row setup and the
	/// reward update inside it.
	/// </summary>
	List<UIMultiGameResultRow> rows = new List<UIMultiGameResultRow>();
	bool isWin;
	GameObject[] effectCrown;
	GameObject effectStar;
	GameObject effectTrophy;
	/// <summary>
	/// One player's line in the table. useridx is compared with the local player's id to find the
	/// local player's own entry.
	/// </summary>
	public class UserScore{
		public String useridx;
		public int rank;
		public String country;
		public int grade;
		public String userName;
		public int killCount;
	}
	/// <summary>
	/// Payload for SaveBattle. players[0] is the local player and players[1] is the opponent.
	/// </summary>
	public class ResultData{
		public int killCount;
		public int battleTime;
		public bool isRevenge;
		public String revengeGameCode = String.Empty;
		public AlphaGame.BattleResult[] players = new AlphaGame.BattleResult[2];
	}
	ResultData resData = new ResultData();
	
	public void Show ( bool isWin, int enemyTeam, int incStar, int incTrophy, int bonusXP, int getCrown, int playedTime, int totalKills, int playerCount, UserScore[] user ){
		ShowTopWindow();
		StartCoroutine( StartShow( isWin, enemyTeam, incStar, incTrophy, bonusXP, getCrown, playedTime, totalKills, playerCount, user ) );
	}
	
	IEnumerator StartShow ( bool isWin, int enemyTeam, int incStar, int incTrophy, int bonusXP, int getCrown, int playedTime, int totalKills, int playerCount, UserScore[] user ){
		this.isWin = isWin;
		
		ProcBase.ChangeTextMeshLanguage();
		
		labelColorRed.SetActiveRecursively(false);
		labelTotalKills.text	=	MultiStrContent.wordTotalKills;
		labelClearTime.text		=	MultiStrContent.wordClearTime;
		
		if( GameData.stageInfo.isMultiAttack ){
			// The winner's team goes in slot 0. A win gives [own, enemy] and a loss gives [enemy,
			// own]. In defense, frame 3 takes the place of the enemy team.
			iconTeam[0].SetFrame( isWin?procGame.alphaGame.myInfo.team:enemyTeam );
			iconTeam[1].SetFrame( isWin?enemyTeam:procGame.alphaGame.myInfo.team );
		}
		else{
			iconTeam[0].SetFrame( isWin?procGame.alphaGame.myInfo.team:3 );
			iconTeam[1].SetFrame( isWin?3:procGame.alphaGame.myInfo.team );
		}
		int getXP = bonusXP;
		int getStar = incStar;
		textStar.text = getStar.ToString();
		// A positive trophy change gets a "+" prefix. Zero or negative values print as they are,
		// for example "-7". On a loss the text uses the red label material.
		textTrophy.text = (incTrophy > 0 ? ("+"+incTrophy) : incTrophy.ToString() );
		textTrophy.renderer.material = ( isWin ? textStar.renderer.material : labelColorRed.renderer.material );
		// Zero or negative XP is shown as "0".
		textXP.text = getXP > 0 ? ("+"+getXP) : "0";
		textTotalKills.text = totalKills.ToString();
		// Seconds become mm:ss. For example, 125 becomes "02:05".
		textClearTime.text = String.Format( "{0:00}:{1:00}", playedTime / 60, playedTime % 60 );
		
		// Expects at least three crown icons. All are hidden here, and crowns are revealed one by
		// one later only on a win.
		for( int i = 0 ; i < 3 ; ++i ){
			iconCrown[i].gameObject.SetActiveRecursively(false);
		}
		
		// The handler is set now, but the button stays hidden until the save chain finishes.
		buttonClose.onButtonClick = OnCloseClick;

		resData.killCount = totalKills;
		resData.battleTime = playedTime;
		resData.players[0] = new AlphaGame.BattleResult();
		resData.players[1] = new AlphaGame.BattleResult();
		
		if( rows.Count == 0 ){
			Vector3 pos = rowObject.transform.localPosition;
			// The first row reuses rowObject itself. Each further row is a clone under the same
			// parent, placed 41 units lower. user must hold at least playerCount entries.
			for( int i = 0 ; i < playerCount ; ++i ){
				UIMultiGameResultRow row = rowObject;
				if( i > 0 ){
					row = Instantiate( rowObject ) as UIMultiGameResultRow;
					row.transform.parent = rowObject.transform.parent;
				}
				row.transform.localPosition = pos;
				pos.y -= 41.0f;
				// Ranks are shown only on a win.
				row.textRank.text = isWin ? user[i].rank.ToString() : String.Empty;
				row.iconFlag.cells[0] = UIMultiGamePlayer.GetNationalFlagIcon( user[i].country );
				row.iconFlag.SetFrame(0);
				row.iconGrade.cells[0] = UIMultiGamePlayer.GetUserGradeIcon( user[i].grade );
				row.iconGrade.SetFrame(0);
				row.textLevel.text = user[i].grade.ToString();
				row.textUserName.text = user[i].userName;
				row.textKills.text = user[i].killCount.ToString();
				
				// The rewards are added to the local player's AlphaGame totals before being copied
				// into players[0], so the sums sent to the server include this match.
				if( user[i].useridx == procGame.alphaGame.myInfo.useridx ){
					procGame.alphaGame.starMoney += getStar;
					procGame.alphaGame.userXp += getXP;
					procGame.alphaGame.myInfo.score += incTrophy;
					if( isWin ){
						procGame.alphaGame.myInfo.winCount ++;
					}
					else{
						procGame.alphaGame.myInfo.loseCount ++;
					}
					// At most one level-up per match. For example, with 130 XP and a threshold of
					// 100, the level rises by one and 30 XP remain. Any XP beyond a further
					// threshold stays unspent.
					if( procGame.alphaGame.myInfo.userLevel < HeroLevel.maxLevel ){
						int nextXP = HeroLevel.GetNextXP( procGame.alphaGame.myInfo.userLevel );
						if( nextXP <= procGame.alphaGame.userXp ){
							procGame.alphaGame.myInfo.userLevel ++;
							procGame.alphaGame.userXp -= nextXP;
						}
					}
					
					resData.players[0].useridx = procGame.alphaGame.myInfo.useridx;
					resData.players[0].isWin = isWin;
					resData.players[0].changedScore = incTrophy;
					resData.players[0].changedStar = getStar;
					resData.players[0].changedXp = getXP;
					resData.players[0].sumScore = procGame.alphaGame.myInfo.score;
					resData.players[0].sumWin = procGame.alphaGame.myInfo.winCount;
					resData.players[0].sumLose = procGame.alphaGame.myInfo.loseCount;
					resData.players[0].sumStar = procGame.alphaGame.starMoney;
					resData.players[0].sumXp = procGame.alphaGame.userXp;
				}
				rows.Add( row );
			}
		}
		buttonClose.gameObject.SetActiveRecursively(false);
		
		// In attack mode the opponent is the first enemy player's member. Otherwise it is a new
		// Member.
		AlphaGame.Member other = new AlphaGame.Member();
		
		if( GameData.stageInfo.isMultiAttack ){
			other = GameData.stageInfo.enemyPlayer[0].member;
		}
		
		int chgScore = isWin ? -10 : 15;
		
		// The opponent entry records the opposite result, with every change and total set to 0.
		resData.players[1].useridx = other.useridx;
		resData.players[1].isWin = !isWin;
		resData.players[1].changedScore = 0;
		resData.players[1].changedStar = 0;
		resData.players[1].changedXp = 0;
		resData.players[1].sumScore = 0;
		resData.players[1].sumWin = 0;
		resData.players[1].sumLose = 0;
		resData.players[1].sumStar = 0;
		resData.players[1].sumXp = 0;
		
		resData.isRevenge = GameData.stageInfo.isRevenge;
		resData.revengeGameCode = GameData.stageInfo.revengeGameCode;

		// Saving starts before the win animation, so the server calls and the effects run side by
		// side.
		SaveData();
		
		if( isWin ){
			// One effect per crown, so getCrown must not exceed the crown icon count. Each effect
			// sits 5 units nearer in z on layer 8 and stays hidden until its turn.
			effectCrown = new GameObject[getCrown];
			for( int i = 0 ; i < getCrown ; ++i ){
	            effectCrown[i] = Instantiate(ResourceManager.Load("Effect/Prefab", "fab_post_jewelry_star", typeof(GameObject))) as GameObject;
	            ExtUtil.SetLayerChildAll(effectCrown[i].transform, 8);
	            Vector3 pos = iconCrown[i].transform.position;
	            pos.z -= 5.0f;
	            effectCrown[i].transform.position = pos;
	            effectCrown[i].transform.localScale = new Vector3( 3.0f, 3.0f, 1.0f );
	            effectCrown[i].SetActiveRecursively(false);
			}
			
            effectTrophy = Instantiate(ResourceManager.Load("Effect/Prefab", "fab_post_jewelry_star", typeof(GameObject))) as GameObject;
            ExtUtil.SetLayerChildAll(effectTrophy.transform, 8);
            {
	            Vector3 pos = iconTrophy.transform.position;
	            pos.z -= 5.0f;
	            effectTrophy.transform.position = pos;
            }
            effectTrophy.SetActiveRecursively(false);
            
            effectStar = Instantiate(ResourceManager.Load("Effect/Prefab", "fab_post_jewelry_star", typeof(GameObject))) as GameObject;
            ExtUtil.SetLayerChildAll(effectStar.transform, 8);
            {
	            Vector3 pos = iconStar.transform.position;
	            pos.z -= 5.0f;
	            effectStar.transform.position = pos;
            }
            effectStar.SetActiveRecursively(false);
			
			// Cleared so the counters below start from empty text.
			textStar.text = string.Empty;
			textTrophy.text = string.Empty;
			
			// Each crown gets a sound, an effect that is destroyed after 0.8 s, and its icon, then
			// waits 0.8 s.
			for( int i = 0 ; i < getCrown ; ++i ){
				ExtSoundManager.PlayDirectUI("efs_ingame_gem", 0, false);
	            effectCrown[i].SetActiveRecursively(true);
	            Destroy( effectCrown[i], 0.8f );
				iconCrown[i].gameObject.SetActiveRecursively(true);
				yield return new WaitForSeconds(0.8f);
			}
			
			yield return new WaitForSeconds(0.5f);
			
			float cur = 0;
			float qty = getStar;
			// Icon and text stay enlarged to 1.3 while counting, then return to 1 after a 0.2 s
			// pause.
			iconStar.localScale = Vector3.one * 1.3f;
			textStar.transform.localScale = Vector3.one * 1.3f;
			
			effectStar.SetActiveRecursively(true);
			Destroy( effectStar, 0.8f );
			ExtSoundManager.PlayDirectUI("efs_ingame_gem", 0, false);
			yield return new WaitForSeconds(0.5f);
			
			{
				AudioSource audioSrc = ExtSoundManager.PlayDirectUI("efs_ingame_coin", 0, true);
				while( cur < qty ){
					// Counts at 100 per second, or 300 per second when the total is over 100. For
					// example, 250 stars take about 0.83 s. The looping coin sound stops when the
					// count ends.
					cur += Time.deltaTime * ( qty > 100 ? 300 : 100 );
					if( cur > qty ){
						cur = qty;
					}
					textStar.text = "+" + ((int)cur).ToString();
					yield return 1;
				}
				audioSrc.Stop();
			}
			
			yield return new WaitForSeconds(0.2f);
			iconStar.localScale = Vector3.one;
			textStar.transform.localScale = Vector3.one;
			
			yield return new WaitForSeconds(0.5f);
			float cur2 = 0;
			float qty2 = incTrophy;
			iconTrophy.localScale = Vector3.one * 1.3f;
			textTrophy.transform.localScale = Vector3.one * 1.3f;
			
			effectTrophy.SetActiveRecursively(true);
			Destroy( effectTrophy, 0.8f );
			ExtSoundManager.PlayDirectUI("efs_ingame_gem", 0, false);
			yield return new WaitForSeconds(0.5f);
			
			{
				AudioSource audioSrc = ExtSoundManager.PlayDirectUI("efs_ingame_coin", 0, true);
				// Same counter for trophies. If incTrophy is 0 or less, the loop is skipped and
				// the trophy text stays empty.
				while( cur2 < qty2 ){
					cur2 += Time.deltaTime * ( qty2 > 100 ? 300 : 100 );
					if( cur2 > qty2 ){
						cur2 = qty2;
					}
					textTrophy.text = "+" + ((int)cur2).ToString();
					yield return 1;
				}
				audioSrc.Stop();
			}
			
			yield return new WaitForSeconds(0.2f);
			iconTrophy.localScale = Vector3.one;
			textTrophy.transform.localScale = Vector3.one;
			
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	void Hide(){
		HideWindow();
	}
	
	/// <summary>
	/// Hides the window and closes the attack stage manager or the defense stage manager, matching
	/// the stage type.
	/// </summary>
	void OnCloseClick ( AuiButton sender ){
		Hide();
		if( GameData.stageInfo.isMultiAttack ){
			procGame.stageManager.GameClose();
		}
		else{
			procGame.stageManagerDefense.GameClose();
		}
	}
	
	void SaveData (){
		procGame.alphaGame.SaveBattle( resData.killCount, resData.battleTime, 
			resData.isRevenge, resData.revengeGameCode, resData.players, 
			new AlphaGame.OnResultServerMessage(OnResultSaveBattle));
	}
	
	/// <summary>
	/// Each step of the save chain runs only after the previous one succeeds. Any failure shows the
	/// server error, and the close button stays hidden.
	/// </summary>
	void OnResultSaveBattle ( AlphaGame.ResultCode result ){
		if( result == AlphaGame.ResultCode.success ){
			procGame.alphaGame.SavePersonalData( new AlphaGame.OnResultServerMessage(OnResultPersonalData) );
		}
		else{
			procGame.ShowServerError();
		}
	}
	
	void OnResultPersonalData ( AlphaGame.ResultCode result ){
		if( result == AlphaGame.ResultCode.success ){
			procGame.alphaGame.SaveRegistryGameFinish( new AlphaGame.OnResultServerMessage(OnResultRegistryGameFinish) );
		}
		else{
			procGame.ShowServerError();
		}
	}
	
	void OnResultRegistryGameFinish ( AlphaGame.ResultCode result ){
		if( result == AlphaGame.ResultCode.success ){
			// The last save succeeded, so the player may now close the window.
			buttonClose.gameObject.SetActiveRecursively(true);
		}
		else{
			procGame.ShowServerError();
		}
	}
}

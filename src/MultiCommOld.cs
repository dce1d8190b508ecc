/*
 * Keeps a multiplayer match in step between a server and its clients using Unity's legacy
 * networking. The server answers request RPCs by packing the state of heroes, soldiers, monsters,
 * bosses and turrets into RPC arguments, and each receiver rebuilds those units or attaches view
 * IDs to them. Hero state travels as a tab-separated string built by MakeHeroData and is read back
 * in RPCHeroList, which spawns heroes through CreateHero and refreshes the three netPlayers slots.
 * A peer is first parked in newPlayers by OnPlayerConnected and then moved into a slot by
 * RPCRequestAddPlayer. A coroutine started in Awake closes silent peers on the server and makes a
 * client disconnect once RPCSyncPlayTime stops arriving.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class MultiCommOld : MonoBehaviour
{
	/// <summary>
	/// One hero slot. isPlayed marks it occupied, and a useridx of "0" is the value written back
	/// whenever the slot is emptied. lastTime is the time of the last RPCClientAlive heartbeat,
	/// which CheckConnectAlive compares against a 30-second limit.
	/// </summary>
	public class NetworkPlayerConn
	{
		public bool isPlayed = false;
		public string useridx = "0";
		public string countryCode = "us";
		public string userName = string.Empty;
		public int userLevel = 1;
		public int armorCode = 0;
		public int weaponCode1 = 0;
		public int weaponCode2 = 0;
		public int weaponCode3 = 0;
		public HeroController controller = null;
		public NetworkPlayer netPlayer;
		public float lastTime = 0f;
	}
	
	/// <summary>
	/// A peer that has connected but has not yet sent RPCRequestAddPlayer. lastTime holds the
	/// connection time, and the server closes the peer if it is still pending 60 seconds later.
	/// </summary>
	public class NewPlayerConn
	{
		public NetworkPlayer netPlayer;
		public float lastTime = 0f;
	}
		
	public StageMultiGame stage;
	public bool inGame = false;
	/// <summary>
	/// Assigned in Awake, so it points to whichever instance woke most recently.
	/// </summary>
	public static MultiCommOld self;
	
	/// <summary>
	/// Several methods index this list directly at 0 to 2, so it must already hold at least three
	/// entries before those RPCs arrive.
	/// </summary>
	public List<NetworkPlayerConn> netPlayers = new List<NetworkPlayerConn>();
	public List<NewPlayerConn> newPlayers = new List<NewPlayerConn>();
	
	/// <summary>
	/// Set to true by RPCHeroList once an ally list (syncAllyHero) or an enemy list (syncEnemyHero)
	/// has been applied. Nothing in this class clears them.
	/// </summary>
	public bool syncAllyHero = false;
	public bool syncEnemyHero = false;
	
	/// <summary>
	/// On a client, the time the last RPCSyncPlayTime arrived from the server. Seeding it in Awake
	/// gives a new client 30 seconds before the first timeout check can fire.
	/// </summary>
	private float serverLastTime = 0f;
	
	
	void Awake()
	{
		self = this;
		serverLastTime = Time.realtimeSinceStartup;
		// The coroutine is started by name so that OnDisconnectedFromServer can stop it with the
		// same string.
		StartCoroutine("CheckConnectAlive");
	}
	
	[RPC]
	public void RPCRequestNetworkPlayerList(NetworkPlayer requestPlayer)
	{
		// Three heroes are sent. The arrays hold four entries because RPCHeroList takes four view
		// IDs and four data strings, and the fourth string is always left empty.
		int count = 3;
		string[] heroDatas = new string[count + 1];
		heroDatas[count] = string.Empty;
		NetworkViewID[] heroViewIDs = new NetworkViewID[count + 1];
		for(int i=0; i<count; i++)
		{
			NetworkPlayerConn nc = netPlayers[i];
			heroDatas[i] = string.Empty;
			// Every slot needs some view ID in the argument list. An unplayed slot reuses slot 0's
			// ID, and its empty data string tells the receiver to skip it.
			heroViewIDs[i] = netPlayers[0].controller.networkView.viewID;
			if(nc.isPlayed && nc.controller != null)
			{
				heroDatas[i] = MakeHeroData(nc.useridx, nc.countryCode, nc.userName, nc.userLevel, nc.armorCode, 
				                      	nc.weaponCode1, nc.weaponCode2, nc.weaponCode3, nc.controller.health, nc.controller.maxHealth, 
				                      	nc.controller.defense, nc.controller.team, (int)nc.controller.animator.currentAnimationType, 
				                        nc.controller.animator.currentAnimationIndex, nc.controller.thisTran.position, nc.controller.thisTran.rotation.eulerAngles.y);
				heroViewIDs[i] = nc.controller.networkView.viewID;
			}
		}
		// The leading 0 marks this as the ally list, which makes RPCHeroList update netPlayers as
		// well as create heroes.
		networkView.RPC("RPCHeroList", requestPlayer, 0, 
			heroViewIDs[0], heroViewIDs[1], heroViewIDs[2], heroViewIDs[3], 
			heroDatas[0], heroDatas[1], heroDatas[2], heroDatas[3]);
	}
	
	[RPC]
	public void RPCRequestEnemyPlayerList(NetworkPlayer requestPlayer)
	{
		int count = 3;
		string[] heroDatas = new string[count + 1];
		heroDatas[count] = string.Empty;
		NetworkViewID[] heroViewIDs = new NetworkViewID[count + 1];
		for(int i=0; i<count; i++)
		{
			// Every enemy entry from 0 to 2 is packed without checking isPlayed, so each one needs
			// a live controller when this runs.
			StageInfo.MultiPlayerInfo nc = GameData.stageInfo.enemyPlayer[i];
			heroDatas[i] = string.Empty;
			heroViewIDs[i] = nc.controller.networkView.viewID;
			heroDatas[i] = MakeHeroData(nc.member.useridx, nc.member.countryCode, nc.member.userName, nc.member.userLevel, nc.member.armorCode, 
			                            nc.member.weaponCode[0], nc.member.weaponCode[1], nc.member.weaponCode[2], nc.controller.health, nc.controller.maxHealth, 
			                            nc.controller.defense, nc.controller.team, (int)nc.controller.animator.currentAnimationType, 
			                            nc.controller.animator.currentAnimationIndex, nc.controller.thisTran.position, nc.controller.thisTran.rotation.eulerAngles.y);
		}
		// The leading 1 makes the receiver create these heroes but leave its netPlayers slots
		// untouched.
		networkView.RPC("RPCHeroList", requestPlayer, 1, 
			heroViewIDs[0], heroViewIDs[1], heroViewIDs[2], heroViewIDs[3], 
			heroDatas[0], heroDatas[1], heroDatas[2], heroDatas[3]);
	}
	
	/// <summary>
	/// Applies a hero list sent by RPCRequestNetworkPlayerList or RPCRequestEnemyPlayerList. For
	/// each of the three slots, a non-empty string is parsed and turned into a hero by CreateHero.
	/// When teamAll is 0, the local netPlayers slot is also overwritten or cleared to match.
	/// </summary>
	[RPC]
	public void RPCHeroList(int teamAll, NetworkViewID viewID0, NetworkViewID viewID1, NetworkViewID viewID2, NetworkViewID viewID3
	                        , string heroData0, string heroData1, string heroData2, string heroData3)
	{
		// pasering
		string useridx = string.Empty;
		string country = "us";
		string playerName = string.Empty;
		int level = 0;
		int armorCode = 0;
		int weaponCode1 = 0;
		int weaponCode2 = 0;
		int weaponCode3 = 0;
		float health = 0f;
		float maxHealth = 0f;
		float defense = 0f;
		int animationType = 0;
		int animationIndex = 0;
		float rotY = 0f;
		Vector3 startPos = Vector3.zero;
		int team = 0;
		
		// The four arguments are copied into arrays so the loop can index them. The loop only
		// reads the first three entries.
		int count = 3;
		NetworkViewID[] heroViewIDs = new NetworkViewID[count + 1];
		heroViewIDs[0] = viewID0;
		heroViewIDs[1] = viewID1;
		heroViewIDs[2] = viewID2;
		heroViewIDs[3] = viewID3;
		
		string[] heroDatas = new string[count + 1];
		heroDatas[0] = heroData0;
		heroDatas[1] = heroData1;
		heroDatas[2] = heroData2;
		heroDatas[3] = heroData3;
		
		for(int i=0; i<count; i++)
		{
			// The only check here is string length. A non-empty string that ParseHeroData rejects
			// leaves unit null, and for the ally list the slot is still filled from the out
			// values.
			bool isValid = heroDatas[i].Length > 0;
			UnitController unit = null;
			if(isValid)
			{
				bool succ = ParseHeroData(heroDatas[i], out useridx, out country, out playerName, out level, out armorCode, 
				                 out weaponCode1, out weaponCode2, out weaponCode3, out health, out maxHealth, 
				                 out defense, out animationType, out animationIndex, out startPos, out team, out rotY);
				if(succ)
				{
					// If the slot already holds a hero under a different view ID, that hero is
					// removed first so the slot keeps a single hero. If the ID matches, CreateHero
					// finds the existing NetworkView and returns the same object.
					if(teamAll == 0 && netPlayers[i].controller != null && netPlayers[i].controller.networkView != null && netPlayers[i].controller.networkView.viewID != heroViewIDs[i])
					{
						stage.RemoveHeroController(netPlayers[i].controller);
					}
					unit = CreateHero(heroViewIDs[i], country, playerName, level, armorCode, weaponCode1, weaponCode2, weaponCode3, health, maxHealth, 
					              defense, team, animationType, animationIndex, startPos, rotY);
				}
			}
			
			if(teamAll == 0)
			{
				if(isValid)
				{
					// CreateHero returns null when not inGame, so a played slot can end up with a
					// null controller.
					netPlayers[i].controller = (HeroController)unit;
					netPlayers[i].isPlayed = true;
					netPlayers[i].useridx = useridx;
					netPlayers[i].countryCode = country;
					netPlayers[i].userName = playerName;
					netPlayers[i].userLevel = level;
					netPlayers[i].armorCode = armorCode;
					netPlayers[i].weaponCode1 = weaponCode1;
					netPlayers[i].weaponCode2 = weaponCode2;
					netPlayers[i].weaponCode3 = weaponCode3;
					// A view ID's owner is the peer that allocated it. Recording it here is what
					// lets disconnects and heartbeats find this slot later.
					netPlayers[i].netPlayer = heroViewIDs[i].owner;	
				}
				else
				{
					// An empty entry in the ally list means the server has nobody in this slot, so
					// any leftover hero is removed locally.
					if(netPlayers[i].controller != null)
					{
						stage.RemoveHeroController(netPlayers[i].controller);
						netPlayers[i].controller = null;
					}
					netPlayers[i].isPlayed = false;
					netPlayers[i].useridx = "0";
				}
			}			
		}
		
		if(teamAll == 0)
		{
			syncAllyHero = true;
		}
		else
		{
			syncEnemyHero = true;
		}
		
	}
	
	/// <summary>
	/// Returns null outside a game. If a NetworkView with this ID already exists, its
	/// UnitController is returned unchanged. Otherwise a new unit is spawned, and
	/// GenerateMultiplayer receives only weaponCode1 plus maxHealth and defense truncated to int
	/// (for example, 120.7 becomes 120).
	/// </summary>
	UnitController CreateHero(NetworkViewID viewID, string country, string playerName, int level, int armorCode, 
	                          int weaponCode1, int weaponCode2, int weaponCode3, float health, float maxHealth, 
	                          float defense, int team, int animationType, int animationIndex, Vector3 startPos, float rotY)
	{
		if(!inGame)
		{
			return null;
		}
		if(stage == null)
		{
			stage = ProcBase.GetUICamera().GetComponent<StageMultiGame>();
		}
		NetworkView nv = NetworkView.Find(viewID);
		if(nv == null)
		{
			UnitController unit = stage.GenerateMultiplayer(level, armorCode, weaponCode1, (int)maxHealth, (int)defense);
			unit.multiUserLevel = level;
			unit.health = health;
			unit.thisTran.position = startPos;
			unit.thisTran.rotation = Quaternion.Euler(new Vector3(0, rotY, 0));
			// The added NetworkView has state sync off and observes nothing, so it only carries
			// RPCs. Giving it the sender's viewID makes later NetworkView.Find calls resolve to
			// this object.
			unit.gameObject.AddComponent<NetworkView>();
			unit.networkView.stateSynchronization = NetworkStateSynchronization.Off;
			unit.networkView.observed = null;
			unit.networkView.viewID = viewID;
			unit.animator.SetAnimationForced((UnitAnimator.AnimationType)animationType, animationIndex);
			unit.team = team;
			// Team 1 heroes are moved, with all their children, onto the enemy layer.
			if(team == 1)
			{
				ExtUtil.SetLayerChildAll(unit.thisTran, UnitController.layerMultiEnemy);
			}			
			// Allies get a HUD entry with a health fraction (for example, 75 out of 100 gives
			// 0.75) and a name tag. Enemies get the enemy mark effect instead.
			if(team == 0)
			{
				stage.uiMultiGameHud.SetPlayerInfo(unit, country, level, playerName, health/maxHealth);
				stage.procGame.uiMultiGameTag.AddTag(unit.thisTran, level, playerName);
			}
			else
			{
				stage.effectManager.Play(EffectManager.EffectType.enemyMark, unit.thisTran);
			}
			return unit;
		}
		else
		{
			return nv.GetComponent<UnitController>();
		}
	}
	
	/// <summary>
	/// Sends one RPCSetSoldierViewID per soldier, numbered by its position in stage.soldiers. The
	/// receiver looks the unit up by that index, so both sides must build the list in the same
	/// order.
	/// </summary>
	[RPC]
	public void RPCRequestSoldierViewIDAll(NetworkPlayer requestPlayer)
	{
		int idx = 0;
		foreach(UnitController unit in stage.soldiers)
		{
			networkView.RPC("RPCSetSoldierViewID", requestPlayer, idx++, 
	         		unit.networkView.viewID, unit.isDie, unit.health, (int)unit.animator.currentAnimationType, unit.animator.currentAnimationIndex, unit.thisTran.position, unit.thisTran.rotation.eulerAngles.y);
		}
	}
	
	[RPC]
	public void RPCRequestSoldierViewID(NetworkPlayer requestPlayer, int idx)
	{
		// idx must be inside stage.soldiers.
		UnitController unit = stage.soldiers[idx];
		networkView.RPC("RPCSetSoldierViewID", requestPlayer, idx, 
         		unit.networkView.viewID, unit.isDie, unit.health, (int)unit.animator.currentAnimationType, unit.animator.currentAnimationIndex, unit.thisTran.position, unit.thisTran.rotation.eulerAngles.y);
	}
	
	/// <summary>
	/// Binds a server view ID to the local soldier at idx and copies its state. If the ID is
	/// already registered, the call returns early, so repeated deliveries change nothing.
	/// </summary>
	[RPC]
	public void RPCSetSoldierViewID(int idx, NetworkViewID viewID, bool isDie, float health, 
	                                int animationType, int animationIndex, Vector3 pos, float rotY)
	{
		if(!inGame)
		{
			return;
		}
		NetworkView nv = NetworkView.Find(viewID);
		if(nv != null)
		{
			return;
		}
		UnitController unit = stage.soldiers[idx];
		nv = unit.gameObject.AddComponent<NetworkView>();
		nv.stateSynchronization = NetworkStateSynchronization.Off;
		nv.viewID = viewID;
		nv.observed = null;
		unit.transform.position = pos;
		unit.transform.rotation = Quaternion.Euler(new Vector3(0, rotY, 0));	
		unit.health = health;
		if(Network.isClient)
		{
			// On clients, position and rotation are frozen so local physics cannot move the unit;
			// it is moved only by position sent in RPCs such as this one.
			unit.rigidbody.constraints = RigidbodyConstraints.FreezePositionX 
				| RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ
				| RigidbodyConstraints.FreezeRotation;
		}
		// A dead unit is put straight into its death state. A live one is reset and forced into
		// the server's current animation.
		if(isDie)
		{
			unit.Die();
		}
		else
		{
			unit.Reset();
			unit.animator.SetAnimationForced((UnitAnimator.AnimationType)animationType, animationIndex);
		}
	}
	
	
	
	
	/// <summary>
	/// Same pattern as the soldier request, but over stage.enemies with RPCSetMonsterViewID.
	/// </summary>
	[RPC]
	public void RPCRequestMonsterViewIDAll(NetworkPlayer requestPlayer)
	{
		int idx = 0;
		foreach(UnitController unit in stage.enemies)
		{
			networkView.RPC("RPCSetMonsterViewID", requestPlayer, idx++, 
	         		unit.networkView.viewID, unit.isDie, unit.health, (int)unit.animator.currentAnimationType, unit.animator.currentAnimationIndex, unit.thisTran.position, unit.thisTran.rotation.eulerAngles.y);
		}
	}
	
	[RPC]
	public void RPCRequestMonsterViewID(NetworkPlayer requestPlayer, int idx)
	{
		UnitController unit = stage.enemies[idx];
		networkView.RPC("RPCSetMonsterViewID", requestPlayer, idx, 
         		unit.networkView.viewID, unit.isDie, unit.health, (int)unit.animator.currentAnimationType, unit.animator.currentAnimationIndex, unit.thisTran.position, unit.thisTran.rotation.eulerAngles.y);
	}
	
	/// <summary>
	/// Same binding as RPCSetSoldierViewID, applied to stage.enemies.
	/// </summary>
	[RPC]
	public void RPCSetMonsterViewID(int idx, NetworkViewID viewID, bool isDie, float health, 
	                                int animationType, int animationIndex, Vector3 pos, float rotY)
	{
		if(!inGame)	
		{	
			return;
		}
		NetworkView nv = NetworkView.Find(viewID);
		if(nv != null)
		{
			return;
		}
		UnitController unit = stage.enemies[idx];
		nv = unit.gameObject.AddComponent<NetworkView>();
		nv.stateSynchronization = NetworkStateSynchronization.Off;
		nv.viewID = viewID;
		nv.observed = null;
		unit.transform.position = pos;
		unit.transform.rotation = Quaternion.Euler(new Vector3(0, rotY, 0));	
		unit.health = health;
		if(Network.isClient)
		{
			unit.rigidbody.constraints = RigidbodyConstraints.FreezePositionX 
				| RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ
				| RigidbodyConstraints.FreezeRotation;
		}
		if(isDie)
		{
			unit.Die();
		}
		else
		{
			unit.Reset();
			unit.animator.SetAnimationForced((UnitAnimator.AnimationType)animationType, animationIndex);
		}
	}
	
	/// <summary>
	/// Same pattern as the soldier request, but over stage.bosses with RPCSetBossViewID.
	/// </summary>
	[RPC]
	public void RPCRequestBossViewIDAll(NetworkPlayer requestPlayer)
	{
		int idx = 0;
		foreach(UnitController unit in stage.bosses)
		{
			networkView.RPC("RPCSetBossViewID", requestPlayer, idx++, 
	         		unit.networkView.viewID, unit.isDie, unit.health, (int)unit.animator.currentAnimationType, unit.animator.currentAnimationIndex, unit.thisTran.position, unit.thisTran.rotation.eulerAngles.y);
		}
	}
	
	[RPC]
	public void RPCRequestBossViewID(NetworkPlayer requestPlayer, int idx)
	{
		UnitController unit = stage.bosses[idx];
		networkView.RPC("RPCSetBossViewID", requestPlayer, idx, 
         		unit.networkView.viewID, unit.isDie, unit.health, (int)unit.animator.currentAnimationType, unit.animator.currentAnimationIndex, unit.thisTran.position, unit.thisTran.rotation.eulerAngles.y);
	}
	
	/// <summary>
	/// Same binding as RPCSetSoldierViewID, applied to stage.bosses.
	/// </summary>
	[RPC]
	public void RPCSetBossViewID(int idx, NetworkViewID viewID, bool isDie, float health, 
	                                int animationType, int animationIndex, Vector3 pos, float rotY)
	{
		if(!inGame)	
		{	
			return;
		}
		NetworkView nv = NetworkView.Find(viewID);
		if(nv != null)
		{
			return;
		}
		UnitController unit = stage.bosses[idx];
		nv = unit.gameObject.AddComponent<NetworkView>();
		nv.stateSynchronization = NetworkStateSynchronization.Off;
		nv.viewID = viewID;
		nv.observed = null;
		unit.transform.position = pos;
		unit.transform.rotation = Quaternion.Euler(new Vector3(0, rotY, 0));	
		unit.health = health;
		if(Network.isClient)
		{
			unit.rigidbody.constraints = RigidbodyConstraints.FreezePositionX 
				| RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ
				| RigidbodyConstraints.FreezeRotation;
		}
		if(isDie)
		{
			unit.Die();
		}
		else
		{
			unit.Reset();
			unit.animator.SetAnimationForced((UnitAnimator.AnimationType)animationType, animationIndex);
		}
	}
	
	
	/// <summary>
	/// Turrets form a 2 by 2 grid: two teams (0 and 1) with two turrets each. Each turret is sent
	/// as its own RPC.
	/// </summary>
	[RPC]
	public void RPCRequestTurretViewIDAll(NetworkPlayer requestPlayer)
	{
		for(int i=0; i<2; i++)
		{
			for(int j=0; j<2; j++)
			{
				TurretControl tc = stage.turretCtrl[i][j];
				networkView.RPC("RPCSetTurretViewID", requestPlayer, i, j, 
             		tc.networkView.viewID, tc.health, tc.maxHealth);
			}
		}
	}
	
	[RPC]
	public void RPCRequestTurretViewID(NetworkPlayer requestPlayer, int team, int idx)
	{
		TurretControl tc = stage.turretCtrl[team][idx];
		networkView.RPC("RPCSetTurretViewID", requestPlayer, team, idx, 
     		tc.networkView.viewID, tc.health, tc.maxHealth);
	}
	
	/// <summary>
	/// Binds the turret's view ID and copies its health. A turret at 0 health or below is
	/// deactivated together with its children. The HUD bar shows health over maxHealth, so 300 out
	/// of 1200 displays as 0.25.
	/// </summary>
	[RPC]
	public void RPCSetTurretViewID(int team, int idx, NetworkViewID viewID, float health, float maxHealth)
	{
		if(!inGame)	
		{	
			return;
		}
		NetworkView nv = NetworkView.Find(viewID);
		if(nv != null)
		{
			return;
		}
		TurretControl tc = stage.turretCtrl[team][idx];
		nv = tc.gameObject.AddComponent<NetworkView>();
		nv.stateSynchronization = NetworkStateSynchronization.Off;
		nv.viewID = viewID;
		nv.observed = null;
		tc.maxHealth = maxHealth;
		tc.health = health;
		if(health <= 0f)
		{
			tc.gameObject.SetActiveRecursively(false);
		}
		stage.uiMultiGameHud.RefreshTurretHealth(team, idx, health/maxHealth);
	}
	
	
	[RPC]
	public void RPCSetAllyAttackChange(int rate)
	{
		if(!inGame)
		{
			return;
		}
		// Stores the ally attack rate globally and resets the HUD's rise indicator.
		StageMultiGame.attackRate = rate;
		stage.uiMultiGameHud.SetAttackRise(0f);
		// A rate above 100 shows a message with the rate in place of the StringContent.strValue
		// placeholder, so a rate of 150 inserts "150".
		if(rate > 100)
		{
			stage.uiMultiGameHud.ShowMissionDesc(MultiStrContent.msgGameAllyKilledBoss.Replace(StringContent.strValue, rate.ToString()));
		}
	}
	
	
	/// <summary>
	/// Handled on the server when a pending peer asks to join. The peer takes the first free slot.
	/// If all three are taken it is sent RPCMaxPlayer, and if its useridx already sits in a slot it
	/// is sent RPCDuplicatedConnection. The duplicate check runs only when a free slot exists.
	/// </summary>
	[RPC]
	public void RPCRequestAddPlayer(NetworkViewID viewID, string useridx, string country, string playerName, int level, int armorCode, 
	                                int weaponCode1, int weaponCode2, int weaponCode3, 
	                                float health, float maxHealth, float defense, int team, int animationType, int animationIndex, 
	                                Vector3 startPos, float rotY)
	{
		int idx = -1;
		for(int i=0; i<3; i++)
		{
			if(!netPlayers[i].isPlayed)
			{
				idx = i;
				break;
			}
		}
		if(idx == -1)
		{
			networkView.RPC("RPCMaxPlayer", viewID.owner);
		}
		else
		{
			for(int i=0; i<3; i++)
			{
				if(netPlayers[i].useridx.Equals(useridx))
				{
					networkView.RPC("RPCDuplicatedConnection", viewID.owner);
					return;
				}
			}
			// The slot is filled only if a hero was created, which requires inGame on the server.
			UnitController unit = CreateHero(viewID, country, playerName, level, armorCode, 
		                          weaponCode1, weaponCode2, weaponCode3, health, maxHealth, 
		                          defense, team, animationType, animationIndex, startPos, rotY);
			if(unit != null)
			{
				netPlayers[idx].controller = (HeroController)unit;
				netPlayers[idx].isPlayed = true;
				netPlayers[idx].useridx = useridx;
				netPlayers[idx].countryCode = country;
				netPlayers[idx].userName = playerName;
				netPlayers[idx].userLevel = level;
				netPlayers[idx].armorCode = armorCode;
				netPlayers[idx].weaponCode1 = weaponCode1;
				netPlayers[idx].weaponCode2 = weaponCode2;
				netPlayers[idx].weaponCode3 = weaponCode3;
				netPlayers[idx].netPlayer = viewID.owner;
				// The heartbeat clock starts now, so CheckConnectAlive's 30-second limit counts
				// from the moment of joining.
				netPlayers[idx].lastTime = Time.realtimeSinceStartup;
				stage.JoinEnemy();
				// Every peer is told about the newcomer. Clients respond to that message by
				// requesting the full hero list.
				networkView.RPC("RPCJoinNewPlayer", RPCMode.All, playerName);
	
				// The peer is removed from the pending list so the 60-second pending timeout no
				// longer applies to it.
				NewPlayerConn spc = newPlayers.Find(delegate(NewPlayerConn obj) { return obj.netPlayer == viewID.owner; });
				if(spc != null)
				{
					newPlayers.Remove(spc);
				}
			}
		}
	}
	
	/// <summary>
	/// Respawns the hero locally, then relays the same values to the other peers with
	/// RPCRegenHeroSubmit. An unknown view ID does nothing and is not relayed.
	/// </summary>
	[RPC]
	public void RPCRequestRegenHero(NetworkViewID viewID, Vector3 regenPos, int maxHealth, int defense)
	{
		if(!inGame)
		{
			return;
		}
		if(stage == null)
		{
			stage = ProcBase.GetUICamera().GetComponent<StageMultiGame>();
		}
		NetworkView nv = NetworkView.Find(viewID);
		if(nv != null)
		{
			HeroController hc = nv.gameObject.GetComponent<HeroController>();
			stage.RegenHero(hc, regenPos, maxHealth, defense);
			networkView.RPC("RPCRegenHeroSubmit", RPCMode.Others, viewID, regenPos, maxHealth, defense);
		}
	}
	
	/// <summary>
	/// Receiving half of the hero respawn. It applies the relayed values without sending them on.
	/// </summary>
	[RPC]
	public void RPCRegenHeroSubmit(NetworkViewID viewID, Vector3 regenPos, int maxHealth, int defense)
	{
		if(!inGame)
		{
			return;
		}
		if(stage == null)
		{
			stage = ProcBase.GetUICamera().GetComponent<StageMultiGame>();
		}
		NetworkView nv = NetworkView.Find(viewID);
		if(nv != null)
		{
			HeroController hc = nv.gameObject.GetComponent<HeroController>();
			stage.RegenHero(hc, regenPos, maxHealth, defense);
		}
		
	}
	
	/// <summary>
	/// Soldiers are found by a linear search on view ID, and only the first match is respawned.
	/// Unlike most handlers, this one has no inGame check.
	/// </summary>
	[RPC]
	public void RPCRegenSoldier(NetworkViewID viewID, Vector3 regenPos)
	{
		if(stage == null)
		{
			stage = ProcBase.GetUICamera().GetComponent<StageMultiGame>();
		}
		foreach(UnitController unit in stage.soldiers)
		{
			if(unit.networkView != null && unit.networkView.viewID == viewID)
			{
				stage.RegenSoldier(unit, regenPos);
				break;
			}
		}
	}
	
	/// <summary>
	/// Monsters are identified by their index in stage.enemies.
	/// </summary>
	[RPC]
	public void RPCRegenMonster(int idx, Vector3 regenPos, float rotY)
	{
		if(stage == null)
		{
			stage = ProcBase.GetUICamera().GetComponent<StageMultiGame>();
		}
		UnitController enemy = stage.enemies[idx];
		enemy.transform.position = regenPos;
		enemy.transform.rotation = Quaternion.Euler(new Vector3(0, rotY, 0));
		enemy.Reset();
	}
	
	/// <summary>
	/// Bosses respawn by index and then show the enemy mark and play the 2D danger sound.
	/// </summary>
	[RPC]
	public void RPCRegenBoss(int idx, Vector3 regenPos, float rotY)
	{
		if(stage == null)
		{
			stage = ProcBase.GetUICamera().GetComponent<StageMultiGame>();
		}
		UnitController boss = stage.bosses[idx];
		boss.transform.position = regenPos;
		boss.transform.rotation = Quaternion.Euler(new Vector3(0, rotY, 0));
		boss.Reset();
		stage.effectManager.Play(EffectManager.EffectType.enemyMark, boss.transform);
		stage.soundManager.Play(ExtSoundManager.Effect2D.efs_ingame_danger, Vector3.zero);
	}
	
	[RPC]
	public void RPCNotifyDeadBossFromOther()
	{
		if(!inGame)
		{
			return;
		}
		stage.uiMultiGameHud.ShowMissionDesc(MultiStrContent.msgGameOtherKilledBoss);
	}
	
	[RPC]
	public void RPCStartStimpack(NetworkViewID viewID)
	{
		if(!inGame)
		{
			return;
		}
		NetworkView nv = NetworkView.Find(viewID);
		if(nv != null)
		{
			HeroController hc = nv.GetComponent<HeroController>();
			if(hc != null)
			{
				// value1 is read as a percentage bonus: a value1 of 30 gives a multiplier of 0.3 +
				// 1 = 1.3 for both of the first two arguments. value2 is passed through unchanged.
				hc.SetStimpack((ItemList.items[1].value1/100f)+1f, (ItemList.items[1].value1/100f)+1f, ItemList.items[1].value2);
				stage.soundManager.Play(ExtSoundManager.Effect3D.efs_hero_stimpack, hc.thisTran.position);
			}
		}
	}
	
	/// <summary>
	/// Replays another peer's grenade throw locally from the same position and direction.
	/// </summary>
	[RPC]
	public void RPCThrowGrenade(Vector3 pos, Vector3 dir)
	{
		if(!inGame)
		{
			return;
		}
		stage.multiItemThrow.ThrowItem(PlayerData.BattleItem.grenade, pos, dir);
	}
	
	[RPC]
	public void RPCThrowDynamite(Vector3 pos, Vector3 dir)
	{
		if(!inGame)
		{
			return;
		}
		stage.multiItemThrow.ThrowItem(PlayerData.BattleItem.dynamite, pos, dir);
	}
	
	/// <summary>
	/// Plays only the grenade explosion effect and sound at the given position.
	/// </summary>
	[RPC]
	public void RPCThrowItemBoom(Vector3 pos)
	{
		if(!inGame)
		{
			return;
		}
		stage.effectManager.Play(EffectManager.EffectType.grenade, pos);
		stage.soundManager.Play(ExtSoundManager.Effect3D.efs_hero_grenade, pos);
	}
	
	[RPC]
	public void RPCIncKillCount(int earnTotalXp, int curXp, int killCount)
	{
		if(!inGame)
		{
			return;
		}
		if(stage == null)
		{
			stage = ProcBase.GetUICamera().GetComponent<StageMultiGame>();
		}
		stage.IncKillCount(earnTotalXp, curXp, killCount);
	}
	
	[RPC]
	public void PRCShowLevelUp(NetworkViewID viewID)
	{
		if(!inGame)
		{
			return;
		}
		if(stage == null)
		{
			stage = ProcBase.GetUICamera().GetComponent<StageMultiGame>();
		}
	}
	
	/// <summary>
	/// Sends the match time to every played slot except the local one, along with every slot's
	/// useridx joined by colons. For example, slots 12, 0 and 7 produce "12:0:7:" with a trailing
	/// colon.
	/// </summary>
	public void SendPlayTime(int time)
	{
		foreach(NetworkPlayerConn conn in netPlayers)
		{
			if(conn.isPlayed && conn.netPlayer != Network.player)
			{
				string useridxstr = string.Empty;
				for(int i=0; i<netPlayers.Count; i++)
				{
					useridxstr += netPlayers[i].useridx + ":";
				}
				networkView.RPC("RPCSyncPlayTime", conn.netPlayer, time, useridxstr, stage.finishGame);
			}
		}
	}
	
	/// <summary>
	/// Arrival of this RPC is the client's proof that the server is alive, so it refreshes
	/// serverLastTime. The idx string is compared with the local slots, and the first mismatch
	/// triggers one request for the full hero list.
	/// </summary>
	[RPC]
	public void RPCSyncPlayTime(int time, string idxstr, bool isFinish)
	{
		if(!inGame)
		{
			return;
		}
		if(stage == null)
		{
			stage = ProcBase.GetUICamera().GetComponent<StageMultiGame>();
		}
		serverLastTime = Time.realtimeSinceStartup;
		
		// Splitting "12:0:7:" gives "12", "0", "7" and an empty fourth entry. Only the first
		// netPlayers.Count entries are compared.
		string[] idxs = idxstr.Split(':');
		for(int i=0; i<netPlayers.Count; i++)
		{
			if(!idxs[i].Equals(netPlayers[i].useridx))
			{
				networkView.RPC("RPCRequestNetworkPlayerList", RPCMode.Server, Network.player);
				break;
			}
		}
	}
	
	[RPC]
	public void RPCRequestResult(NetworkPlayer requestPlayer)
	{
		// Sends the stage's result data back only to the peer that asked.
		networkView.RPC("RPCFinishGame", requestPlayer, stage.resultData);
	}
	
	[RPC]
	public void RPCFinishGame(string result)
	{
		if(!inGame)
		{
			return;
		}
		if(stage == null)
		{
			stage = ProcBase.GetUICamera().GetComponent<StageMultiGame>();
		}
	}
	
	/// <summary>
	/// Used when a join is refused because of a repeated useridx. The peer disconnects first and
	/// then shows the join error.
	/// </summary>
	[RPC]
	public void RPCDuplicatedConnection()
	{
		Network.Disconnect();
		if(stage == null)
		{
			stage = ProcBase.GetUICamera().GetComponent<StageMultiGame>();
		}
		stage.ShowErrorMessageBeforeInGame(MultiStrContent.msgGameErrorJoinRoom);
	}
	
	/// <summary>
	/// Used when a join is refused because the room is full. The peer disconnects and shows the
	/// full-room message.
	/// </summary>
	[RPC]
	public void RPCMaxPlayer()
	{
		Network.Disconnect();
		if(stage == null)
		{
			stage = ProcBase.GetUICamera().GetComponent<StageMultiGame>();
		}
		stage.ShowErrorMessageBeforeInGame(MultiStrContent.msgGameErrorMaxUser);
	}
	
	/// <summary>
	/// Used when a peer connects after the game has stopped. It disconnects and shows the
	/// already-finished message.
	/// </summary>
	[RPC]
	public void RPCAlreadyFinish()
	{
		Network.Disconnect();
		if(stage == null)
		{
			stage = ProcBase.GetUICamera().GetComponent<StageMultiGame>();
		}
		stage.ShowErrorMessageBeforeInGame(MultiStrContent.msgGameErrorAlreadyFinish);
	}
	
	/// <summary>
	/// Broadcast to everyone, the server included. Only clients then ask the server for the hero
	/// list, since the server already holds it.
	/// </summary>
	[RPC]
	public void RPCJoinNewPlayer(string userName)
	{
		ExtSoundManager.PlayDirectUI(ExtSoundManager.Effect2D.efs_mui_enter.ToString());
		stage.uiMultiGameHud.ShowMissionDesc(MultiStrContent.msgGameEnterNewPlayer.Replace(StringContent.strValue, userName));
		if(Network.isClient)
		{
			networkView.RPC("RPCRequestNetworkPlayerList", RPCMode.Server, Network.player);	
		}
	}
	
	/// <summary>
	/// Same flow as RPCJoinNewPlayer, using the exit sound and the leave message.
	/// </summary>
	[RPC]
	public void RPCLeavePlayer(string userName)
	{
		ExtSoundManager.PlayDirectUI(ExtSoundManager.Effect2D.efs_mui_exit.ToString());
		stage.uiMultiGameHud.ShowMissionDesc(MultiStrContent.msgGameLeavePlayer.Replace(StringContent.strValue, userName));
		if(Network.isClient)
		{
			networkView.RPC("RPCRequestNetworkPlayerList", RPCMode.Server, Network.player);	
		}
	}	
		
	/// <summary>
	/// Unity calls this when a peer drops, and CheckConnectAlive also calls it directly after
	/// closing a connection. It clears the peer's slot and pending entry. The leave broadcast goes
	/// out even for a peer that never held a slot, and in that case it carries an empty name.
	/// </summary>
	public void OnPlayerDisconnected(NetworkPlayer player)
	{
		if(Network.isServer)
		{
			string userName = string.Empty;
			NetworkPlayerConn conn = netPlayers.Find(delegate(NetworkPlayerConn obj) { return obj.netPlayer == player; });
			if(conn != null)
			{
				stage.RemoveHeroController(conn.controller);
				conn.controller = null;
				conn.useridx = "0";
				conn.isPlayed = false;	
				userName = conn.userName;
			}			
			
			NewPlayerConn spc = newPlayers.Find(delegate(NewPlayerConn obj) { return obj.netPlayer == player; });
			if(spc != null)
			{
				newPlayers.Remove(spc);
			}
			networkView.RPC("RPCLeavePlayer", RPCMode.All, userName);
		}
	}

	/// <summary>
	/// On losing the server, the stage is notified. On a client, the liveness coroutine is stopped
	/// so it cannot call Disconnect again.
	/// </summary>
	public void OnDisconnectedFromServer(NetworkDisconnection dis)
	{
		if(stage == null)
		{
			stage = ProcBase.GetUICamera().GetComponent<StageMultiGame>();
		}
		if(stage != null)
		{
			stage.DisconnectedPlayer();
		}
		if(Network.isClient)
		{
			StopCoroutine("CheckConnectAlive");
		}
	}
	
	public void OnPlayerConnected(NetworkPlayer player)
	{
		if(Network.isServer)
		{
			if(stage == null)
			{
				stage = ProcBase.GetUICamera().GetComponent<StageMultiGame>();
			}
			// Network.connections lists the server's connected clients, so the fourth client to
			// arrive brings the length to 4 and is turned away.
			if(Network.connections.Length > 3)
			{
				networkView.RPC("RPCMaxPlayer", player);
			}
			else if(stage.stopGame)
			{
				networkView.RPC("RPCAlreadyFinish", player);
			}
			else
			{
				// The peer is parked as pending until it sends RPCRequestAddPlayer. It is timed
				// from this moment.
				NewPlayerConn spc = new NewPlayerConn();
				spc.lastTime = Time.realtimeSinceStartup;
				spc.netPlayer = player;
				newPlayers.Add(spc);
			}
		}
	}
	
	/// <summary>
	/// A heartbeat from a client. Only peers already in a netPlayers slot have their time
	/// refreshed, so pending peers still run on their 60-second join limit.
	/// </summary>
	[RPC]
	public void RPCClientAlive(NetworkPlayer player)
	{
		NetworkPlayerConn conn = netPlayers.Find(delegate(NetworkPlayerConn obj) { return obj.netPlayer == player; });
		if(conn != null)
		{
			conn.lastTime = Time.realtimeSinceStartup;
		}
	}
	
	/// <summary>
	/// Checks whether the peer is still in Network.connections, using a linear scan.
	/// </summary>
	private bool isConnectedPlayer(NetworkPlayer player)
	{
		foreach(NetworkPlayer cp in Network.connections)
		{
			if(cp == player)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// After an initial 2-second wait, the role is checked once and the matching loop runs for the
	/// rest of the coroutine. The server checks peers every 2 seconds. A client disconnects itself
	/// once 30 seconds pass without RPCSyncPlayTime, and otherwise sends a heartbeat about every 2
	/// seconds.
	/// </summary>
	IEnumerator CheckConnectAlive()
	{
		yield return new WaitForSeconds(2f);
		if(Network.isServer)
		{
			while(true)
			{
		#region 서버의 연결 체크
				// The loops work on snapshots because OnPlayerDisconnected removes entries from
				// newPlayers while they are being walked.
				NetworkPlayerConn[] players = netPlayers.ToArray();
				foreach(NetworkPlayerConn player in players)
				{
					// The server's own slot is skipped, since it never sends heartbeats to itself.
					if(player.isPlayed && player.netPlayer != Network.player)
					{				
						bool dis = false;
						if(isConnectedPlayer(player.netPlayer))
						{
							if(Time.realtimeSinceStartup > player.lastTime + 30f)
							{
								dis = true;
							}
						}
						else
						{
							dis = true;
						}
						if(dis)
						{
							Network.CloseConnection(player.netPlayer, true);
							OnPlayerDisconnected(player.netPlayer);
						}
					}
				}
				
				NewPlayerConn[] newConns = newPlayers.ToArray();
				foreach(NewPlayerConn newConn in newConns)
				{
					bool dis = false;
					if(isConnectedPlayer(newConn.netPlayer))
					{
						// A pending peer gets 60 seconds to finish joining, twice the 30-second
						// limit for a seated player.
						if(Time.realtimeSinceStartup > newConn.lastTime + 60f)
						{
							dis = true;
						}
					}
					else
					{
						dis = true;
					}
					if(dis)
					{
						Network.CloseConnection(newConn.netPlayer, true);
						OnPlayerDisconnected(newConn.netPlayer);
					}
				}
				
				yield return new WaitForSeconds(2f);
		#endregion 서버의 연결 체크
			}
		}
		else
		{
		#region 클라이언트의 연결 체크
			while(true)
			{
				if(Time.realtimeSinceStartup > serverLastTime + 30f)
				{
					Network.Disconnect();
					break;
				}
				yield return new WaitForSeconds(2f);
				// Heartbeats go out only while the multiplayer stage is active, though the
				// 30-second timeout check keeps running regardless.
				if(GameData.stageInfo.multiActive)
				{
					networkView.RPC("RPCClientAlive", RPCMode.Server, Network.player);
				}
				// Waits one extra frame before the next timeout check.
				yield return 1;
			}
		#endregion 클라이언트의 연결 체크
		}
	}
	
	/// <summary>
	/// Produces 18 tab-separated fields in this order: useridx, country, name, level, armor, three
	/// weapons, health, maxHealth, defense, team, animation type, animation index, position x, y,
	/// z, and rotY. The reader must split in exactly this order.
	/// </summary>
	public string MakeHeroData(string useridx, string country, string playerName, int level, int armorCode, 
		int weaponCode1, int weaponCode2, int weaponCode3, 
		float health, float maxHealth, float defense, int team, int animationType, int animationIndex, 
		Vector3 startPos, float rotY)
	{
		string s = string.Empty;
		string delimiter = "\t";
		s += useridx + delimiter;
		s += country + delimiter;
		s += playerName + delimiter;
		s += level + delimiter;
		s += armorCode + delimiter;
		s += weaponCode1 + delimiter;
		s += weaponCode2 + delimiter;
		s += weaponCode3 + delimiter;
		s += health + delimiter;
		s += maxHealth + delimiter;
		s += defense + delimiter;
		s += team + delimiter;
		s += animationType + delimiter;
		s += animationIndex + delimiter;
		s += startPos.x + delimiter;
		s += startPos.y + delimiter;
		s += startPos.z + delimiter;
		// The last field has no delimiter after it, so the string holds 17 tabs in total.
		s += rotY;
		return s;
	}	
}

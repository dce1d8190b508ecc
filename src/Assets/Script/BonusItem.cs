/*
 * Spawns a pickup at a given position, rolls its reward from two parallel tables and gives it a
 * trigger sphere. When the hero touches it, the gold or medic reward goes through the HUD and the
 * pickup switches itself off.
 */
using UnityEngine;

public class BonusItem : MonoBehaviour
{
	public enum BonusType
	{
		gold,
		medic,
		max
	
	}
	
	const int maxRate = 8;
	/// <summary>
	/// Parallel to bonusQty by index, so one roll of 0..7 picks both type and amount. Slots 0-6 are
	/// gold (7 in 8) and slot 7 is medic (1 in 8).
	/// </summary>
	static BonusType[] bonusRate = new BonusType[] {
		BonusType.gold,
		BonusType.gold,
		BonusType.gold,
		BonusType.gold,
		BonusType.gold,
		BonusType.gold,
		BonusType.gold,
		BonusType.medic,
	};
	
	/// <summary>
	/// Gold amounts come out as 100 with chance 4/8, 200 with 2/8 and 300 with 1/8. The medic
	/// branch of OnTriggerEnter does not read quantity.
	/// </summary>
	static int[] bonusQty = new int[] {
		100,
		100,
		100,
		100,
		200,
		200,
		300,
		1,
	};

	public BonusType type;
	
	public int		quantity;
	
	public UIGameHud	uiGameHud;
	
	public static BonusItem GenerateRandom(Vector3 pos)
	{
		GameObject obj = new GameObject("BonusItem");
		obj.transform.position = pos;
		
		BonusItem bonus = obj.AddComponent<BonusItem>();
		bonus.Init();
		
		return bonus;

	}
	
	public void Init()
	{	
		// The upper bound is exclusive, so maxRate must equal both table lengths; for example, a
		// roll of 5 gives gold 200.
		int randomNumber = Random.Range(0, maxRate);
		
		type = bonusRate[randomNumber];
		
		quantity = bonusQty[randomNumber];
		
		SphereCollider collider = gameObject.AddComponent<SphereCollider>();
		collider.radius = 1;
		collider.isTrigger = true;
		
		// A scene object named uiGameHud carrying a UIGameHud component must exist before any
		// pickup is initialised.
		uiGameHud = GameObject.Find("uiGameHud").GetComponent<UIGameHud>();
	}
	
	void OnTriggerEnter(Collider other)
	{
		UnitController target = other.GetComponent<UnitController>();
		
		if (target != null && target.unitType == UnitController.UnitType.hero)
		{
			switch(type)
			{
			case BonusType.gold:
			{
				GameData.playerData.gold += quantity;
				uiGameHud.ShowEarnGold(quantity, transform.position + new Vector3(0, 1, 0));
			}
			break;
			
			case BonusType.medic:
				uiGameHud.BonusMedic(transform.position + new Vector3(0, 1, 0));
				break;
			}
			
			// Deactivating the object also disables its collider, so a pickup pays out only once.
			gameObject.SetActiveRecursively(false);
			
			uiGameHud.soundManager.Play(ExtSoundManager.Effect2D.efs_ingame_getitem, Vector3.zero);	
		}
	}
}

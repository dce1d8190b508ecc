using UnityEngine;

// The in-battle "buy ammo" button over the rifle or shotgun slot: shows once that weapon is out of bullets and buys a full load for the weapon's bullet price in cash.
public class UIBuyBullet : MonoBehaviour
{
	public AuiButton buttonBuy;

	[HideInInspector]
	public WeaponList.WeaponType weaponType;

	[HideInInspector]
	public UIGameHud uiGamehud;

	[HideInInspector]
	public UIMultiGameHud uiMultiGamehud;

	public void Show()
	{
		gameObject.SetActiveRecursively(true);

		if (uiMultiGamehud != null)
			buttonBuy.onButtonClick = OnBuyMultiClick;
		else
			buttonBuy.onButtonClick = OnBuyClick;
	}

	public void Hide()
	{
		gameObject.SetActiveRecursively(false);
	}

	int GetWeaponCode()
	{
		if (uiMultiGamehud != null)
		{
			if (GameData.stageInfo.isMultiAttack)
				return uiMultiGamehud.stageManager.procGame.alphaGame.myInfo.weaponCode[(int)weaponType];
			return uiMultiGamehud.stageManagerDefense.procGame.alphaGame.myInfo.weaponCode[(int)weaponType];
		}

		return GameData.playerData.weaponCode[(int)weaponType];
	}

	bool Pay(out int cash)
	{
		cash = 0;

		WeaponInfo info = WeaponList.GetInfoFromCode(GetWeaponCode());
		if (info == null)
			return false;

		cash = info.bulletCash;
		if (GameData.playerData.cash < cash)
		{
			ProcBase.ShowMsg(StringContent.msgNotEnoughCash);
			return false;
		}

		GameData.playerData.cash -= cash;
		return true;
	}

	public void OnBuyClick(AuiButton sender)
	{
		int cash;
		if (Pay(out cash))
			uiGamehud.RechargeWeaponBullet(cash, weaponType);
	}

	public void OnBuyMultiClick(AuiButton sender)
	{
		int cash;
		if (Pay(out cash))
			uiMultiGamehud.RechargeWeaponBullet(cash, weaponType);
	}
}

/*
 * Draws health bars over enemies from a pool of ten UI bars. Show builds the pool once, reusing
 * panelDamageOrg as the first slot, and fills the free list. ShowEnemyGauge moves a bar between
 * the free and visible lists for each target. Update projects each visible bar from the main
 * camera into UI space, and returns a bar to the free list after five seconds without a new
 * report.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 적 데미지 체력바
/// </summary>
public class UIEnemyDamage : AuiWindow
{
	class UnitDamage
	{
		public GameObject	back;
		public AuiSprite	bar;
		public Transform	target;
		public float 		height;
		public float		time;
		public float		percent	= 100f;
	}

	private const int	maxDamageBar	= 10;

	public GameObject	panelDamageOrg;

	private UnitDamage[]	unitDamage;
	private Camera		uiCamera;
	private Camera		mainCamera;

	private List<UnitDamage>	disableDamage	= new List<UnitDamage>();
	private List<UnitDamage>	visibleDamage	= new List<UnitDamage>();
	private List<UnitDamage>	removeDamage	= new List<UnitDamage>();

	public void Show()
	{
		if(unitDamage == null) {
			unitDamage	= new UnitDamage[maxDamageBar];
			for(int i = 0; i < maxDamageBar; ++i) {
				unitDamage[i]	= new UnitDamage();
				if(i == 0) {
					unitDamage[i].back	= panelDamageOrg;
				} else {
					unitDamage[i].back			= Instantiate(panelDamageOrg) as GameObject;
					unitDamage[i].back.transform.parent	= transform;
					unitDamage[i].back.transform.localPosition	= panelDamageOrg.transform.localPosition;
				}
				unitDamage[i].bar	= unitDamage[i].back.transform.GetChild(0).GetComponent<AuiSprite>();
				unitDamage[i].bar.isCrop	= true;

				unitDamage[i].back.SetActiveRecursively(false);
			}
		}

		ShowWindow();

		disableDamage.AddRange(unitDamage);

		uiCamera	= AuiBase.uiCamera;
		mainCamera	= Camera.mainCamera;
	}

	public void Hide()
	{
		HideWindow();
	}

	/// <summary>
	/// Show must have filled the free list first. A positive percent claims or refreshes the
	/// target's bar, taking the first visible bar when none is free. A percent of zero or less
	/// frees the target's bar at once.
	/// </summary>
	public void ShowEnemyGauge(Transform trans, float height, float percent)
	{
		if(percent > 0f) {
			UnitDamage dmg	= visibleDamage.Find((UnitDamage obj) => {
				return (trans == obj.target);
			});
			if(dmg == null) {
				if(disableDamage.Count == 0) {
					dmg	= visibleDamage[0];
				} else {
					dmg	= disableDamage[0];
					disableDamage.Remove(dmg);
					visibleDamage.Add(dmg);
				}
				dmg.target	= trans;
			}

			if(percent > 100f) {
				percent	= 100f;
			}

			// The bar sits 0.2 above the given height, and updating time restarts its five-second
			// timeout.
			dmg.height	= height + 0.2f;
			dmg.percent	= percent;
			dmg.time	= Time.timeSinceLevelLoad;
		} else {
			UnitDamage dmg	= visibleDamage.Find((UnitDamage obj) => {
				return (trans == obj.target);
			});
			if(dmg != null) {
				dmg.back.SetActiveRecursively(false);
				visibleDamage.Remove(dmg);
				disableDamage.Add(dmg);
			}
		}
	}

	private void Update()
	{
		foreach(UnitDamage unit in visibleDamage) {
			if(Time.timeSinceLevelLoad - unit.time > 5f) {
				unit.back.SetActiveRecursively(false);
				removeDamage.Add(unit);
			} else {
				Vector3	posWorld	= unit.target.position;
				posWorld.y			+= unit.height;

				Vector3 posScreen	= mainCamera.WorldToScreenPoint(posWorld);

				// A negative depth means the point is behind the camera, so the bar is hidden but
				// stays in the visible list.
				if(posScreen.z < 0) {
					if(unit.back.active) {
						unit.back.SetActiveRecursively(false);
					}
					continue;
				}

				Vector3	posUi		= uiCamera.ScreenToWorldPoint(posScreen);
				posUi.z				= unit.back.transform.position.z;

				if(unit.back.active == false) {
					unit.back.SetActiveRecursively(true);
				}
				unit.back.transform.position	= posUi;

				// The crop width is the fill fraction, so a percent of 40 gives 0.4.
				unit.bar.crop.width				= (unit.percent / 100f);
				unit.bar.SetFrame(0);
			}
		}

		// Expired bars are collected during the loop and moved afterward, because visibleDamage
		// cannot change while it is being enumerated.
		if(removeDamage.Count > 0) {
			foreach(UnitDamage unit in removeDamage) {
				visibleDamage.Remove(unit);
				disableDamage.Add(unit);
			}
			removeDamage.Clear();
		}
	}
}

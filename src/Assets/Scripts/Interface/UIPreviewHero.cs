/*
 * Builds the hero model for a preview. ResetHero sizes heroCamera's viewport to the adjusted
 * screen, then loads the armor prefab for a code. For non-default armor it copies the shop
 * animation clips from the base prefab. It then replaces the previous hero under this transform
 * and adds a UnitWeapon to it.
 */
using UnityEngine;

public class UIPreviewHero : MonoBehaviour
{
	public Camera heroCamera;
	public GameObject objectBase;
	
	public GameObject objectHero;
	[HideInInspector] public UnitWeapon heroWeapon;
	
	const string armorBase = "fab_hero1001";
	const string armorFile = "fab_hero";
	const string armorPath = "Character/Hero/Prefab";
	
	public void ResetHero(int code)
	{
		// Adjust camera and screen
		Rect rect = heroCamera.rect;
		// The viewport width is 27.5% of the viewport, scaled by the screen-to-base width ratio.
		// The height is base height over screen height, and y centers it vertically. Example: base
		// height 640 on an 800-high screen gives height 0.8 and y 0.1.
		rect.width = ScreenAdjust.width/ScreenAdjust.baseSize.x * 0.275f;
		rect.height = ScreenAdjust.baseSize.y/ScreenAdjust.height;
		rect.y = (1-ScreenAdjust.baseSize.y/ScreenAdjust.height)*0.5f;
		heroCamera.rect = rect;
		
		// Armor Load
		GameObject armorBaseObject = ResourceManager.Load(armorPath, armorBase, typeof(GameObject)) as GameObject;
		// Armor prefab names add the code to the file prefix; when that name equals the base name,
		// the already loaded base prefab is reused.
		string armorObjectName = armorFile + code;
		GameObject armorObject = null;
		if(armorObjectName.Equals(armorBase))
		{
			// Armor is Default
			armorObject = armorBaseObject;
		}
		else
		{
			// Armor was change
			armorObject = ResourceManager.Load(armorPath, armorObjectName, typeof(GameObject)) as GameObject;
		}
		
		// Create armor
		GameObject res = Instantiate(armorObject) as GameObject;
		
		// Asign animation
		if(armorObject != armorBaseObject)
		{
			// Choose the default in any animation
			res.animation.AddClip(armorBaseObject.animation["shop_idle_P"].clip, "shop_idle_P");
			res.animation.AddClip(armorBaseObject.animation["shop_idle_S"].clip, "shop_idle_S");
			res.animation.AddClip(armorBaseObject.animation["shop_idle_R"].clip, "shop_idle_R");
			res.animation.AddClip(armorBaseObject.animation["shop_event01_P"].clip, "shop_event01_P");
			res.animation.AddClip(armorBaseObject.animation["shop_event01_S"].clip, "shop_event01_S");
			res.animation.AddClip(armorBaseObject.animation["shop_event01_R"].clip, "shop_event01_R");
			res.animation.AddClip(armorBaseObject.animation["shop_event02_P"].clip, "shop_event02_P");
			res.animation.AddClip(armorBaseObject.animation["shop_event02_S"].clip, "shop_event02_S");
			res.animation.AddClip(armorBaseObject.animation["shop_event02_R"].clip, "shop_event02_R");		
		}
	
		// Setup objectHero
		if(objectHero != null)
			Destroy(objectHero);
		// Cleared here, so the check below adds a new UnitWeapon to every newly created hero.
		heroWeapon = null;
		objectHero = res;
		objectHero.transform.parent = this.transform;
		// The layer is applied to all children, so the whole model sits on this object's layer.
		ExtUtil.SetLayerChildAll(objectHero.transform, gameObject.layer);
		
		if(heroWeapon == null)
			heroWeapon = objectHero.AddComponent<UnitWeapon>();
	}
}

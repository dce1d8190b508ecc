/*
 * Loads a soldier's animation clips by type and finds the bone transforms used for firing bullets
 * and launching missiles. Init must run before use, because it fills the clip lists and caches the
 * animation, controller and dummy transforms.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 병사의 각종 애니메이션을 관리하는 클래스
/// </summary>
public class SoldierAnimator : UnitAnimator
{
	public Transform	dummyBullet;
	public Transform	dummyLauncher;
	
	public void ResetAnimation()
	{
		// Builds one list per AnimationType from clips named after the type, with optional
		// two-digit suffixes: "grenade", "grenade01" up to "grenade08"; names that do not exist
		// are skipped.
		animationClips = new List<AnimationClip>[(int)AnimationType.max];
		
		for(int i=0; i<(int)AnimationType.max; i++) {
			animationClips[i] = new List<AnimationClip>();
			string anType = ((AnimationType)i).ToString();
			for(int j=0; j<9; j++) {
				string anTypePlusIndex = anType;
				if (j > 0) {
					anTypePlusIndex += string.Format("{0:00}", j);
				}
				if (animation[anTypePlusIndex] != null) {
					animationClips[i].Add(animation[anTypePlusIndex].clip);
				}
			}
		}
	}

	public override void Init()
	{
		ResetAnimation();

		thisAni = animation;
		controller = gameObject.GetComponent<UnitController>();
		isReserveNextAnimation = false;
		// Found by child name anywhere in the hierarchy; these points are used as the bullet and
		// missile origins.
		dummyBullet = ExtUtil.FindChildAll(transform, "bn_weapon");
		dummyLauncher = ExtUtil.FindChildAll(transform, "bn_missile");
	}
}

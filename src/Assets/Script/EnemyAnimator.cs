/*
 * Builds the same per-type clip table as the civilian animator. It then picks random idle, walk
 * and run variant indices into those lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyAnimator : UnitAnimator 
{
	public void ResetAnimation()
	{
		animationClips = new List<AnimationClip>[(int)AnimationType.max];
		
		for (int i = 0; i < (int)AnimationType.max; ++i)
		{
			animationClips[i] = new List<AnimationClip>();
			AnimationType type = (AnimationType)i;
			
			// Probes the type name and then the names suffixed 01..08, keeping only the states the
			// Animation component has.
			for (int j = 0; j < 9; ++j)
			{
				string motion = type.ToString();
				
				if (j > 0) motion += string.Format("{0:00}", j);
				
				if (animation[motion] != null)
				{	
					animationClips[i].Add(animation[motion].clip);
				}
				
			}
		}
	}
	
	public override void Init()
	{
		ResetAnimation();
		
		thisAni = animation;
		
		isReserveNextAnimation = false;
		
		controller = gameObject.GetComponent<UnitController>();
		
		// Half-body units always use variant 0 for idle and run; only walk is randomized, and it
		// is drawn from the half_walk list.
		if (isHalfBody)
		{
			idleIndex = 0;
			
			if (animationClips[(int)AnimationType.half_walk].Count > 1)
			{
				walkIndex = Random.Range(0, animationClips[(int)AnimationType.half_walk].Count);
			}
			
			runIndex = 0;
		}
		else
		{
			// An index changes only when more than one clip exists; otherwise it keeps its current
			// value. With three idle clips, idleIndex becomes 0, 1 or 2.
			if (animationClips[(int)AnimationType.idle].Count > 1)
			{
				idleIndex = Random.Range(0, animationClips[(int)AnimationType.idle].Count);
			}
						
			if (animationClips[(int)AnimationType.walk].Count > 1)
			{
				walkIndex = Random.Range(0, animationClips[(int)AnimationType.walk].Count);
			}
			
			if (animationClips[(int)AnimationType.run].Count > 1)
			{
				runIndex = Random.Range(0, animationClips[(int)AnimationType.run].Count);
			}
		}
	}

	
}

/*
 * Picks and plays clips on a legacy Animation for a unit, choosing one clip from a list kept for
 * each animation type. SetAnimation queues a request while a non-looping clip is still playing.
 * SetAnimationForced plays at once, clears that queue and starts a timer coroutine that, after the
 * clip's length, plays any queued request unless the unit is dead. In half-body mode types become
 * their half_ variants before lookup and are mapped back when stored. In networked multiplayer the
 * owning instance forwards each forced change to other peers by RPC.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class UnitAnimator : MonoBehaviour
{
	/// <summary>
	/// Sentinel index meaning pick a clip at random; also the default for the idle, walk and run
	/// indices.
	/// </summary>
	public const int randomIndex = -1;
	
	public enum AnimationType
	{
		idle,						// 0 - 기본 Idle
		idle_shoot,					// 1 - 가볍게 사격 (i)
		idle_event,					// 2 - 이벤트 액션 (?)
		reload,						// 3 - Reload (i)
		grenade,					// 4 - grenade (i)
		walk,						// 5 - 직선 앞으로 걷기 (upper: sloop) - 앞으로 이동은 걷기 하나로 해결
		walk_shoot,					// 6 - 좌우로 걸으면서 사격
		run,						// 7 - 앞으로 뛰기(no sloop)
		run_shoot,					// 8 - 앞으로 뛰기(no sloop) 앞으로 뛰면면서 사격
		sit,						// 9 - 알드려 포즈
		rise,						// 10- 일어나기 - sit 포즈에서 일어나기
		damage,						// 11- 걸을 때 좌우로 튕기기(i)
		die,						// 12- 일반적인 죽기 기본
		shoot_die,					// 13- 사격에 죽기
		hit_die,					// 14- 강하게 맞기 죽기
		head_die,					// 15- 헤드샷 죽기
		attack,						// 16- - 주인공 전용 근접 공격 - 다른캐릭추가
		jump,						// 17- - 주인공 전용 근접 공격 && 마을 점프
		up,							// 18- 누워 있다가 일어나기
		success,					// 19- 지령 성공
		fail,						// 20- 지령 실패
		scare,						// 21- 놀람
		half_idle,					// 22- 상체만 움직이는 idle
		half_idle_event,			// 23- 상체만 움직이는 idle_event
		half_walk,					// 24- idle상태에서 적들어 오면 움직임
		half_attack,				// 25- idle상태에서 몸쪽에 돌려서 공격을 하기
		half_up,					// 26- Half up (i)
		half_damage,				// 27- 상체만 움직이는 damage
		half_die,					// 28- 상체만 움직이는 die
		max,						// 29-
	};
	
	public UnitController controller;
	
	/// <summary>
	/// One clip list per animation type, indexed by the integer value of AnimationType; a type with
	/// an empty list is skipped by SetAnimationForced.
	/// </summary>
	protected System.Collections.Generic.List<AnimationClip>[] animationClips;
	
	/// <summary>
	/// When not randomIndex, these pin the clip for idle, walk/half_walk and run, overriding any
	/// index passed in.
	/// </summary>
	protected int idleIndex = randomIndex;
	protected int walkIndex = randomIndex;
	protected int runIndex = randomIndex;
	
	public Animation thisAni;
	
	//reserved animation
	protected bool isReserveNextAnimation = false;
	/// <summary>
	/// Played by WaitForStopAnimation once the current clip's length has elapsed.
	/// </summary>
	protected AnimationType nextAnimationType;
	protected int nextAnimationIndex;

	//status
	public AnimationType currentAnimationType;
	public int currentAnimationIndex;
	public float currentAnimationLength;
	
	public bool isHalfBody;
	
	public virtual void Init(){}
	public virtual void Init(string weaponId){}
	
    public virtual void SetWeapon(int weaponCode){}
    public virtual void ShootRebound() {}
	
	/// <summary>
	/// Every type without a half_ prefix, such as run, comes back unchanged.
	/// </summary>
	public AnimationType ConvertAniTypeToFullBody(AnimationType type)
	{
		switch(type)
		{
		case AnimationType.half_idle:
			return AnimationType.idle;
		case AnimationType.half_walk:
			return AnimationType.walk;
		case AnimationType.half_attack:
			return AnimationType.attack;
		case AnimationType.half_up:
			return AnimationType.up;
		case AnimationType.half_damage:
			return AnimationType.damage;
		case AnimationType.half_die:
			return AnimationType.die;
		case AnimationType.half_idle_event:
			return AnimationType.idle_event;
		}
		
		return type;
	}
	
	public AnimationType ConvertAniTypeToHalfBody(AnimationType type)
	{
		switch(type)
		{
		case AnimationType.idle:
			return AnimationType.half_idle;
		case AnimationType.walk:
			return AnimationType.half_walk;
		case AnimationType.attack:
			return AnimationType.half_attack;
		case AnimationType.up:
			return AnimationType.half_up;
		case AnimationType.damage:
			return AnimationType.half_damage;
		case AnimationType.die:
			return AnimationType.half_die;
		case AnimationType.idle_event:
			return AnimationType.half_idle_event;
		}
		
		return type;
	}
	
	public void ReserveNextAnimation(AnimationType type, int index)
	{
		isReserveNextAnimation = true;
		nextAnimationType = type;
		nextAnimationIndex = index;
	}
	/// <summary>
	/// Defers only while a non-looping clip is playing, so a looping clip is interrupted at once; a
	/// second deferred call overwrites the first reservation.
	/// </summary>
	public void SetAnimation(AnimationType type, int index)
	{
		if(thisAni.clip != null && thisAni.clip.wrapMode != WrapMode.Loop)//loop가 아니면
		{
			if(thisAni.isPlaying)
			{
				ReserveNextAnimation(type, index);
				return;
			}
		}
		
		SetAnimationForced(type, index);
	}
	
	private IEnumerator WaitForStopAnimation(float delay)
	{
		// Started with the new clip's length, so this fires when that clip ends.
		yield return new WaitForSeconds(delay);
		
		if(controller.isDie)
			yield break;
		
		if(isReserveNextAnimation)
		{
			SetAnimationForced(nextAnimationType, nextAnimationIndex);
		}
	}
	
	public void SetAnimationForced(AnimationType type, int index)
	{
		// Only the owning view broadcasts, sending the type and index before half-body conversion
		// or index overrides, so each receiver applies its own settings; receivers do not
		// rebroadcast because the view is not theirs.
		if(GameData.stageInfo.isMultiplay && GameData.stageInfo.multiActive && networkView != null)
		{
			if(networkView.viewID.isMine)
			{
				networkView.RPC("RPCSetAnimationForced", RPCMode.Others, (int)type, index);
			}
		}
		
		isReserveNextAnimation = false;
		if(isHalfBody)
		{
			type = ConvertAniTypeToHalfBody(type);
		}
		
		int typeCode = (int)type;
		if(animationClips[typeCode].Count < 1)
			return;
		
		// These run after half-body conversion, so in half-body mode idle has become half_idle and
		// is not pinned, while half_walk still uses walkIndex.
		if(type == AnimationType.idle)
		{
			index = idleIndex;
		}
		else if(type == AnimationType.walk || type == AnimationType.half_walk)
		{
			index = walkIndex;
		}
		else if(type == AnimationType.run)
		{
			index = runIndex;	
		}
		
		// Example: with three clips and randomIndex, Random.Range(0, 3) yields 0, 1 or 2; a pinned
		// index of 5 falls back to 0 below.
		if(index == randomIndex)
		{
			index = Random.Range(0, animationClips[typeCode].Count);
		}
		
		if(index >= animationClips[typeCode].Count)
			index = 0;
		
		if(animationClips[typeCode] == null)
			return;
		
		if(animationClips[typeCode].Count < index + 1)
			return;
		
		AnimationClip clip = animationClips[typeCode][index];
		thisAni.clip = clip;
		// Rewinding makes a non-looping clip restart even when the same clip was already assigned.
		if(clip.wrapMode != WrapMode.Loop)
			thisAni.Rewind();
		
			// up, half_up and die snap straight to the clip; other types blend in over 0.1
			// seconds.
			if(type == AnimationType.up || type == AnimationType.half_up || type == AnimationType.die)
				thisAni.Play();
			else
				thisAni.CrossFade(clip.name, 0.1f);
		
		// The stored type is always the full-body form, whatever isHalfBody is.
		if(isHalfBody)
		{
			type = ConvertAniTypeToFullBody(type);
		}
		
		currentAnimationType = type;
		currentAnimationIndex = index;
		currentAnimationLength = clip.length;
		
		// The timer is restarted by name so only one wait is pending; none is started on an
		// inactive object.
		if(gameObject.active)
		{
			StopCoroutine("WaitForStopAnimation");
			StartCoroutine("WaitForStopAnimation", clip.length);
		}
	}
	
	/// <summary>
	/// Receiving end of the broadcast in SetAnimationForced.
	/// </summary>
	[RPC]
	void RPCSetAnimationForced(int typeCode, int index)
	{
		AnimationType type = (AnimationType)typeCode;
		
		SetAnimationForced(type, index);
	}
}

/*
 * Base MonoBehaviour for every unit kind: it holds stats, movement, facing, targeting, damage and
 * death, and registers itself in the UnitManager's per-type activated or deactivated lists.
 * Commands such as WalkTo, RunTo and RotateTo only set flags, a target position and an animation.
 * Update then moves and turns the unit each frame, but only while the current animation is walk,
 * run or run_shoot. Init must run once before use. Reset and Show bring a pooled unit back, and
 * Die, CoroutineDisappear and Hide retire it.
 */
using UnityEngine;
using System.Collections;

public abstract class UnitController : MonoBehaviour
{
    /// <summary>
    /// The values index UnitManager.ctrlActivated and ctrlDeactivated through the (int)unitType
    /// cast, so hero is 0, enemy 1, civilian 2 and soldier 3.
    /// </summary>
    public enum UnitType
    {
        hero,
        enemy,
        civilian,
        soldier,
        max,
    }

    public const int layerHero				= 20;
    public const int layerEnemy 			= 21;
    public const int layerSoldier			= 22;
    public const int layerNpc				= 23;
    public const int layerMultiEnemy		= 24;

    /// <summary>
    /// Each mask sets bit n for layer n, so this one covers layers 20 through 24 and equals
    /// 0x1F00000.
    /// </summary>
    public const int layerMaskAllUnit		= (1 << layerHero) | (1 << layerEnemy) | (1 << layerSoldier) | (1 << layerNpc) | (1 << layerMultiEnemy);
    public const int layerMaskEnemy  		= (1 << layerEnemy) | (1 << layerMultiEnemy);
    /// <summary>
    /// This mask sets the hero, soldier, npc and multi-enemy bits, which are layers 20, 22, 23 and
    /// 24.
    /// </summary>
    public const int layerMaskAlly  		= (1 << layerHero) | (1 << layerSoldier) | (1 << layerNpc) | (1 << layerMultiEnemy);
    public const int layerMaskMultiAllyTarget	= (1 << layerEnemy) | (1 << layerMultiEnemy);
    public const int layerMaskMultiEnemyTarget	= (1 << layerHero) | (1 << layerEnemy) | (1 << layerSoldier);
    public const int layerMaskDefault		= 1 << 0;

    public const float baseWalkSpeed 		= 4f;
    /// <summary>
    /// Passed to the NavMeshAgent as angularSpeed in WalkTo and RunTo, so the agent turns almost at
    /// once.
    /// </summary>
    public const float baseAngleSpeed 		= 3000f;
    const float multiSyncTime 				= 0.1f;

    public UnitManager unitManager;
    public UnitType unitType;
    public int unitIdentify;
    public int unitCode;

    public UnitAnimator animator;
    public Transform thisTran;

    public float health = 100f;
    public float maxHealth = 100f;
    public float defense;
    public float walkSpeed = 4f;
    public float runSpeed = 8f;
    public float boundRadius = 2f;
    public float boundheight = 2f;
    public Collider headCollider;

    public float attack = 20f;
    public float attackLength = 1f;
    public float attackSplash = 1f;
    public float attackCooltime = 1.5f;
    public float attackFar = 20f;
    public float attackFarLength = 1f;
    public float attackFarSplash = 0f;
    public float attackFarCooltime = 3f;

    public bool isMoving;
    public bool isRotating;
    public Vector3 targetPos;
    public bool isMoveable = true;
    public bool isDamaged = true;
    public bool isDie;
    public bool isRunMode;
    public bool isScare;
    public bool isShooting;
    public bool isFollowMode;
    public bool isBoss;
    public bool isActive;
    public bool isAttacking;
    public Vector3 dummyVector3 = Vector3.zero;
    public int flareCode;
    public float timeDie;

    public int dummyTag;
    public bool route;

    public int[] dropGems;

    public int team;

    public NavMeshAgent navAgent;
    /// <summary>
    /// Speed Update uses while isMoving. WalkTo sets it to walkSpeed and RunTo sets it to runSpeed.
    /// </summary>
    protected float moveSpeed = 4;
    /// <summary>
    /// Signed yaw in degrees still to turn, in the range -180 to 180. RotateTo sets it and Update
    /// counts it down toward zero.
    /// </summary>
    float rotateDir;
    public UnitController targetController;
    public int targetIdentify;	//targetController 레퍼런스가 중첩되어 잘못 참조될수 잇음, 인식용으로 사용

    [HideInInspector] public EffectManager effectManager;
    [HideInInspector] public ExtSoundManager soundManager;

    public class MultiSyncInfo
    {
        public Vector3 lastSync = Vector3.zero;
        public float syncDelay;
        public Vector3 destPos = Vector3.zero;
        public bool isMove;
        public float destLen;
        public Vector3 moveDir = Vector3.zero;
        public bool isRotate;
        public float rotAngle;
        public float rotSpeed;
        public Quaternion rotQuat = Quaternion.identity;
    }

    MultiSyncInfo multiSyncInfo = new MultiSyncInfo();

	public int multiUserLevel = 1;

    public static int lastIdentify = 0;

    protected UnitController()
    {
    }

    /// <summary>
    /// Caches the transform and animator, adds a Rigidbody if there is none, derives the bound
    /// sizes from the colliders, then marks the unit active and registers it. The root collider and
    /// a UnitAnimator must exist, or the bounds or isHalfBody access fails.
    /// </summary>
    public virtual void Init()
    {
        thisTran = transform;

        animator = gameObject.GetComponent<UnitAnimator>();

        if (rigidbody == null)
        {
            gameObject.AddComponent<Rigidbody>();
            // The added body is held to its height and kept from tipping over. The high drag makes
            // any pushes die out quickly.
            rigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
            rigidbody.mass = 1;
            rigidbody.drag = 10;
        }

        headCollider = gameObject.GetComponentInChildren<SphereCollider>();

        float xs = collider.bounds.size.x * 0.5f;
        float zs = collider.bounds.size.z * 0.5f;

        // Horizontal half-diagonal of the root collider's bounds. For bounds 2 wide and 2 deep, xs
        // = zs = 1, so the radius is about 1.41.
        boundRadius = Mathf.Sqrt(xs * xs + zs * zs);
        boundheight = collider.bounds.max.y;

        Collider[] array = gameObject.GetComponentsInChildren<Collider>();

        // boundheight ends as the highest world-space top of any collider on the unit or its
        // children. It is later used to place the health gauge.
        foreach (Collider col in array)
        {
            if (boundheight < col.bounds.max.y)
                boundheight = col.bounds.max.y;
        }

        if (animator.isHalfBody)
            boundheight = 0.7f;

        isActive = true;

        AddToActivatedUnit();
    }


    /// <summary>
    /// Reuses a pooled unit. It takes a fresh unitIdentify from the static counter, so any
    /// controller still targeting the old identity sees a mismatch in WaitForTarget and drops it.
    /// </summary>
    public void Reset()
    {
        unitIdentify = lastIdentify++;

        isDie = false;
        isMoving = false;
        isRotating = false;
        isActive = true;
        isAttacking = false;
        isMoveable = true;

        // The object is reactivated before the Rigidbody and NavMeshAgent are touched, since both
        // belong to it.
        gameObject.SetActiveRecursively(true);

        rigidbody.useGravity = true;

        if (navAgent != null)
            navAgent.enabled = true;

        health = maxHealth;

        ReleaseTarget();

        SetColliderActive(true);
        ForcedIdle();

        AddToActivatedUnit();
    }

    /// <summary>
    /// Remove then Add keeps exactly one entry for this unit in its activated list, however often
    /// this is called. The unit is also taken out of the deactivated list.
    /// </summary>
    void AddToActivatedUnit()
    {
        int index = (int)unitType;

        unitManager.ctrlActivated[index].Remove(this);
        unitManager.ctrlActivated[index].Add(this);

        unitManager.ctrlDeactivated[index].Remove(this);
    }

    /// <summary>
    /// This mirrors AddToActivatedUnit and leaves the unit listed once, only under deactivated.
    /// </summary>
    void RemoveFromActivatedUnit()
    {
        int index = (int)unitType;

        unitManager.ctrlActivated[index].Remove(this);

        unitManager.ctrlDeactivated[index].Remove(this);
        unitManager.ctrlDeactivated[index].Add(this);
    }

    /// <summary>
    /// Enemies never take this path. WalkTo and RunTo snap their facing instead.
    /// </summary>
    public void RotateTo(Vector3 pos)
    {
        if (!isMoveable)
            return;

        if(unitType == UnitType.enemy)
            return;

        if (isDie)
            return;

        Vector3 dir = pos - thisTran.position;

        Vector3 curDir = thisTran.forward;

        // eulerAngles.y lies in [0, 360). A larger value is turned into the shorter signed turn,
        // so 270 becomes -90, a quarter turn the other way.
        float angle =  Quaternion.FromToRotation(curDir, dir).eulerAngles.y;

        if (angle == 0)
            return;

        if (angle > 180)
            angle = -360 + angle;

        rotateDir = angle;

        isRotating = true;

        // Update only turns the unit while a walk, run or run_shoot animation plays, so a moving
        // animation is started here even though the unit may not travel.
        if (isRunMode)
            animator.SetAnimation(UnitAnimator.AnimationType.run, -1);
        else
            animator.SetAnimation(UnitAnimator.AnimationType.walk, -1);
    }

    /// <summary>
    /// Sets the destination and walk speed. Without a NavMeshAgent, Update moves the unit in a
    /// straight line. With one, the agent paths to pos and Update only watches for arrival.
    /// </summary>
    public void WalkTo(Vector3 pos, bool isRotate)
    {
        if (!isMoveable)
            return;

        if (isDie)
            return;

        targetPos = pos;
        isMoving = true;

        animator.SetAnimation(UnitAnimator.AnimationType.walk, -1);
        moveSpeed = walkSpeed;


        if (isRotate)
        {
            if (unitType == UnitType.enemy)
            {
                Vector3 dir = pos - thisTran.position;
                // The height difference is dropped so the unit turns only around the vertical
                // axis.
                dir.y = 0f;
                thisTran.rotation = Quaternion.LookRotation(dir);
            }
            else
            {
                RotateTo(pos);
            }
        }

        if (navAgent != null)
        {
            navAgent.destination = pos;
            navAgent.speed = walkSpeed;
            navAgent.angularSpeed = baseAngleSpeed;
            navAgent.Resume();
        }
    }

    /// <summary>
    /// Same flow as WalkTo but uses runSpeed and the run animation.
    /// </summary>
    public void RunTo(Vector3 pos, bool isRotate)
    {
        if (!isMoveable)
            return;

        if (isDie)
            return;

        targetPos = pos;
        isMoving = true;

        animator.SetAnimation(UnitAnimator.AnimationType.run, -1);
        moveSpeed = runSpeed;

        if (isRotate)
        {
            if (unitType == UnitType.enemy)
            {
                Vector3 dir = pos - thisTran.position;
                dir.y = 0f;
                thisTran.rotation = Quaternion.LookRotation(dir);
            }
            else
            {
                RotateTo(pos);
            }
        }

        if (navAgent != null)
        {
            navAgent.destination = pos;
            navAgent.speed = runSpeed;
            navAgent.angularSpeed = baseAngleSpeed;
            navAgent.Resume();
        }
    }

    public void SitDown()
    {
        if (isDie)
            return;

        isMoving = false;
        isRotating = false;
        animator.SetAnimationForced(UnitAnimator.AnimationType.sit, -1);
    }

    public void StandUp()
    {
        if (isDie)
            return;

        animator.SetAnimationForced(UnitAnimator.AnimationType.rise, -1);
        Idle();
    }

    /// <summary>
    /// Does nothing once the unit is dead or inactive. Otherwise it clears movement and turning,
    /// picks scare, idle_shoot or idle, and halts the agent. Setting speed to 0 here also tells
    /// Update to call Resume on the next move.
    /// </summary>
    public void Idle()
    {
        if (isDie)
            return;

        if (!isActive)
            return;

        isMoving = false;
        isRotating = false;
        if(isScare)
            animator.SetAnimation(UnitAnimator.AnimationType.scare, -1);
		else
        	animator.SetAnimation(isShooting ? UnitAnimator.AnimationType.idle_shoot : UnitAnimator.AnimationType.idle, -1);

        if (navAgent != null)
        {
            navAgent.speed = 0;
            navAgent.Stop(true);
        }

    }

    /// <summary>
    /// The idle_event animation is requested first, then Idle requests idle. The result depends on
    /// how UnitAnimator settles two requests in a row.
    /// </summary>
    public virtual void IdleEvent()
    {
        if (isDie)
            return;

        animator.SetAnimation(UnitAnimator.AnimationType.idle_event, -1);
        Idle();
    }

    public void ForcedIdle()
    {
        animator.SetAnimationForced(UnitAnimator.AnimationType.idle, -1);
    }

    /// <summary>
    /// Plays idle_event and, while the unit is active, keeps replaying it through WaitForIdleEvent.
    /// </summary>
    public void ForcedIdleEvent()
    {
        animator.SetAnimationForced(UnitAnimator.AnimationType.idle_event, -1);
        if(isActive)
            StartCoroutine("WaitForIdleEvent");
    }

    /// <summary>
    /// Replays idle_event once per clip length while the unit cannot move. As soon as isMoveable is
    /// true after a clip, it ends and forces idle, unless the unit has died.
    /// </summary>
    IEnumerator WaitForIdleEvent()
    {
        while (!isDie && isActive)
        {
            yield return new WaitForSeconds(animator.currentAnimationLength);

            if (isMoveable)
                break;

            if(!isDie && isActive)
                animator.SetAnimationForced(UnitAnimator.AnimationType.idle_event, -1);
        }

        if(!isDie)
            ForcedIdle();
    }

    public void Reload()
    {
        if (isDie)
            return;

        animator.SetAnimationForced(UnitAnimator.AnimationType.reload, -1);
        Idle();
    }

    /// <summary>
    /// Defense is subtracted from the power and each hit deals at least 1. A hit can then kill the
    /// unit or, if it is heavy enough, play the damage animation. Returns whether the unit is dead
    /// after this hit. A unit already dead on entry returns false.
    /// </summary>
    public virtual bool Damage(UnitController unitFrom, float power, Vector3 pos, bool isGun)
    {
        if (isDie)
            return false;

        power -= defense;

        // With power 3 and defense 5 the result is -2, which is clamped to 1. A unit therefore
        // always loses some health.
        if (power < 1)
            power = 1;

        health -= power;

        if (health <= 0)
        {
            Die();
        }
        else if(power / maxHealth > 0.2f)
        {
            if (unitType == UnitType.enemy)
            {
                // An enemy in the middle of its attack animation is not interrupted by the
                // stagger.
                if (animator.currentAnimationType != UnitAnimator.AnimationType.attack)
                    animator.SetAnimationForced(UnitAnimator.AnimationType.damage, -1);
            }
            else
            {
                animator.SetAnimationForced(UnitAnimator.AnimationType.damage, -1);
            }

            // After the damage clip, a moving unit resumes run_shoot, run or walk to match its
            // current mode, so Update keeps moving it. A still unit goes back to idle.
            if (isMoving || isRotating)
                animator.ReserveNextAnimation(isShooting == true ? UnitAnimator.AnimationType.run_shoot : (isRunMode == true) ? UnitAnimator.AnimationType.run : UnitAnimator.AnimationType.walk, -1);
            else
                Idle();
        }

        if (effectManager != null)
        {
            effectManager.Play(EffectManager.EffectType.bloodBurst, pos);

            if (unitType == UnitType.hero)
            {
                if(GameData.stageInfo.isMultiplay)
                {
                    if(GameData.stageInfo.isMultiAttack)
                    {
                        // 컨트롤하고 있는 캐릭만 피가 튀어야 한다.
                        if(StageMultiGame.self.heroController == this)
                            effectManager.Play(EffectManager.EffectType.heroBlood, Camera.mainCamera);
                    }
                    else
                    {
                        // 컨트롤하고 있는 캐릭만 피가 튀어야 한다.
                        if(StageMultiGameDefense.self.heroController == this)
                            effectManager.Play(EffectManager.EffectType.heroBlood, Camera.mainCamera);
                    }
                }
                else
                {
                    effectManager.Play(EffectManager.EffectType.heroBlood, Camera.mainCamera);
                }
            }
        }

        // The gauge value is a percentage. For example, 60 health out of 100 shows 60. The cast
        // assumes any unit of type enemy is an EnemyController.
        if(unitType == UnitType.enemy)
        {
			EnemyController enemyCtrl = this as EnemyController;
            enemyCtrl.uiEnemyDamage.ShowEnemyGauge(thisTran, boundheight, health * 100 / maxHealth);
        }
        else if(GameData.stageInfo.isMultiplay && team == 1)
        {
            StageMultiGame.self.procGame.uiEnemyDamage.ShowEnemyGauge(thisTran, boundheight, health * 100 / maxHealth);
        }

        return isDie;
    }

    /// <summary>
    /// Runs once per life. It is ignored while the unit is inactive or already dead, and Reset
    /// clears isDie for the next life.
    /// </summary>
    public virtual void Die()
    {
        if (!isActive)
            return;

        if (isDie)
            return;

        isDie = true;

        // Records the time since the level loaded at the moment of death.
        timeDie = Time.timeSinceLevelLoad;

        ReleaseTarget();

        if (navAgent != null)
        {
            navAgent.speed = 0;
            navAgent.Stop(true);
            navAgent.enabled = false;
        }

        animator.SetAnimationForced(UnitAnimator.AnimationType.die, -1);

        effectManager.Play(EffectManager.EffectType.bloodFloor, thisTran.position);

        // Gravity is turned off together with the colliders, likely so the body does not fall
        // through the ground it no longer collides with.
        rigidbody.useGravity = false;

        SetColliderActive(false);

        // Heroes stay where they fall. Every other unit sinks and is hidden by CoroutineDisappear.
        if (unitType == UnitType.hero)
        {
            effectManager.Play(EffectManager.EffectType.heroDie, Camera.mainCamera);
        }
        else
        {
            StartCoroutine("CoroutineDisappear");
        }

        if (unitType == UnitType.enemy)
        {
            EnemyController enemyCtrl = this as EnemyController;
            enemyCtrl.uiEnemyDamage.ShowEnemyGauge(thisTran, boundheight, health * 100 / maxHealth);
        }
        else if(GameData.stageInfo.isMultiplay && team == 1)
        {
            StageMultiGame.self.procGame.uiEnemyDamage.ShowEnemyGauge(thisTran, boundheight, health * 100 / maxHealth);
        }
    }

    /// <summary>
    /// Stores both the reference and its current unitIdentify, then restarts the tracking
    /// coroutine. Stopping first keeps only one WaitForTarget running. target must not be null.
    /// </summary>
    public virtual void SetTarget(UnitController target)
    {
        targetController = target;
        targetIdentify = target.unitIdentify;

        if (isActive)
        {
            StopCoroutine("WaitForTarget");
            StartCoroutine("WaitForTarget");
        }
    }

    public void ReleaseTarget()
    {
        targetController = null;
        targetIdentify = -1;
    }

    /// <summary>
    /// True only while a target is set and that target is not dead.
    /// </summary>
    public bool isTarget
    {
        get
        {
            return targetController != null && !targetController.isDie;
        }
    }

    /// <summary>
    /// Polls every 0.2 s. It drops the target and idles if the target is gone, was reset to a new
    /// identity, died or became inactive. Otherwise it keeps chasing the target's current position.
    /// </summary>
    IEnumerator WaitForTarget()
    {
        float loopTime = 0.2f;

        while (true)
        {
            if (isDie)
                yield break;

            if (targetController == null)
            {
                Idle();
                yield break;
            }

            if (targetController.unitIdentify != targetIdentify)
            {
                ReleaseTarget();
                Idle();
                yield break;
            }

            if (targetController.isDie)
            {
                isMoving = false;
                isRotating = false;

                ReleaseTarget();
                Idle();
                yield break;
            }

            if (!targetController.isActive)
            {
                isMoving = false;
                isRotating = false;
                ReleaseTarget();
                Idle();
                yield break;
            }

            // While the unit is held in place, the loop keeps the target and only waits.
            if (!isMoveable)
            {
                yield return new WaitForSeconds(0.2f);
                continue;
            }

            // The chase is only re-issued from idle or a locomotion animation, so attack, damage
            // or reload clips are not cut short.
            if (animator.currentAnimationType == UnitAnimator.AnimationType.idle
                || animator.currentAnimationType == UnitAnimator.AnimationType.walk
                || animator.currentAnimationType == UnitAnimator.AnimationType.run
                || animator.currentAnimationType == UnitAnimator.AnimationType.half_walk)
            {
                float near = 2f;
				float len = Vector3.Distance(targetController.thisTran.position, thisTran.position);

                // Follow mode stops at 4 units instead of 2. A follower 3 units from its target
                // keeps its place, while a chaser at the same distance keeps walking.
                if (isFollowMode)
                    near = 4f;

                if (len < near)
                {
                    Idle();
                }
                else
                {
                    if (isRunMode)
                        RunTo(targetController.thisTran.position, true);
                    else
                        WalkTo(targetController.thisTran.position, true);
                }
            }
            yield return new WaitForSeconds(loopTime);
        }
    }

    public virtual void PlayAttackSound()
    {

    }
    public virtual void Attack()
    {

    }

    /// <summary>
    /// Rises from the ground with colliders off. WaitForCreepOut turns them back on after the up
    /// clip.
    /// </summary>
    public void CreepOut()
    {
        SetColliderActive(false);

        animator.SetAnimationForced(UnitAnimator.AnimationType.up, -1);
        Idle();

        // The dust effect plays only when the unit starts below a height of 0.5.
        if (thisTran.position.y < 0.5f)
            effectManager.Play(EffectManager.EffectType.zombieUp, thisTran.position);

        StartCoroutine("WaitForCreepOut");
    }

    IEnumerator WaitForCreepOut()
    {
        yield return new WaitForSeconds(animator.currentAnimationLength);
        SetColliderActive(true);
    }

    /// <summary>
    /// Stopping WaitForCreepOut first keeps it from turning colliders back on in the middle of the
    /// jump.
    /// </summary>
    public void JumpDown(Vector3 pos)
    {
        if (isActive)
            StopCoroutine("WaitForCreepOut");

        animator.SetAnimationForced(UnitAnimator.AnimationType.jump, -1);
        Idle();

        SetColliderActive(false);

        if (isActive)
            StartCoroutine("WaitForJumpDown", pos);
    }

    /// <summary>
    /// Simple ballistic hop: 5 units/s upward and 5 units/s toward the target horizontally, with
    /// gravity of 30. The rise peaks after about 0.17 s. The horizontal speed is not tuned to reach
    /// destPos, only the landing height is matched.
    /// </summary>
    IEnumerator WaitForJumpDown(Vector3 destPos)
    {
        Vector3 curPos = thisTran.position;

        Vector3 dir = destPos - curPos;
        float g = 30f;
        dir.y = 0;
        dir.Normalize();
        Vector3 v = new Vector3(dir.x * 5f, 5f, dir.z * 5f);

        // If destPos is not below the start, the loop never runs and the unit is only snapped to
        // destPos.y.
        while (curPos.y > destPos.y)
        {
            yield return 1;

            v.y -= g * Time.deltaTime;
            curPos += v * Time.deltaTime;

            thisTran.position = curPos;

            if (curPos.y <= destPos.y)
                break;
        }

        // The last step can overshoot below the target height, so the height is clamped to
        // destPos.y exactly.
        curPos.y = destPos.y;
        thisTran.position = curPos;

        SetColliderActive(true);
    }

    /// <summary>
    /// Enables or disables the root collider and every collider under it, including headCollider.
    /// </summary>
    public void SetColliderActive(bool act)
    {
        if (collider != null)
            collider.enabled = act;

        Collider[] array = transform.GetComponentsInChildren<Collider>();

        foreach (Collider col in array)
            col.enabled = act;
    }

    virtual public void Shoot(Vector3 pos, Vector3 dir)
    {
    }
    virtual public void Shoot(UnitController target)
    {
    }

    /// <summary>
    /// Carries out the movement and turning flags each frame. Nothing happens while the unit cannot
    /// move or is scared.
    /// </summary>
    void Update()
    {
        if (!isMoveable)
            return;

        if(isScare)
            return;

        if (isMoving)
        {
            if (navAgent == null)
            {
                if (animator.currentAnimationType == UnitAnimator.AnimationType.walk
                    || animator.currentAnimationType == UnitAnimator.AnimationType.run_shoot
                    || animator.currentAnimationType == UnitAnimator.AnimationType.run)
                {
                    float passTime = Time.deltaTime;

                    Vector3 curPos = thisTran.position;

                    Vector3 dir = targetPos - curPos;
                    // Moves at moveSpeed units per second toward targetPos. At walkSpeed 4 and a
                    // 0.02 s frame, that is 0.08 units per frame. Arrival counts within 0.5 units.
                    dir = dir.normalized * moveSpeed;
                    thisTran.position += dir * passTime;

                    if (Vector3.Distance(targetPos, thisTran.position) < 0.5f)
                    {
                        isMoving = false;

                        if (!isRotating)
                        {
                            Idle();
                        }
                    }
                }
            }
            else
            {
                if (animator.currentAnimationType == UnitAnimator.AnimationType.walk
                    || animator.currentAnimationType == UnitAnimator.AnimationType.run_shoot
                    || animator.currentAnimationType == UnitAnimator.AnimationType.run)
                {
                    // Idle sets the agent speed to 0. Seeing that value here means the agent was
                    // halted and needs Resume.
                    if (navAgent.speed == 0)
                        navAgent.Resume();

                    if (navAgent.speed != moveSpeed)
                        navAgent.speed = moveSpeed;

                    // An agent-driven unit counts as arrived within 2 units, a wider margin than
                    // the 0.5 used for direct movement.
                    if (Vector3.Distance(targetPos, thisTran.position) < 2f)
                    {
                        isMoving = false;

                        if (!isRotating)
                        {
                            Idle();
                        }
                    }
                }
                else
                {
                    // When a non-locomotion clip such as damage or attack plays, the agent is
                    // halted. It resumes once a locomotion clip returns.
                    if (navAgent.enabled)
                    {
                        navAgent.speed = 0;
                        navAgent.Stop(true);
                    }
                }
            }
        }

        if (isRotating)
        {
            if (animator.currentAnimationType == UnitAnimator.AnimationType.walk
                || animator.currentAnimationType == UnitAnimator.AnimationType.run_shoot
                || animator.currentAnimationType == UnitAnimator.AnimationType.run)
            {
                // While the agent is moving the unit, it steers the facing itself. Manual turning
                // applies only without an agent or when the unit is standing still.
                if (navAgent == null || !isMoving)
                {
                    float passTime = Time.deltaTime;

                    float sign = Mathf.Sign(rotateDir);

                    // Turns at 360 degrees per second toward the remaining angle. For example,
                    // with 18 degrees left and a 0.1 s frame, the unit turns 36 degrees and 18 are
                    // still owed.
                    float mv = 360 * Time.deltaTime * sign;

                    rotateDir -= mv;

                    thisTran.rotation *= Quaternion.Euler(new Vector3(0f, mv, 0f));

                    // A sign flip means the last step overshot. Rotating by the now-opposite
                    // remainder cancels the excess, so the example above ends exactly on target.
                    if (sign != Mathf.Sign(rotateDir))
                    {
                        thisTran.rotation *= Quaternion.Euler(new Vector3(0f, rotateDir, 0f));
                        isRotating = false;

                        if (!isMoving)
                            Idle();
                    }
                }

            }
        }
    }

    /// <summary>
    /// Waits 2 s after death, then lowers the body 1 unit per second for 2 s, about 2 units in all,
    /// before hiding and deregistering it.
    /// </summary>
    IEnumerator CoroutineDisappear()
    {
        yield return new WaitForSeconds(2f);

        Vector3 curPos = thisTran.position;

        float disappearTime = 2f;

        Vector3 dir = new Vector3(0f, -1f, 0f);

        while (disappearTime > 0)
        {
            yield return 1;

            // Re-forces the die clip in case anything changed the animation while the body is
            // sinking.
            if (animator.currentAnimationType != UnitAnimator.AnimationType.die)
                animator.SetAnimationForced(UnitAnimator.AnimationType.die, -1);

            float passTime = Time.deltaTime;

            disappearTime -= passTime;
            thisTran.position += dir * passTime;
        }

        Hide();
    }

    /// <summary>
    /// Deactivates the whole object and moves the unit to the deactivated list. Show reverses this.
    /// </summary>
    public void Hide()
    {
        isActive = false;

        gameObject.SetActiveRecursively(false);
        RemoveFromActivatedUnit();
    }

    public void Show()
    {
        isActive = true;

        gameObject.SetActiveRecursively(true);
        AddToActivatedUnit();
    }
}

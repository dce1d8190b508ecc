/*
 * Drives one enemy unit in a stage: a target-chasing AI loop, attack timing, damage handling and
 * sound. SetTarget restarts the EnemyWaitForTarget coroutine, which checks the target every 0.2 s
 * and then either calls Attack, when the target is in range and the cooldown has passed, or walks
 * or runs toward it. Attack turns the unit, picks an attack animation index and starts
 * WaitForDamage. WaitForDamage looks that index up in the normal or boss timing tables and lands
 * melee hits or a thrown shot at the listed times. Damage and Die add sound, effects and kill
 * counting on top of the base unit, and in multiplayer they report kills and may switch the target
 * to the attacker.
 */
using System.Collections;
using UnityEngine;

public class EnemyController : UnitController
{
    /// <summary>
    /// Unit codes at or above this value use the boss timing table. The code minus this value
    /// selects the attackBoss row, so 1109 reads row 0 and 1110 reads row 1.
    /// </summary>
    const int bossStartCode = 1109;
    const float lastNormalEnemyCode = 1110f;

    /// <summary>
    /// Single hit time, in seconds after the attack starts, used instead of the tables when the
    /// animator is half-body; such attacks always take the melee path.
    /// </summary>
    const float halfAttackTime = 0.46f;

    /// <summary>
    /// Ranged normal enemies always use attack animation 3, the ranged row of attackNormalEnemy,
    /// and the AI loop gives them far range and far cooldown.
    /// </summary>
    public bool isRangeUnit;
    public bool isAttackHero = true;

    public UIEnemyDamage uiEnemyDamage;
    /// <summary>
    /// Cast to StageHumvee when a humvee shot lands with no target.
    /// </summary>
    public StageManager stageManager;
    public GameObject throwWeapon;
    public EnemySound.AudioData audioData;

    /// <summary>
    /// Timing for one attack animation. For melee, each attackTime entry is a hit moment in seconds
    /// from the attack start. For a ranged attack, entry 0 is when the shot leaves and entry 1 is
    /// when it would land at full attackFarLength, so ranged entries need at least two values.
    /// </summary>
    public class AttackInfo
    {
        public bool isRangeAttack;
        public float[] attackTime = { 0.5f, };

        public AttackInfo(bool range, float[] time)
        {
            isRangeAttack = range;
            attackTime = time;
        }
    }

    public class AttackInfoList
    {
        public AttackInfo[] info;
    }

    /// <summary>
    /// Indexed by a normal enemy's attack animation index: Attack picks 0 to 2 at random for melee
    /// units and 3 for ranged ones, which matches the one ranged row here.
    /// </summary>
    AttackInfo[] attackNormalEnemy = new AttackInfo[]
    {
    	new AttackInfo(false, new float[] {0.5f}),
    	new AttackInfo(false, new float[] {0.75f}),
    	new AttackInfo(false, new float[] {0.83f}), 
    	new AttackInfo(true, new float[] {0.83f, 1.0f}),
    };

    /// <summary>
    /// One row per boss code, counted from bossStartCode. Within a row, index 0 is used when
    /// isBossAttackFar is false and index 1 when it is true, as Attack chooses them.
    /// </summary>
    AttackInfo[][] attackBoss = new AttackInfo[][]
    {
        //mantis
        new AttackInfo[]
    	{
    		new AttackInfo(false, new float[] {0.5f}),
    		new AttackInfo(false, new float[] {0.83f}),
    	},

        //groduck close
        new AttackInfo[]
    	{
    		new AttackInfo(false, new float[] {0.95f}),
    		new AttackInfo(false, new float[] {1.33f, 1.44f, 1.55f, 1.66f}),
    	},

        //groduck far
        new AttackInfo[]
    	{
    		new AttackInfo(false, new float[] {0.95f}),
    		new AttackInfo(false, new float[] {1.33f, 1.44f, 1.55f, 1.66f}),
    	},

        //venkman close
        new AttackInfo[]
    	{
    		new AttackInfo(false, new float[] {0.93f}),
    		new AttackInfo(true, new float[] {0.83f, 1.53f}),
    	},

        //venkman far
        new AttackInfo[]
    	{
    		new AttackInfo(false, new float[] {0.93f}),
    		new AttackInfo(true, new float[] {0.83f, 1.53f}),
    	},

        //cricket close
        new AttackInfo[]
    	{
    		new AttackInfo(false, new float[] {0.63f}),
    		new AttackInfo(true, new float[] {1.1f, 1.6f}),
    	},

        //cricket far
        new AttackInfo[]
    	{
    		new AttackInfo(false, new float[] {0.63f}),
    		new AttackInfo(true, new float[] {1.1f, 1.6f}),
    	},

        //crab close
        new AttackInfo[]
    	{
    		new AttackInfo(false, new float[] {0.46f, 0.76f}),
    		new AttackInfo(true, new float[] {0.6f, 0.86f}),
    	},

        //crab far
        new AttackInfo[]
    	{
    		new AttackInfo(false, new float[] {0.46f, 0.76f}),
    		new AttackInfo(true, new float[] {0.6f, 0.86f}),
    	},

        //lobster close
        new AttackInfo[]
    	{
    		new AttackInfo(false, new float[] {0.76f}),
    		new AttackInfo(false, new float[] {0.76f}),
    	},

        //lobster far
        new AttackInfo[]
    	{
    		new AttackInfo(false, new float[] {0.76f}),
    		new AttackInfo(false, new float[] {0.76f}),
    	},

        //rhino close
        new AttackInfo[]
    	{
    		new AttackInfo(false, new float[] {0.85f}),
    		new AttackInfo(true, new float[] {0.83f, 1.27f}),
    	},

        //rhino far
        new AttackInfo[]
    	{
    		new AttackInfo(false, new float[] {0.85f}),
    		new AttackInfo(true, new float[] {0.83f, 1.27f}),
    	},

        //plunderedLord close
        new AttackInfo[]
    	{
    		new AttackInfo(false, new float[] {0.72f}),
    		new AttackInfo(false, new float[] {0.53f}),
    	},

        //plunderedLord far
        new AttackInfo[]
    	{
    		new AttackInfo(false, new float[] {0.72f}),
    		new AttackInfo(false, new float[] {0.53f}),
    	},

        //boss
        new AttackInfo[]
    	{
    		new AttackInfo(false, new float[] {0.54f}),
    		new AttackInfo(true, new float[] {1.4f, 1.53f}),
    	},
    };

#region move and attack process
    /// <summary>
    /// Dead units skip the idle event. The sound is keyed by the current animation index, and an
    /// index beyond the idle-event clips plays nothing.
    /// </summary>
    public override void IdleEvent()
    {
        if (isDie)
            return;

        base.IdleEvent();
        audioData.PlayIdleEvent(animator.currentAnimationIndex);
    }

    /// <summary>
    /// The death sound, the effect and the stage dead-enemy count happen only on the first call
    /// while the unit is alive; base.Die runs every time.
    /// </summary>
    public override void Die()
    {
        if (!isDie)
        {
            audioData.PlayDeath();
            if (monsterEffect != null)
                monsterEffect.PlayDie();

            GameData.stageInfo.deadEnemy++;
        }

        base.Die();
    }

    /// <summary>
    /// Plays the hurt sound only while alive, then lets the base class apply the damage; everything
    /// after that applies only in multiplayer.
    /// </summary>
    public override bool Damage(UnitController unitFrom, float power, Vector3 pos, bool isGun)
    {
        if (!isDie)
        {
            audioData.PlayDamage();
        }

        bool isKilled = base.Damage(unitFrom, power, pos, isGun);
        if (GameData.stageInfo.isMultiplay)
        {
            if (isKilled)
            {
                ReleaseTarget();
                // The kill is reported through the attack-mode or defense-mode multiplayer stage,
                // chosen by isMultiAttack.
                if (GameData.stageInfo.isMultiAttack)
                    StageMultiGame.self.SendKill(unitFrom, this);
                else
                    StageMultiGameDefense.self.SendKill(unitFrom, this);

            }
            else if (unitFrom != null)
            {
                if (isTarget)
                {
                    // Switches only when the attacker is more than 3 units closer than the current
                    // target. With the attacker at 5 and the target at 9, 5 + 3 = 8 < 9, so the
                    // attacker becomes the target; with the attacker at 6, 9 is not less than 9,
                    // so the target stays.
                    if (Vector3.Distance(unitFrom.thisTran.position, thisTran.position) + 3f < Vector3.Distance(targetController.thisTran.position, thisTran.position))
                    {
                        targetController = unitFrom;
                        targetIdentify = unitFrom.unitIdentify;
                    }
                }
                else
                {
                    // When isTarget is false, any hit that does not kill makes the attacker the
                    // target.
                    targetController = unitFrom;
                    targetIdentify = unitFrom.unitIdentify;
                }
            }
        }

        return isKilled;
    }

    /// <summary>
    /// Marks the next WaitForDamage run as aimed at the humvee. WaitForDamage clears the flag when
    /// it starts; if an attack animation is already playing, no run starts and the flag waits for
    /// the next attack.
    /// </summary>
    public void AttackToHumvee()
    {
        isAttackToHumvee = true;
        Attack();
    }


    /// <summary>
    /// Rolled after each boss attack and read by the next one. It selects boss animation index 1
    /// and makes the AI loop use far range and far cooldown.
    /// </summary>
    bool isBossAttackFar;
    bool isAttackToHumvee;
    /// <summary>
    /// A call made during an attack animation skips the turn, the animation and the damage
    /// coroutine, but still re-rolls the boss far mode and calls Idle.
    /// </summary>
    public override void Attack()
    {
        if (isDie) return;

        if (animator.currentAnimationType != UnitAnimator.AnimationType.attack)
        {
            //set direction
            if (targetController != null)
                targetPos = targetController.thisTran.position;
            // Y is zeroed so the unit only turns about the vertical axis.
            Vector3 dir = targetPos - thisTran.position;
            dir.y = 0f;

            thisTran.rotation = Quaternion.LookRotation(dir);

            //sprint attack index
            if (unitCode < bossStartCode)
            {
                // Random.Range with int arguments excludes the maximum, so melee enemies pick
                // index 0, 1 or 2 and never the ranged index 3.
                if (isRangeUnit)
                    animator.SetAnimationForced(UnitAnimator.AnimationType.attack, 3);  //madtitan
                else
                    animator.SetAnimationForced(UnitAnimator.AnimationType.attack, Random.Range(0, 3));
            }
            else
            {
                if (isBossAttackFar)
                    animator.SetAnimationForced(UnitAnimator.AnimationType.attack, 1);
                else
                    animator.SetAnimationForced(UnitAnimator.AnimationType.attack, 0);
            }

            if (monsterEffect != null)
                monsterEffect.PlayAttack(animator.currentAnimationIndex);

            // Damage is applied later by this coroutine, which reads the animation index set just
            // above.
            StartCoroutine("WaitForDamage");
        }

        //attack after target
        if (isBoss && attackFar > 0f)
        {
            // Random.Range(0, 10) returns 0 to 9, so the values 6 to 9 make the next boss attack
            // far, a 4 in 10 chance. A unit that never reaches this roll keeps isBossAttackFar
            // false.
            isBossAttackFar = Random.Range(0, 10) >= 6;
        }
        Idle();
    }

    /// <summary>
    /// Applies the damage for the attack that Attack just started, following the timing row for
    /// this unit and animation index. Melee rows split attack across their hit times and check
    /// reach at each hit. Ranged rows wait for the launch time, then a flight time scaled by
    /// distance, and deal attackFar once.
    /// </summary>
    IEnumerator WaitForDamage()
    {
        bool isRangeAttack = false;
        bool toHumvee = false;

        // The humvee flag is read and cleared once here, so it affects only this attack.
        if (isAttackToHumvee)
        {
            toHumvee = true;
            isAttackToHumvee = false;
        }
        float[] attackTime = { 0.5f, };
        if (animator.isHalfBody)
        {
            attackTime[0] = halfAttackTime;
        }
        else if (unitCode >= bossStartCode)
        {
            // Example: unitCode 1112 reads attackBoss row 3, then the entry for the current
            // animation index.
            int bossTypeIdx = unitCode - bossStartCode;
            isRangeAttack = attackBoss[bossTypeIdx][animator.currentAnimationIndex].isRangeAttack;
            attackTime = attackBoss[bossTypeIdx][animator.currentAnimationIndex].attackTime;           
        }
        else
        {
            isRangeAttack = attackNormalEnemy[animator.currentAnimationIndex].isRangeAttack;
            attackTime = attackNormalEnemy[animator.currentAnimationIndex].attackTime;
        }

        // Bosses play the attack sound at the start; normal enemies play it at launch or at each
        // hit below.
        if (unitCode >= bossStartCode)
            audioData.PlayAttack(animator.currentAnimationIndex);

        if (isRangeAttack)
        {
            float shootStart = attackTime[0];
            float shootFinish = attackTime[1];

            //wait for happen throw weapon
            float attackDelay = shootStart;
            // Humvee attacks aim at the stored targetPos; otherwise dest starts at the unit's own
            // position until a target is seen.
            Vector3 dest = thisTran.position;
            if (toHumvee)
            {
                dest = targetPos;
            }
            // Counts down the launch delay frame by frame, stopping if the unit dies and tracking
            // a moving target.
            while (attackDelay > 0f)
            {
                if (isDie) yield break;

                if (targetController != null)
                {
                    dest = targetController.thisTran.position;
                    Vector3 dir = targetPos - thisTran.position;
                    dir.y = 0f;
                    thisTran.rotation = Quaternion.LookRotation(dir);
                }

                yield return 1;
                attackDelay -= Time.deltaTime;
            }

            //enemy attack sound(normal enemy)
            if (unitCode < bossStartCode)
                audioData.PlayAttack(animator.currentAnimationIndex);

            //gather target position for real attack
            if (targetController != null)
                dest = targetController.thisTran.position;

            float targetLen = Vector3.Distance(dest, thisTran.position);
            float flyDuration = shootFinish - shootStart;
            // Flight time scales with distance against full range. A 0.83 to 1.53 row gives 0.7 s,
            // so a target 10 units away with attackFarLength 20 waits 0.35 s.
            float realAttackTime = flyDuration * targetLen / attackFarLength;

            //wait for finish attack
            yield return new WaitForSeconds(realAttackTime);

            // A humvee shot still lands after the thrower dies; any other shot is dropped.
            if (!toHumvee && isDie) yield break;

            if (targetController != null)
            {
                dest = targetController.thisTran.position;
                // The hit point is raised 1.6 units above the target's position.
                Vector3 impactPos = dest + new Vector3(0f, 1.6f, 0f);
                targetController.Damage(this, attackFar, impactPos, false);
            }
            else if (toHumvee)
            {
                // With no target, a humvee shot deals no damage and passes attackFar, truncated to
                // int, to ShakeCamera.
                StageHumvee stageHumvee = (StageHumvee)stageManager;
                if (stageHumvee != null)
                    stageHumvee.ShakeCamera((int)attackFar);
            }
        }
        else
        {
            // The total attack is split evenly: a four-hit row with attack 100 deals 25 for each
            // hit that connects.
            float realAttack = attack / attackTime.Length;
            float befTime = 0f;

            for (int i = 0; i < attackTime.Length; i++)
            {
                // The waits are the gaps between the listed times, so 1.33, 1.44, 1.55 and 1.66
                // become a wait of 1.33 and then three waits of 0.11.
                yield return new WaitForSeconds(attackTime[i] - befTime);
                if (isDie) yield break;

                //enemy attack sound(normal enemy)
                if (unitCode < bossStartCode)
                    audioData.PlayAttack(animator.currentAnimationIndex);

                //attack to target;
                if (targetController != null)
                {
                    Vector3 pos = targetController.thisTran.position;
                    float length = Vector3.Distance(thisTran.position, pos);

                    // Reach is both bound radii plus attackLength. A hit on a target out of reach
                    // is lost, but each later hit checks reach again.
                    float attackLen = boundRadius + targetController.boundRadius + attackLength;
                    if (length <= attackLen)
                    {
                        Vector3 impactPos = targetPos + new Vector3(0f, 1.6f, 0f);
                        targetController.Damage(this, realAttack, impactPos, false);
                    }
                }
                befTime = attackTime[i];
            }
        }
    }
#endregion move and attack process

#region AI
    /// <summary>
    /// Restarting EnemyWaitForTarget by name keeps a single AI loop per enemy; an inactive enemy
    /// only stores the target.
    /// </summary>
    public override void SetTarget(UnitController target)
    {
        targetController = target;
        if (target != null)
            targetIdentify = target.unitIdentify;

        if (isActive)
        {
            StopCoroutine("EnemyWaitForTarget");
            StartCoroutine("EnemyWaitForTarget");
        }
    }

    /// <summary>
    /// AI loop, run every 0.2 s. It ends on death or on a missing, dead or inactive target;
    /// otherwise it attacks when in range and off cooldown, or moves toward the target.
    /// </summary>
    IEnumerator EnemyWaitForTarget()
    {
        float loopTime = 0.2f;
        // Starting the cooldown clock here makes the first attack wait a full cooldown after
        // targeting.
        float coolTimeStart = Time.timeSinceLevelLoad;
        EnemyController enemyCtrl = this;

        while (true)
        {
            //enemy dead
            if (isDie)
                yield break;

            //no target
            if (targetController == null)
            {
                Idle();
                yield break;
            }
            else
            {
                // A dead or inactive target is released, and the unit stops moving and turning
                // before the loop ends.
                if (targetController.isDie)
                {
                    this.isMoving = false;
                    this.isRotating = false;
                    ReleaseTarget();
                    Idle();
                    yield break;
                }

                //target inactive
                if (!targetController.isActive)
                {
                    this.isMoving = false;
                    this.isRotating = false;
                    ReleaseTarget();
                    Idle();
                    yield break;
                }

                //can't move (damage, trap....)
                if (!isMoveable)
                {
                    // While the unit cannot move, both attacking and moving are skipped until it
                    // can.
                    yield return new WaitForSeconds(loopTime);
                    continue;
                }

                //my animaiton is not below code.
                if (animator.currentAnimationType == UnitAnimator.AnimationType.idle
                    || animator.currentAnimationType == UnitAnimator.AnimationType.walk
                    || animator.currentAnimationType == UnitAnimator.AnimationType.run
                    || animator.currentAnimationType == UnitAnimator.AnimationType.half_walk)
                {
                    // The far cooldown applies to ranged units and to bosses in far mode;
                    // everything else uses the normal cooldown. Both are measured from the last
                    // attack.
                    bool attackOk = true;
                    float passTime = Time.timeSinceLevelLoad - coolTimeStart;
                    if (enemyCtrl.isRangeUnit || isBossAttackFar)
                    {
                        if (passTime < enemyCtrl.attackFarCooltime)
                        {
                            attackOk = false;
                        }
                    }
                    else
                    {
                        if (passTime < enemyCtrl.attackCooltime)
                        {
                            attackOk = false;
                        }
                    }

                    //near length
                    bool isNear = false;
                    float len = Vector3.Distance(targetController.thisTran.position, thisTran.position);
                    // Example: attackLength 1.5 with bound radii 0.5 and 0.7 counts the target as
                    // near within 2.7 units.
                    float near = attackLength + boundRadius + targetController.boundRadius;

                    if (isRangeUnit || isBossAttackFar)
                        near = attackFarLength + boundRadius + targetController.boundRadius;

                    isNear = (len <= near);

                    //attack to target
                    bool isRealAttack = false;
                    // Enemy-type targets are chased but never attacked.
                    if (isNear && attackOk && targetController.unitType != UnitType.enemy)
                    {
                        Attack();
                        coolTimeStart = Time.timeSinceLevelLoad;
                        isRealAttack = true;
                        // Waits for the currentAnimationLength read right after Attack, and then
                        // the usual 0.2 s wait follows.
                        yield return new WaitForSeconds(animator.currentAnimationLength);
                    }

                    //move to target
                    if (!isNear && !isRealAttack)
                    {
                        if (isRunMode)
                            RunTo(targetController.thisTran.position, true);
                        else
                            WalkTo(targetController.thisTran.position, true);

                        // The move sound plays only when chasing a hero closer than 6 units; in
                        // multiplayer, that hero must also be the heroController of the active
                        // multiplayer stage.
                        if (GameData.stageInfo.isMultiplay)
                        {
                            if (targetController.unitType == UnitType.hero && len < 6f)
                            {
                                if (GameData.stageInfo.isMultiAttack)
                                {
                                    if (StageMultiGame.self.heroController == targetController)
                                        audioData.PlayMove();
                                }
                                else
                                {
                                    if (StageMultiGameDefense.self.heroController == targetController)
                                        audioData.PlayMove();
                                }
                            }
                        }
                        else
                        {
                            //play enemy run sound
                            if (targetController.unitType == UnitType.hero && len < 6f)
                            {
                                audioData.PlayMove();
                            }
                        }
                    }
                }
            }
            yield return new WaitForSeconds(loopTime);
        }
    }
#endregion AI

    /// <summary>
    /// Optional effect player; Attack and Die check it for null.
    /// </summary>
    public MonsterEffect monsterEffect;
}

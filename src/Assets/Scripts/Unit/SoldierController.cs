/*
 * Runs one soldier's combat. A repeating AI coroutine engages a nearby enemy turret or picks a
 * unit target, chases it or walks to a destination, and launches attacks. Shoot and ShootTurret
 * aim, then hand off to WaitForShoot and WaitForShootTurret, which deal damage once turning ends.
 * Attack and AttackTurret start the attack animation, and WaitForDamage and WaitForDamageTurret
 * deal damage on a per-animation hit schedule. Damage plays sounds, records the attacker for
 * survive mode and, in multiplayer, reports kills and retargets. Coroutines are started and
 * stopped by name, so restarting the AI keeps a single loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoldierController : UnitController
{
    /// <summary>
    /// This is the height at which line-of-sight rays are cast, the upper bound of the random shot
    /// height, and the lift added to a turret's center for melee hits.
    /// </summary>
    private const float shootHeightOffset = 1.8f;
    /// <summary>
    /// Bit mask of layers 21 and 24, used for target search and splash whenever the multiplayer
    /// enemy-layer mask does not apply.
    /// </summary>
    private const int unitTargetMask = (1 << 21) | (1 << 24);
    /// <summary>
    /// Only layer 0 blocks shots in CheckShootObstacle.
    /// </summary>
    private const int obstacleMask = 1;

    public bool isRangeUnit = false;
    public bool isLauncher = false;

    private UnitController shootTarget = null;
    public Vector3 destPos;
    /// <summary>
    /// Starts true, so a unit whose destination was never set never runs anywhere. SetDestPos and
    /// LoopAttackAI update it with a 0.5-unit tolerance.
    /// </summary>
    private bool reachedDest = true;

    /// <summary>
    /// Set by StartSurviveAI and never cleared here. With no target, the loop then only retaliates
    /// against the last attacker instead of searching the area.
    /// </summary>
    private bool isSurviveMode = false;
    /// <summary>
    /// haveDamaged and damageFromController hold the latest hit from Damage until the survive-mode
    /// branch of LoopAttackAI consumes them. The attacker stored can be null.
    /// </summary>
    private bool haveDamaged = false;
    private UnitController damageFromController = null;
    public int regenCount = 0;

    /// <summary>
    /// Hit schedule per attack animation, indexed by animator.currentAnimationIndex. Each entry is
    /// the time in seconds after the attack starts when damage lands, and attack is split evenly
    /// over the entries. Both variants here land one hit at 0.5 s.
    /// </summary>
    private float[][] soldier0AttackTime = {
        new float[] { 0.5f },
        new float[] { 0.5f }
    };
    /// <summary>
    /// Single hit time in seconds that replaces the schedule for launcher units.
    /// </summary>
    private float soldier3AttackTime = 2.3f;

    /// <summary>
    /// The turret last aimed at by ShootTurret; WaitForShootTurret reads it after the turn
    /// finishes.
    /// </summary>
    private TurretControl shootTurret = null;

    /// <summary>
    /// The death sound plays only while isDie is still false; base.Die runs on every call.
    /// </summary>
    public override void Die()
    {
        if (!isDie)
        {
            soundManager.Play(ExtSoundManager.Effect3D.efs_soldier_death, thisTran.position);
        }
        base.Die();
    }

    /// <summary>
    /// Returns whether base.Damage reports this hit as fatal; in tutorial mode nothing happens and
    /// false is returned. In multiplayer, a kill releases this unit's target and is sent to the
    /// attack or defense game. A survived hit may retarget: an existing target is swapped for the
    /// attacker only when the attacker is more than 3 units closer. For example, an attacker at 5
    /// with the target at 9 switches (5 + 3 &lt; 9), but an attacker at 6 does not. With no target,
    /// the attacker is taken directly.
    /// </summary>
    public override bool Damage(UnitController unitFrom, float power, Vector3 pos, bool isGun)
    {
        if (GameData.playerData.tutorialMode) return false;
        if (!isDie)
        {
            if (soundManager == null)
            {
                Debug.Log(this);
            }
            else
            {
                soundManager.Play(ExtSoundManager.Effect3D.efs_soldier_damage, thisTran.position);
            }
        }
        // Recorded on every hit, fatal or not, even when unitFrom is null.
        damageFromController = unitFrom;
        haveDamaged = true;
        bool isDead = base.Damage(unitFrom, power, pos, isGun);
        if (GameData.stageInfo.isMultiplay)
        {
            if (isDead)
            {
                ReleaseTarget();
                if (GameData.stageInfo.isMultiAttack)
                {
                    StageMultiGame.self.SendKill(unitFrom, this);
                }
                else
                {
                    StageMultiGameDefense.self.SendKill(unitFrom, this);
                }
            }
            else
            {
                if (unitFrom != null)
                {
                    if (isTarget)
                    {
                        if (Vector3.Distance(unitFrom.thisTran.position, thisTran.position) + 3f < Vector3.Distance(targetController.thisTran.position, thisTran.position))
                        {
                            targetController = unitFrom;
                            targetIdentify = unitFrom.unitIdentify;
                        }
                    }
                    else
                    {
                        targetController = unitFrom;
                        targetIdentify = unitFrom.unitIdentify;
                    }
                }
            }
        }
        return isDead;
    }

    /// <summary>
    /// Sets the run target for LoopAttackAI. The unit counts as arrived at once if it is already
    /// within 0.5 units. Otherwise the loop runs it there whenever it has no target and is not
    /// moving.
    /// </summary>
    public void SetDestPos(Vector3 pos)
    {
        destPos = pos;
        reachedDest = (Vector3.Distance(thisTran.position, pos) < 0.5f);
    }

    /// <summary>
    /// Ignored for an inactive unit, and stopping the named coroutine first keeps one loop running.
    /// With waitDest true, the loop neither attacks nor searches for units until the destination is
    /// reached, though it still engages turrets.
    /// </summary>
    public void StartAttackAI(bool waitDest)
    {
        if (isActive)
        {
            StopCoroutine("LoopAttackAI");
            StartCoroutine("LoopAttackAI", waitDest);
        }
    }

    /// <summary>
    /// Clears isShooting and idles. Shot or damage coroutines already started run separately and
    /// are not stopped by this.
    /// </summary>
    public void StopAttackAI()
    {
        if (isActive)
        {
            isShooting = false;
            StopCoroutine("LoopAttackAI");
            Idle();
        }
    }

    /// <summary>
    /// Each pass runs every 0.25 s, or is paced by the attack cooldown after an attack. It first
    /// engages a visible enemy turret in multiplayer until the turret falls. Once free, it
    /// validates, attacks or chases the current target, or picks a new one. Finally it walks toward
    /// destPos when idle. Each wait is followed by an isDie check so a dead unit ends the loop.
    /// </summary>
    private IEnumerator LoopAttackAI(bool waitDest)
    {
        float lastAttackTime = Time.timeSinceLevelLoad;
        // attLen is reach from this unit's center; targets add their own boundRadius on top. For
        // example, attackLength 10 and boundRadius 0.5 give a reach of 10.5 and a ranged search
        // radius of 13.65. Melee units always search 15.
        float attLen = attackLength + boundRadius;
        float seekLen = isRangeUnit ? attLen * 1.3f : 15f;
        while (true)
        {
            bool isAttacked = false;
            if (isDie) yield break;

            if (GameData.stageInfo.isMultiplay)
            {
                // FindTurret returns null outside multiplayer attack mode, so this block then does
                // nothing.
                TurretControl turret = FindTurret(attLen + TurretControl.boundRadius);
                if (turret != null && turret.health > 0f && !isDie)
                {
                    // A turret hidden behind layer-0 geometry is skipped, and the loop falls
                    // through to unit targeting.
                    bool isLook = !CheckShootObstacle(thisTran.position, turret.center);
                    if (isLook)
                    {
                        // These inner loops hold the AI until the turret or this unit dies. Ranged
                        // non-launcher units fire in the middle of each cooldown; the others
                        // repeat AttackTurret every full cooldown.
                        if (isRangeUnit && !isLauncher)
                        {
                            if (!isDie && turret.health > 0f)
                            {
                                Idle();
                            }
                            while (!isDie && turret.health > 0f)
                            {
                                yield return new WaitForSeconds(attackCooltime * 0.5f);
                                if (isDie) yield break;
                                ShootTurret(turret);
                                yield return new WaitForSeconds(attackCooltime * 0.5f);
                            }
                        }
                        else
                        {
                            if (!isDie && turret.health > 0f)
                            {
                                Idle();
                            }
                            while (!isDie && turret.health > 0f)
                            {
                                AttackTurret(turret);
                                yield return new WaitForSeconds(attackCooltime);
                                if (isDie) yield break;
                            }
                        }
                    }
                }
            }

            if (isDie) yield break;

            if (waitDest == false || reachedDest == true)
            {
                // Nothing new is decided while an attack animation plays, so a running melee or
                // launcher attack is not interrupted.
                if (animator.currentAnimationType != UnitAnimator.AnimationType.attack)
                {
                    // A target is dropped when its controller's unitIdentify no longer equals the
                    // identity stored when it was chosen.
                    if (isTarget && targetIdentify != targetController.unitIdentify)
                    {
                        ReleaseTarget();
                    }
                    if (isTarget)
                    {
                        if (isRangeUnit && !isLauncher)
                        {
                            bool isLook = false;
                            // A ranged shot needs the target within attLen plus its radius and a
                            // clear ray. It fires half a cooldown after idling, and a full
                            // cooldown passes before the next pass.
                            if (Vector3.Distance(targetController.thisTran.position, thisTran.position) < (attLen + targetController.boundRadius))
                            {
                                isLook = !CheckShootObstacle(thisTran.position, targetController.thisTran.position);
                            }
                            if (isLook)
                            {
                                Idle();
                                animator.SetAnimationForced(UnitAnimator.AnimationType.idle_shoot, -1);

                                if (isRangeUnit)
                                {
                                    yield return new WaitForSeconds(attackCooltime * 0.5f);
                                    if (isDie) yield break;
                                    Shoot(targetController);
                                    yield return new WaitForSeconds(attackCooltime * 0.5f);
                                    isAttacked = true;
                                }
                            }
                            else if (targetController.thisTran.position.y < 0.1f)
                            {
                                // Only targets below 0.1 height are chased, along the ground. A
                                // raised target that is out of range or out of sight is neither
                                // attacked nor followed.
                                Vector3 pos = targetController.thisTran.position;
                                pos.y = 0f;
                                RunTo(pos, true);
                            }
                        }
                        else
                        {
                            // Melee units only need range; launchers also need a clear ray.
                            bool isLook = false;
                            if (Vector3.Distance(targetController.thisTran.position, thisTran.position) < (attLen + targetController.boundRadius))
                            {
                                isLook = true;
                                if (isLauncher)
                                {
                                    isLook = !CheckShootObstacle(thisTran.position, targetController.thisTran.position);
                                }
                            }
                            if (isLook)
                            {
                                Attack(targetController);
                                yield return new WaitForSeconds(attackCooltime);
                                isAttacked = true;
                            }
                            else if (targetController.thisTran.position.y < 0.1f)
                            {
                                Vector3 pos = targetController.thisTran.position;
                                pos.y = 0f;
                                RunTo(pos, true);
                            }
                        }
                    }
                    else if (isSurviveMode)
                    {
                        // Survive mode never searches: it adopts the last attacker once per
                        // recorded hit. The flag is cleared even if that attacker was null.
                        if (haveDamaged)
                        {
                            targetController = damageFromController;
                            if (damageFromController != null)
                            {
                                targetIdentify = damageFromController.unitIdentify;
                            }
                            haveDamaged = false;
                        }
                    }
                    else
                    {
                        // Multiplayer units on the enemy layer search with
                        // layerMaskMultiEnemyTarget; all others use unitTargetMask.
                        Collider[] nearEnemyColls = new Collider[0];
                        if (GameData.stageInfo.isMultiplay)
                        {
                            if (gameObject.layer == layerMultiEnemy)
                            {
                                nearEnemyColls = Physics.OverlapSphere(thisTran.position, seekLen,
                                    layerMaskMultiEnemyTarget);
                            }
                            else
                            {
                                nearEnemyColls = Physics.OverlapSphere(thisTran.position, seekLen,
                                    unitTargetMask);
                            }
                        }
                        else
                        {
                            nearEnemyColls = Physics.OverlapSphere(thisTran.position, seekLen,
                                unitTargetMask);
                        }

                        // Keeps the nearest collider whose root UnitController is active, alive
                        // and has isDamaged set; controllers with isDamaged false are skipped. In
                        // multiplayer attack mode, enemy-type candidates must also already be
                        // within attLen plus their radius. The distance test runs before the
                        // component lookup, so farther colliders are never examined.
                        float minDist = float.MaxValue;
                        UnitController target = null;
                        if (nearEnemyColls != null && nearEnemyColls.Length > 0)
                        {
                            foreach (Collider coll in nearEnemyColls)
                            {
                                Vector3 pos = coll.transform.position;
                                float len = Vector3.Distance(thisTran.position, pos);
                                if (GameData.stageInfo.isMultiplay && GameData.stageInfo.isMultiAttack)
                                {
                                    if (len < minDist)
                                    {
                                        UnitController ctrl =
                                            coll.transform.root.GetComponent<UnitController>();
                                        if (ctrl != null && ctrl.isActive && !ctrl.isDie)
                                        {
                                            if (ctrl.isDamaged == false)
                                            {
                                                continue;
                                            }
                                            if (ctrl.unitType == UnitType.enemy)
                                            {
                                                if (isRangeUnit)
                                                {
                                                    if (len > attLen + ctrl.boundRadius) continue;
                                                }
                                                else
                                                {
                                                    if (len > attLen + ctrl.boundRadius) continue;
                                                }
                                            }
                                            minDist = len;
                                            target = ctrl;
                                        }
                                    }
                                }
                                else if (len < minDist)
                                {
                                    UnitController ctrl = coll.transform.root.GetComponent<UnitController>();
                                    if (ctrl != null && ctrl.isActive && !ctrl.isDie)
                                    {
                                        if (ctrl.isDamaged == false)
                                        {
                                            continue;
                                        }
                                        minDist = len;
                                        target = ctrl;
                                    }
                                }
                            }
                            // If nothing qualifies, the target state is left as it was.
                            if (target != null)
                            {
                                targetController = target;
                                targetIdentify = target.unitIdentify;
                            }
                        }
                    }
                }
            }

            if (isDie) yield break;

            // Moves only with no target and no movement under way. Arrival is rechecked first with
            // the same 0.5 tolerance as SetDestPos.
            if (reachedDest == false && !isTarget && !isMoving)
            {
                reachedDest = (Vector3.Distance(thisTran.position, destPos) < 0.5f);
                if (reachedDest == false)
                {
                    RunTo(destPos, true);
                }
            }
            // After an attack, the cooldown waits have already paced the loop, so the 0.25 s poll
            // is skipped.
            if (isAttacked == false)
            {
                yield return new WaitForSeconds(0.25f);
            }
        }
    }

    /// <summary>
    /// Returns the first live turret of the opposing team, in array order, whose center is within
    /// range, which is not necessarily the nearest. Team 0 looks at index 1, and any other team
    /// looks at index 0. Outside multiplayer attack mode it returns null.
    /// </summary>
    private TurretControl FindTurret(float range)
    {
        if (!GameData.stageInfo.isMultiAttack)
        {
            return null;
        }
        int target = 0;
        if (team == 0) target = 1;

        TurretControl[] turrets = StageMultiGame.self.turretCtrl[target];
        foreach (TurretControl turret in turrets)
        {
            if (turret.health > 0f)
            {
                if (Vector3.Distance(turret.center, thisTran.position) < range)
                {
                    return turret;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// True when any layer-0 collider lies on the line between the two points, both raised by
    /// shootHeightOffset so ground points test at body height. The direction is taken before
    /// raising, which gives the same result because both ends rise equally.
    /// </summary>
    private bool CheckShootObstacle(Vector3 fromPos, Vector3 toPos)
    {
        Vector3 fromPos2 = fromPos;
        Vector3 toPos2 = toPos;
        Vector3 shootDir = (toPos2 - fromPos2).normalized;
        fromPos2.y += shootHeightOffset;
        toPos2.y += shootHeightOffset;
        Ray ray = new Ray(fromPos2, shootDir);
        RaycastHit[] hits = Physics.RaycastAll(ray, Vector3.Distance(fromPos2, toPos2), obstacleMask);
        return (hits != null && hits.Length > 0);
    }

    /// <summary>
    /// Works like StartAttackAI with waitDest false, but first switches the loop into survive mode.
    /// </summary>
    public void StartSurviveAI()
    {
        if (isActive)
        {
            isSurviveMode = true;
            StopCoroutine("LoopAttackAI");
            StartCoroutine("LoopAttackAI", false);
        }
    }

    /// <summary>
    /// Aims at a random point on the target: 0.5 to 1.8 up and up to 0.2 off in x and z. The unit
    /// faces that point only horizontally. Damage is dealt later by WaitForShoot after the turn.
    /// During the damage animation the shot is cancelled instead.
    /// </summary>
    public override void Shoot(UnitController target)
    {
        if (isDie) return;
        if (target == null) return;
        if (animator.currentAnimationType == UnitAnimator.AnimationType.damage)
        {
            isShooting = false;
            return;
        }

        isShooting = true;
        Vector3 rand = target.thisTran.position;
        rand.y += Random.Range(0.5f, shootHeightOffset);
        rand.x += Random.Range(-0.2f, 0.2f);
        rand.z += Random.Range(-0.2f, 0.2f);
        shootTarget = target;

        Vector3 dir = rand - thisTran.position;
        dir.y = 0f;
        thisTran.rotation = Quaternion.LookRotation(dir);

        // Started only on an active GameObject, since Unity cannot run coroutines on inactive
        // ones.
        if (gameObject.active) StartCoroutine("WaitForShoot", rand);
    }

    /// <summary>
    /// If the target dies while this unit is turning, the shot ends with no damage; otherwise
    /// damage lands at the aim point chosen in Shoot. In multiplayer, the boosted team's attack is
    /// scaled by attackRate percent when above 100; for example, attack 20 at rate 150 deals 30.
    /// Rates of 100 or less leave it unchanged. Only single-player releases the target on a kill
    /// here.
    /// </summary>
    private IEnumerator WaitForShoot(Vector3 destPos)
    {
        while (isRotating)
        {
            if (shootTarget.isDie) yield break;
            yield return 1;
        }

        if (animator.currentAnimationType == UnitAnimator.AnimationType.damage)
        {
            isShooting = false;
            yield break;
        }

        if (shootTarget != null && shootTarget != this)
        {
            if (shootTarget.isDie == false)
            {
                animator.SetAnimationForced(UnitAnimator.AnimationType.attack, -1);
                animator.SetAnimation(UnitAnimator.AnimationType.idle_shoot, -1);
                if (GameData.stageInfo.isMultiplay)
                {
                    float realAttack = attack;
                    if (team == StageMultiGame.attackRateTeam && StageMultiGame.attackRate > 100)
                    {
                        realAttack = realAttack * (StageMultiGame.attackRate/100.0f);
                    }
                    shootTarget.Damage(this, realAttack, destPos, true);
                }
                else
                {
                    var dead = shootTarget.Damage(this, attack, destPos, true);
                    if (dead)
                    {
                        ReleaseTarget();
                    }
                }
                // The cast requires the animator to be a SoldierAnimator. The muzzle effect and
                // sound play only when it has a dummyBullet.
                Transform dummyBullet = ((SoldierAnimator) animator).dummyBullet;
                if (dummyBullet != null)
                {
                    Vector3 bulletPos = dummyBullet.position;
                    effectManager.Play(EffectManager.EffectType.pistolFire, dummyBullet);
                    if (unitCode == 1302)
                    {
                        soundManager.Play(ExtSoundManager.Effect3D.efs_soldier_attack, bulletPos);
                    }
                    else
                    {
                        soundManager.Play(ExtSoundManager.Effect3D.efs_soldier_attack3, bulletPos);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts a melee or launcher attack only when one is not already playing; WaitForDamage deals
    /// the damage later. With a null target, the unit still faces the previous targetPos, but no
    /// damage coroutine starts. Unlike Shoot, the facing includes the height difference. Idle is
    /// called in every case.
    /// </summary>
    public void Attack(UnitController target)
    {
        if (isDie) return;
        if (animator.currentAnimationType != UnitAnimator.AnimationType.attack)
        {
            if (target != null)
            {
                targetPos = target.thisTran.position;
            }
            thisTran.rotation = Quaternion.LookRotation(targetPos - thisTran.position);
            animator.SetAnimationForced(UnitAnimator.AnimationType.attack, -1);
            if (target != null)
            {
                StartCoroutine("WaitForDamage", target);
            }
        }

        Idle();
    }

    /// <summary>
    /// Waits through the hit schedule, each wait being the gap from the previous hit; hits at 0.5
    /// and 0.8 would wait 0.5, then 0.3. Power per hit is attack divided by the schedule length,
    /// taken before a launcher swaps in its single 2.3 s hit. With the current one-entry schedules,
    /// each hit carries full attack. At each hit the target must still be within both radii plus
    /// attackLength, inclusive, or that hit deals nothing.
    /// </summary>
    private IEnumerator WaitForDamage(UnitController target)
    {
        float[] attackTime = soldier0AttackTime[animator.currentAnimationIndex];
        float realAttack = attack / attackTime.Length;
        float befTime = 0f;

        if (isLauncher)
        {
            attackTime = new float[] { soldier3AttackTime };
        }

        for (int i = 0; i < attackTime.Length; i++)
        {
            yield return new WaitForSeconds(attackTime[i] - befTime);
            if (isDie) yield break;

            if (isLauncher)
            {
                effectManager.Play(EffectManager.EffectType.soldierLauncher,
                    ((SoldierAnimator) animator).dummyLauncher.transform.position);
                effectManager.Play(EffectManager.EffectType.soldierLauncherTail, ((SoldierAnimator) animator).dummyLauncher);
                soundManager.Play(ExtSoundManager.Effect3D.efs_soldier_attack4,
                    ((SoldierAnimator) animator).dummyLauncher.transform.position);
            }

            if (target != null)
            {
                Vector3 pos = target.thisTran.position;
                float length = Vector3.Distance(thisTran.position, pos);
                float attackLen = boundRadius + target.boundRadius + attackLength;
                if (length <= attackLen)
                {
                    // The hit point uses targetPos saved when the attack began, not the target's
                    // current position. It is raised 0.3 for half-body models and 1.6 otherwise.
                    Vector3 brokenPos = targetPos + new Vector3(0, target.animator.isHalfBody ? 0.3f : 1.6f, 0);
                    if (isLauncher)
                    {
                        // The projectile flies for distance × 0.5 / 30 seconds, so 24 units gives
                        // 0.4 s. It then explodes at ground level with a 4-unit splash.
                        float flyLen = Vector3.Distance(thisTran.position, targetPos);
                        yield return new WaitForSeconds(flyLen * 0.5f / 30);
                        if (isDie) yield break;
                        brokenPos.y = 0;
                        effectManager.Play(EffectManager.EffectType.boom, brokenPos);

                        // Several colliders of one unit share a root controller, so the list keeps
                        // each unit once and damages it a single time. The target is hurt only if
                        // it lies inside the sphere.
                        List<UnitController> splashUnit = new List<UnitController>();
                        Collider[] colls;
                        if (GameData.stageInfo.isMultiplay)
                        {
                            if (gameObject.layer == layerMultiEnemy)
                            {
                                colls = Physics.OverlapSphere(brokenPos, 4f, layerMaskMultiEnemyTarget);
                            }
                            else
                            {
                                colls = Physics.OverlapSphere(brokenPos, 4f, unitTargetMask);
                            }
                        }
                        else
                        {
                            colls = Physics.OverlapSphere(brokenPos, 4f, unitTargetMask);
                        }
                        foreach (Collider coll in colls)
                        {
                            var ctl = coll.transform.root.GetComponent<UnitController>();
                            if (ctl != null && ctl.isActive && !ctl.isDie)
                            {
                                if (splashUnit.Find(a => a == ctl) == null)
                                    splashUnit.Add(ctl);
                            }
                        }
                        foreach (UnitController unit in splashUnit)
                        {
                            Vector3 vPos = unit.thisTran.position + new Vector3(0f, unit.animator.isHalfBody ? 0.3f : 1.6f, 0f);
                            if (GameData.stageInfo.isMultiplay)
                            {
                                float unitAttack = realAttack;
                                if (team == StageMultiGame.attackRateTeam && StageMultiGame.attackRate > 100)
                                {
                                    unitAttack = realAttack * (StageMultiGame.attackRate/100.0f);
                                }
                                unit.Damage(this, unitAttack, vPos, false);
                            }
                            else
                            {
                                var dead = unit.Damage(this, realAttack, vPos, false);
                                // In single-player, the target is released only if the splash
                                // killed it.
                                if (unit == target && dead)
                                {
                                    ReleaseTarget();
                                }
                            }
                        }
                    }
                    else
                    {
                        if (GameData.stageInfo.isMultiplay)
                        {
                            if (team == StageMultiGame.attackRateTeam && StageMultiGame.attackRate > 100)
                            {
                                realAttack = realAttack * (StageMultiGame.attackRate/100.0f);
                            }
                            target.Damage(this, realAttack, brokenPos, false);
                        }
                        else
                        {
                            var dead = target.Damage(this, realAttack, brokenPos, false);
                            if (dead)
                            {
                                ReleaseTarget();
                            }
                        }
                        soundManager.Play(ExtSoundManager.Effect3D.efs_soldier_attack2, brokenPos);
                    }
                }
            }

            // Stored so the next wait covers only the gap to the next scheduled hit.
            befTime = attackTime[i];
        }
    }

    /// <summary>
    /// Turret counterpart of Shoot: it aims at a random point above turret.center and hands off to
    /// WaitForShootTurret.
    /// </summary>
    private void ShootTurret(TurretControl turret)
    {
        if (isDie) return;
        if (animator.currentAnimationType == UnitAnimator.AnimationType.damage)
        {
            isShooting = false;
            return;
        }

        isShooting = true;
        Vector3 rand = turret.center;
        rand.y += Random.Range(0.5f, shootHeightOffset);
        rand.x += Random.Range(-0.2f, 0.2f);
        rand.z += Random.Range(-0.2f, 0.2f);
        shootTurret = turret;

        Vector3 dir = rand - thisTran.position;
        dir.y = 0f;
        thisTran.rotation = Quaternion.LookRotation(dir);

        if (gameObject.active) StartCoroutine("WaitForShootTurret", rand);
    }

    /// <summary>
    /// Gives up if the turret's health reaches zero while this unit is turning. Turret damage is
    /// dealt only in multiplayer, but the fire effect and sound play regardless.
    /// </summary>
    private IEnumerator WaitForShootTurret(Vector3 destPos)
    {
        while (isRotating)
        {
            if (shootTurret.health <= 0f) yield break;
            yield return 1;
        }

        if (animator.currentAnimationType == UnitAnimator.AnimationType.damage)
        {
            isShooting = false;
            yield break;
        }

        if (shootTurret != null && shootTurret.health > 0f)
        {
            animator.SetAnimationForced(UnitAnimator.AnimationType.attack, -1);
            animator.SetAnimation(UnitAnimator.AnimationType.idle_shoot, -1);
            if (GameData.stageInfo.isMultiplay)
            {
                float realAttack = attack;
                if (team == StageMultiGame.attackRateTeam && StageMultiGame.attackRate > 100)
                {
                    realAttack = realAttack * (StageMultiGame.attackRate/100.0f);
                }
                shootTurret.Damage(realAttack, destPos, thisTran.position);
            }
            Transform dummyBullet = ((SoldierAnimator) animator).dummyBullet;
            if (dummyBullet != null)
            {
                Vector3 bulletPos = dummyBullet.position;
                effectManager.Play(EffectManager.EffectType.pistolFire, dummyBullet);
                if (unitCode == 1302)
                {
                    soundManager.Play(ExtSoundManager.Effect3D.efs_soldier_attack, bulletPos);
                }
                else
                {
                    soundManager.Play(ExtSoundManager.Effect3D.efs_soldier_attack3, bulletPos);
                }
            }
        }
    }

    /// <summary>
    /// Turret counterpart of Attack. turret must not be null, since its center is read
    /// unconditionally.
    /// </summary>
    public void AttackTurret(TurretControl turret)
    {
        if (isDie) return;
        if (animator.currentAnimationType != UnitAnimator.AnimationType.attack)
        {
            thisTran.rotation = Quaternion.LookRotation(turret.center - thisTran.position);
            animator.SetAnimationForced(UnitAnimator.AnimationType.attack, -1);
            StartCoroutine("WaitForDamageTurret", turret);
        }

        Idle();
    }

    /// <summary>
    /// Uses the same schedule and inclusive range rule as WaitForDamage, with
    /// TurretControl.boundRadius as the turret's radius, but ends at once outside multiplayer. Hits
    /// land on turret.center raised by shootHeightOffset. A launcher first splashes the ground
    /// point below within 4 units, damaging nearby units, then the turret.
    /// </summary>
    private IEnumerator WaitForDamageTurret(TurretControl turret)
    {
        if (GameData.stageInfo.isMultiplay == false)
        {
            yield break;
        }

        float[] attackTime = soldier0AttackTime[animator.currentAnimationIndex];
        float realAttack = attack / attackTime.Length;
        float befTime = 0f;

        if (isLauncher)
        {
            attackTime = new float[] { soldier3AttackTime };
        }

        for (int i = 0; i < attackTime.Length; i++)
        {
            yield return new WaitForSeconds(attackTime[i] - befTime);
            if (isDie) yield break;

            if (isLauncher)
            {
                effectManager.Play(EffectManager.EffectType.soldierLauncher,
                    ((SoldierAnimator) animator).dummyLauncher.transform.position);
                effectManager.Play(EffectManager.EffectType.soldierLauncherTail, ((SoldierAnimator) animator).dummyLauncher);
                soundManager.Play(ExtSoundManager.Effect3D.efs_soldier_attack4,
                    ((SoldierAnimator) animator).dummyLauncher.transform.position);
            }

            if (turret != null)
            {
                Vector3 pos = turret.center;
                float length = Vector3.Distance(thisTran.position, pos);
                float attackLen = boundRadius + TurretControl.boundRadius + attackLength;
                if (length <= attackLen)
                {
                    Vector3 brokenPos = turret.center + new Vector3(0, shootHeightOffset, 0);
                    if (isLauncher)
                    {
                        float flyLen = Vector3.Distance(thisTran.position, turret.center);
                        yield return new WaitForSeconds(flyLen * 0.5f / 30);
                        if (isDie) yield break;
                        brokenPos.y = 0;
                        effectManager.Play(EffectManager.EffectType.boom, brokenPos);

                        List<UnitController> splashUnit = new List<UnitController>();
                        Collider[] colls;
                        // The splash mask is chosen as in target search, with no multiplayer check
                        // because this coroutine runs only in multiplayer.
                        if (gameObject.layer == layerMultiEnemy)
                        {
                            colls = Physics.OverlapSphere(brokenPos, 4f, layerMaskMultiEnemyTarget);
                        }
                        else
                        {
                            colls = Physics.OverlapSphere(brokenPos, 4f, unitTargetMask);
                        }
                        foreach (Collider coll in colls)
                        {
                            var ctl = coll.transform.root.GetComponent<UnitController>();
                            if (ctl != null && ctl.isActive && !ctl.isDie)
                            {
                                if (splashUnit.Find(a => a == ctl) == null)
                                    splashUnit.Add(ctl);
                            }
                        }
                        // The boost is applied once here, so splashed units and the turret take
                        // the same scaled power.
                        if (team == StageMultiGame.attackRateTeam && StageMultiGame.attackRate > 100)
                        {
                            realAttack = realAttack * (StageMultiGame.attackRate/100.0f);
                        }
                        foreach (UnitController unit in splashUnit)
                        {
                            Vector3 vPos = unit.thisTran.position +
                                           new Vector3(0f, unit.animator.isHalfBody ? 0.3f : 1.6f, 0f);
                            unit.Damage(this, realAttack, vPos, false);
                        }
                        turret.Damage(realAttack, brokenPos, thisTran.position);
                    }
                    else
                    {
                        if (team == StageMultiGame.attackRateTeam && StageMultiGame.attackRate > 100)
                        {
                            realAttack = realAttack * (StageMultiGame.attackRate/100.0f);
                        }
                        turret.Damage(realAttack, brokenPos, thisTran.position);
                        soundManager.Play(ExtSoundManager.Effect3D.efs_soldier_attack2, brokenPos);
                    }
                }
            }

            befTime = attackTime[i];
        }
    }
}

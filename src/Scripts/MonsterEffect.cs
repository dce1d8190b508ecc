/*
 * Gives a boss-type enemy its attack and death effects. SetEffect maps the enemy's unitCode to a
 * row of the static tables and creates each listed effect once, inactive. PlayAttack and PlayDie
 * then attach an effect to the enemy, restart its particles and animations, and start a coroutine
 * that detaches and hides it again after its play time. Unit code 1124 also gets fire effects
 * fixed to its bones.
 */
using UnityEngine;
using System.Collections;

public class MonsterEffect : MonoBehaviour {
	private const string effectPath = "Effect/Prefab";

	/// <summary>
	/// One effect prefab and how long it stays visible; an empty fileName means no effect for that
	/// slot.
	/// </summary>
	private class EffectInfo {
		public string fileName = string.Empty;
		public float playTime;
		public bool isLoop;

		public EffectInfo(float playTime, string fileName, bool isLoop) {
			this.playTime = playTime;
			this.fileName = fileName;
			this.isLoop = isLoop;
		}
	}

	/// <summary>
	/// Subtracted from unitCode to get the table row; codes 1111 to 1124 map to the 14 rows.
	/// </summary>
	public const int baseCode = 1111;

	/// <summary>
	/// One row per unit code, with two attack slots each, selected by the index passed to
	/// PlayAttack.
	/// </summary>
	private static EffectInfo[][] effectAttack = new EffectInfo[][] {
		new EffectInfo[] { new EffectInfo(1.4f, "fab_effect_boss_saw_attack01", false), new EffectInfo(1.8f, "fab_effect_boss_saw_attack02", false) },
		new EffectInfo[] { new EffectInfo(3.0f, "fab_effect_boss_axe_attack01", false), new EffectInfo(0.0f, string.Empty, false) },
		new EffectInfo[] { new EffectInfo(3.0f, "fab_effect_boss_axe_attack01", false), new EffectInfo(0.0f, string.Empty, false) },
		new EffectInfo[] { new EffectInfo(0.0f, string.Empty, false), new EffectInfo(1.8f, "fab_effect_boss_launcher_attack02", false) },
		new EffectInfo[] { new EffectInfo(0.0f, string.Empty, false), new EffectInfo(1.8f, "fab_effect_boss_launcher_attack02", false) },
		new EffectInfo[] { new EffectInfo(0.7f, "fab_effect_boss_hunter_attack01", false), new EffectInfo(1.0f, "fab_effect_boss_hunter_attack02", false) },
		new EffectInfo[] { new EffectInfo(0.7f, "fab_effect_boss_hunter_attack01", false), new EffectInfo(1.0f, "fab_effect_boss_hunter_attack02", false) },
		new EffectInfo[] { new EffectInfo(1.5f, "fab_effect_boss_abomination_attack01", false), new EffectInfo(1.5f, "fab_effect_boss_abomination_attack02", false) },
		new EffectInfo[] { new EffectInfo(1.5f, "fab_effect_boss_abomination_attack01", false), new EffectInfo(1.5f, "fab_effect_boss_abomination_attack02", false) },
		new EffectInfo[] { new EffectInfo(1.2f, "fab_effect_boss_executor_attack01", false), new EffectInfo(1.0f, "fab_effect_boss_executor_attack02", false) },
		new EffectInfo[] { new EffectInfo(1.2f, "fab_effect_boss_executor_attack01", false), new EffectInfo(1.0f, "fab_effect_boss_executor_attack02", false) },
		new EffectInfo[] { new EffectInfo(1.0f, "fab_effect_boss_licker_attack01", false), new EffectInfo(1.0f, "fab_effect_boss_licker_attack02", false) },
		new EffectInfo[] { new EffectInfo(1.0f, "fab_effect_boss_licker_attack01", false), new EffectInfo(1.0f, "fab_effect_boss_licker_attack02", false) },
		new EffectInfo[] { new EffectInfo(1.5f, "fab_effect_boss_balrog_attack01", false), new EffectInfo(2.3f, "fab_effect_boss_balrog_attack02", false) },
	};
	
	/// <summary>
	/// Death effect per row; the last row (code 1124) has none.
	/// </summary>
	private static EffectInfo[] effectDie = new EffectInfo[] {
		 new EffectInfo(1.4f, "fab_effect_boss_saw_die", false),
		new EffectInfo(2.4f, "fab_effect_boss_axe_die", false),
		new EffectInfo(2.4f, "fab_effect_boss_axe_die", false),
		new EffectInfo(1.8f, "fab_effect_boss_launcher_die", false),
		new EffectInfo(1.8f, "fab_effect_boss_launcher_die", false),
		new EffectInfo(1.5f, "fab_effect_boss_hunter_die", false),
		new EffectInfo(1.5f, "fab_effect_boss_hunter_die", false),
		new EffectInfo(1.0f, "fab_effect_boss_abomination_die", false),
		new EffectInfo(1.0f, "fab_effect_boss_abomination_die", false),
		new EffectInfo(1.0f, "fab_effect_boss_executor_die", false),
		new EffectInfo(1.0f, "fab_effect_boss_executor_die", false),
		new EffectInfo(0.9f, "fab_effect_boss_licker_die", false),
		new EffectInfo(0.9f, "fab_effect_boss_licker_die", false),
		new EffectInfo(0.0f, string.Empty, false),
	};
	
	private EnemyController enemyCtrl;
	private Transform transParent;
	
	private GameObject[] objectAttack;
	private GameObject objectDie;
	/// <summary>
	/// Stays -1 until SetEffect runs; a negative value makes PlayAttack return at once.
	/// </summary>
	private int effectIndex = -1;

	/// <summary>
	/// Must run before PlayAttack or PlayDie, because it fills objectAttack, objectDie and the
	/// parent transform they use.
	/// </summary>
	public void SetEffect(EnemyController ctrl) {
		effectIndex = ctrl.unitCode - baseCode;
		if (effectIndex < 0) return;

		enemyCtrl = ctrl;
		transParent = ctrl.transform;
		
		// Slots with an empty file name stay null, and PlayAttack skips them.
		objectAttack = new GameObject[effectAttack[effectIndex].Length];
		for (int i = 0; i < effectAttack[effectIndex].Length; ++i) {
			if (effectAttack[effectIndex][i].fileName.Length > 0) {
				objectAttack[i] = Instantiate(ResourceManager.Load(effectPath, effectAttack[effectIndex][i].fileName, typeof(GameObject)) as GameObject) as GameObject;
				objectAttack[i].SetActiveRecursively(false);
			}
		}
		
		if (effectDie[effectIndex].fileName.Length > 0) {
			objectDie = Instantiate(ResourceManager.Load(effectPath, effectDie[effectIndex].fileName, typeof(GameObject)) as GameObject) as GameObject;
			objectDie.SetActiveRecursively(false);
		}

		// Code 1124 (row 13) also gets a head fire, a tail fire and two wing effects. They are
		// parented to bones found by name and never hidden by this class.
		if (ctrl.unitCode == 1124) {
			Transform parent = ctrl.transform.FindChildAll("Bip001 Head");
			GameObject fire = Instantiate(ResourceManager.Load(effectPath, "fab_effect_boss_balrog_headfire", typeof(GameObject)) as GameObject) as GameObject;
			fire.transform.parent = parent;
			fire.transform.localPosition = Vector3.zero;
			fire.transform.localRotation = Quaternion.identity;
			
			parent = ctrl.transform.FindChildAll("Bip001 Tail2");
			fire = Instantiate(ResourceManager.Load(effectPath, "fab_effect_boss_balrog_tail", typeof(GameObject)) as GameObject) as GameObject;
			fire.transform.parent = parent;
			fire.transform.localPosition = Vector3.zero;
			fire.transform.localRotation = Quaternion.identity;
			
			parent = ctrl.transform.FindChildAll("Bip001 Xtra04Opp");
			fire = Instantiate(ResourceManager.Load(effectPath, "fab_effect_boss_balrog_wing", typeof(GameObject)) as GameObject) as GameObject;
			fire.transform.parent = parent;
			fire.transform.localPosition = Vector3.zero;
			fire.transform.localRotation = Quaternion.identity;

			parent = ctrl.transform.FindChildAll("Bip001 Xtra04");
			fire = Instantiate(ResourceManager.Load(effectPath, "fab_effect_boss_balrog_wing", typeof(GameObject)) as GameObject) as GameObject;
			fire.transform.parent = parent;
			fire.transform.localPosition = Vector3.zero;
			fire.transform.localRotation = Quaternion.identity;
		}
	}
	
	/// <summary>
	/// Plays attack slot i at the enemy's origin; an out-of-range index or empty slot does nothing.
	/// </summary>
	public void PlayAttack(int i) {
		if (effectIndex < 0) return;
		if (i >= effectAttack[effectIndex].Length) return;

		if (objectAttack[i] != null) {
			objectAttack[i].SetActiveRecursively(true);
			objectAttack[i].transform.parent = transParent;
			objectAttack[i].transform.localPosition = Vector3.zero;
			objectAttack[i].transform.localRotation = Quaternion.identity;
			
			// Clearing first makes a replay start fresh instead of adding to particles left from
			// the previous play.
			ParticleEmitter[] pe = objectAttack[i].GetComponentsInChildren<ParticleEmitter>();
			foreach (ParticleEmitter p in pe) {
				p.ClearParticles();
				p.Emit();
			}
			
			Animation[] ani = objectAttack[i].GetComponentsInChildren<Animation>();
			foreach (Animation a in ani) {
				a.Rewind();
				a.Play();
			}
			
			// Started by name so that the boxed index reaches the coroutine as its one argument.
			StartCoroutine("WaitForStopAttackEffect", (object) i);
		}
	}
	
	/// <summary>
	/// Counts down the slot's playTime frame by frame, stopping early once the enemy is inactive or
	/// dead, then hides the effect.
	/// </summary>
	IEnumerator WaitForStopAttackEffect(int i) {
		float delay = effectAttack[effectIndex][i].playTime;
		GameObject parentObj = transParent.gameObject;
		while (delay > 0) {
			delay -= Time.deltaTime;
			yield return 1;
			if (!enemyCtrl.isActive || enemyCtrl.isDie) break;
		}
		
		if (objectAttack[i] != null) {
			// Detaching before hiding leaves the instance free of the enemy's hierarchy, ready to
			// be reattached on the next play.
			objectAttack[i].transform.parent = null;
			objectAttack[i].SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Plays the death effect if this row has one, the same way PlayAttack does.
	/// </summary>
	public void PlayDie() {
		if (objectDie != null) {
			objectDie.SetActiveRecursively(true);
			objectDie.transform.parent = transParent;
			objectDie.transform.localPosition = Vector3.zero;
			objectDie.transform.localRotation = Quaternion.identity;
			
			ParticleEmitter[] pe = objectDie.GetComponentsInChildren<ParticleEmitter>();
			foreach (ParticleEmitter p in pe) {
				p.ClearParticles();
				p.Emit();
			}
			
			Animation[] ani = objectDie.GetComponentsInChildren<Animation>();
			foreach (Animation a in ani) {
				a.Rewind();
				a.Play();
			}
			
			StartCoroutine("WaitForStopDieffect");
		}
	}
	
	/// <summary>
	/// Unlike the attack wait, this waits the full play time with no early exit, then detaches and
	/// hides the effect.
	/// </summary>
	IEnumerator WaitForStopDieffect() {
		float delay = effectDie[effectIndex].playTime;
		yield return new WaitForSeconds(delay);
		
		if (objectDie != null) {
			objectDie.transform.parent = null;
			objectDie.SetActiveRecursively(false);
		}
	}

}

/*
 * Pools effect copies per EffectType. Init loads each prefab once and prebuilds its pool, and
 * GetObject hands out an inactive copy or grows the pool. The Play overloads place a copy in the
 * world, under a transform, in front of a camera or under the UI camera, then StartEffect restarts
 * it. Copies with a play time are put away by a timer that checks a per-play serial; the rest stay
 * until Hide. Before Init, Play and Hide do nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// The battle's effects: loads each effect prefab once, keeps a pool of copies per type and plays them at a place, on a unit, on a camera or on the UI for their play time.
public class EffectManager : MonoBehaviour
{
	/// <summary>
	/// The values index effectInfo and the pools, so each must sit at the same position as its row
	/// there. max is the count.
	/// </summary>
	public enum EffectType
	{
		pistolFire,
		pistolBurst,
		pistolMetal,
		pistolDirt,
		minigunBurst,
		bloodBurst,
		bloodFloor,
		heroBlood,
		heroDie,
		zombieUp,
		boom,
		grenade,
		flash,
		objectBroken,
		brokenHeli,
		brokenHumvee,
		smokeTrail,
		soldierLauncher,
		soldierLauncherTail,
		turretGun,
		turretMissile,
		targetArrow,
		targetBomb,
		virusBomb,
		survivorMark,
		enemyMark,
		levelUp,
		healthUp,
		headShot,
		gemBlue,
		gemGreen,
		gemRed,
		gemYellow,
		max
	}

	/// <summary>
	/// Only ui changes behaviour here: it sets the layer of new copies and puts point-placed copies
	/// under the UI camera.
	/// </summary>
	enum PlaceType
	{
		world,
		camera,
		ui
	}

	class EffectInfo
	{
		public string fileName;
		public int poolCount;
		public float playTime;
		public PlaceType place;

		public EffectInfo(string fileName, int poolCount, float playTime, PlaceType place)
		{
			this.fileName = fileName;
			this.poolCount = poolCount;
			this.playTime = playTime;
			this.place = place;
		}
	}

	const string effectPath = "Effect/Prefab";
	/// <summary>
	/// Layer set on every child of a ui effect copy.
	/// </summary>
	const int layerUI = 8;

	// playTime 0: stays until Hide, or until the caller puts it away (GetObject)
	static EffectInfo[] effectInfo = new EffectInfo[] {
		new EffectInfo("fab_effect_pistol_fire", 6, 0.1f, PlaceType.world),
		new EffectInfo("fab_effect_pistol_burst", 4, 0.2f, PlaceType.world),
		new EffectInfo("fab_effect_pistol_metal", 6, 0.5f, PlaceType.world),
		new EffectInfo("fab_effect_pistol_dirt", 6, 0.5f, PlaceType.world),
		new EffectInfo("fab_effect_minigun_burst", 4, 0.5f, PlaceType.world),
		new EffectInfo("fab_effect_blood_burst", 6, 0.6f, PlaceType.world),
		new EffectInfo("fab_effect_blood_floor", 6, 5.0f, PlaceType.world),
		new EffectInfo("fab_effect_hero_blood", 2, 1.0f, PlaceType.camera),
		new EffectInfo("fab_effect_hero_die", 1, 3.0f, PlaceType.camera),
		new EffectInfo("fab_effect_zombie_up", 4, 1.5f, PlaceType.world),
		new EffectInfo("fab_effect_boom", 4, 2.0f, PlaceType.world),
		new EffectInfo("fab_effect_grenade", 2, 2.0f, PlaceType.world),
		new EffectInfo("fab_effect_flash", 2, 2.0f, PlaceType.world),
		new EffectInfo("fab_effect_object_broken", 2, 2.0f, PlaceType.world),
		new EffectInfo("fab_effect_broken_heli", 1, 5.0f, PlaceType.world),
		new EffectInfo("fab_effect_broken_humvee", 1, 5.0f, PlaceType.world),
		new EffectInfo("fab_effect_smoke_trail", 1, 0.0f, PlaceType.world),
		new EffectInfo("fab_effect_soldier_launcher", 2, 0.5f, PlaceType.world),
		new EffectInfo("fab_effect_soldier_launcher_tail", 2, 0.5f, PlaceType.world),
		new EffectInfo("fab_effect_turret_gun", 4, 0.0f, PlaceType.world),
		new EffectInfo("fab_effect_turret_missile", 4, 0.0f, PlaceType.world),
		new EffectInfo("fab_effect_target_arrow", 5, 0.0f, PlaceType.world),
		new EffectInfo("fab_effect_target_bomb", 1, 0.0f, PlaceType.world),
		new EffectInfo("fab_effect_virus_bomb", 1, 0.0f, PlaceType.world),
		new EffectInfo("fab_effect_survivor_mark", 4, 0.0f, PlaceType.world),
		new EffectInfo("fab_effect_enemy_mark", 4, 0.0f, PlaceType.world),
		new EffectInfo("fab_effect_levelup", 1, 2.0f, PlaceType.world),
		new EffectInfo("fab_effect_healthup", 1, 2.0f, PlaceType.world),
		new EffectInfo("fab_post_headshot", 1, 1.0f, PlaceType.ui),
		new EffectInfo("fab_post_gem_blue", 1, 1.0f, PlaceType.ui),
		new EffectInfo("fab_post_gem_green", 1, 1.0f, PlaceType.ui),
		new EffectInfo("fab_post_gem_red", 1, 1.0f, PlaceType.ui),
		new EffectInfo("fab_post_gem_yellow", 1, 1.0f, PlaceType.ui),
	};

	GameObject[] prefabs;
	List<GameObject>[] pools;
	/// <summary>
	/// Holds the serial of each copy's latest start. A timer stops a copy only while it still holds
	/// the serial it was started with.
	/// </summary>
	Dictionary<GameObject, int> playSerial = new Dictionary<GameObject, int>();
	int lastSerial = 0;

	public void Init()
	{
		prefabs = new GameObject[(int)EffectType.max];
		pools = new List<GameObject>[(int)EffectType.max];

		for (int i = 0; i < (int)EffectType.max; i++)
		{
			pools[i] = new List<GameObject>();
			prefabs[i] = ResourceManager.Load(effectPath, effectInfo[i].fileName, typeof(GameObject)) as GameObject;
			// A missing prefab leaves that pool empty and makes every Play of the type do nothing.
			if (prefabs[i] == null)
				continue;

			for (int j = 0; j < effectInfo[i].poolCount; j++)
				AddObject((EffectType)i);
		}
	}

	GameObject AddObject(EffectType type)
	{
		GameObject obj = Instantiate(prefabs[(int)type]) as GameObject;
		// New copies wait inactive under the manager. The pool grows past poolCount whenever every
		// copy is busy.
		obj.transform.parent = transform;
		if (effectInfo[(int)type].place == PlaceType.ui)
			ExtUtil.SetLayerChildAll(obj.transform, layerUI);
		obj.SetActiveRecursively(false);
		pools[(int)type].Add(obj);
		return obj;
	}

	public GameObject GetObject(EffectType type)
	{
		if (prefabs == null || prefabs[(int)type] == null)
			return null;

		List<GameObject> pool = pools[(int)type];
		// Drops copies destroyed elsewhere, such as along with a unit they were attached to.
		pool.RemoveAll(a => a == null);

		foreach (GameObject obj in pool)
		{
			// The first copy whose own active flag is off is free.
			if (!obj.active)
				return obj;
		}

		return AddObject(type);
	}

	public void Play(EffectType type, Vector3 pos)
	{
		Play(type, pos, Quaternion.identity);
	}

	public void Play(EffectType type, Vector3 pos, Quaternion rot)
	{
		GameObject obj = GetObject(type);
		if (obj == null)
			return;

		Transform trans = obj.transform;
		if (effectInfo[(int)type].place == PlaceType.ui)
		{
			Camera uiCamera = ProcBase.GetUICamera();
			if (uiCamera != null)
			{
				trans.parent = uiCamera.transform;
				// pos is taken in the UI camera's local space and pushed 10 units further along
				// its z.
				trans.localPosition = new Vector3(pos.x, pos.y, pos.z + 10f);
				trans.localRotation = rot;
			}
			else
			{
				trans.position = pos;
				trans.rotation = rot;
			}
		}
		else
		{
			// Brings the copy back from a parent a previous play gave it.
			trans.parent = transform;
			trans.position = pos;
			trans.rotation = rot;
		}

		StartEffect(type, obj);
	}

	public void Play(EffectType type, Transform parent)
	{
		GameObject obj = GetObject(type);
		if (obj == null)
			return;

		Transform trans = obj.transform;
		// The copy follows the parent from its origin. If the parent is destroyed first, the copy
		// goes with it and is later dropped from the pool.
		trans.parent = parent;
		trans.localPosition = Vector3.zero;
		trans.localRotation = Quaternion.identity;

		StartEffect(type, obj);
	}

	public void Play(EffectType type, Camera cam)
	{
		if (cam == null)
			return;

		GameObject obj = GetObject(type);
		if (obj == null)
			return;

		Transform trans = obj.transform;
		trans.parent = cam.transform;
		// Placed just past the near clip plane so the camera does not clip it.
		trans.localPosition = new Vector3(0, 0, cam.nearClipPlane + 0.1f);
		trans.localRotation = Quaternion.identity;

		StartEffect(type, obj);
	}

	public void Hide(EffectType type)
	{
		if (pools == null)
			return;

		List<GameObject> pool = pools[(int)type];
		pool.RemoveAll(a => a == null);

		foreach (GameObject obj in pool)
		{
			// Puts away every running copy of the type, including those with no play time.
			if (obj.active)
				PutAway(obj);
		}
	}

	void StartEffect(EffectType type, GameObject obj)
	{
		obj.SetActiveRecursively(true);

		// Clearing and re-emitting particles and rewinding animations restarts a reused copy from
		// its beginning.
		ParticleEmitter[] pe = obj.GetComponentsInChildren<ParticleEmitter>();
		foreach (ParticleEmitter p in pe)
		{
			p.ClearParticles();
			p.Emit();
		}

		Animation[] ani = obj.GetComponentsInChildren<Animation>();
		foreach (Animation a in ani)
		{
			a.Rewind();
			a.Play();
		}

		// Example: a copy started as serial 5 is hidden, then restarted as 6 before its 2 s timer
		// ends. That timer sees 6 and leaves the copy playing.
		lastSerial++;
		playSerial[obj] = lastSerial;

		if (effectInfo[(int)type].playTime > 0)
			StartCoroutine(WaitForStopEffect(obj, lastSerial, effectInfo[(int)type].playTime));
	}

	IEnumerator WaitForStopEffect(GameObject obj, int serial, float delay)
	{
		yield return new WaitForSeconds(delay);

		// The copy may have been destroyed while waiting.
		if (obj == null)
			yield break;

		if (playSerial.ContainsKey(obj) && playSerial[obj] == serial)
			PutAway(obj);
	}

	void PutAway(GameObject obj)
	{
		playSerial.Remove(obj);
		// Reparenting to the manager detaches the copy from a unit or camera, so it is not
		// destroyed with them.
		obj.transform.parent = transform;
		obj.SetActiveRecursively(false);
	}
}

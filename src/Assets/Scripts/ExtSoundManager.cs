using UnityEngine;

// Plays the game's sound effects: 2D ones for the UI and alerts, 3D ones at a point of the stage. The clips
// are loaded by name (the enum value's name) from Sound/; the volume follows UserSetting.volumeEffect (the music's volumeBgm).
public class ExtSoundManager : MonoBehaviour
{
	public enum Effect2D
	{
		efs_ingame_time,
		efs_ingame_danger,
		efs_ingame_missionstart,
		efs_ingame_missionsuccess,
		efs_ingame_missionfailed,
		efs_ingame_gem,
		efs_ingame_getitem,
		efs_ingame_diffusion,
		efs_ingame_afterdiffusion,
		efs_ingame_helicopterdown,
		efs_hero_levelup,
		efs_hero_heart,
		efs_humvee_run,
		efs_humvee_crash,
		efs_copter_fly,
		efs_mui_enter,
		efs_mui_exit,
	}

	// The first four are the transport miniguns (weapon codes 2401 to 2404), 28 to 32 the turret's shots.
	public enum Effect3D
	{
		efs_minigun_2401,
		efs_minigun_2402,
		efs_minigun_2403,
		efs_minigun_2404,
		efs_hero_pistol,
		efs_hero_rifle,
		efs_hero_shotgun,
		efs_hero_sniper,
		efs_hero_reload,
		efs_hero_grenade,
		efs_hero_flare,
		efs_hero_medkit,
		efs_hero_stimpack,
		efs_hero_damage,
		efs_hero_death,
		efs_soldier_attack,
		efs_soldier_attack2,
		efs_soldier_attack3,
		efs_soldier_attack4,
		efs_soldier_damage,
		efs_soldier_death,
		efs_zombie_born,
		efs_zombie_door,
		efs_explore_car,
		efs_missile_fly,
		efs_reserved_25,
		efs_reserved_26,
		efs_reserved_27,
		efs_turret_shot0,
		efs_turret_shot1,
		efs_turret_shot2,
		efs_turret_shot3,
		efs_turret_shot4,
	}

	const string soundPath = "Sound";

	// The stage makes its manager with new: its sounds hang under an object of their own.
	GameObject holder;

	public void Init()
	{
		holder = new GameObject("ExtSoundManager");
	}

	public AudioSource Play(Effect2D effect, Vector3 pos)
	{
		return Play(effect.ToString(), pos, false);
	}

	public AudioSource Play(Effect2D effect, Vector3 pos, bool loop)
	{
		return Play(effect.ToString(), pos, loop);
	}

	public AudioSource Play(Effect3D effect, Vector3 pos)
	{
		return Play(effect.ToString(), pos, false);
	}

	public AudioSource Play(Effect3D effect, Vector3 pos, bool loop)
	{
		return Play(effect.ToString(), pos, loop);
	}

	AudioSource Play(string clipName, Vector3 pos, bool loop)
	{
		GameObject obj = new GameObject(clipName);
		obj.transform.parent = holder.transform;
		obj.transform.position = pos;

		AudioSource source = obj.AddComponent<AudioSource>();
		source.clip = ResourceManager.Load(soundPath, clipName, typeof(AudioClip)) as AudioClip;
		source.volume = UserSetting.volumeEffect / 100f;
		source.loop = loop;
		source.Play();

		if (!loop)
			Destroy(obj, source.clip != null ? source.clip.length : 0f);

		return source;
	}

	public static AudioSource PlayDirectUI(string clipName)
	{
		return PlayDirectUI(clipName, 0f, false);
	}

	public static AudioSource PlayDirectUI(string clipName, float delay)
	{
		return PlayDirectUI(clipName, delay, false);
	}

	// A UI sound that no stage owns: it plays on an object of its own, which goes when the clip ends. The music
	// (the "bgm" clips, as the settings tell them apart) plays at the music volume, the rest at the effects volume.
	public static AudioSource PlayDirectUI(string clipName, float delay, bool loop)
	{
		bool music = clipName.StartsWith("bgm") || clipName.StartsWith("efs_bgm");
		if (!music && UserSetting.volumeEffect <= 0)
			return null;

		GameObject obj = new GameObject(clipName);
		AudioSource source = obj.AddComponent<AudioSource>();
		source.clip = ResourceManager.Load(soundPath, clipName, typeof(AudioClip)) as AudioClip;
		source.volume = (music ? UserSetting.volumeBgm : UserSetting.volumeEffect) / 100f;
		source.loop = loop;
		source.Play();

		if (!loop)
			Destroy(obj, delay + (source.clip != null ? source.clip.length : 0f));

		return source;
	}
}

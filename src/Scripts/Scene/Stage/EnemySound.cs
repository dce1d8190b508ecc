/*
 * Loads a per-enemy sound table and builds the set of sounds each enemy plays through its own
 * AudioSource. Init decrypts the enemy_sound text asset into rows, each holding a unit code and
 * nine clip names. SetAudio picks a row by unit code, loads each named clip once through a shared
 * cache, and splits the nine clips into attack, death, damage, move and idle-event slots. Init has
 * to run before SetAudio.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class EnemySound {
    const string sound3DPath = "Sound/effect3d";
	public const int maxSound = 9;
	public const int maxAttackSound = 4;
	public const int maxIdleEventSound = 2;

	public class AudioData {
		public AudioSource audioSource;
		public AudioClip[] attack = new AudioClip[maxAttackSound];
		public AudioClip death, damage, move;
		public AudioClip[] idleEvent = new AudioClip[maxIdleEventSound];

		/// <summary>
		/// Skips playback when effect volume is 0 and does not restart a clip that is already
		/// playing; a different clip cuts off the current one. Volume 50 plays at 0.5, and low
		/// quality halves the maximum distance to 20. Every caller passes loop as false.
		/// </summary>
		void Play (AudioClip clip, bool loop) {
			if (UserSetting.volumeEffect <= 0) return;

			if (audioSource.isPlaying && audioSource.clip == clip) return;

			audioSource.minDistance = 3f;
			audioSource.maxDistance = 40f * (UserSetting.quality == UserSetting.GraphicsQuality.low ? 0.5f : 1f);
			audioSource.clip = clip;
			audioSource.volume = UserSetting.volumeEffect / 100f;
			audioSource.loop = loop;
			audioSource.Play ();
		}

		public void PlayAttack (int index) {
			if (index < 0 || index >= maxAttackSound) return;
			Play(attack[index], false);
		}

		public void PlayDeath () {
			Play (death, false);
		}

		public void PlayDamage () {
			Play (damage, false);
		}

		public void PlayMove () {
			Play (move, false);
		}

		public void PlayIdleEvent (int index) {
			if (index < 0 || index >= maxIdleEventSound) return;
			Play (idleEvent[index], false);
		}
	}

	class AudioFile {
		public int unitCode;
		public string[] filename = new string[maxSound];
	}

	//list for load
	List<ClipData> soundClips = new List<ClipData>();

	//audio file to assign
	List<AudioFile> soundFiles = new List<AudioFile>();

    public void Init () {
		TextAsset text = ResourceManager.Load ("GameData", "enemy_sound", typeof(TextAsset)) as TextAsset;
		bool result = false;
		StringReader sr = new StringReader (DataSecurity.Decrypt (text.text, "YOUR_DATA_DECRYPTION_KEY", out result));
		if (!result) {
            Debug.LogError("Decrypt Error!!");
			return;
        }
		soundFiles = new List<AudioFile> ();

        string readedLine = "";
		while ((readedLine = sr.ReadLine()) != null)
        {
            if (readedLine.Trim().Length == 0)
                continue;

            // Each non-blank row is tab-separated: the unit code, then nine file names in slot
            // order, where none means no clip. A row with more than one field must hold all ten.
            string[] token = readedLine.Trim().Split('\t');
			if (token.Length > 1) {
				int idx = 0;
				AudioFile file = new AudioFile ();
				file.unitCode = int.Parse (token [idx++]);

				for (int i=0; i<maxSound; i++) {
					file.filename[i] = token[idx++];
					if (file.filename [i].Equals ("none")) file.filename [i] = string.Empty;
				}
				soundFiles.Add (file);
			}
        }
    }

	public AudioData SetAudio (UnitController ctrl) {
		int unitCode = ctrl.unitCode;
		// Rows are found by position, not by their stored unit code: a unit at enemyBase[0] + 2
		// uses the third row that Init read.
		int idx = unitCode - UnitManager.enemyBase [0];

		AudioData data = new AudioData ();
		AudioClip[] clips = new AudioClip[maxSound];
		for (int i=0; i<maxSound; i++) {
			// The cache lookup is by file name, so a clip shared by several enemies loads once;
			// empty names are cached too, with no clip.
			ClipData finded = soundClips.Find (delegate (ClipData a) {
				return a.filename.Equals (soundFiles [idx].filename [i]);
			});
			if (finded == null) {
				finded = new ClipData ();
				finded.filename = soundFiles [idx].filename [i];
				if (finded.filename.Length > 0) {
					finded.clip =
						ResourceManager.Load (sound3DPath, finded.filename, typeof(AudioClip)) as AudioClip;
				}
				soundClips.Add (finded);
			}
			clips [i] = finded.clip;
		}

		//assign clips
		int clipIdx = 0;
		// Slot order matches the file columns: four attack clips, then death, damage and move,
		// then two idle events.
		for (int i=0; i<maxAttackSound; i++)
			data.attack [i] = clips [clipIdx++];
		data.death = clips [clipIdx++];
		data.damage = clips [clipIdx++];
		data.move = clips [clipIdx++];
		for (int i=0; i<maxIdleEventSound; i++)
			data.idleEvent [i] = clips [clipIdx++];
		// Each call adds a new AudioSource to the unit's GameObject.
		data.audioSource = ctrl.gameObject.AddComponent<AudioSource> ();

		return data;
	}

	class ClipData {
		public string filename;
		public AudioClip clip;
	}
}

/*
 * On the first use of the class, the static constructor runs Init. Init reads each setting from
 * PlayerPrefs and, for a missing key, falls back to English, high quality, both volumes at 100 and
 * sensitivity 50. It then applies the frame rate. Save writes the fields back under the same keys
 * that Init reads.
 */
using UnityEngine;

// The player's settings, kept in PlayerPrefs: language, graphics quality, volumes and aim sensitivity (0 to 100).
public class UserSetting
{
	public enum GraphicsQuality
	{
		low,
		high,
	}

	public static Language language;
	public static GraphicsQuality quality;
	public static float volumeBgm;
	public static float volumeEffect;
	public static float aimSensitivity;

	static UserSetting()
	{
		Init();
	}

	/// <summary>
	/// Calling it again rereads the stored values, so any change made since the last Save is lost.
	/// </summary>
	public static void Init()
	{
		language = (Language)PlayerPrefs.GetInt("UserSetting.language", (int)Language.english);
		quality = (GraphicsQuality)PlayerPrefs.GetInt("UserSetting.quality", (int)GraphicsQuality.high);
		volumeBgm = PlayerPrefs.GetFloat("UserSetting.volumeBgm", 100f);
		volumeEffect = PlayerPrefs.GetFloat("UserSetting.volumeEffect", 100f);
		aimSensitivity = PlayerPrefs.GetFloat("UserSetting.aimSensitivity", 50f);

		RefreshQuality();
	}

	public static void Save()
	{
		PlayerPrefs.SetInt("UserSetting.language", (int)language);
		PlayerPrefs.SetInt("UserSetting.quality", (int)quality);
		PlayerPrefs.SetFloat("UserSetting.volumeBgm", volumeBgm);
		PlayerPrefs.SetFloat("UserSetting.volumeEffect", volumeEffect);
		PlayerPrefs.SetFloat("UserSetting.aimSensitivity", aimSensitivity);
	}

	public static void RefreshQuality()
	{
		// High quality asks for 60 frames a second, low quality for 30.
		Application.targetFrameRate = (quality == GraphicsQuality.high) ? 60 : 30;
	}
}

/*
 * Keeps two clocks for timed events: realTime, whole UTC seconds since DateTime's epoch, and
 * playTime, a counter that PassTime raises by one per call and Save/Load persist. Callers keep a
 * start value from one clock and later ask how much time has passed, what remains, or whether a
 * duration is done; a start later than the clock counts as no time passed.
 */
using System;

public class GameTime {
	public long realTime;
	public long playTime;

	public GameTime() {
	}

	public void Init() {
		// Integer division drops the sub-second ticks, so the value is whole seconds and can be
		// compared directly with stored start times.
		realTime = DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond;
	}

	public long GetRealPassTime(int totalSeconds, long startTime) {
		if (startTime > realTime) return 0;
		return realTime - startTime;
	}

	public void GetRestRealTime(int totalSeconds, long startTime, ref int day, ref int hour, ref int minute) {
		if (startTime > realTime) startTime = realTime;
		TimeSpan t = TimeSpan.FromSeconds(realTime - startTime);
		// Example: totalSeconds 90000 with 3600 seconds elapsed leaves 86400 seconds, giving day
		// 1, hour 0, minute 0.
		t = TimeSpan.FromSeconds(totalSeconds) - t; 
		
		day = (int)t.TotalDays;
		hour = t.Hours;
		minute = t.Minutes;
	}

	public bool isFinishedRealTime(int totalSeconds, long startTime) {
		if (startTime > realTime) return false;
		return TimeSpan.FromSeconds(realTime - startTime).TotalSeconds >= totalSeconds;
	}

	public long GetPlayPassTime(int totalSeconds, long startTime) {
		if (startTime > playTime) return 0;
		return playTime - startTime;
	}

	public void GetRestPlayTime(int totalSeconds, long startTime, ref int day, ref int hour, ref int minute) {
		if (startTime > playTime) startTime = playTime;
		TimeSpan t = TimeSpan.FromSeconds(playTime - startTime);
		t = TimeSpan.FromSeconds(totalSeconds) - t;
		
		day = (int)t.TotalDays;
		hour = t.Hours;
		minute = t.Minutes;
	}

	public bool isFinishedPlayTime(float totalSeconds, long startTime) {
		if (startTime > playTime) return false;
		return TimeSpan.FromSeconds(playTime - startTime).TotalSeconds >= totalSeconds;
	}

	public void PassTime(){		
		// During the tutorial neither clock moves, so timers started then do not advance.
		if(GameData.playerData.tutorialMode) return;
		realTime = DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond;
		playTime++;		
	}

	public void Save() {
		// Only playTime is stored; realTime is refreshed from the system clock by Init or
		// PassTime.
		DataRegistry.KeyData keyData_Main = DataRegistry.Set(null, "GameTime", string.Empty);

		DataRegistry.Set(keyData_Main, "playTime", playTime);
	}

	public void Load() {
		DataRegistry.KeyData keyData_Main = null;
		string exist = string.Empty;
		if (DataRegistry.Get(null, "GameTime", ref exist, ref keyData_Main) == true) {
			
			DataRegistry.KeyData ck = null;

			DataRegistry.Get(keyData_Main, "playTime", ref playTime, ref ck);
		}
	}
}

// Stand-in for Unity's Android activity class com.unity3d.player.UnityPlayer: hands out the current activity.
namespace com.unity3d.player
{
	public class UnityPlayer
	{
		public class Activity { }

		public static readonly Activity currentActivity = new Activity();
	}
}

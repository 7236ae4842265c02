// Stand-in for the Unity Android player's Java class: the current activity and UnitySendMessage.
namespace com.unity3d.player
{
	public class UnityPlayer
	{
		private static android.app.Activity activity;

		public static android.app.Activity currentActivity
		{
			get { return activity ?? (activity = new android.app.Activity()); }
		}

		/// <summary>
		/// Delivered to the named scene object on the next frame.
		/// </summary>
		public static void UnitySendMessage(string gameObject, string methodName, string message)
		{
			UnityEngine.Engine.SendMessage(gameObject, methodName, message);
		}
	}
}

namespace android.app
{
	/// <summary>
	/// Stand-in for the running Android activity: it can be finished, which closes the app.
	/// </summary>
	public class Activity
	{
		private bool finishing;

		public void finish()
		{
			finishing = true;
		}

		public bool isFinishing()
		{
			return finishing;
		}
	}
}

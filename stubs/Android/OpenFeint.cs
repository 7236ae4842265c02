// Stand-in for the OpenFeint service and its Java classes: it records what it is asked, signs in a
// local user at init and tells the scene object "SocialGaming" of each sign-in and sign-out.
using System.Collections.Generic;
using com.unity3d.player;

namespace com.openfeint.api
{
	public class OpenFeintSettings
	{
		public readonly string name;
		public readonly string key;
		public readonly string secret;
		public readonly string id;

		public OpenFeintSettings(string name, string key, string secret, string id)
		{
			this.name = name;
			this.key = key;
			this.secret = secret;
			this.id = id;
		}
	}

	public class OpenFeint
	{
		/// <summary>
		/// The user that init signs in.
		/// </summary>
		public static string localUserId = "OF-1";
		public static string userId;
		public static OpenFeintSettings settings;
		public static Dictionary<string, int> scores = new Dictionary<string, int>();
		public static Dictionary<string, long> highScores = new Dictionary<string, long>();
		/// <summary>
		/// Progress in percent by achievement id; an unlocked one is at 100.
		/// </summary>
		public static Dictionary<int, float> achievements = new Dictionary<int, float>();
		public static List<string> notifications = new List<string>();
		public static List<string> dashboardsOpened = new List<string>();

		public static bool isUserLoggedIn()
		{
			return userId != null;
		}

		/// <summary>
		/// Stand-in call: the user signs out.
		/// </summary>
		public static void signOut()
		{
			userId = null;
			UnityPlayer.UnitySendMessage("SocialGaming", "PlayerLoggedOut", "");
		}
	}
}

namespace com.openfeint.api.ui
{
	public class Dashboard
	{
		public static void open()
		{
			OpenFeint.dashboardsOpened.Add("dashboard");
		}
	}
}

namespace com.CyroLin.OpenFeint
{
	using android.app;
	using com.openfeint.api;
	using Service = com.openfeint.api.OpenFeint;

	public class OpenFeintFacade
	{
		public static void init(Activity activity, OpenFeintSettings settings, int orientation)
		{
			Service.settings = settings;
			Service.userId = Service.localUserId;
			UnityPlayer.UnitySendMessage("SocialGaming", "PlayerLoggedIn", Service.userId);
		}

		public static string getUserUniqueID()
		{
			return Service.userId ?? "";
		}

		public static void launchDashboard()
		{
			Service.dashboardsOpened.Add("dashboard");
		}

		public static void launchDashboardWithLeaderboardID(string leaderboardId)
		{
			Service.dashboardsOpened.Add("leaderboard " + leaderboardId);
		}

		public static void launchLeaderboards()
		{
			Service.dashboardsOpened.Add("leaderboards");
		}

		public static void launchAchievements()
		{
			Service.dashboardsOpened.Add("achievements");
		}

		public static void updateAchievement(int achievementId, float percentage, bool showNotification)
		{
			Service.achievements[achievementId] = percentage;
		}

		public static void sendSocialNotification(string text, string imageName)
		{
			Service.notifications.Add(text);
		}

		public static void submitScore(string leaderboardId, int score)
		{
			Service.scores[leaderboardId] = score;
		}

		public static void submitHighScore(long highscore, string displayText, string leaderboardId, bool silent)
		{
			Service.highScores[leaderboardId] = highscore;
		}

		public static void unlockAchievement(int achievementId)
		{
			Service.achievements[achievementId] = 100f;
		}
	}
}

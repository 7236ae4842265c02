/*
 * Wraps three Java classes through Unity's JNI bridge so C# code can start the service, check
 * login, open dashboard screens, and submit scores and achievements. Each instance creates the
 * three class handles and every method shares them. Most calls forward to static methods on the
 * facade class, while the login check and opening the dashboard go straight to the other two
 * classes. Init passes the current Unity activity and a settings object built from its four
 * strings, and it is the only method that sets the initialized flag. Dispose releases the class
 * handles.
 */
using UnityEngine;
using System;

public class OpenFeintFacade : IDisposable
{
	/// <summary>
	/// Set only after Init's Java call returns, and nothing resets it, not even Dispose.
	/// </summary>
	private bool calledInit;
	
	public static int SCREEN_LANDSCAPE			= 0;
	public static int SCREEN_PORTRAIT			= 1;
	
	private AndroidJavaClass cls_OpenFeintFacade = new AndroidJavaClass("com.CyroLin.OpenFeint.OpenFeintFacade");
	private AndroidJavaClass cls_OpenFeint = new AndroidJavaClass("com.openfeint.api.OpenFeint");
	private AndroidJavaClass cls_Dashboard = new AndroidJavaClass("com.openfeint.api.ui.Dashboard");
	
	public void Init(string name, string key, string secret, string id, int orientation)
	{
		// The activity and settings object are temporary Java references, each disposed when its
		// using block ends, after the init call.
		using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))	{
			using (AndroidJavaObject cls_activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
				using(AndroidJavaObject cls_OpenFeintSettingsJava = new AndroidJavaObject("com.openfeint.api.OpenFeintSettings", name, key, secret, id))
				{
            		cls_OpenFeintFacade.CallStatic("init", cls_activity, cls_OpenFeintSettingsJava, orientation);
				}
			}
		}
		calledInit = true;
	}
	
	public bool IsInitialized()
	{
		return calledInit;
	}
	
	public bool IsUserLoggedIn()
	{
        bool loggedIn = cls_OpenFeint.CallStatic<bool>("isUserLoggedIn");
		// A pending Java exception is cleared so it does not carry into the next JNI call. loggedIn
		// is returned in both cases.
		if (AndroidJNI.ExceptionOccurred() != IntPtr.Zero)
		{
			AndroidJNI.ExceptionClear();
			return loggedIn;
		}
        return loggedIn;
	}
	
	public string GetUserUniqueID()
	{
        return cls_OpenFeintFacade.CallStatic<string>("getUserUniqueID");
	}
	
	public void OpenDashboard()
	{
		cls_Dashboard.CallStatic("open");
	}
	
	public void LaunchDashboard()
	{
        cls_OpenFeintFacade.CallStatic("launchDashboard");
	}
	
	public void LaunchDashboardWithLeaderboardID(string leaderboard)
	{
        cls_OpenFeintFacade.CallStatic("launchDashboardWithLeaderboardID", leaderboard);
	}
	
	public void LaunchLeaderboards()
	{
        cls_OpenFeintFacade.CallStatic("launchLeaderboards");
	}
	
	public void LaunchAchievements()
	{
        cls_OpenFeintFacade.CallStatic("launchAchievements");
	}
	
	public void UpdateAchievement(int achievementID, float percentage, bool showNotification)
	{
        cls_OpenFeintFacade.CallStatic("updateAchievement",achievementID,percentage,showNotification);
	}
	
	public void SendSocialNotification(string text, string imageName)
	{
        cls_OpenFeintFacade.CallStatic("sendSocialNotification",text,imageName);
	}
	
	public void SubmitScore(string leaderboard, int score)
	{
        cls_OpenFeintFacade.CallStatic("submitScore",leaderboard,score);
	}
	
	/// <summary>
	/// The score goes over as a long, unlike SubmitScore's int.
	/// </summary>
	public void SubmitHighScore(long highscore, string displayText, string leaderBoardId, bool silent)
	{
        cls_OpenFeintFacade.CallStatic("submitHighScore",highscore,displayText,leaderBoardId,silent);
	}
	
	public void UnlockAchievement(int achievementID)
	{
        cls_OpenFeintFacade.CallStatic("unlockAchievement",achievementID);
	}
	
	/// <summary>
	/// Releases the three class handles; Init's temporary references are already freed by its using
	/// blocks.
	/// </summary>
	public void Dispose()
	{
		cls_OpenFeintFacade.Dispose();
		cls_OpenFeint.Dispose();
		cls_Dashboard.Dispose();
	}
}

/*
 * Tracks the connection to one of two social gaming services and posts scores to three
 * leaderboards, all through static fields shared by every caller. InitGameSession picks the
 * platform, hooks Game Center events to the static handlers and starts authentication. Those
 * handlers then update state and playerIdentifier. A Game Center score is remembered in a pending
 * field when sent. On success it is cleared from PlayerPrefs; on failure it is saved there under a
 * per-player key, and PlayerAuthenticated reposts any saved value. Until InitGameSession runs,
 * platform is NONE, so the other methods do nothing.
 */
using System;

[Serializable]
public class SocialGaming : UnityEngine.MonoBehaviour
{
	[NonSerialized]
	public static int CONNECTING = 1;
	
	[NonSerialized]
	public static int CONNECTED = 2;
	
	[NonSerialized]
	public static int DISABLED = -1;
	
	/// <summary>
	/// NONE shares -1 with DISABLED, but NONE is only compared against platform and DISABLED only
	/// against state.
	/// </summary>
	[NonSerialized]
	public static int NONE = -1;
	
	[NonSerialized]
	public static int GAME_CENTER = 1;
	
	[NonSerialized]
	public static int OPEN_FEINT = 2;
	
	[NonSerialized]
	public static int ACHIEVEMENTS_COUNT;
	
	/// <summary>
	/// With no initializer, DISCONNECTED is 0, and state below starts at 0 because static
	/// initializers run in declaration order.
	/// </summary>
	[NonSerialized]
	public static int DISCONNECTED;
	
	[NonSerialized]
	public static int LOCAL;
	
	[NonSerialized]
	public static int platform = NONE;
	
	[NonSerialized]
	public static int state = DISCONNECTED;
	
	[NonSerialized]
	public static string playerIdentifier = String.Empty;
	
	[NonSerialized]
	public static string HIGHSCORES_LB_ID = "highscores";
	
	[NonSerialized]
	public static string RICHEST_LB_ID = "richest_ninjas";
	
	[NonSerialized]
	public static string KILLERS_LB_ID = "top_killers";
	
	[NonSerialized]
	static OpenFeintFacade openFeint;
	
	/// <summary>
	/// These hold the last value sent to Game Center for each leaderboard, so a failed report can
	/// be saved and a successful one zeroed.
	/// </summary>
	[NonSerialized]
	public static int scoreToPost;
	
	[NonSerialized]
	public static int coinsToPost;
	
	[NonSerialized]
	public static int killsToPost;
	
	public static void UnloadUnusedGameAssets()
	{
		// The GameCenterManager object is removed when Game Center is not the platform or was
		// found unavailable.
		if ((platform != GAME_CENTER) || (state == DISABLED))
		{
			UnityEngine.GameObject gameObject = UnityEngine.GameObject.Find("GameCenterManager");
			
			if (gameObject != null)
			{
				UnityEngine.Object.Destroy(gameObject);
			}
		}
	}
	
	public static void InitGameSession(int ptf)
	{
		playerIdentifier = String.Empty;
		
		if (ptf == GAME_CENTER)
		{
			if (GameCenterBinding.isGameCenterAvailable())
			{
				platform = ptf;
				
				// Handlers are attached before AuthenticatePlayer so the authentication result
				// reaches them.
				GameCenterManager.playerAuthenticated += new Action(PlayerAuthenticated);
				GameCenterManager.playerFailedToAuthenticate += new Action<string>(PlayerFailedToAuthenticate);
				GameCenterManager.playerLoggedOut += new Action(PlayerLoggedOut);
				GameCenterManager.reportScoreFinished += new Action<string>(ReportScoreFinished);
				GameCenterManager.reportScoreFailed += new Action<string>(ReportScoreFailed);
				
				AuthenticatePlayer();
			}
			else
			{
				// Platform stays GAME_CENTER, but DISABLED makes most other methods return early.
				platform = ptf;
				state = DISABLED;
			}
		}
		else if (ptf == OPEN_FEINT)
		{
			platform = ptf;
			
			openFeint = new OpenFeintFacade();
			AuthenticatePlayer();
		}
		else
		{
			platform = NONE;
			state = DISABLED;
		}
	}
	
	public static void PlayerAuthenticated()
	{
		state = CONNECTED;
		playerIdentifier = GameCenterBinding.playerIdentifier();
		
		// Keys join the player id with a suffix; for example, a stored "-coins" value of 500 is
		// reposted with PostScore(500, RICHEST_LB_ID) and reset to 0 when the report finishes.
		int highscore = UnityEngine.PlayerPrefs.GetInt(playerIdentifier + "-highscore", 0);
		int coins = UnityEngine.PlayerPrefs.GetInt(playerIdentifier + "-coins", 0);
		int kills = UnityEngine.PlayerPrefs.GetInt(playerIdentifier + "-kills", 0);
		
		if (highscore > 0)
		{
			PostScore(highscore, HIGHSCORES_LB_ID);
		}
		
		if (coins > 0)
		{
			PostScore(coins, RICHEST_LB_ID);
		}
		
		if (kills > 0)
		{
			PostScore(kills, KILLERS_LB_ID);
		}
	}
	
	public static void PlayerLoggedOut()
	{
		playerIdentifier = String.Empty;
		
		// A logout arriving while a login is in progress does not undo the CONNECTING state.
		if (state != CONNECTING)
		{
			state = DISCONNECTED;
		}
	}
	
	public static void PlayerFailedToAuthenticate(string error)
	{
		state = DISCONNECTED;
	}
	
	/// <summary>
	/// Only the three known ids clear their pending value and stored key; any other id is ignored.
	/// </summary>
	public static void ReportScoreFinished(string leaderBoardId)
	{
		if (leaderBoardId == HIGHSCORES_LB_ID)
		{
			scoreToPost = 0;
			
			UnityEngine.PlayerPrefs.SetInt(playerIdentifier + "-highscore", 0);
		}
		else if (leaderBoardId == RICHEST_LB_ID)
		{
			coinsToPost = 0;
			
			UnityEngine.PlayerPrefs.SetInt(playerIdentifier + "-coins", 0);
		}
		else if (leaderBoardId == KILLERS_LB_ID)
		{
			killsToPost = 0;
			
			UnityEngine.PlayerPrefs.SetInt(playerIdentifier + "-kills", 0);
		}
	}
	
	/// <summary>
	/// The failure carries no leaderboard id, so every pending value above 0 is checked and saved
	/// only if larger than the stored one, e.g. pending 1200 over stored 900 stores 1200.
	/// </summary>
	public static void ReportScoreFailed(string error)
	{
		if (scoreToPost > 0)
		{
			int highscore = UnityEngine.PlayerPrefs.GetInt(playerIdentifier + "-highscore", 0);
			
			if (scoreToPost > highscore)
			{
				UnityEngine.PlayerPrefs.SetInt(playerIdentifier + "-highscore", scoreToPost);
			}
		}
		
		if (coinsToPost > 0)
		{
			int coins = UnityEngine.PlayerPrefs.GetInt(playerIdentifier + "-coins", 0);
			
			if (coinsToPost > coins)
			{
				UnityEngine.PlayerPrefs.SetInt(playerIdentifier + "-coins", coinsToPost);
			}
		}
		
		if (killsToPost > 0)
		{
			int kills = UnityEngine.PlayerPrefs.GetInt(playerIdentifier + "-kills", 0);
			
			if (killsToPost > kills)
			{
				UnityEngine.PlayerPrefs.SetInt(playerIdentifier + "-kills", killsToPost);
			}
		}
	}
	
	/// <summary>
	/// These instance handlers take a string and track the OpenFeint login, reading the id from the
	/// facade.
	/// </summary>
	public virtual void PlayerLoggedIn(string msg)
	{
		state = CONNECTED;
		playerIdentifier = openFeint.GetUserUniqueID();
	}
	
	public virtual void PlayerLoggedOut(string msg)
	{
		playerIdentifier = String.Empty;
		
		if (state != CONNECTING)
		{
			state = DISCONNECTED;
		}
	}
	
	public static void AuthenticatePlayer()
	{
		if (state == DISABLED)
		{
			return;
		}
		
		// Nothing happens if the player is already authenticated or OpenFeint is already
		// initialized.
		if ((platform == GAME_CENTER) && (!GameCenterBinding.isPlayerAuthenticated()))
		{
			GameCenterBinding.authenticateLocalPlayer();
			
			// CONNECTED is kept if a handler already set it; otherwise the login is marked as in
			// progress.
			if (state != CONNECTED)
			{
				state = CONNECTING;
			}
		}
		else if ((platform == OPEN_FEINT) && (!openFeint.IsInitialized()))
		{
			openFeint.Init("Zantetsuken", "YOUR_OPENFEINT_PRODUCT_KEY", "YOUR_OPENFEINT_PRODUCT_SECRET", "YOUR_OPENFEINT_APP_ID", OpenFeintFacade.SCREEN_LANDSCAPE);
			
			if (state != CONNECTED)
			{
				state = CONNECTING;
			}
		}
	}
	
	public static void ShowLeaderboards()
	{
		if (state == DISABLED)
		{
			return;
		}
		
		if (platform == GAME_CENTER)
		{
			if (GameCenterBinding.isPlayerAuthenticated())
			{
				// Only today's scores are shown.
				GameCenterBinding.showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope.Today);
			}
			else
			{
				GameCenterBinding.authenticateLocalPlayer();
				
				if (state != CONNECTED)
				{
					state = CONNECTING;
				}
				
				// The leaderboard opens here only if authentication has already completed by this
				// point.
				if (GameCenterBinding.isPlayerAuthenticated())
				{
					GameCenterBinding.showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope.Today);
				}
			}
		}
		else if (platform == OPEN_FEINT)
		{
			openFeint.OpenDashboard();
		}
	}
	
	public static bool IsPlayerAuthenticated()
	{
		return state == DISABLED
			? false
			: (platform == GAME_CENTER
			? GameCenterBinding.isPlayerAuthenticated()
			: (platform == OPEN_FEINT ? openFeint.IsUserLoggedIn() : false));
	}
	
	public static void ClearSocialGamingData()
	{
		if (state == DISABLED)
		{
			return;
		}
		
		bool login = false;
		
		if ((platform == OPEN_FEINT) && (openFeint.IsUserLoggedIn()))
		{
			login = true;
		}
		else if ((platform == GAME_CENTER) && (GameCenterBinding.isPlayerAuthenticated()))
		{
			login = true;
		}
		
		if (login)
		{
			if (platform == GAME_CENTER)
			{
				return;
			}
			else if (platform == OPEN_FEINT)
			{
				return;
			}
		}
	}
	
	public static int GetUnlockedAchievementsCount()
	{
		return state == DISABLED ? 0 : 0;
	}
	
	public static void PostScore(int score, string leaderboardID)
	{
		if (state == DISABLED)
		{
			return;
		}
		
		// Scores posted while not signed in are dropped, not saved to PlayerPrefs.
		if ((platform == GAME_CENTER) && (GameCenterBinding.isPlayerAuthenticated()))
		{
			if (leaderboardID == HIGHSCORES_LB_ID)
			{
				scoreToPost = score;
			}
			else if (leaderboardID == RICHEST_LB_ID)
			{
				coinsToPost = score;
			}
			else if (leaderboardID == KILLERS_LB_ID)
			{
				killsToPost = score;
			}
			
			// Any id is reported, but only the three known ones get a pending value.
			GameCenterBinding.reportScore(score, leaderboardID);
		}
		else if ((platform == OPEN_FEINT) && (openFeint.IsUserLoggedIn()))
		{
			// OpenFeint scores keep no pending value; each known local id maps to a fixed
			// OpenFeint leaderboard id, and other ids are not sent.
			if (leaderboardID == HIGHSCORES_LB_ID)
			{
				openFeint.SubmitScore("1123307", score);
			}
			else if (leaderboardID == RICHEST_LB_ID)
			{
				openFeint.SubmitScore("1123317", score);
			}
			else if (leaderboardID == KILLERS_LB_ID)
			{
				openFeint.SubmitScore("1123337", score);
			}
		}
	}
}

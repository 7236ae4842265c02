/*
 * Drives the game's social gaming layer across its two platforms and checks the session state, the
 * player identifier and what reaches each binding: posted scores, pending values kept under
 * PlayerPrefs keys, and opened dashboards. Helpers start a platform the way the game does and then
 * run one frame, because sign-in results only show once a frame runs. Several tests change binding
 * switches such as available, online or localPlayerId before starting, so those assignments must
 * come before the start call.
 */
using com.openfeint.api;
using com.unity3d.player;
using UnityEngine;
using Xunit;

public class SocialTests : Fresh
{
	public SocialTests()
	{
		// The base constructor has already reset the statics by this point, so the Scene is built
		// on startup values.
		new Scene();
	}

	// The Android build: the licence check runs first and refuses, then the OpenFeint session starts.
	private static void StartOpenFeint()
	{
		ZirconiaFacade.Init();
		Assert.True(UnityPlayer.currentActivity.isFinishing());
		SocialGaming.InitGameSession(SocialGaming.OPEN_FEINT);
		// The frame lets the session reach CONNECTED, as SessionStartsOnEachPlatform checks for
		// Game Center.
		Engine.RunFrame(1f / 30);
	}

	private static void StartGameCenter()
	{
		SocialGaming.InitGameSession(SocialGaming.GAME_CENTER);
		Engine.RunFrame(1f / 30);
	}

	private static void PostThreeScores()
	{
		SocialGaming.PostScore(500, SocialGaming.HIGHSCORES_LB_ID);
		SocialGaming.PostScore(40, SocialGaming.RICHEST_LB_ID);
		SocialGaming.PostScore(9, SocialGaming.KILLERS_LB_ID);
	}

	[Fact]
	public void SessionStartsOnEachPlatform()
	{
		SocialGaming.InitGameSession(SocialGaming.GAME_CENTER);
		// The session reads CONNECTING until a frame has run.
		Assert.Equal(SocialGaming.CONNECTING, SocialGaming.state);
		Engine.RunFrame(1f / 30);
		Assert.Equal(SocialGaming.CONNECTED, SocialGaming.state);
		// "G:1" is the Game Center identifier, and later tests use it as the prefix of the
		// PlayerPrefs keys.
		Assert.Equal("G:1", SocialGaming.playerIdentifier);

		StartOpenFeint();
		Assert.Equal(SocialGaming.OPEN_FEINT, SocialGaming.platform);
		Assert.Equal("OF-1", SocialGaming.playerIdentifier);
		Assert.Equal("Zantetsuken", OpenFeint.settings.name);

		// Choosing NONE sets the platform and disables the session. It also clears the identifier,
		// even after a connected session.
		SocialGaming.InitGameSession(SocialGaming.NONE);
		Assert.Equal(SocialGaming.NONE, SocialGaming.platform);
		Assert.Equal(SocialGaming.DISABLED, SocialGaming.state);
		Assert.Equal("", SocialGaming.playerIdentifier);
	}

	[Fact]
	public void GameCenterUnavailableDisablesEveryLaterCall()
	{
		// The switch must be off before InitGameSession. The platform stays Game Center, but every
		// later call leaves no trace: no sign-in, shownTimeScope keeps its -1 and no score is
		// recorded.
		GameCenterBinding.available = false;
		SocialGaming.InitGameSession(SocialGaming.GAME_CENTER);
		SocialGaming.AuthenticatePlayer();
		SocialGaming.ShowLeaderboards();
		SocialGaming.PostScore(100, SocialGaming.HIGHSCORES_LB_ID);
		Engine.RunFrame(1f / 30);
		Assert.Equal(SocialGaming.GAME_CENTER, SocialGaming.platform);
		Assert.Equal(SocialGaming.DISABLED, SocialGaming.state);
		Assert.False(GameCenterBinding.isPlayerAuthenticated());
		Assert.False(SocialGaming.IsPlayerAuthenticated());
		Assert.Equal(-1, GameCenterBinding.shownTimeScope);
		Assert.Empty(GameCenterBinding.scores);
	}

	[Fact]
	public void SignInResultsOnGameCenter()
	{
		// Pending values from failed reports are re-sent at sign-in; a stored 0 is not.
		PlayerPrefs.SetInt("G:1-highscore", 1200);
		// Keys are the player identifier plus a per-board suffix: highscore, coins or kills.
		PlayerPrefs.SetInt("G:1-coins", 0);
		PlayerPrefs.SetInt("G:1-kills", 7);
		StartGameCenter();
		Assert.Equal(1200, GameCenterBinding.scores[SocialGaming.HIGHSCORES_LB_ID]);
		Assert.Equal(7, GameCenterBinding.scores[SocialGaming.KILLERS_LB_ID]);
		Assert.False(GameCenterBinding.scores.ContainsKey(SocialGaming.RICHEST_LB_ID));
		// The re-sent values are cleared to 0 in PlayerPrefs only after the next frame, once the
		// reports have finished.
		Engine.RunFrame(1f / 30);
		Assert.Equal(0, PlayerPrefs.GetInt("G:1-highscore", -1));
		Assert.Equal(0, PlayerPrefs.GetInt("G:1-kills", -1));

		// A sign-out on the binding side reaches the game one frame later and clears the
		// identifier.
		GameCenterBinding.signOut();
		Engine.RunFrame(1f / 30);
		Assert.Equal(SocialGaming.DISCONNECTED, SocialGaming.state);
		Assert.Equal("", SocialGaming.playerIdentifier);

		// With no local player, a new attempt reads CONNECTING at once and falls back to
		// DISCONNECTED after a frame.
		GameCenterBinding.localPlayerId = null;
		SocialGaming.AuthenticatePlayer();
		Assert.Equal(SocialGaming.CONNECTING, SocialGaming.state);
		Engine.RunFrame(1f / 30);
		Assert.Equal(SocialGaming.DISCONNECTED, SocialGaming.state);
	}

	[Fact]
	public void OpenFeintMessagesSignInAndOut()
	{
		StartOpenFeint();
		Assert.Equal(SocialGaming.CONNECTED, SocialGaming.state);
		OpenFeint.signOut();
		Engine.RunFrame(1f / 30);
		Assert.Equal(SocialGaming.DISCONNECTED, SocialGaming.state);
		Assert.Equal("", SocialGaming.playerIdentifier);
	}

	[Fact]
	public void LogoutDuringSignInStaysConnecting()
	{
		SocialGaming.InitGameSession(SocialGaming.GAME_CENTER);
		// A logout arriving while connecting leaves the state unchanged.
		SocialGaming.PlayerLoggedOut();
		Assert.Equal(SocialGaming.CONNECTING, SocialGaming.state);
	}

	[Fact]
	public void ScoresArePostedOnBothPlatforms()
	{
		StartGameCenter();
		PostThreeScores();
		// On Game Center the scores land under board names, while OpenFeint receives the same
		// three posts under numeric ids.
		Assert.Equal(500, GameCenterBinding.scores["highscores"]);
		Assert.Equal(40, GameCenterBinding.scores["richest_ninjas"]);
		Assert.Equal(9, GameCenterBinding.scores["top_killers"]);

		StartOpenFeint();
		PostThreeScores();
		Assert.Equal(500, OpenFeint.scores["1123307"]);
		Assert.Equal(40, OpenFeint.scores["1123317"]);
		Assert.Equal(9, OpenFeint.scores["1123337"]);
	}

	[Fact]
	public void NothingIsPostedWhileSignedOut()
	{
		// Without a local player the session never signs in, so PostScore neither reports the
		// score nor keeps it pending.
		GameCenterBinding.localPlayerId = null;
		StartGameCenter();
		SocialGaming.PostScore(500, SocialGaming.HIGHSCORES_LB_ID);
		Assert.Empty(GameCenterBinding.scores);
		Assert.Equal(0, SocialGaming.scoreToPost);
	}

	[Fact]
	public void FinishedClearsPendingAndFailedKeepsTheLargerValue()
	{
		StartGameCenter();
		SocialGaming.PostScore(300, SocialGaming.HIGHSCORES_LB_ID);
		// scoreToPost holds the reported value until the report finishes on the next frame.
		Assert.Equal(300, SocialGaming.scoreToPost);
		Engine.RunFrame(1f / 30);
		Assert.Equal(0, SocialGaming.scoreToPost);

		// With the binding offline the reports fail, and each failed report saves the larger of
		// the posted and stored values. For the highscore, 500 beats 300. For coins, 800 beats
		// 500. Kills were never posted, so they stay absent and read 0.
		GameCenterBinding.online = false;
		PlayerPrefs.SetInt("G:1-highscore", 500);
		PlayerPrefs.SetInt("G:1-coins", 500);
		SocialGaming.PostScore(300, SocialGaming.HIGHSCORES_LB_ID);
		SocialGaming.PostScore(800, SocialGaming.RICHEST_LB_ID);
		Engine.RunFrame(1f / 30);
		Assert.Equal(500, PlayerPrefs.GetInt("G:1-highscore", 0));
		Assert.Equal(800, PlayerPrefs.GetInt("G:1-coins", 0));
		Assert.Equal(0, PlayerPrefs.GetInt("G:1-kills", 0));
	}

	[Fact]
	public void UnknownBoardIsReportedButNeverStored()
	{
		StartGameCenter();
		// A board outside the known three is still reported. It has no pending field or
		// PlayerPrefs key, so the failed post of 6 leaves all of them at 0.
		SocialGaming.PostScore(5, "weekly");
		Assert.Equal(5, GameCenterBinding.scores["weekly"]);
		GameCenterBinding.online = false;
		SocialGaming.PostScore(6, "weekly");
		Engine.RunFrame(1f / 30);
		Assert.Equal(0, SocialGaming.scoreToPost + SocialGaming.coinsToPost + SocialGaming.killsToPost);
		Assert.Equal(0, PlayerPrefs.GetInt("G:1-highscore", 0) + PlayerPrefs.GetInt("G:1-coins", 0) + PlayerPrefs.GetInt("G:1-kills", 0));
	}

	[Fact]
	public void LeaderboardsAreShown()
	{
		SocialGaming.InitGameSession(SocialGaming.GAME_CENTER);
		// ShowLeaderboards signs a signed-out Game Center player back in and opens the boards at
		// the Today scope.
		GameCenterBinding.signOut();
		SocialGaming.ShowLeaderboards();
		Assert.True(GameCenterBinding.isPlayerAuthenticated());
		Assert.Equal((int)GameCenterLeaderboardTimeScope.Today, GameCenterBinding.shownTimeScope);

		StartOpenFeint();
		SocialGaming.ShowLeaderboards();
		// On OpenFeint, ShowLeaderboards opens the dashboard once.
		Assert.Equal(new[] { "dashboard" }, OpenFeint.dashboardsOpened);
	}

	[Fact]
	public void IsPlayerSignedIn()
	{
		Assert.False(SocialGaming.IsPlayerAuthenticated());
		StartGameCenter();
		Assert.True(SocialGaming.IsPlayerAuthenticated());
		StartOpenFeint();
		Assert.True(SocialGaming.IsPlayerAuthenticated());
		OpenFeint.signOut();
		Assert.False(SocialGaming.IsPlayerAuthenticated());
		SocialGaming.InitGameSession(SocialGaming.NONE);
		Assert.False(SocialGaming.IsPlayerAuthenticated());
	}

	[Fact]
	public void GameCenterManagerIsDroppedWhenNotInUse()
	{
		StartGameCenter();
		// While Game Center is the platform, the unload keeps its manager object. After switching
		// to NONE, the unload and the next frame remove it from the scene.
		SocialGaming.UnloadUnusedGameAssets();
		Engine.RunFrame(1f / 30);
		Assert.NotNull(GameObject.Find("GameCenterManager"));

		SocialGaming.InitGameSession(SocialGaming.NONE);
		SocialGaming.UnloadUnusedGameAssets();
		Engine.RunFrame(1f / 30);
		Assert.Null(GameObject.Find("GameCenterManager"));
		// Its results no longer reach the game.
		SocialGaming.state = SocialGaming.CONNECTED;
		GameCenterBinding.signOut();
		Engine.RunFrame(1f / 30);
		Assert.Equal(SocialGaming.CONNECTED, SocialGaming.state);
	}

	[Fact]
	public void OpenFeintCalls()
	{
		ZirconiaFacade.Init();
		// ZirconiaFacade.Init runs first, as in StartOpenFeint. Before its own Init the facade
		// reports neither initialised nor logged in.
		using (OpenFeintFacade openFeint = new OpenFeintFacade())
		{
			Assert.False(openFeint.IsInitialized());
			Assert.False(openFeint.IsUserLoggedIn());
			openFeint.Init("Game", "key", "secret", "id", OpenFeintFacade.SCREEN_PORTRAIT);
			Assert.True(openFeint.IsInitialized());
			Assert.True(openFeint.IsUserLoggedIn());
			Assert.Equal("OF-1", openFeint.GetUserUniqueID());
			openFeint.OpenDashboard();
			openFeint.LaunchDashboard();
			openFeint.LaunchDashboardWithLeaderboardID("1123317");
			openFeint.LaunchLeaderboards();
			openFeint.LaunchAchievements();
			// Each launch call appends one entry to dashboardsOpened in call order, and the
			// leaderboard entry carries its id.
			Assert.Equal(new[] { "dashboard", "dashboard", "leaderboard 1123317", "leaderboards", "achievements" }, OpenFeint.dashboardsOpened);
			openFeint.UpdateAchievement(3, 40f, true);
			openFeint.UnlockAchievement(4);
			// UpdateAchievement stores the given percentage, and UnlockAchievement stores 100.
			Assert.Equal(40f, OpenFeint.achievements[3]);
			Assert.Equal(100f, OpenFeint.achievements[4]);
			openFeint.SendSocialNotification("Level 11!", "icon");
			Assert.Equal(new[] { "Level 11!" }, OpenFeint.notifications);
			openFeint.SubmitScore("1123307", 12);
			// 5000000000 is past int range, so highScores must hold longs. SubmitScore and
			// SubmitHighScore fill separate tables.
			openFeint.SubmitHighScore(5000000000L, "5 billion", "1123307", true);
			Assert.Equal(12, OpenFeint.scores["1123307"]);
			Assert.Equal(5000000000L, OpenFeint.highScores["1123307"]);
		}
	}

	[Fact]
	public void LicenceCheckRefuses()
	{
		// The activity is not finishing until ZirconiaFacade.Init refuses the licence, which
		// StartOpenFeint relies on.
		Assert.False(UnityPlayer.currentActivity.isFinishing());
		ZirconiaFacade.Init();
		Assert.True(UnityPlayer.currentActivity.isFinishing());
	}
}

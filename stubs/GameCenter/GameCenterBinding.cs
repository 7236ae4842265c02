// Stand-in for the iOS Game Center plug-in and service: a local player, score reports kept by board,
// and results sent back as messages to the scene object "GameCenterManager" on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameCenterBinding
{
	/// <summary>
	/// The device's local player; with none, sign-in fails with an error.
	/// </summary>
	public static string localPlayerId = "G:1";
	public static bool available = true;
	public static bool online = true;
	public static Dictionary<string, long> scores = new Dictionary<string, long>();
	/// <summary>
	/// The time scope of the last leaderboard shown, -1 while none has been.
	/// </summary>
	public static int shownTimeScope = -1;
	private static bool authenticated;

	public static bool isGameCenterAvailable()
	{
		return available;
	}

	public static bool isPlayerAuthenticated()
	{
		return authenticated;
	}

	public static string playerIdentifier()
	{
		return authenticated ? localPlayerId : null;
	}

	public static void authenticateLocalPlayer()
	{
		authenticated = localPlayerId != null;
		if (authenticated)
		{
			Reply("PlayerAuthenticated", "");
		}
		else
		{
			Reply("PlayerFailedToAuthenticate", "No local player");
		}
	}

	/// <summary>
	/// Keeps the score by board; offline, the report fails.
	/// </summary>
	public static void reportScore(long score, string leaderboardId)
	{
		if (!online)
		{
			Reply("ReportScoreFailed", "The server is not reachable");
			return;
		}
		scores[leaderboardId] = score;
		Reply("ReportScoreFinished", leaderboardId);
	}

	public static void showLeaderboardWithTimeScope(Enum timeScope)
	{
		shownTimeScope = Convert.ToInt32(timeScope);
	}

	/// <summary>
	/// Stand-in call: the player signs out on the device.
	/// </summary>
	public static void signOut()
	{
		authenticated = false;
		Reply("PlayerLoggedOut", "");
	}

	private static void Reply(string method, string message)
	{
		Engine.SendMessage("GameCenterManager", method, message);
	}
}

// Stand-in for the Game Center plug-in's manager component: it turns the plug-in's messages into the
// static events the game listens to.
using System;
using UnityEngine;

public class GameCenterManager : MonoBehaviour
{
	public static event Action playerAuthenticated;
	public static event Action<string> playerFailedToAuthenticate;
	public static event Action playerLoggedOut;
	public static event Action<string> reportScoreFinished;
	public static event Action<string> reportScoreFailed;

	public void PlayerAuthenticated(string empty)
	{
		if (playerAuthenticated != null) playerAuthenticated();
	}

	public void PlayerFailedToAuthenticate(string error)
	{
		if (playerFailedToAuthenticate != null) playerFailedToAuthenticate(error);
	}

	public void PlayerLoggedOut(string empty)
	{
		if (playerLoggedOut != null) playerLoggedOut();
	}

	public void ReportScoreFinished(string leaderboardId)
	{
		if (reportScoreFinished != null) reportScoreFinished(leaderboardId);
	}

	public void ReportScoreFailed(string error)
	{
		if (reportScoreFailed != null) reportScoreFailed(error);
	}
}

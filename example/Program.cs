/*
 * Parses up to three arguments (platform, aspect ratio, seconds), builds the scene, starts the
 * social session, then runs fixed 1/30 s frames and prints each level change and each finished
 * stage change. After the loop it saves the restart point, clears the stage across one more frame
 * and prints the saved PlayerPrefs, the social state and the scores kept per leaderboard. It
 * returns 0 after a full run, 2 on bad arguments and 3 when the licence check finishes the
 * activity.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: does the engine's part through the engine stand-in (scene, Awake, frames) and plays a run.
/// </summary>
public static class Program
{
	static readonly string[] platforms = { "gamecenter", "openfeint", "none" };
	static readonly string[] ratios = { "3:2", "4:3", "5:3", "5:3b", "16:9", "16:10" };
	static readonly string[] stageNames = { "bamboo forest", "rice fields", "summer night town", "cloudy mountains", "great shrine" };
	const float FRAME = 1f / 30;

	public static int Main(string[] args)
	{
		string platform = args.Length > 0 ? args[0] : "gamecenter";
		string ratio = args.Length > 1 ? args[1] : "16:9";
		float seconds;
		// Any bad argument fails: more than three, an unknown platform or ratio, or a seconds
		// value that is not an invariant-culture float or is zero or below; seconds defaults to
		// 240.
		if (args.Length > 3 || Array.IndexOf(platforms, platform) < 0 || Array.IndexOf(ratios, ratio) < 0
			|| !float.TryParse(args.Length > 2 ? args[2] : "240", NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds <= 0)
		{
			Console.Error.WriteLine("usage: dotnet run --project example -- [gamecenter|openfeint|none] [3:2|4:3|5:3|5:3b|16:9|16:10] [seconds]");
			return 2;
		}
		// Kept in the same order as ratios, so the index of the ratio text picks its value: "16:9"
		// sits at index 4 and gives SCREEN_AR_16_9.
		int[] screenRatios = { LoopHandler.SCREEN_AR_3_2, LoopHandler.SCREEN_AR_4_3, LoopHandler.SCREEN_AR_5_3, LoopHandler.SCREEN_AR_5_3_B, LoopHandler.SCREEN_AR_16_9, LoopHandler.SCREEN_AR_16_10 };
		LoopHandler.deviceScreenAR = screenRatios[Array.IndexOf(ratios, ratio)];
		// The scene has to exist before LoadScene, which calls Awake only on the objects built so
		// far.
		Scene scene = new Scene();
		Engine.LoadScene();
		if (platform == "openfeint")
		{
			// The Android build checks its licence first.
			ZirconiaFacade.Init();
			if (com.unity3d.player.UnityPlayer.currentActivity.isFinishing())
			{
				Console.WriteLine("The licence check refused: the activity finished and the app closes.");
				return 3;
			}
		}
		SocialGaming.InitGameSession(platform == "gamecenter" ? SocialGaming.GAME_CENTER : platform == "openfeint" ? SocialGaming.OPEN_FEINT : SocialGaming.NONE);
		SocialGaming.UnloadUnusedGameAssets();

		StageHandler stage = scene.stage;
		stage.Init(true);
		int level = StageHandler.currentLevel;
		bool inTransition = false;
		Console.WriteLine("{0,7:0.00}s level {1,2} {2}", 0f, level, stageNames[StageHandler.currentStage]);
		// Rounds seconds times 30, so the default 240 s gives 7200 frames.
		int frames = (int)Math.Round(seconds / FRAME);
		for (int frame = 1; frame <= frames; frame++)
		{
			Engine.RunFrame(FRAME);
			float time = frame * FRAME;
			if (StageHandler.currentLevel != level)
			{
				level = StageHandler.currentLevel;
				Console.WriteLine("{0,7:0.00}s level {1,2} {2}, {3}", time, level, stageNames[StageHandler.currentStage], LoopHandler.gameInPause ? "paused" : "playing");
			}
			// A stage change is reported on the first frame where needStageTransition turns from
			// true back to false.
			if (inTransition && !StageHandler.needStageTransition)
			{
				Console.WriteLine("{0,7:0.00}s stage change to the {1} done", time, stageNames[StageHandler.currentStage]);
			}
			inTransition = StageHandler.needStageTransition;
		}

		// The run ends as the game ends it.
		stage.SaveStartingLevel();
		stage.Clear();
		// This one frame between Clear and ClearFinal delivers queued messages, runs Update, steps
		// coroutines and removes destroyed objects.
		Engine.RunFrame(FRAME);
		stage.ClearFinal(true);
		// Each key reads 0 when it was never saved.
		Console.WriteLine("saved restart: startingLevel {0}, startingStage {1} ({2})", PlayerPrefs.GetInt("startingLevel", 0),
			PlayerPrefs.GetInt("startingStage", 0), stageNames[PlayerPrefs.GetInt("startingStage", 0)]);
		Console.WriteLine("social: platform {0}, state {1}, player \"{2}\"", platform, StateName(SocialGaming.state), SocialGaming.playerIdentifier);
		foreach (var score in GameCenterBinding.scores)
		{
			Console.WriteLine("  Game Center board {0}: {1}", score.Key, score.Value);
		}
		foreach (var score in com.openfeint.api.OpenFeint.scores)
		{
			Console.WriteLine("  OpenFeint board {0}: {1}", score.Key, score.Value);
		}
		return 0;
	}

	static string StateName(int state)
	{
		// Any value other than the three named ones prints as disconnected.
		return state == SocialGaming.CONNECTED ? "connected" : state == SocialGaming.CONNECTING ? "connecting"
			: state == SocialGaming.DISABLED ? "disabled" : "disconnected";
	}
}

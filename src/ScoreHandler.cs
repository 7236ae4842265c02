using System;
using UnityEngine;

[System.Serializable]
public class ScoreHandler : MonoBehaviour
{
	[NonSerialized]
	public static float currentScore;
	[NonSerialized]
	public static int coinsCount;
	[NonSerialized]
	public static int killsCount;

	/// <summary>
	/// Starts the counts from a checkpoint. StageHandler.NONE (no checkpoint yet) starts them at 0.
	/// </summary>
	public void Init(int score, int coins, int kills)
	{
		currentScore = score == StageHandler.NONE ? 0 : score;
		coinsCount = coins == StageHandler.NONE ? 0 : coins;
		killsCount = kills == StageHandler.NONE ? 0 : kills;
	}

	public void Clear()
	{
		currentScore = 0;
		coinsCount = 0;
		killsCount = 0;
	}
}

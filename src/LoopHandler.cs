using System;
using UnityEngine;

[System.Serializable]
public class LoopHandler : MonoBehaviour
{
	// SCREEN ASPECT RATIOS
	[NonSerialized]
	public static int SCREEN_AR_3_2 = 1;
	[NonSerialized]
	public static int SCREEN_AR_4_3 = 2;
	[NonSerialized]
	public static int SCREEN_AR_5_3 = 3;
	[NonSerialized]
	public static int SCREEN_AR_5_3_B = 4;
	[NonSerialized]
	public static int SCREEN_AR_16_9 = 5;
	[NonSerialized]
	public static int SCREEN_AR_16_10 = 6;
	[NonSerialized]
	public static int deviceScreenAR;
	// STATE
	[NonSerialized]
	public static bool gameInPause;
	[NonSerialized]
	public static bool needGameClearState;
	// HOW TO PLAY: a text is shown while its entry is 0, then saved as 1 under "howTo<key>-show".
	[NonSerialized]
	public static int enableHowToPlay = 1;
	[NonSerialized]
	public static int[] howToTextsNeededList = new int[11];
	[NonSerialized]
	public static bool needHowToPlayPause;
}

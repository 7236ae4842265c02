/*
 * Holds static tuning values for platform generation: a chance for each of the nine platform
 * prefabs and the ranges of the gaps between platforms. Init fills them and Clear sets every one
 * to zero, so they hold usable values only after Init and before Clear.
 */
using System;
using UnityEngine;

[System.Serializable]
public class LevelConfigurator : MonoBehaviour
{
	// Chances in percent of each platform prefab; together they make 100.
	[NonSerialized]
	public static float PLATFORM_01_PREF;
	[NonSerialized]
	public static float PLATFORM_02_PREF;
	[NonSerialized]
	public static float PLATFORM_03_PREF;
	[NonSerialized]
	public static float PLATFORM_04_PREF;
	[NonSerialized]
	public static float PLATFORM_05_PREF;
	[NonSerialized]
	public static float PLATFORM_06_PREF;
	[NonSerialized]
	public static float PLATFORM_07_PREF;
	[NonSerialized]
	public static float PLATFORM_08_PREF;
	[NonSerialized]
	public static float PLATFORM_09_PREF;
	// Random gap between two platforms.
	[NonSerialized]
	public static float MIN_X_PLATFORMS_DIST;
	[NonSerialized]
	public static float MAX_X_PLATFORMS_DIST;
	[NonSerialized]
	public static float MIN_Y_PLATFORMS_DIST;
	[NonSerialized]
	public static float MAX_Y_PLATFORMS_DIST;

	public void Init()
	{
		// The nine chances add to 100: 10 + 20 + 15 + 10 + 10 + 10 + 10 + 10 + 5.
		PLATFORM_01_PREF = 10f;
		PLATFORM_02_PREF = 20f;
		PLATFORM_03_PREF = 15f;
		PLATFORM_04_PREF = 10f;
		PLATFORM_05_PREF = 10f;
		PLATFORM_06_PREF = 10f;
		PLATFORM_07_PREF = 10f;
		PLATFORM_08_PREF = 10f;
		PLATFORM_09_PREF = 5f;
		MIN_X_PLATFORMS_DIST = 0.05f;
		MAX_X_PLATFORMS_DIST = 0.15f;
		// The y gap runs from -0.05 to 0.05, so the next platform may sit lower or higher; the x
		// gap is always forward, 0.05 to 0.15.
		MIN_Y_PLATFORMS_DIST = -0.05f;
		MAX_Y_PLATFORMS_DIST = 0.05f;
	}

	public void Clear()
	{
		// After Clear the chances sum to 0 and both gap ranges shrink to 0 to 0.
		PLATFORM_01_PREF = 0f;
		PLATFORM_02_PREF = 0f;
		PLATFORM_03_PREF = 0f;
		PLATFORM_04_PREF = 0f;
		PLATFORM_05_PREF = 0f;
		PLATFORM_06_PREF = 0f;
		PLATFORM_07_PREF = 0f;
		PLATFORM_08_PREF = 0f;
		PLATFORM_09_PREF = 0f;
		MIN_X_PLATFORMS_DIST = 0f;
		MAX_X_PLATFORMS_DIST = 0f;
		MIN_Y_PLATFORMS_DIST = 0f;
		MAX_Y_PLATFORMS_DIST = 0f;
	}
}

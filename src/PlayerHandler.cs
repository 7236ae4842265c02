/*
 * Holds the player's shared state as static fields: state codes, damage values, the jump limit,
 * and the current life, charges and modes. Since they are static, every script reads and writes
 * the same values.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PlayerHandler : MonoBehaviour
{
	// ENUM
	[NonSerialized]
	public static int DEAD = 1;
	[NonSerialized]
	public static int ZOMBIE = 2;
	// VAL
	[NonSerialized]
	public static int SWORD_DMG = 1;
	[NonSerialized]
	public static int SUPER_SWORD_DMG = 2;
	[NonSerialized]
	public static int SHURIKEN_DMG = 1;
	[NonSerialized]
	public static int SUPER_SHURIKEN_DMG = 2;
	// The sword charge below which shuriken mode shows the bar in red.
	[NonSerialized]
	public static float MAX_SHURIKEN_MODE_ON = 0.3f;
	[NonSerialized]
	public static int MAX_JUMPS_COUNT = 2;
	// STATE
	[NonSerialized]
	public static int lifePoints = 3;
	/// <summary>
	/// Starts at 0, which matches neither DEAD nor ZOMBIE.
	/// </summary>
	[NonSerialized]
	public static int playerState;
	[NonSerialized]
	public static bool showCheckpointMsg;
	[NonSerialized]
	public static bool tigerModeOn;
	[NonSerialized]
	public static float tigerCharge;
	[NonSerialized]
	public static float lastTigerCharge;
	[NonSerialized]
	public static float swordCharge;
	[NonSerialized]
	public static float lastSwordCharge;
	[NonSerialized]
	public static bool shurikenModeOn;
	/// <summary>
	/// Static initialisers run in declaration order, so SWORD_DMG is already 1 here and swordDamage
	/// starts at 1; shurikenDamage likewise starts at 1.
	/// </summary>
	[NonSerialized]
	public static int swordDamage = SWORD_DMG;
	[NonSerialized]
	public static int shurikenDamage = SHURIKEN_DMG;
	[NonSerialized]
	public static int extraJumpCount;
}

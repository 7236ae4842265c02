/*
 * Holds one static timer per bonus kind on the class itself, so every script that reads or writes
 * them shares the same values.
 */
using System;
using UnityEngine;

[System.Serializable]
public class BonusGeneratorHandler : MonoBehaviour
{
	// Time in seconds since each bonus last came.
	[NonSerialized]
	public static float lifeUpTimer;
	[NonSerialized]
	public static float luckyCatTimer;
	[NonSerialized]
	public static float godOfPovertyTimer;
	[NonSerialized]
	public static float powSwordTimer;
	[NonSerialized]
	public static float powShurikenTimer;
	[NonSerialized]
	public static float powSandalsTimer;
}

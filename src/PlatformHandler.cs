using System;
using UnityEngine;

[System.Serializable]
public class PlatformHandler : MonoBehaviour
{
	// x positions of the last spiked brick and spear placed on a platform.
	[NonSerialized]
	public static float lastSpikedBrickXPos;
	[NonSerialized]
	public static float lastSpearXPos;
}

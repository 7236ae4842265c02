using System;
using UnityEngine;

[System.Serializable]
public class CameraHandler : MonoBehaviour
{
	// Scrolling speed; the backgrounds scroll and turn in proportion to it.
	[NonSerialized]
	public static float camSpeed;

	public void Init()
	{
		camSpeed = 0.5f;
	}

	public void Clear()
	{
		camSpeed = 0f;
	}
}

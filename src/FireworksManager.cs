using System;
using UnityEngine;

/// <summary>
/// The night-town fireworks: shown while that stage is on.
/// </summary>
[System.Serializable]
public class FireworksManager : MonoBehaviour
{
	public void Init()
	{
		gameObject.active = true;
	}

	public void Clear()
	{
		gameObject.active = false;
	}
}

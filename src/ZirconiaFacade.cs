/*
 * Starts a Java-side component by handing the current Unity activity to a new facade object. The
 * static Init needs no instance, and Dispose has nothing to release.
 */
using UnityEngine;
using System;

public class ZirconiaFacade : IDisposable
{
	public static void Init()
	{
		using(AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))	{
			using(AndroidJavaObject cls_activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
				using(AndroidJavaObject cls_zirconiaFacade = new AndroidJavaObject("com.CyroLin.Zirconia.ZirconiaFacade"))
				{
               		cls_zirconiaFacade.Call("initZirconia",cls_activity);
				}
			}
		}
	}
	
	public void Dispose()
	{
	}
}

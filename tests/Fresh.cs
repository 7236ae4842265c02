/*
 * Gives each test class a starting point in which every settable static field of the game and
 * engine assemblies holds its startup value again. Tests then move game time forward with Frames,
 * at thirty frames a second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game and the stand-ins keep their state in statics: each test starts with all of them as
/// they were when the program started.
/// </summary>
public abstract class Fresh
{
	private static readonly Dictionary<FieldInfo, object> initial = new Dictionary<FieldInfo, object>();

	static Fresh()
	{
		foreach (Assembly assembly in new[] { typeof(StageHandler).Assembly, typeof(Engine).Assembly })
		{
			foreach (Type type in assembly.GetTypes())
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Constants and readonly fields are skipped because they can't be set. Fields
					// of open generic types are skipped because they can't be read.
					if (!type.ContainsGenericParameters && !field.IsLiteral && !field.IsInitOnly)
					{
						initial[field] = Copy(field.GetValue(null));
					}
				}
			}
		}
	}

	protected Fresh()
	{
		Reset();
	}

	protected static void Reset()
	{
		foreach (KeyValuePair<FieldInfo, object> pair in initial)
		{
			pair.Key.SetValue(null, Copy(pair.Value));
		}
	}

	private static object Copy(object value)
	{
		// Arrays are cloned, so a test's writes never reach the snapshot. Any other collection
		// comes back empty, whatever it held at startup.
		return value is Array ? ((Array)value).Clone() : value is ICollection ? Activator.CreateInstance(value.GetType()) : value;
	}

	protected static void Frames(float seconds)
	{
		// The frame count is rounded: Frames(20.1f) runs 603 frames and Frames(0.1f) runs 3.
		for (int frame = 0; frame < Math.Round(seconds * 30); frame++)
		{
			Engine.RunFrame(1f / 30);
		}
	}
}

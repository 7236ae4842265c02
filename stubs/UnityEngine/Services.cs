// Stand-in for the Unity engine's static services: assets, saved ints, frame time, random numbers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		/// <summary>
		/// What Resources/ holds under that path with any extension: a prefab asset for a .prefab,
		/// a Texture for an image, null where there is none.
		/// </summary>
		public static Object Load(string path)
		{
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			if (file == null)
			{
				return null;
			}
			if (Path.GetExtension(file) == ".prefab")
			{
				return new GameObject(Path.GetFileNameWithoutExtension(file), true);
			}
			return new Texture();
		}

		/// <summary>
		/// Loaded assets are not cached here, so each lives only as long as something holds it and
		/// there is nothing left to unload.
		/// </summary>
		public static void UnloadUnusedAssets()
		{
		}
	}

	public static class PlayerPrefs
	{
		private static Dictionary<string, int> ints = new Dictionary<string, int>();

		public static int GetInt(string key, int defaultValue)
		{
			int value;
			return ints.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			ints[key] = value;
		}
	}

	public static class Time
	{
		/// <summary>
		/// The current frame's length, set by Engine.RunFrame.
		/// </summary>
		public static float deltaTime { get; internal set; }
	}

	public static class Random
	{
		private static System.Random generator = new System.Random();

		public static int seed
		{
			set { generator = new System.Random(value); }
		}

		/// <summary>
		/// From min up to, but not including, max.
		/// </summary>
		public static int Range(int min, int max)
		{
			return generator.Next(min, max);
		}

		/// <summary>
		/// From min to max, both included.
		/// </summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * generator.Next(0, 1000001) / 1000000f;
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}
}

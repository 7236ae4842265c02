// Stand-in calls that play the Unity engine's part: load the scene, run frames, deliver messages.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> scene = new List<GameObject>();
		internal static List<GameObject> pendingDestroys = new List<GameObject>();
		private static List<string[]> messages = new List<string[]>();
		private static List<Routine> routines = new List<Routine>();
		private static int frameCount;

		private class Routine
		{
			public IEnumerator steps;
			public float wait;
			public int startFrame;
		}

		/// <summary>
		/// Loads the scene built so far: Awake on every behaviour that has it.
		/// </summary>
		public static void LoadScene()
		{
			foreach (GameObject gameObject in scene.ToArray())
			{
				foreach (Component component in gameObject.components.ToArray())
				{
					Call(component, "Awake");
				}
			}
		}

		/// <summary>
		/// A prefab asset: an object outside the scene, for Instantiate.
		/// </summary>
		public static GameObject NewPrefab(string name)
		{
			return new GameObject(name, true);
		}

		/// <summary>
		/// Queues a message for the scene object of that name, delivered on the next frame, as
		/// UnitySendMessage does on a device.
		/// </summary>
		public static void SendMessage(string objectName, string methodName, string message)
		{
			messages.Add(new[] { objectName, methodName, message });
		}

		/// <summary>
		/// One frame: the queued messages, Update on every enabled behaviour of every active scene
		/// object, the coroutines, then the destroys.
		/// </summary>
		public static void RunFrame(float deltaTime)
		{
			frameCount++;
			Time.deltaTime = deltaTime;
			string[][] delivered = messages.ToArray();
			messages.Clear();
			foreach (string[] message in delivered)
			{
				GameObject target = GameObject.Find(message[0]);
				if (target != null)
				{
					target.SendMessage(message[1], message[2]);
				}
			}
			foreach (GameObject gameObject in scene.ToArray())
			{
				foreach (Component component in gameObject.components.ToArray())
				{
					if (gameObject.active && component is MonoBehaviour && ((MonoBehaviour)component).enabled)
					{
						Call(component, "Update");
					}
				}
			}
			foreach (Routine routine in routines.ToArray())
			{
				if (routine.startFrame == frameCount)
				{
					continue;
				}
				routine.wait -= deltaTime;
				if (routine.wait <= 0)
				{
					routines.Remove(routine);
					Step(routine);
				}
			}
			foreach (GameObject gameObject in pendingDestroys.ToArray())
			{
				gameObject.Remove();
			}
			pendingDestroys.Clear();
		}

		// Runs the routine to its first yield at once; a WaitForSeconds is counted from the next frame.
		internal static void StartCoroutine(IEnumerator steps)
		{
			Step(new Routine { steps = steps });
		}

		private static void Step(Routine routine)
		{
			if (routine.steps.MoveNext())
			{
				WaitForSeconds wait = routine.steps.Current as WaitForSeconds;
				routine.wait = wait == null ? 0 : wait.seconds;
				routine.startFrame = frameCount;
				routines.Add(routine);
			}
		}

		private static void Call(Component component, string methodName)
		{
			MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
			if (method != null)
			{
				method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
		}
	}
}

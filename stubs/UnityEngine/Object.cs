// Stand-in for the Unity engine's object model: scene objects, prefab assets, Instantiate and Destroy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		/// <summary>
		/// Removes a GameObject and everything under it from the scene at the end of the frame.
		/// </summary>
		public static void Destroy(Object obj)
		{
			GameObject gameObject = obj as GameObject;
			if (!IsNull(gameObject))
			{
				Engine.pendingDestroys.Add(gameObject);
			}
		}

		/// <summary>
		/// Puts a copy of the original's object, its components and its children into the scene and
		/// returns the copy's counterpart of what it was given.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			GameObject copy = source.Copy(null);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			if (original is GameObject)
			{
				return copy;
			}
			return copy.components[source.components.IndexOf((Component)original)];
		}

		// As in the engine, a destroyed object compares equal to null.
		public static bool operator ==(Object x, Object y)
		{
			return IsNull(x) ? IsNull(y) : !IsNull(y) && ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		private static bool IsNull(Object obj)
		{
			return ReferenceEquals(obj, null) || obj.destroyed;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal readonly string name;
		internal string tag = "Untagged";
		private bool activeSelf = true;

		/// <summary>
		/// A new scene object.
		/// </summary>
		public GameObject(string name) : this(name, false)
		{
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			AddComponent<Transform>();
			if (!asset)
			{
				Engine.scene.Add(this);
			}
		}

		public bool active
		{
			get { return activeSelf; }
			set { activeSelf = value; }
		}

		public Transform transform
		{
			get { return (Transform)components[0]; }
		}

		public static GameObject Find(string name)
		{
			return Engine.scene.FirstOrDefault(gameObject => gameObject.active && gameObject.name == name);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		/// <summary>
		/// Calls the method of that name, with or without the value, on each of the object's components.
		/// </summary>
		public void SendMessage(string methodName, object value)
		{
			foreach (Component component in components.ToArray())
			{
				MethodInfo method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length <= 1);
				if (method != null)
				{
					object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
					method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, args, null);
				}
			}
		}

		internal GameObject Copy(Transform parent)
		{
			GameObject copy = new GameObject(name);
			copy.tag = tag;
			copy.activeSelf = activeSelf;
			copy.components.Clear();
			foreach (Component component in components)
			{
				copy.components.Add(component.CopyFor(copy));
			}
			copy.transform.parent = parent;
			foreach (Transform child in transform.children)
			{
				child.gameObject.Copy(copy.transform);
			}
			return copy;
		}

		internal void Collect(Type type, List<Component> found)
		{
			found.AddRange(components.Where(type.IsInstanceOfType));
			foreach (Transform child in transform.children)
			{
				child.gameObject.Collect(type, found);
			}
		}

		internal void Remove()
		{
			foreach (Transform child in transform.children.ToArray())
			{
				child.gameObject.Remove();
			}
			transform.parent = null;
			Engine.scene.Remove(this);
			destroyed = true;
			components.ForEach(component => component.destroyed = true);
		}
	}
}

// Stand-in for the Unity engine's components and assets: only the members the game's scripts use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public string tag
		{
			get { return gameObject.tag; }
			set { gameObject.tag = value; }
		}

		public Collider collider
		{
			get { return gameObject.components.OfType<Collider>().FirstOrDefault(); }
		}

		public bool CompareTag(string tag)
		{
			return gameObject.tag == tag;
		}

		/// <summary>
		/// The components of that type on the object itself and on everything under it.
		/// </summary>
		public Component[] GetComponentsInChildren(Type type)
		{
			List<Component> found = new List<Component>();
			gameObject.Collect(type, found);
			return found.ToArray();
		}

		// A copy with the same field values, attached to another object.
		internal virtual Component CopyFor(GameObject owner)
		{
			Component copy = (Component)MemberwiseClone();
			copy.gameObject = owner;
			return copy;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// Returns nothing here, unlike Unity, which returns a Coroutine handle.
		/// </summary>
		public void StartCoroutine(IEnumerator routine)
		{
			Engine.StartCoroutine(routine);
		}
	}

	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();
		private Transform parentTransform;

		/// <summary>
		/// A plain stored value here, so setting a parent or moving it doesn't move its children,
		/// unlike Unity, where position is in world space and follows the parent.
		/// </summary>
		public Vector3 position { get; set; }

		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

		public Vector3 localEulerAngles { get; set; }

		public Quaternion rotation { get; set; }

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if (!ReferenceEquals(parentTransform, null))
				{
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if (!ReferenceEquals(value, null))
				{
					value.children.Add(this);
				}
			}
		}

		internal override Component CopyFor(GameObject owner)
		{
			Transform copy = (Transform)base.CopyFor(owner);
			copy.children = new List<Transform>();
			copy.parentTransform = null;
			return copy;
		}
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;

		public Material material { get; } = new Material();
	}

	public class Material
	{
		public Texture mainTexture { get; set; }

		public Color color { get; set; } = new Color(1, 1, 1, 1);

		public Vector2 mainTextureOffset { get; set; }

		public Vector2 mainTextureScale { get; set; } = new Vector2(1, 1);
	}

	public class Texture : Object
	{
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; } = new Mesh();
	}

	public class Mesh : Object
	{
		private Vector3[] vertexList = new Vector3[0];
		private Vector2[] uvList = new Vector2[0];

		// Both arrays are copied in and out, as the engine does.
		public Vector3[] vertices
		{
			get { return (Vector3[])vertexList.Clone(); }
			set { vertexList = (Vector3[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])uvList.Clone(); }
			set { uvList = (Vector2[])value.Clone(); }
		}
	}

	public class TextMesh : Component
	{
	}

	public class Collider : Component
	{
	}

	public class BoxCollider : Collider
	{
		public Vector3 extents { get; set; }
	}

	public class ParticleEmitter : Component
	{
		public bool emit { get; set; }
	}
}

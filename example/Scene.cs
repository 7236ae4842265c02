using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// The scene as the engine would load it: an object for each public field of StageHandler, wired to
/// it, nine platform prefabs, and the objects that the social gaming plug-ins send messages to.
/// </summary>
public class Scene
{
	public readonly StageHandler stage;

	public Scene()
	{
		GameObject world = new GameObject("World");
		stage = new GameObject("Stage").AddComponent<StageHandler>();
		stage.transform.parent = world.transform;
		stage.transform.position = new Vector3(0, 0, 1);
		// Fields named alike (swordChargeRenderer, swordChargeTransform, ...) are parts of one object.
		Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
		foreach (FieldInfo field in typeof(StageHandler).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Match platform = Regex.Match(field.Name, "^platform0(\\d)Prefab$");
			if (platform.Success)
			{
				GameObject prefab = Engine.NewPrefab(field.Name);
				prefab.AddComponent<BoxCollider>().extents = new Vector3(0.1f * int.Parse(platform.Groups[1].Value), 0.05f, 0.05f);
				prefab.AddComponent<PlatformHandler>();
				field.SetValue(stage, prefab.transform);
				continue;
			}
			string name = Regex.Replace(field.Name, "(Renderer|Transform|MeshFilter|Script|Emitter)$", "");
			GameObject gameObject;
			if (!objects.TryGetValue(name, out gameObject))
			{
				gameObject = objects[name] = new GameObject(name);
				gameObject.transform.parent = world.transform;
			}
			object component = field.FieldType == typeof(Transform) ? gameObject.transform
				: typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(field.FieldType).Invoke(gameObject, null);
			if (component is MeshFilter)
			{
				((MeshFilter)component).mesh.vertices = new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(0.5f, 0.5f, 0), new Vector3(-0.5f, 0.5f, 0) };
			}
			// What a run shows starts hidden: Init shows the HUD and the current stage.
			if (component is Renderer || component is TextMesh || component is ParticleEmitter || component is FireworksManager)
			{
				gameObject.active = false;
			}
			field.SetValue(stage, component);
		}
		new GameObject("GameCenterManager").AddComponent<GameCenterManager>();
		new GameObject("SocialGaming").AddComponent<SocialGaming>();
	}
}

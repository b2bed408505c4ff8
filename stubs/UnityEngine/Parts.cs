// A stand-in for the Unity engine: cameras, physics, animation, sound, rendering and the other parts an object can hold.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	// A perspective camera with a field of view of 60 degrees; the screen is Screen.width x Screen.height with its
	// origin at the bottom left.
	public class Camera : Behaviour
	{
		float tan => (float)Math.Tan(Math.PI / 6);
		float aspect => (float)Screen.width / Screen.height;

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(0.5f + p.x / (2 * p.z * tan * aspect), 0.5f + p.y / (2 * p.z * tan), p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position) =>
			new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 v = ScreenToViewportPoint(position);
			return new Ray(transform.position, transform.rotation * new Vector3((v.x - 0.5f) * 2 * tan * aspect, (v.y - 0.5f) * 2 * tan, 1));
		}

		internal override string State() => "Camera " + (enabled ? "on" : "off");
	}

	// A sphere around its object's position.
	public class Collider : Component
	{
		public float radius = 0.5f;
		public bool isTrigger;
	}

	public struct RaycastHit
	{
		public Collider collider;
	}

	public static class Physics
	{
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		/// <summary>
		/// A ray that starts inside a sphere hits it here at its exit point, whereas Unity does not
		/// report colliders that contain the ray's origin.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float nearest = float.MaxValue;
			foreach (Collider c in Engine.Live<Collider>())
			{
				Vector3 o = ray.origin - c.transform.position;
				float b = Vector3.Dot(o, ray.direction), d = b * b - Vector3.Dot(o, o) + c.radius * c.radius;
				if (d < 0)
					continue;
				float t = -b - (float)Math.Sqrt(d);
				if (t < 0)
					t = -b + (float)Math.Sqrt(d);
				if (t >= 0 && t < nearest)
				{
					nearest = t;
					hitInfo.collider = c;
				}
			}
			return hitInfo.collider != null;
		}

		// Tells both objects when two colliders, one of them a trigger, start or stop overlapping.
		internal static void Step()
		{
			List<Collider> all = Engine.Live<Collider>().ToList();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
					if ((all[i].isTrigger || all[j].isTrigger) &&
						Vector3.Distance(all[i].transform.position, all[j].transform.position) <= all[i].radius + all[j].radius)
						now.Add((all[i], all[j]));
			foreach (var (a, b) in now.Where(p => !touching.Contains(p)))
			{
				Engine.SendTo(a.gameObject, "OnTriggerEnter", b);
				Engine.SendTo(b.gameObject, "OnTriggerEnter", a);
			}
			foreach (var (a, b) in touching.Where(p => !now.Contains(p) && p.Item1 != null && p.Item2 != null))
			{
				Engine.SendTo(a.gameObject, "OnTriggerExit", b);
				Engine.SendTo(b.gameObject, "OnTriggerExit", a);
			}
			touching = now;
		}
	}

	public class AnimationClip : Object { }

	public class AnimationState
	{
		public float speed = 1;
	}

	// Named states; a state plays until it is stopped.
	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		string playing;

		public AnimationState this[string name] => states.GetValueOrDefault(name);
		public bool isPlaying => playing != null;

		/// <summary>
		/// The clip is ignored and only an empty state is stored under the name, whereas Unity adds
		/// the clip itself.
		/// </summary>
		public void AddClip(AnimationClip clip, string newName) => states[newName] = new AnimationState();

		public bool Play(string animation)
		{
			playing = states.ContainsKey(animation) ? animation : playing;
			return playing == animation;
		}

		public bool Play() => states.Count > 0 && Play(states.Keys.First());
		public void Stop() => playing = null;

		internal override Component Clone()
		{
			var copy = (Animation)base.Clone();
			copy.states = states.ToDictionary(s => s.Key, s => new AnimationState { speed = s.Value.speed });
			return copy;
		}

		internal override string State() => "Animation " + (isPlaying ? playing + " x" + states[playing].speed : "stopped");
	}

	public class AudioSource : Behaviour
	{
		/// <summary>
		/// Prints the object's name instead of playing sound; Unity plays the assigned clip and
		/// prints nothing.
		/// </summary>
		public void Play() => Console.WriteLine("sound: " + name);
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Material : Object
	{
		public Texture mainTexture;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();

		internal override Component Clone()
		{
			var copy = (Renderer)base.Clone();
			copy.material = new Material { mainTexture = material.mainTexture };
			return copy;
		}

		internal override string State() => "Renderer " + (enabled ? "on" : "off") + (material.mainTexture == null ? "" : " " + material.mainTexture.name);
	}

	public class Light : Behaviour
	{
		internal override string State() => "Light " + (enabled ? "on" : "off");
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission;
		internal override string State() => "ParticleSystem " + (enableEmission ? "on" : "off");
	}

	public class GUITexture : Behaviour
	{
		public Color color;
		internal override string State() => "GUITexture " + color;
	}

	public class GUIText : Behaviour
	{
		public string text = "";
		internal override string State() => "GUIText \"" + text + "\"";
	}

	public class TerrainData : Object
	{
		public Vector3 size;
	}

	public class Terrain : Component
	{
		public TerrainData terrainData;
		public static Terrain activeTerrain => Engine.Live<Terrain>().FirstOrDefault();
	}
}

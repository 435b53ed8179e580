// Stand-in for the game engine's built-in components (UnityEngine and its UI, TextMeshPro, Events,
// Playables, Timeline and AI namespaces): plain records of what the scripts set, with the small
// behaviour that the game relies on (toggles and sliders fire their events, colliders overlap,
// a character controller slides on the ground, a nav agent walks straight to its destination,
// the camera tells what it sees). No drawing, no sound output: a played sound is printed.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class Sprite : Object { }
	public class AudioClip : Object { }

	public class Material : Object
	{
		public Texture mainTexture;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
	}

	public class SkinnedMeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop, playOnAwake;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
			EngineLoop.output($"[sound] {name}: {(clip ? clip.name : "click")} at volume {volume:0.##}");
		}
		public void Stop() => isPlaying = false;
	}

	public class Animator : Behaviour
	{
		public readonly HashSet<string> triggers = new HashSet<string>();
		public readonly Dictionary<string, int> integers = new Dictionary<string, int>();
		public readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
		public float lookAtWeight;

		/// <summary>
		/// string.GetHashCode is randomized per process on .NET Core, so hashes change between
		/// runs, unlike Unity's fixed StringToHash.
		/// </summary>
		public static int StringToHash(string name) => name.GetHashCode();
		/// <summary>
		/// A trigger stays set until ResetTrigger, while Unity's transitions use it up.
		/// </summary>
		public void SetTrigger(string name) => triggers.Add(name);
		public void ResetTrigger(string name) => triggers.Remove(name);
		public void SetInteger(string name, int value) => integers[name] = value;
		public void SetLayerWeight(int layerIndex, float weight) => layerWeights[layerIndex] = weight;
		public void SetLookAtWeight(float weight) => lookAtWeight = weight;
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public float rateOverTime;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;

		public MainModule main => new MainModule(this);
		public EmissionModule emission => new EmissionModule(this);

		public struct MainModule
		{
			readonly ParticleSystem system;
			internal MainModule(ParticleSystem system) { this.system = system; }
			public Color startColor { get => system.startColor; set => system.startColor = value; }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem system;
			internal EmissionModule(ParticleSystem system) { this.system = system; }
			public float rateOverTime { get => system.rateOverTime; set => system.rateOverTime = value; }
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public float aspect = 16f / 9f;
		public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

		/// <summary>0..1 across the view on x and y; z is the depth in front of the camera.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			// Points behind the camera give -1 for x and y, while Unity still projects them.
			if (p.z <= 0) return new Vector3(-1, -1, p.z);
			return new Vector3((p.x / (p.z * tan * aspect) + 1) / 2, (p.y / (p.z * tan) + 1) / 2, p.z);
		}
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center;

		/// <summary>Radius of a sphere around the centre that holds the whole shape.</summary>
		internal abstract float Reach { get; }
		internal virtual bool Contains(Vector3 point, float radius) =>
			Vector3.Distance(point, transform.position + transform.rotation * center) < Reach + radius;
		/// <summary>
		/// A box is tested by its shape against the other's bounding sphere (the first one, if both
		/// are boxes); any other pair counts as two spheres of their Reach, unlike Unity's exact
		/// shapes.
		/// </summary>
		internal bool Overlaps(Collider other) =>
			this is BoxCollider ? Contains(other.transform.position + other.transform.rotation * other.center, other.Reach)
				: other.Contains(transform.position + transform.rotation * center, Reach);
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		internal override float Reach => radius;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		internal override float Reach => (size / 2).magnitude;
		internal override bool Contains(Vector3 point, float radius)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (point - transform.position) - center;
			Vector3 h = size / 2;
			Vector3 q = new Vector3(Mathf.Clamp(p.x, -h.x, h.x), Mathf.Clamp(p.y, -h.y, h.y), Mathf.Clamp(p.z, -h.z, h.z));
			return Vector3.Distance(p, q) < radius;
		}
	}

	public class CharacterController : Collider
	{
		public float radius = 0.5f;
		internal override float Reach => radius;

		/// <summary>Moves on the ground plane by speed (units a second) times the frame's step.</summary>
		public bool SimpleMove(Vector3 speed)
		{
			if (!enabled) return false;
			// No gravity or collisions, unlike Unity's SimpleMove, and it returns true whenever
			// enabled rather than whether it is grounded.
			transform.position += new Vector3(speed.x, 0, speed.z) * Time.deltaTime;
			return true;
		}
	}
}

namespace UnityEngine.AI
{
	public class NavMeshAgent : MonoBehaviour
	{
		public float speed = 3.5f;
		public float stoppingDistance;
		public bool isStopped;
		public Vector3 destination;
		public Vector3 velocity { get; private set; }

		void Update()
		{
			Vector3 from = transform.position;
			Vector3 to = new Vector3(destination.x, from.y, destination.z);
			// A destination of exactly Vector3.zero counts as none, where Unity's agent would walk
			// to the origin, and the agent faces its target at once rather than turning at an
			// angular speed.
			if (isStopped || destination == Vector3.zero || Vector3.Distance(from, to) <= stoppingDistance + 0.05f) { velocity = Vector3.zero; return; }
			transform.position = Vector3.MoveTowards(from, to - (to - from).normalized * stoppingDistance, speed * Time.deltaTime);
			transform.rotation = Quaternion.LookRotation(to - from);
			velocity = (transform.position - from) / Time.deltaTime;
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) => calls.Add(call);
		public void Invoke() { foreach (var c in calls.ToArray()) c(); }
	}

	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => calls.Add(call);
		public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Button : Behaviour
	{
		public readonly UnityEvent onClick = new UnityEvent();
	}

	/// <summary>Toggles of one group: switching one on switches the others off.</summary>
	public class ToggleGroup : Behaviour
	{
		internal readonly List<Toggle> toggles = new List<Toggle>();
	}

	public class Toggle : Behaviour
	{
		bool on;
		ToggleGroup toggleGroup;
		public readonly UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
		public ToggleGroup group { get => toggleGroup; set { toggleGroup = value; value.toggles.Add(this); } }
		public bool isOn
		{
			get => on;
			set
			{
				if (on == value) return;
				on = value;
				onValueChanged.Invoke(value);
				if (value && toggleGroup != null)
					foreach (var other in toggleGroup.toggles) if (other != this) other.isOn = false;
			}
		}
		public void SetIsOnWithoutNotify(bool value) => on = value;
	}

	public class Slider : Behaviour
	{
		float current;
		public float minValue = 0, maxValue = 1;
		public readonly UnityEvent<float> onValueChanged = new UnityEvent<float>();
		public float value
		{
			get => current;
			set { value = Mathf.Clamp(value, minValue, maxValue); if (current == value) return; current = value; onValueChanged.Invoke(value); }
		}
	}

	public class InputField : Behaviour
	{
		public string text = "";
	}
}

namespace TMPro
{
	public class TextMeshProUGUI : UnityEngine.UI.Graphic
	{
		public string text = "";
	}
}

namespace UnityEngine.Playables
{
	public class PlayableAsset : Object { }

	public class PlayableDirector : Behaviour
	{
		public PlayableAsset playableAsset;
		public bool playing;
		public void Play(PlayableAsset asset) { playableAsset = asset; playing = true; }
		public void Stop() => playing = false;
	}
}

namespace UnityEngine.Timeline
{
	public class TimelineAsset : UnityEngine.Playables.PlayableAsset { }
}

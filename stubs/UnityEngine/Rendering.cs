// Stand-in for the engine's cameras, renderers, animation and sound: nothing is drawn or played;
// the components keep the state the game reads (bounds, colours, texts, animation states) and
// log what would be heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>An orthographic camera: its view is orthographicSize high and Screen-aspect wide, looking down +z.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		float Height { get { return 2f * orthographicSize; } }
		float Width { get { return Height * Screen.width / Screen.height; } }

		/// <summary>
		/// Unity applies the camera's rotation and any perspective projection; this stub always
		/// maps as an unrotated orthographic view.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / Width + 0.5f, (p.y - c.y) / Height + 0.5f, p.z - c.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (v.x - 0.5f) * Width, c.y + (v.y - 0.5f) * Height, c.z + v.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		public Ray ScreenPointToRay(Vector3 screen)
		{
			// The ray starts at the camera's own depth, whereas Unity starts an orthographic ray
			// on the near clip plane.
			return new Ray(ViewportToWorldPoint(new Vector3(screen.x / Screen.width, screen.y / Screen.height, 0f)), Vector3.forward);
		}
	}

	public class Material
	{
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] mats = { new Material() };
		/// <summary>
		/// Unity's material getter makes a per-renderer copy on first use; this stub returns the
		/// array entry itself.
		/// </summary>
		public Material material { get { return mats[0]; } set { mats[0] = value; } }
		public Material[] materials { get { return mats; } set { mats = value; } }
		protected virtual Vector3 Size { get { return Vector3.zero; } }
		/// <summary>
		/// The box ignores the transform's rotation, which Unity's world bounds take into account.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.Scale(Size, transform.lossyScale)); } }
		internal override void OnCloned()
		{
			mats = Array.ConvertAll(mats, m => new Material { color = m.color });
		}
	}

	public class Sprite : Object
	{
		public Bounds bounds { get; private set; }
		/// <summary>Host: a blank sprite of this size in world units.</summary>
		public Sprite(string name, float width, float height)
		{
			this.name = name;
			bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0f));
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		protected override Vector3 Size { get { return sprite != null ? sprite.bounds.size : Vector3.zero; } }
	}

	public class MeshRenderer : Renderer
	{
		/// <summary>A text mesh's lines, half a unit a character and a unit a line, stand in for its glyphs.</summary>
		protected override Vector3 Size
		{
			get
			{
				TextMesh tm = GetComponent<TextMesh>();
				if (tm == null || string.IsNullOrEmpty(tm.text)) return Vector3.zero;
				string[] lines = tm.text.Split('\n');
				int longest = 0;
				foreach (string l in lines) longest = Math.Max(longest, l.Length);
				return new Vector3(longest * 0.5f, lines.Length, 0f);
			}
		}
	}

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text = "";
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }
		public TextAsset(string text) { this.text = text; }
		public override string ToString() { return text; }
	}

	public class GUIElement : Behaviour { }

	/// <summary>Placed by its transform's x and y in viewport units, offset by pixelInset in pixels.</summary>
	public class GUITexture : GUIElement
	{
		public Texture texture;
		public Rect pixelInset;
		public Color color = Color.white;
		public bool HitTest(Vector3 screenPosition)
		{
			Vector3 p = transform.position;
			// Unity also sizes a GUITexture by its transform's scale in viewport units; this stub
			// uses pixelInset alone.
			Rect r = new Rect(p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
			return r.Contains(screenPosition);
		}
	}

	public struct AnimatorStateInfo
	{
		internal string state;
		public bool IsName(string name) { return state == name; }
	}

	/// <summary>
	/// Plays named states on layers. The host may give a state a length, a message sent to the object
	/// when it ends and the state that follows, as a controller asset would.
	/// </summary>
	public class Animator : Behaviour
	{
		class StateDef { public float length; public string endEvent, next; }
		Dictionary<string, StateDef> defs = new Dictionary<string, StateDef>();
		Dictionary<int, string> current = new Dictionary<int, string>();
		Dictionary<int, float> elapsed = new Dictionary<int, float>();
		Dictionary<int, float> weights = new Dictionary<int, float>();

		public void AddState(string name, float length, string endEvent, string next)
		{
			defs[name] = new StateDef { length = length, endEvent = endEvent, next = next };
		}
		public void Play(string stateName) { Play(stateName, 0); }
		public void Play(string stateName, int layer)
		{
			if (stateName == null) return;
			current[layer] = stateName;
			elapsed[layer] = 0f;
		}
		public void SetLayerWeight(int layer, float weight) { weights[layer] = weight; }
		public float GetLayerWeight(int layer) { float w; return weights.TryGetValue(layer, out w) ? w : layer == 0 ? 1f : 0f; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			string s;
			current.TryGetValue(layer, out s);
			return new AnimatorStateInfo { state = s };
		}

		internal void Advance(float dt)
		{
			foreach (int layer in new List<int>(current.Keys))
			{
				StateDef def;
				if (!defs.TryGetValue(current[layer], out def) || def.length <= 0 || elapsed[layer] < 0) continue;
				elapsed[layer] += dt;
				if (elapsed[layer] + 1e-4f < def.length) continue;
				elapsed[layer] = -1f;
				if (def.next != null) Play(def.next, layer);
				if (def.endEvent != null) gameObject.SendMessage(def.endEvent, SendMessageOptions.DontRequireReceiver);
			}
		}

		internal override void OnCloned()
		{
			current = new Dictionary<int, string>(current);
			elapsed = new Dictionary<int, float>(elapsed);
			weights = new Dictionary<int, float>(weights);
		}
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
	}

	public class AnimationState
	{
		public AnimationClip clip;
		public float speed = 1f;
		public float time;
		public float length { get { return clip.length; } }
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		string playing;

		public void AddClip(AnimationClip clip, string newName) { states[newName] = new AnimationState { clip = clip }; }
		public AnimationState this[string name] { get { AnimationState s; return states.TryGetValue(name, out s) ? s : null; } }
		public bool Play(string name)
		{
			if (!states.ContainsKey(name)) return false;
			playing = name;
			return true;
		}
		/// <summary>
		/// The switch happens at once, where Unity blends over a fade time.
		/// </summary>
		public void CrossFade(string name) { Play(name); }
		public bool IsPlaying(string name) { return playing == name; }

		internal void Advance(float dt)
		{
			if (playing == null) return;
			AnimationState s = states[playing];
			s.time += s.speed * dt;
			if (s.time > s.length || s.time < 0) playing = null;
		}

		internal override void OnCloned()
		{
			states = new Dictionary<string, AnimationState>(states);
		}
	}

	public class AudioClip : Object
	{
		/// <summary>Host: a silent clip.</summary>
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public void PlayOneShot(AudioClip clip)
		{
			Debug.Log("[audio] " + name + " plays " + (clip != null ? clip.name : "nothing"));
		}
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; Debug.Log("[particles] " + name + " plays"); }
		public void Stop() { isPlaying = false; Debug.Log("[particles] " + name + " stops"); }
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}

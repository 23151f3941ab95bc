// Stand-in for the Unity engine, which these machines lack: particles, lines, texts and materials.
// Nothing is drawn; each keeps what it is given, and particles live out their lifetimes.
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float startLifetime = 5f;
		public float startSpeed = 5f;
		public float startSize = 1f;
		public Color startColor = Color.white;
		public float emissionRate = 10f;
		public bool enableEmission = true;

		// Plays from the start, as with the engine's play on awake.
		bool playing = true;
		bool paused;
		float clock;
		float emissionDue;
		List<float> deaths = new List<float>();

		public bool isPlaying { get { return playing; } }
		public bool isPaused { get { return paused; } }
		public int particleCount { get { return deaths.Count; } }

		public void Play() { playing = true; paused = false; }
		public void Pause() { playing = false; paused = true; }
		public void Clear() { deaths.Clear(); }

		/// <summary>
		/// Adds a particle that lives lifetime game seconds.
		/// </summary>
		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color)
		{
			deaths.Add(clock + lifetime);
		}

		internal void Simulate(float deltaTime)
		{
			if (!playing)
			{
				return;
			}
			clock += deltaTime;
			deaths.RemoveAll(death => death <= clock);
			if (enableEmission)
			{
				emissionDue += emissionRate * deltaTime;
				for (; emissionDue >= 1f; emissionDue--)
				{
					deaths.Add(clock + startLifetime);
				}
			}
		}

		internal override Component Copy()
		{
			ParticleSystem ps = (ParticleSystem)base.Copy();
			ps.deaths = new List<float>();
			return ps;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		bool ownMaterial;

		/// <summary>
		/// The object's own copy of its material, made on first use.
		/// </summary>
		public Material material
		{
			get
			{
				if (!ownMaterial)
				{
					sharedMaterial = sharedMaterial == null ? new Material(Shader.Find("Diffuse")) : new Material(sharedMaterial);
					ownMaterial = true;
				}
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				ownMaterial = true;
			}
		}

		internal override Component Copy()
		{
			Renderer r = (Renderer)base.Copy();
			r.ownMaterial = false;
			return r;
		}
	}

	public class LineRenderer : Renderer
	{
		public bool useWorldSpace = true;
		Vector3[] positions = new Vector3[2];
		Color startColor, endColor;
		float startWidth, endWidth;

		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public Vector3 GetPosition(int index) { return positions[index]; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; color = source.color; }
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Texture : Object
	{
	}

	public class TextMesh : Component
	{
		public string text;
		public int fontSize;
		public float characterSize = 1f;
		public float lineSpacing = 1f;
	}
}

// Stand-in for Unity's built-in components (camera, canvas, renderers, colliders, animator, particles, audio): state holders.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		// The first enabled camera, active in hierarchy, tagged "MainCamera"; else the first such camera at all.
		public static Camera main {
			get {
				Camera first = null;
				foreach (GameObject go in EngineLoop.gameObjects) {
					if (!go.activeInHierarchy) continue;
					Camera c = go.GetComponent<Camera>();
					if (c == null || !c.enabled) continue;
					if (go.tag == "MainCamera") return c;
					if (first == null) first = c;
				}
				// Unity gives null when no enabled camera is tagged "MainCamera", whereas this
				// stub falls back to the first enabled one.
				return first;
			}
		}

		// Screen points map 1:1 to the world; the ray looks forward.
		public Ray ScreenPointToRay(Vector3 pos) => new Ray(new Vector3(pos.x, pos.y, 0f), Vector3.forward);
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
	}

	public class Renderer : Component
	{
		public int sortingOrder { get; set; }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = new Vector2(1f, 1f);
	}

	public class Animator : Behaviour
	{
		// The state last asked for by Play (the stand-in has no animation data).
		public string currentState { get; private set; }

		public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);

		/// <summary>
		/// layer and normalizedTime are ignored here, whereas in Unity they choose the layer and
		/// the start point in the state.
		/// </summary>
		public void Play(string stateName, int layer, float normalizedTime) {
			currentState = stateName;
		}
	}

	public class ParticleSystem : Component
	{
		bool _playing;

		/// <summary>
		/// This stays true until Stop here, whereas in Unity a non-looping system stops by itself.
		/// </summary>
		public bool isPlaying => _playing;
		public bool enableEmission { get; set; } = true;

		public void Play() => Play(true);

		public void Play(bool withChildren) {
			foreach (ParticleSystem ps in Systems(withChildren)) ps._playing = true;
		}

		public void Stop() => Stop(true);

		public void Stop(bool withChildren) {
			foreach (ParticleSystem ps in Systems(withChildren)) ps._playing = false;
		}

		// Simulating leaves the system paused at that time.
		public void Simulate(float t, bool withChildren, bool restart) {
			foreach (ParticleSystem ps in Systems(withChildren)) ps._playing = false;
		}

		ParticleSystem[] Systems(bool withChildren) =>
			withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
	}

	public class AudioSource : Behaviour
	{
		double _playEnd = double.NegativeInfinity;
		double _oneShotEnd = double.NegativeInfinity;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool mute { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		public bool isPlaying => Time.timeD < _playEnd || Time.timeD < _oneShotEnd;

		public void Play() {
			if (clip == null) return;
			_playEnd = loop ? double.PositiveInfinity : Time.timeD + clip.length;
		}

		public void PlayOneShot(AudioClip oneShot) {
			if (oneShot == null) return;
			_oneShotEnd = System.Math.Max(_oneShotEnd, Time.timeD + oneShot.length);
		}

		public void Stop() => _playEnd = double.NegativeInfinity;
	}
}

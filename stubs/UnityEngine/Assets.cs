// Stand-in for Unity's assets (sprites, textures, text, audio clips, WWW, curves): blank placeholders with their values.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) {
			this.width = width;
			this.height = height;
		}
	}

	public class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
	}

	public class TextAsset : Object
	{
		readonly string _text;

		public TextAsset() : this("") { }

		public TextAsset(string text) {
			_text = text;
		}

		public string text => _text;
	}

	public class AudioClip : Object
	{
		// Placeholder clips have no samples: each lasts one second.
		public float length => 1f;
	}

	// The stand-in has no web access for WWW: done at once, with a blank texture.
	public class WWW : CustomYieldInstruction
	{
		public WWW(string url) {
		}

		public bool isDone => true;
		public Texture2D texture => new Texture2D(2, 2);
		public override bool keepWaiting => false;
	}

	public struct Keyframe
	{
		public float time;
		public float value;

		public Keyframe(float time, float value) {
			this.time = time;
			this.value = value;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys) {
			this.keys = keys;
		}

		// Linear between keys, constant outside them.
		public float Evaluate(float time) {
			if (keys == null || keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++) {
				Keyframe a = keys[i - 1], b = keys[i];
				if (time <= b.time) return b.time == a.time ? b.value : a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
			}
			return keys[keys.Length - 1].value;
		}
	}

	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
	}
}

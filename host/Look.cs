// The `look` command: the active hierarchy with positions, texts, sprites, animations and buttons.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Writes the active object tree as indented text, one line per object. A tag is added only for
	/// state worth seeing: a non-zero position, text, sprite, partial alpha, Spine track 0 and
	/// skin, Animator state, looping music, or a button.
	/// </summary>
	public static class Look
	{
		/// <summary>
		/// A root is a Transform with no parent. A root switched off with SetActive(false) is left
		/// out, and with it its whole tree.
		/// </summary>
		public static IEnumerable<Transform> Roots()
		{
			return Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.gameObject.activeSelf);
		}

		/// <summary>
		/// includeInactive is false, so components under inactive objects are skipped. Results come
		/// root by root in depth-first order, and Session.Find and the pointer lookup take the last
		/// match as the topmost.
		/// </summary>
		public static IEnumerable<T> Active<T>() where T : Component
		{
			foreach (var root in Roots())
				foreach (var c in root.GetComponentsInChildren<T>(false)) yield return c;
		}

		/// <summary>
		/// Joins names from the root down: a child "Board" of the root "Lobby" gives "Lobby/Board".
		/// </summary>
		public static string PathOf(Transform t)
		{
			return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
		}

		public static void Print(TextWriter output)
		{
			// Roots are grouped by scene name. Each group gets a "[scene name]" header and its
			// roots are printed at depth 1.
			foreach (var group in Roots().GroupBy(r => r.gameObject.scene.name)) {
				output.WriteLine("[scene " + group.Key + "]");
				foreach (var root in group) Print(root, 1, output);
			}
		}

		static void Print(Transform t, int depth, TextWriter output)
		{
			// An inactive object ends its branch: neither it nor any of its children is printed.
			if (!t.gameObject.activeSelf) return;
			var sb = new StringBuilder(new string(' ', depth * 2)).Append(t.name);
			var p = t.position;
			// Prints the world position, x and y only, in invariant culture so the decimal point
			// is a dot. For example, (12.34, -200, 5) prints " @(12.3,-200)". A position of
			// exactly zero is left out.
			if (p != Vector3.zero) sb.Append(string.Format(CultureInfo.InvariantCulture, " @({0:0.#},{1:0.#})", p.x, p.y));
			var text = t.GetComponent<Text>();
			// Line breaks become a literal \n, so every object stays on one output line.
			if (text != null && !string.IsNullOrEmpty(text.text)) sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
			var image = t.GetComponent<Image>();
			if (image != null && image.sprite != null) sb.Append(" sprite=").Append(image.sprite.name);
			var group = t.GetComponent<CanvasGroup>();
			if (group != null && group.alpha < 1f) sb.Append(string.Format(CultureInfo.InvariantCulture, " alpha={0:0.##}", group.alpha));
			var skeleton = t.GetComponent<SkeletonAnimation>();
			if (skeleton != null && skeleton.AnimationState != null) {
				var entry = skeleton.AnimationState.GetCurrent(0);
				if (entry != null) sb.Append(" spine=").Append(entry.Animation.Name);
				if (skeleton.skeleton?.Skin != null) sb.Append(" skin=").Append(skeleton.skeleton.Skin.Name);
			}
			var animator = t.GetComponent<Animator>();
			if (animator != null && !string.IsNullOrEmpty(animator.currentState)) sb.Append(" anim=").Append(animator.currentState);
			foreach (var audio in t.GetComponents<AudioSource>()) if (audio.loop && audio.isPlaying && !audio.mute) sb.Append(" music=").Append(audio.clip.name);
			var button = t.GetComponent<Button>();
			// A disabled or non-interactable button shows "[button off]". This is the same test
			// Session.Click uses before invoking onClick.
			if (button != null) sb.Append(button.interactable && button.enabled ? " [button]" : " [button off]");
			output.WriteLine(sb.ToString());
			for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), depth + 1, output);
		}
	}
}

// Stand-in for Unity's Transform and RectTransform: the hierarchy, sibling order, local and world placement.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 _localPosition;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;

		public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
		public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
		public Vector3 localScale { get => _localScale; set => _localScale = value; }

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

		public Vector3 position {
			get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
			set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
		}

		public Quaternion rotation {
			get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
			set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}

		/// <summary>
		/// Scale is multiplied per axis with rotation ignored: a child rotated 90 degrees about z
		/// under a parent scaled (2, 1, 1) gets (2, 1, 1) here, while Unity's lossyScale, taken
		/// from the world matrix, gives about (1, 2, 1).
		/// </summary>
		public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 inParent = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
			return _parent == null ? inParent : _parent.TransformPoint(inParent);
		}

		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 inParent = _parent == null ? p : _parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(_localRotation) * (inParent - _localPosition);
			return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
		}

		static float Div(float a, float b) => b == 0f ? 0f : a / b;

		public void Rotate(Vector3 eulers) => _localRotation = _localRotation * Quaternion.Euler(eulers);

		public Transform parent { get => _parent; set => SetParent(value, true); }

		public Transform root {
			get {
				Transform t = this;
				while (t._parent != null) t = t._parent;
				return t;
			}
		}

		public int childCount => children.Count;

		public Transform GetChild(int index) => children[index];

		public void SetParent(Transform p) => SetParent(p, true);

		public void SetParent(Transform p, bool worldPositionStays) {
			if (IsNull(p)) p = null;
			if (p == _parent) return;
			for (Transform t = p; t != null; t = t._parent) {
				if (t == this) {
					Debug.LogError("SetParent: a transform cannot be its own ancestor");
					return;
				}
			}
			Vector3 wp = position;
			Quaternion wr = rotation;
			Vector3 ws = lossyScale;
			SceneData scene = root.gameObject.sceneData;
			if (_parent == null) SceneManager.RemoveRoot(gameObject);
			else _parent.children.Remove(this);
			_parent = p;
			if (p == null) {
				gameObject.sceneData = scene;
				SceneManager.AddRoot(gameObject, scene);
			}
			else {
				p.children.Add(this);
			}
			if (worldPositionStays) {
				position = wp;
				rotation = wr;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				_localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			EngineLoop.RefreshTree(gameObject);
		}

		public int GetSiblingIndex() => _parent != null ? _parent.children.IndexOf(this) : SceneManager.RootIndex(gameObject);

		public void SetSiblingIndex(int index) {
			if (_parent == null) {
				SceneManager.SetRootIndex(gameObject, index);
				return;
			}
			List<Transform> list = _parent.children;
			list.Remove(this);
			list.Insert(Mathf.Clamp(index, 0, list.Count), this);
		}

		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

		public Transform Find(string n) {
			Transform t = this;
			foreach (string part in n.Split('/')) {
				Transform next = null;
				foreach (Transform c in t.children) {
					if (c.name == part) {
						next = c;
						break;
					}
				}
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public void DetachChildren() {
			foreach (Transform c in children.ToArray()) c.SetParent(null, true);
		}

		public IEnumerator GetEnumerator() {
			for (int i = 0; i < children.Count; i++) yield return children[i];
		}

		// Used when AddComponent<RectTransform> replaces the plain Transform.
		internal void TakeOver(Transform old) {
			_localPosition = old._localPosition;
			_localRotation = old._localRotation;
			_localScale = old._localScale;
			_parent = old._parent;
			if (_parent != null) _parent.children[_parent.children.IndexOf(old)] = this;
			children.AddRange(old.children);
			foreach (Transform c in children) c._parent = this;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		/// <summary>
		/// The rect is centred on the object and sized by sizeDelta alone, which matches Unity only
		/// for a pivot of (0.5, 0.5) with both anchors at one point; Unity's rect also depends on
		/// pivot, anchors and the parent's size.
		/// </summary>
		public Rect rect => new Rect(-sizeDelta.x * 0.5f, -sizeDelta.y * 0.5f, sizeDelta.x, sizeDelta.y);
	}
}

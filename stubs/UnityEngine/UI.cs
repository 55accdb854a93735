// Stand-in for Unity's UnityEngine.UI components: holders of the state the game sets (no rendering).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;

		public virtual Color color { get => m_Color; set => m_Color = value; }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;

		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";

		public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
	}

	/// <summary>
	/// The interactable setter here only stores the flag, unlike Unity's Selectable, which also
	/// updates its transition state when the value changes.
	/// </summary>
	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;

		public bool interactable { get => m_Interactable; set => m_Interactable = value; }
	}

	/// <summary>
	/// This Button has no pointer or submit handling, so onClick runs only when code invokes it.
	/// Unity's Button implements IPointerClickHandler and ISubmitHandler and invokes onClick when
	/// it is active and interactable.
	/// </summary>
	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
	}

	public class InputField : Selectable
	{
		[SerializeField] string m_Text = "";

		public string text { get => m_Text; set => m_Text = value ?? ""; }
	}

	/// <summary>
	/// Nothing in this stub calls ModifyMesh, unlike Unity, where the Graphic on the same object
	/// calls it each time it rebuilds its mesh.
	/// </summary>
	public abstract class BaseMeshEffect : UIBehaviour
	{
		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class VertexHelper
	{
		readonly List<UIVertex> _vertices = new List<UIVertex>();

		public void Clear() => _vertices.Clear();

		public void GetUIVertexStream(List<UIVertex> stream) {
			stream.Clear();
			stream.AddRange(_vertices);
		}

		public void AddUIVertexTriangleStream(List<UIVertex> verts) => _vertices.AddRange(verts);
	}
}

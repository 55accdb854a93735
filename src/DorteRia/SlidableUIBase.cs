/*
 * Holds the panel, the ease types and the slide state that LobbyUIManager reads to tween a bar.
 * Subclasses fill _slideType, _gap and _homePosition in their SliderAwake override after calling
 * the base, which clears isMoving and isVisible. OnSlideComplete clears isMoving, and Show(bool)
 * only switches the panel on or off.
 */
using DG.Tweening;
using UnityEngine;

namespace DorteRia
{
	// A lobby bar that LobbyUIManager slides between homePosition and homePosition + gapVector.
	public class SlidableUIBase : MonoBehaviour
	{
		public GameObject panel;
		public Ease easingInType = Ease.InBack;
		public Ease easingOutType = Ease.OutBack;

		[HideInInspector]
		public bool isMoving;
		[HideInInspector]
		public bool isVisible;

		protected SlideType _slideType = SlideType.NONE;
		protected int _gap;
		protected Vector3 _homePosition;

		public SlideType slideType
		{
			get { return _slideType; }
		}

		public float gap
		{
			get { return _gap; }
		}

		public Vector3 homePosition
		{
			get { return _homePosition; }
		}

		public Transform targetTransform
		{
			get { return panel.transform; }
		}

		// the offset from home to the hidden position
		public Vector3 gapVector
		{
			get
			{
				// Example: DOWN with _gap 400 gives (0, -400, 0). NONE, the starting value, gives
				// no offset, so the bar stays at home.
				switch (_slideType)
				{
					case SlideType.UP:		return new Vector3(0f, _gap, 0f);
					case SlideType.DOWN:	return new Vector3(0f, -_gap, 0f);
					case SlideType.RIGHT:	return new Vector3(_gap, 0f, 0f);
					case SlideType.LEFT:	return new Vector3(-_gap, 0f, 0f);
					default:				return Vector3.zero;
				}
			}
		}

		public virtual void SliderAwake()
		{
			isMoving = false;
			isVisible = false;
		}

		public void Show()
		{
			Show(true);
		}

		public virtual void Show(bool isShow_)
		{
			panel.SetActive(isShow_);
		}

		public virtual void OnSlideStart()
		{
		}

		public virtual void OnSlideComplete()
		{
			isMoving = false;
		}
	}
}

/*
 * Each frame while isAvailable is set, a press stores the pointer position and the matching
 * release compares the horizontal travel, in screen pixels, with SWIPE_DISTANCE.
 */
using UnityEngine;

namespace DorteRia {
	// turns a horizontal swipe into a step of the ScrollList on the same object
	public class SwipeHandler : MonoBehaviour {
		[HideInInspector] public bool isAvailable;

		private const float SWIPE_DISTANCE = 50f;

		private ScrollList _scrollList;
		private Vector3 _pressPosition;
		private bool _isPressed;

		private void Awake() {
			_scrollList = GetComponent<ScrollList>();
		}

		private void Update() {
			if (!isAvailable) {
				// Drops any press begun before the handler was turned off, so its release is not
				// taken as a swipe.
				_isPressed = false;
				return;
			}

			if (Input.GetMouseButtonDown(0)) {
				_isPressed = true;
				_pressPosition = Input.mousePosition;
			}
			else if (_isPressed && Input.GetMouseButtonUp(0)) {
				_isPressed = false;
				float distance = Input.mousePosition.x - _pressPosition.x;
				if (Mathf.Abs(distance) >= SWIPE_DISTANCE) {
					// Example: a press at x 300 and a release at 220 give -80, a left swipe, so
					// Scroll(1). A travel under 50 either way does nothing.
					_scrollList.Scroll(distance < 0f ? 1 : -1);
				}
			}
		}
	}
}

/*
 * Fires a callback with a stored id and type when a press is held at least the configured time.
 * Pointer down starts a timer that Update grows each frame, and pointer up checks it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace DorteRia {
    public class LongClickButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        bool _pointerDown;
        float _pointerDownTimer;
        int _furnitureID;
        int _currentType;

        float _requitredHoldTime;

        System.Action<int, int> _OnLongClick;

        public void OnPointerDown(PointerEventData eventData_)
        {
            _pointerDown = true;
            _pointerDownTimer = 0;
        }

        public void OnPointerUp(PointerEventData eventData_)
        {
            // While the board selector is moving or visible, or the lobby is not touchable, the
            // release is ignored outright, without clearing the press state.
            if (SingletonForGameObject<LobbyUIManager>.Instance.uiBoardSelect.isMoving
                || (SingletonForGameObject<LobbyUIManager>.Instance.uiBoardSelect.isVisible)
                || !SingletonForGameObject<Lobby>.Instance.isTouchabled)
            {
                return;
            }

            // Short presses, or a release without a recorded press, only clear the state. Before
            // SetLongClickButton runs, the required time is zero, so any press counts.
            if (!_pointerDown || _pointerDownTimer < _requitredHoldTime)
            {
                Reset();
                return;
            }

            if (_OnLongClick != null)
                _OnLongClick(_furnitureID, _currentType);

            Reset();

        }

        /// <summary>
        /// The hold time defaults to 0.8 seconds.
        /// </summary>
        public void SetLongClickButton(System.Action<int, int> OnLongClick_, int furnitureID_, int currentType_, float holdTime_ = 0.8f)
        {
            _OnLongClick = OnLongClick_;
            _furnitureID = furnitureID_;

            _currentType = currentType_;

            _requitredHoldTime = holdTime_;
        }

        void Update()
        {
            if (_pointerDown)
                _pointerDownTimer += Time.deltaTime;
        }

        void Reset()
        {
            _pointerDown = false;
            _pointerDownTimer = 0;
        }
    }
}

/*
 * Shows one tutorial from a set and steps through its phases. Set hides every group under the
 * popup's second child and shows the group at index. It records that group's children as phases,
 * with only the first visible, and makes every button in it, inactive ones included, advance.
 * Passing the last phase hides the popup, and OnHide runs the close callback.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorteRia
{
    public class PopupTutorial : AbstractPopup
    {
        private GameObject[] _arrPhaseObj;

        private int _curPhase;

        private System.Action _onClose;

        public void Set(int index, System.Action onClose_)
        {
            _onClose = onClose_;

            Transform tf = base.transform.GetChild(1);
            for (int i = 0; i < tf.childCount; i++)
            {
                tf.GetChild(i).gameObject.SetActive(false);
            }

            Transform tfTutorial = tf.GetChild(index);
            tfTutorial.gameObject.SetActive(true);

            _arrPhaseObj = new GameObject[tfTutorial.childCount];

            for (int i = 0; i < tfTutorial.childCount; i++)
            {
                _arrPhaseObj[i] = tfTutorial.GetChild(i).gameObject;
                _arrPhaseObj[i].SetActive(i == 0);
            }

            foreach(Button button in tfTutorial.GetComponentsInChildren<Button>(true))
            {
                button.onClick.AddListener(OnClickNext);
            }
        }

        public void OnClickNext()
        {
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);

            _curPhase++;

            // With three phases, the first two clicks show phases 1 and 2, and the third hides the
            // popup.
            if (_curPhase >= _arrPhaseObj.Length)
            {
                Hide();
            }
            else
            {
                for (int i = 0; i < _arrPhaseObj.Length; i++)
                {
                    _arrPhaseObj[i].SetActive(i == _curPhase);
                }
            }
        }

        protected override void OnHide()
        {
            if (_onClose != null)
                _onClose();

            base.OnHide();
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

namespace DorteRia
{
    /// <summary>
    /// 팝업 형태에 대한 예시.
    /// AnimatorPopup을 상속받아 따로 코딩을 하지 않고도 열릴 수 있다.
    /// 필요한 오브젝트를 Get 해 줄 필요가 없다.
    /// </summary>
    public class PopupShop : AnimatorPopup
    {
        /// <summary>
        /// 버튼
        /// </summary>
        public Button buttonApply;

        /// <summary>
        /// 버튼
        /// </summary>
        public Button buttonCancel;

        /// <summary>
        /// Custom 리소스.에대한 접근방식
        /// </summary>
        public Sprite sprite;

        protected override void DorteRiaAwake()
        {
            // Calling base first keeps the AnimatorPopup setup.
            base.DorteRiaAwake();

            buttonApply.onClick.AddListener(OnClickApply);
            buttonCancel.onClick.AddListener(OnClickCancel);
        }

        /// <summary>
        /// Apply and cancel both only hide the popup.
        /// </summary>
        private void OnClickApply()
        {
            Hide();
        }

        private void OnClickCancel()
        {
            Hide();
        }

        protected override void DorteRiaOnDestroy()
        {
            base.DorteRiaOnDestroy();
        }
    }
}

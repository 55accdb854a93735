/*
 * Drives one inventory-style slot in a UI. Awake caches three children of goInfo and hooks the
 * button. SetItemType and SetActivation read _itemIndex, _isUsed, idxOffset and _itemSpec, which
 * this class never assigns, so they must be set (for example by an override of SetIndex) before
 * either runs. Clicks then toggle the selected look.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorteRia
{
    public class BaseItemSlot : MonoBehaviour
    {
        public Button btnItem;

        public GameObject goInfo;
        public GameObject goLocked;
        public GameObject goSelected;
        public GameObject[] arrItemPack;

        protected int _itemIndex;
        protected bool _isUsed;
        protected bool _isSelected;

        protected Transform _transInfo;
        protected Text _tfItemCount;
        protected GameObject _goAddIcon;
        protected GameObject _goSelectedIcon;

        protected ItemUserDataSpec _itemSpec;

        protected int idxOffset;

        private void Awake()
        {
            // goInfo's children are read by position: 0 is the count text, 1 the add icon and 2
            // the selected icon, so reordering them in the hierarchy breaks these lookups.
            _transInfo = goInfo.transform;
            _tfItemCount = _transInfo.GetChild(0).gameObject.GetComponent<LocalizationText>();
            _goAddIcon = _transInfo.GetChild(1).gameObject;
            _goSelectedIcon = _transInfo.GetChild(2).gameObject;
            btnItem.onClick.AddListener(OnBtnItem);
        }

        public virtual void SetIndex(int idx_, int isUsed_)
        {
        }

        protected void SetItemType()
        {
            // Shows at most one pack object. With _itemIndex 2 and idxOffset 1, only
            // arrItemPack[3] is active, and an unused slot hides all of them.
            int itemPack_ = arrItemPack.Length;
            for (int i = 0; i < itemPack_; i++)
            {
                if (_isUsed)
                    arrItemPack[i].SetActive((_itemIndex + idxOffset) == i);
                else
                    arrItemPack[i].SetActive(false);
            }
        }

        protected void SetActivation()
        {
            goInfo.SetActive(_isUsed);
            goSelected.SetActive(false);
            goLocked.SetActive(!_isUsed);

            btnItem.gameObject.SetActive(_isUsed);
            _goSelectedIcon.SetActive(false);
            
            if (_isUsed)
            {
                // A count of zero shows the add icon in place of the number.
                bool hasItem_ = _itemSpec.item_cnt > 0;

                _goAddIcon.SetActive(!hasItem_);
                _tfItemCount.gameObject.SetActive(hasItem_);

                if (hasItem_)
                {
                    _tfItemCount.text = _itemSpec.item_cnt.ToString();
                }
            }
        }

        protected virtual void OnBtnItem()
        {
            // Each click swaps the count text for the selected icon and back, and resets the add
            // icon from the current count.
            _isSelected = !_isSelected;
            goSelected.SetActive(_isSelected);
            _tfItemCount.gameObject.SetActive(!_isSelected);
            _goSelectedIcon.SetActive(_isSelected);
            _goAddIcon.SetActive(_itemSpec.item_cnt == 0);
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_item_select);
        }
    }
}

/*
 * An in-game item slot that looks up its item spec in the user's item data and gates its button on
 * that spec. SetIndex must run first, because it sets _itemSpec and _isUsed, which every other
 * method reads. A press does nothing on a slot the level has not enabled, opens the shop for an
 * item with a zero count, and otherwise runs the base press and then raises OnItemBtn.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using DorteRia;
using DG.Tweening;

namespace DorteRia
{
    public class IngameItemSlot : BaseItemSlot
    {
        public event Action OnItemBtn;
        public override void SetIndex(int idx_, int isUsed_)
        {

            _itemIndex = idx_;
            // The level passes 1 for an enabled slot, and any other value disables it.
            _isUsed = isUsed_ == 1;

            idxOffset = 3;

            ItemUserData UD_ = SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData;

            _itemSpec = UD_.GetItemUserDatatSpecByIDX(UD_.GetIngameItemIdx(_itemIndex));

            SetItemType();
            SetActivation();
        }

        private void OnEnable()
        {

        }

        protected override void OnBtnItem()
        {
            if (!_isUsed) return;

            bool hasItem = _itemSpec.item_cnt > 0;

            if (!hasItem)
            {
                SingletonForGameObject<IngameScene>.Instance.ShopItemShopPopup(_itemSpec.item_idx);
                return;
            }
            base.OnBtnItem();

            if (OnItemBtn != null)
            {
                OnItemBtn();
            }
        }

        public void RefreshSlot()
        {
            bool hasItem = _itemSpec.item_cnt > 0;

            _goAddIcon.SetActive(!hasItem);
            // The count is hidden while the slot is selected or when the item has run out.
            _tfItemCount.gameObject.SetActive(!_isSelected && hasItem);
            _tfItemCount.text = _itemSpec.item_cnt.ToString();
        }

        public void ItemTurnComplete()
        {
            if (!_isUsed) return;

            _isSelected = false;
            goSelected.SetActive(_isSelected);
            _tfItemCount.gameObject.SetActive(!_isSelected);

            _goSelectedIcon.SetActive(_isSelected);

            bool hasItem = _itemSpec.item_cnt > 0;

            _goAddIcon.SetActive(!hasItem);
            _tfItemCount.gameObject.SetActive(hasItem);
        }
    }

}

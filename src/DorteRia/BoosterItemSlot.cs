using System;
using UnityEngine;

namespace DorteRia
{
	// A booster slot of the pre-level boards: selected boosters add their bit to the level's booster flag.
	public class BoosterItemSlot : BaseItemSlot
	{
		public event Action<int> OnItemBuy;

		[HideInInspector]
		public int flagNum;

		public override void SetIndex(int idx_, int isUsed_)
		{
			_itemIndex = idx_;
			_isUsed = isUsed_ == 1;
			_isSelected = false;
			flagNum = 0;

			ItemUserData UD_ = SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData;

			_itemSpec = UD_.GetItemUserDatatSpecByIDX(UD_.GetBoosterIdx(_itemIndex));

			SetItemType();
			SetActivation();
		}

		protected override void OnBtnItem()
		{
			if (!_isUsed) return;

			if (_itemSpec.item_cnt <= 0)
			{
				if (OnItemBuy != null)
				{
					OnItemBuy(_itemSpec.item_idx);
				}
				return;
			}
			base.OnBtnItem();

			flagNum = _isSelected ? 1 << _itemIndex : 0;
		}
	}
}

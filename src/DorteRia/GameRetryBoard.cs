/*
 * Runs the fail board. OnShow resets the buttons, fills the booster slots from the level's booster
 * bits and records the failure. Both buttons disable themselves and call the hide action given to
 * SetHide; a retry first hands GameState the sum of the selected slots' flags. Buying through a
 * slot opens the item shop, and the board refreshes when the shop closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DorteRia
{
	// The board of the fail popups: retry the level (with boosters) or give up.
	public class GameRetryBoard : MonoBehaviour
	{
		public Button btnRetry;
		public Button btnClose;
		public Text tfTitle;
		public GameObject[] goBoosterIcon;

		[HideInInspector]
		public bool isRetry;

		public Action OnItemPopupIn;
		public Action OnItemPopupOut;

		private Action _onHide;

		private void Awake()
		{
			btnRetry.onClick.AddListener(OnBtnRetry);
			btnClose.onClick.AddListener(OnBtnClose);
		}

		public void OnShow()
		{
			isRetry = false;
			btnRetry.interactable = true;
			btnClose.interactable = true;
			RefreshPopup();

			AppEventManager appEvent = SingletonForGameObject<AppEventManager>.Instance;
			appEvent.LevelFailed();
			appEvent.LevelClearRatePercentage(false);
			appEvent.FirstTimeLevelFailed();
			appEvent.FirstTimeNoMoreLives();
			// The two counters rise only after the fail events above have been requested.
			GameConfig.LEVEL_FAIL_COUNT_STREAK++;
			GameConfig.SESSION_LEVEL_FAIL_COUNT++;
		}

		public void RefreshPopup()
		{
			BasicUserData user = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData;
			// When CheckPlayable fails, the board shows and loads the configured max_level instead
			// of gid.
			int gid = user.CheckPlayable() ? user.gid : SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.max_level;
			tfTitle.text = Utility.UseStringBuilder("{0}{1}", "Scene #", gid.ToString());

			ResPacketLevelData levelData = SingletonForGameObject<DataManager>.Instance.LoadLevelData(gid);
			if (levelData == null || levelData.game == null || levelData.game.Count == 0)
			{
				return;
			}

			for (int i = 0; i < goBoosterIcon.Length; i++)
			{
				BoosterItemSlot slot = goBoosterIcon[i].GetComponent<BoosterItemSlot>();
				// Bit i of the level's boosters enables slot i: boosters 5 (binary 101) enables
				// slots 0 and 2 and disables slot 1.
				slot.SetIndex(i, (levelData.game[0].boosters >> i) % 2);
				// Removing the handler before adding it keeps one subscription per slot across
				// repeated refreshes.
				slot.OnItemBuy -= OnItemBuy;
				slot.OnItemBuy += OnItemBuy;
			}
		}

		// hide_ closes the popup, whose close then runs onClose_ (the game's fail handling)
		public void SetHide(Action hide_, Action onClose_)
		{
			_onHide = hide_;
		}

		private void OnBtnRetry()
		{
			SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
			btnRetry.interactable = false;
			btnClose.interactable = false;

			isRetry = true;
			SingletonForGameObject<GameState>.Instance.isRetryRequested = true;
			SingletonForGameObject<GameState>.Instance.boosterFlag = GetBoosterFlag();
			_onHide();
		}

		private void OnBtnClose()
		{
			SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
			btnRetry.interactable = false;
			btnClose.interactable = false;

			isRetry = false;
			_onHide();
		}

		/// <summary>
		/// Sums each slot's flagNum, which is 1 &lt;&lt; index when the slot is selected: slots 0
		/// and 2 selected give 1 + 4 = 5.
		/// </summary>
		private int GetBoosterFlag()
		{
			int flag = 0;
			for (int i = 0; i < goBoosterIcon.Length; i++)
			{
				flag += goBoosterIcon[i].GetComponent<BoosterItemSlot>().flagNum;
			}
			return flag;
		}

		private void OnItemBuy(int itemID_)
		{
			OnItemPopupIn();
			PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.Show<PopupItemShop>(E_Resource.PopupItemShop).Set(itemID_, OnItemShopClose);
		}

		/// <summary>
		/// Refreshing rereads the slots through SetIndex, which also clears every selection made
		/// before the shop opened.
		/// </summary>
		private void OnItemShopClose()
		{
			RefreshPopup();
			OnItemPopupOut();
		}
	}
}

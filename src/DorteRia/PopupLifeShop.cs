/*
 * Runs the life shop popup in one of three modes: full lives, waiting for recharge, or buying with
 * jewels. Start wires the buttons and slides the panel in from the right. It reads the life count
 * and price, and SetDisplay picks a mode. Update polls LifeManager every frame, redraws when the
 * life count rises, and keeps the recharge timer current. The life button either buys lives with
 * jewels, opens the jewel shop when jewels are short, or opens the gameplay popup in the non-buy
 * modes. The panel is hidden while the jewel shop is open, and OnBuyJewel shows it again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace DorteRia
{
	public class PopupLifeShop : AbstractPopup
	{
		public Button btnLife;
		public Button btnClose;
		public GameObject panel;
		public Text tfTitle;
		public Text tfTopDesc;
		public Text tfBottomDesc;
		public Text tfTimer;
		public Text tfPrice;
		public Text tfCount;
		public Text tfFull;
		public GameObject timerIcon;

		private Action _onClose;
		/// <summary>
		/// This is the life count seen on the previous ready frame. Update compares it with
		/// currentLife to detect a rise.
		/// </summary>
		private int _lifeCount;
		/// <summary>
		/// Only the three Set*Display methods set this flag, and OnBtnLife reads it to choose
		/// between buying and opening gameplay.
		/// </summary>
		private bool _isBuyType;

		/// <summary>
		/// The shake moves the button up to 30 units along x.
		/// </summary>
		private Vector3 _shakePos = 30f * Utils.v3Right;

		/// <summary>
		/// Start replaces this default with price_full_lives from spec data.
		/// </summary>
		private int _nPrice = 1000;
		private GameObject buyTypeButton;
		private GameObject okTypeButton;

		public void Start()
		{
			btnLife.onClick.AddListener(OnBtnLife);
			btnClose.onClick.AddListener(OnBtnClose);
			// The children are read by index. Child 0 must be the buy visual and child 1 the OK
			// visual.
			buyTypeButton = btnLife.gameObject.transform.GetChild(0).gameObject;
			okTypeButton = btnLife.gameObject.transform.GetChild(1).gameObject;

			// The panel starts one screen width to the right and tweens to x 0. OutBack gives it a
			// small overshoot.
			panel.gameObject.transform.localPosition = new Vector3(Screen.width, panel.gameObject.transform.localPosition.y, 0);
			panel.gameObject.transform.DOLocalMoveX(0, 0.6f).SetEase(Ease.OutBack);

			_lifeCount = SingletonForGameObject<LifeManager>.Instance.currentLife;
			_nPrice = SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.price_full_lives;

			SetDisplay();
		}

		/// <summary>
		/// Only a rise in currentLife triggers a redraw. _lifeCount is refreshed on every ready
		/// frame, so each rise redraws once.
		/// </summary>
		void Update()
		{
			if (!SingletonForGameObject<LifeManager>.Instance.isReady)
			{
				return;
			}

			if (SingletonForGameObject<LifeManager>.Instance.IsFreeChargeMax())
			{
				if (_lifeCount < SingletonForGameObject<LifeManager>.Instance.currentLife)
				{
					SetMaxDisplay();
				}
			}
			else
			{
				if (_lifeCount < SingletonForGameObject<LifeManager>.Instance.currentLife)
				{
					SetWaitDisplay();
				}

				// The timer text is rewritten every frame until the free charge is at max.
				tfTimer.text = Utils.parseMinSec((int)SingletonForGameObject<LifeManager>.Instance.GetNextChargeSeconds(), true);
			}

			_lifeCount = SingletonForGameObject<LifeManager>.Instance.currentLife;
		}

		/// <summary>
		/// Modes are checked in priority order: full lives, then zero lives for the buy mode, then
		/// waiting. If LifeManager is not ready, nothing is set and _isBuyType stays false.
		/// </summary>
		private void SetDisplay()
		{
			if (!SingletonForGameObject<LifeManager>.Instance.isReady)
			{
				return;
			}

			if (SingletonForGameObject<LifeManager>.Instance.IsFreeChargeMax())
			{
				SetMaxDisplay();
			}
			else if (SingletonForGameObject<LifeManager>.Instance.currentLife == 0)
			{
				SetBuyDisplay();
			}
			else
			{
				SetWaitDisplay();
			}
		}

		private void SetMaxDisplay()
		{
			tfCount.gameObject.SetActive(false);
			tfFull.gameObject.SetActive(true);

			tfTitle.text = "Full lives!";
			tfPrice.text = "OK!";
			tfTopDesc.text = "You have a full set of lives.";
			tfBottomDesc.text = "It's time to play!";
			timerIcon.SetActive(false);
			tfBottomDesc.gameObject.SetActive(true);
            buyTypeButton.SetActive(false);
            okTypeButton.SetActive(true);

			// In a non-buy mode, the life button opens gameplay instead of buying.
			_isBuyType = false;
		}

		private void SetWaitDisplay()
		{
			tfCount.gameObject.SetActive(true);
			tfFull.gameObject.SetActive(false);
			
			tfTitle.text = "Let's play levels!";
			tfCount.text = SingletonForGameObject<LifeManager>.Instance.currentLife.ToString();
			tfPrice.text = "OK";
			tfTopDesc.text = "A life will be restored in";
			tfTimer.text = Utils.parseMinSec((int)SingletonForGameObject<LifeManager>.Instance.GetNextChargeSeconds(), true);
			timerIcon.SetActive(true);
			tfBottomDesc.gameObject.SetActive(false);
			buyTypeButton.SetActive(false);
            okTypeButton.SetActive(true);
			
			_isBuyType = false;
		}

		private void SetBuyDisplay()
		{
			tfCount.gameObject.SetActive(true);
			tfFull.gameObject.SetActive(false);
			
			tfTitle.text = "Need more lives?";
			tfCount.text = SingletonForGameObject<LifeManager>.Instance.currentLife.ToString();
			tfPrice.text = _nPrice.ToString();
			tfTopDesc.text = "Get lives to play levels!";
			tfTimer.text = Utils.parseMinSec((int)SingletonForGameObject<LifeManager>.Instance.GetNextChargeSeconds(), true);
			timerIcon.SetActive(true);
			tfBottomDesc.gameObject.SetActive(false);
            buyTypeButton.SetActive(true);
            okTypeButton.SetActive(false);

			_isBuyType = true;
		}

		public void OnBtnLife()
		{
             SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);

            // The balance is read before any jewels are spent, so both analytics events receive
            // the pre-purchase balance.
            int beforeBalance = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.credit;

            if (_isBuyType)
            {
                // The display is not reset in this branch. Increase raises currentLife, and the
                // next Update sees the rise and switches to the full or waiting mode.
                if (SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.CheckJewelBuyable(_nPrice))
                {
                    SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.ConsumeJewel(_nPrice);
                    SingletonForGameObject<LobbyUIManager>.Instance.OnConsumeJewel();

                    Singleton<NetworkManager>.Instance.ShopHardCurrencyItem(ItemDefinition.ITEM_IDX_LIFE);

                    SingletonForGameObject<LifeManager>.Instance.Increase(5);
                    Singleton<LocalPushManager>.Instance.SetLifeFullLocalPush();
                    SingletonForGameObject<AppEventManager>.Instance.JewelSpent(ItemDefinition.ITEM_IDX_LIFE, _nPrice, beforeBalance);
                    SingletonForGameObject<AppEventManager>.Instance.LifePurchased(beforeBalance);
                }
                else
                {
                    btnLife.gameObject.transform.DOShakePosition(0.5f, _shakePos, 30, 0f, true, true);
                    SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_feedback_negative);

                    // The button is disabled during the 0.5-second wait. Every path through
                    // OpenJewelShop and its shop-info callbacks turns it back on.
                    btnLife.interactable = false;
                    // Invoke finds the method by its name string, so renaming OpenJewelShop makes
                    // this call silently do nothing.
                    Invoke("OpenJewelShop", 0.5f);
                }
            }
			else
			{
				PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.Show<PopupGamePlay>(E_Resource.PopupGamePlay);
                Hide();
			}
		}

		private void OpenJewelShop()
		{
			// Only a verified connection leads on to the shop. Without one, the button is simply
			// re-enabled.
			if (SingletonForGameObject<IRVManager>.Instance.currentNetStatus == InternetReachabilityVerifier.Status.NetVerified)
			{
				btnLife.interactable = false;

				// Shop info is fetched only if it has not been loaded yet. The cover shown here is
				// hidden by both the success and the failure callback.
				if (SingletonForGameObject<DataManager>.Instance.GetSpecData().jewelShopSpecData.hasInitialized)
				{
					OnShopInfoComplete();
				}
				else
				{
					SingletonForGameObject<CoverManager>.Instance.ShowImmediately(CoverManager.E_Type.PURCHASE_INITIALIZE);
					Singleton<NetworkManager>.Instance.ShopInfo(OnShopInfoComplete, OnShopInfoFail);
				}
			}
			else
			{
				btnLife.interactable = true;
			}
		}

		private void OnShopInfoComplete()
		{
			SingletonForGameObject<CoverManager>.Instance.Hide(CoverManager.E_Type.PURCHASE_INITIALIZE);
			// The jewel shop is opened for the LIFE purpose. This panel hides until that shop
			// calls OnBuyJewel.
			PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.Show<PopupJewelShop>(E_Resource.PopupJewelShop).Set(E_JEWEL_FOR_WHAT.LIFE, OnBuyJewel);

			panel.SetActive(false);
			btnLife.interactable = true;
		}

		private void OnShopInfoFail()
		{
			SingletonForGameObject<CoverManager>.Instance.Hide(CoverManager.E_Type.PURCHASE_INITIALIZE);
			
			btnLife.interactable = true;
		}

		private void OnBuyJewel()
		{
			panel.SetActive(true);
		}

		public void OnBtnClose()
		{
			Hide();
		}

		public void Set(Action onClose_)
		{
			_onClose = onClose_;
		}
	}
}

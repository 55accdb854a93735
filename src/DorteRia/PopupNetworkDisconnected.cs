/*
 * Shows a network failure popup. Set fills in the texts, the error code and whether the close
 * button is shown, based on the failure type. Start slides the panel in from the right, then
 * scales the wifi sign up from zero. The OK button hides the popup, and the close button acts
 * according to the type. OnHide runs the stored callback once before the base handling.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DorteRia
{
	public class PopupNetworkDisconnected : AbstractPopup
	{
		public GameObject panel;
		public Button btnOkay;
		public Button btnClose;
		public Text tfTitle;
		public Text tfDescription;
		public Text tfCode;
		public GameObject goWifiSign;

		public System.Action _onClose;

		/// <summary>
		/// These type codes are passed to Set. The init codes also form the first part of the
		/// displayed error code.
		/// </summary>
		public const int GENERAL_NET_FAIL					= 0;
        public const int JEWEL_PURCHSE                      = 1;
        public const int INIT_CONFIG_NET_FAIL				= 2;
        public const int INIT_VERIFY_NET_FAIL				= 3;
		public const int FB_VERIFY_FAIL						= 4;
		
		/// <summary>
		/// Set stores this value, and OnBtnClose reads it to choose its action.
		/// </summary>
		public int _type;

		public void Start()
		{
			btnOkay.onClick.AddListener(OnBtnOkay);
			btnClose.onClick.AddListener(OnBtnClose);

			// The sign starts invisible at scale 0 and grows only after the panel's slide-in
			// completes.
			goWifiSign.transform.localScale = Utils.v3Zero;

			panel.gameObject.transform.localPosition = new Vector3(Screen.width, panel.gameObject.transform.localPosition.y, 0);
			panel.gameObject.transform.DOLocalMoveX(0, 0.6f).SetEase(Ease.OutBack).OnComplete(OnOpenComplete);
		}

		private void OnOpenComplete()
		{
			goWifiSign.transform.DOScale(1.0f, 0.6f).SetEase(Ease.OutBack);
		}
		
		private void OnBtnOkay()
		{
			this.Hide();
		}
		
		private void OnBtnClose()
		{		
			// For INIT_CONFIG_NET_FAIL, Config is retried and base.OnHide is called directly. That
			// skips this class's OnHide override, so _onClose does not run on that path.
			switch(_type)
			{
				case JEWEL_PURCHSE:
				{
					this.Hide();
					break;
				}
				case INIT_CONFIG_NET_FAIL:
				{
					Singleton<NetworkManager>.Instance.Config();
					base.OnHide();
					break;
				}
				case INIT_VERIFY_NET_FAIL:
				{
					this.Hide();
					break;
				}
				default:
				{
					this.Hide();
					break;
				}
			}
		}
		
		protected override void OnHide()
		{
			// The callback is cleared after it runs, so a second hide does not call it again.
			if (_onClose != null)
			{
				_onClose();
				_onClose = null;
			}

			base.OnHide();
		}
		
		/// <summary>
		/// The close button is re-enabled on every call, and INIT_VERIFY_NET_FAIL then hides it.
		/// The general, jewel and unknown types keep the prefab texts. For example,
		/// INIT_CONFIG_NET_FAIL with error 17 shows "Code: 2_17".
		/// </summary>
		public void Set(System.Action OnClose_, int type_ = GENERAL_NET_FAIL, int errorcode_ = 0)
		{
			_onClose = OnClose_;
			btnClose.gameObject.SetActive(true);
			_type = type_;
			
			switch(type_)
			{
				case GENERAL_NET_FAIL:
				{
					break;
				}
				case JEWEL_PURCHSE:
				{
					break;
				}
				case INIT_CONFIG_NET_FAIL:
				{
					tfTitle.text = "Network Disconnected";
					tfDescription.text = "Our server is temporarily unavailable. Do you want to proceed with local mode?";
					tfCode.gameObject.SetActive(true);
					tfCode.text = Utility.UseStringBuilder("Code: {0}_{1}", INIT_CONFIG_NET_FAIL, errorcode_);
					break;
				}
				case INIT_VERIFY_NET_FAIL:
				{
					tfTitle.text = "Network Disconnected";
					tfDescription.text = "Our server is temporarily unavailable. Do you want to proceed with local mode?";
					tfCode.gameObject.SetActive(true);
					tfCode.text = Utility.UseStringBuilder("Code: {0}_{1}", INIT_VERIFY_NET_FAIL, errorcode_);
					btnClose.gameObject.SetActive(false);
					break;
				}
				case FB_VERIFY_FAIL:
				{
					tfTitle.text = "Network Disconnected";
					tfDescription.text = "Fail to synchronize data with server. Please try again.";
					break;
				}
				default:
				{
					break;
				}
			}
		}
	}
}

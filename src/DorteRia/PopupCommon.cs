/*
 * Reusable message popup with a small and a large layout, each holding a close (X) button, a
 * single button and a cancel/apply pair. A Set overload picks the size and button set, stores the
 * callbacks, activates the matching layout and buttons and fills the button labels from the string
 * table. Set must follow Show, because Show clears every stored callback. The buttons hide the
 * popup through PopupManager and then run their callback once, while Hide (X button or timer) runs
 * the close callback once. The popup is kept rather than destroyed when hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DorteRia
{
	public class PopupCommon : AbstractPopup
	{
		public enum E_Button
		{
			NONE = 0,
			OK,
			RETRY,
			CANCEL_OK,
			CANCEL_RETRY,
		}

		public enum E_Size
		{
			SMALL = 0,
			LARGE,
		}

		public GameObject smallObject;
		public GameObject largeObject;

		public LocalizationText descText;

		public Button buttonSmallX;
		public Button buttonLargeX;

		public Button buttonSmallOne;
		public LocalizationText textSmallOne;
		public Button buttonSmallCancel;
		public LocalizationText textSmallCancel;
		public Button buttonSmallApply;
		public LocalizationText textSmallApply;

		public Button buttonLargeOne;
		public LocalizationText textLargeOne;
		public Button buttonLargeCancel;
		public LocalizationText textLargeCancel;
		public Button buttonLargeApply;
		public LocalizationText textLargeApply;

		/// <summary>
		/// These size-dependent properties return the small or large control according to _eSize,
		/// so _eSize must be set before SetPopup or the label setters use them.
		/// </summary>
		private Button buttonX
		{
			get
			{
				switch(_eSize)
				{
				case E_Size.LARGE:	return buttonLargeX;
				default:			return buttonSmallX;
				}
			}
		}

		private Button buttonOne
		{
			get
			{
				switch (_eSize)
				{
				case E_Size.LARGE:	return buttonLargeOne;
				default:			return buttonSmallOne;
				}
			}
		}

		private Button buttonCancel
		{
			get
			{
				switch (_eSize)
				{
				case E_Size.LARGE:	return buttonLargeCancel;
				default:			return buttonSmallCancel;
				}
			}
		}

		private Button buttonApply
		{
			get
			{
				switch (_eSize)
				{
				case E_Size.LARGE:	return buttonLargeApply;
				default:			return buttonSmallApply;
				}
			}
		}

		private Text textOne
		{
			get
			{
				switch (_eSize)
				{
				case E_Size.LARGE:	return textLargeOne;
				default:			return textSmallOne;
				}
			}
		}

		private Text textCancel
		{
			get
			{
				switch (_eSize)
				{
				case E_Size.LARGE:	return textLargeCancel;
				default:			return textSmallCancel;
				}
			}
		}

		private Text textApply
		{
			get
			{
				switch (_eSize)
				{
				case E_Size.LARGE:	return textLargeApply;
				default:			return textSmallApply;
				}
			}
		}

		private E_Button	_eButtonCurrent;
		private E_Size		_eSize;
		private Action		_onClose;
		private Action		_onOneButton;
		private Action		_onLeftButton;
		private Action		_onRightButton;

		protected override void DorteRiaAwake()
		{
			base.DorteRiaAwake();

			// Both X buttons close through Hide, so they run the close callback; the other buttons
			// go through the handlers below.
			buttonSmallX.onClick.AddListener(Hide);
			buttonLargeX.onClick.AddListener(Hide);

			buttonSmallOne.onClick.AddListener(OnOneButton);
			buttonSmallCancel.onClick.AddListener(OnLeftButton);
			buttonSmallApply.onClick.AddListener(OnRightButton);

			buttonLargeOne.onClick.AddListener(OnOneButton);
			buttonLargeCancel.onClick.AddListener(OnLeftButton);
			buttonLargeApply.onClick.AddListener(OnRightButton);

			// Overrides the base default so that disabling does not unregister and destroy this
			// shared popup.
			destroyAfterUse = false;
		}

		public override void Show()
		{
			base.Show();

			// Callbacks from an earlier use are dropped here, which is why Set must be called
			// after Show.
			_onClose		= null;
			_onOneButton	= null;
			_onLeftButton	= null;
			_onRightButton	= null;
		}

		public PopupCommon Set(string strDesc_)
		{
			SetText(strDesc_);
			// The single-string form gives a small popup with one OK button and no callbacks.
			return Set(E_Size.SMALL, E_Button.OK, null, null);
		}

		public PopupCommon Set(E_Size eSize_, float fCloseTime_, Action delegateOnClose_)
		{
			// NONE hides the single and paired buttons, leaving the X button and the timer to
			// close the popup.
			_eButtonCurrent	= E_Button.NONE;
			_onClose		= delegateOnClose_;

			_eSize      = eSize_;

			SetPopup();

			// The coroutine stops if the object is deactivated first, because Unity halts a
			// behaviour's coroutines on deactivation.
			StartCoroutine(DelayCloseCoroutine(fCloseTime_));

			return this;
		}

		public PopupCommon Set(E_Size eSize_, E_Button eButtonType_, Action delegateOnOneButton_, Action delegateOnClose_)
		{
			// Only _onOneButton is replaced here; the left and right callbacks keep whatever Show
			// or an earlier Set left.
			_eButtonCurrent = eButtonType_;

			_eSize = eSize_;
			_onOneButton = delegateOnOneButton_;
			_onClose = delegateOnClose_;

			SetPopup();

			SetPopupTwoButtonText(eButtonType_);

			return this;
		}

		public PopupCommon Set(E_Size eSize_, E_Button eButtonType_, Action delegateOnLeftButton_, Action delegateOnRightButton_, Action delegateOnClose_)
		{
			_eButtonCurrent = eButtonType_;

			_onLeftButton	= delegateOnLeftButton_;
			_onRightButton	= delegateOnRightButton_;

			_eSize	= eSize_;
			_onClose = delegateOnClose_;

			SetPopup();

			SetPopupTwoButtonText(eButtonType_);

			return this;
		}

		public PopupCommon SetText(string str_)
		{
			descText.text = str_;
			return this;
		}

		private IEnumerator DelayCloseCoroutine(float fTime_)
		{
			yield return YieldInstructionCache.WaitForSeconds(fTime_);

			Hide();
		}

		private void OnOneButton()
		{
			SoundManager.Instance.sfx.Play(E_SFX.button);
			// Hides through the manager's PopupCommon entry, which calls HideImmediately rather
			// than Hide, so the close callback does not run; the button callback runs after the
			// popup is hidden.
			PopupManager.Instance.HideImmediately(E_Resource.PopupCommon);

			if (_onOneButton != null)
			{
				_onOneButton();
				_onOneButton = null;
			}
		}

		public override void Hide()
		{
			// The sound plays even when the popup is already hidden, which is the case where
			// HideImmediately returns early.
			SoundManager.Instance.sfx.Play(E_SFX.button);
			base.HideImmediately();

			// This runs after hiding, so a close callback left by a Set is invoked at most once.
			if (_onClose != null)
			{
				_onClose();
				_onClose = null;
			}
		}

		private void OnLeftButton()
		{
			SoundManager.Instance.sfx.Play(E_SFX.button);
			PopupManager.Instance.HideImmediately(E_Resource.PopupCommon);

			if (_onLeftButton != null)
			{
				_onLeftButton();
				_onLeftButton = null;
			}
		}

		private void OnRightButton()
		{
			SoundManager.Instance.sfx.Play(E_SFX.button);
			PopupManager.Instance.HideImmediately(E_Resource.PopupCommon);

			if (_onRightButton != null)
			{
				_onRightButton();
				_onRightButton = null;
			}
		}

		private void SetPopup()
		{
			// Example: LARGE with CANCEL_OK activates largeObject and the large cancel and apply
			// buttons and hides the large single button; the small layout's buttons are left as
			// they were.
			switch (_eSize)
			{
			case E_Size.SMALL:
				smallObject.SetActive(true);
				largeObject.SetActive(false);

				switch (_eButtonCurrent)
				{
				case E_Button.NONE:
					buttonOne.gameObject.				SetActive(false);
					buttonCancel.gameObject.				SetActive(false);
					buttonApply.gameObject.				SetActive(false);
					break;

				case E_Button.OK:
				case E_Button.RETRY:
					buttonOne.gameObject.				SetActive(true);
					buttonCancel.gameObject.				SetActive(false);
					buttonApply.gameObject.				SetActive(false);
					break;

				case E_Button.CANCEL_OK:
				case E_Button.CANCEL_RETRY:
					buttonOne.gameObject.				SetActive(false);
					buttonCancel.gameObject.				SetActive(true);
					buttonApply.gameObject.				SetActive(true);
					break;
				}
				break;

			case E_Size.LARGE:
				smallObject.SetActive(false);
				largeObject.SetActive(true);

				switch (_eButtonCurrent)
				{
				case E_Button.NONE:
					buttonOne.gameObject.		SetActive(false);
					buttonCancel.gameObject.		SetActive(false);
					buttonApply.gameObject.		SetActive(false);
					break;

				case E_Button.OK:
				case E_Button.RETRY:
					buttonOne.gameObject.		SetActive(true);
					buttonCancel.gameObject.		SetActive(false);
					buttonApply.gameObject.		SetActive(false);
					break;

				case E_Button.CANCEL_OK:
				case E_Button.CANCEL_RETRY:
					buttonOne.gameObject.		SetActive(false);
					buttonCancel.gameObject.		SetActive(true);
					buttonApply.gameObject.		SetActive(true);
					break;
				}
				break;
			}
		}

		private void SetPopupTwoButtonText(E_Button eButtonType_)
		{
			// Labels come from string table rows by id; OK and the apply label of CANCEL_OK share
			// one row, while RETRY and the apply label of CANCEL_RETRY share another. NONE leaves
			// the labels unchanged.
			switch (eButtonType_)
			{
			case E_Button.OK:			textOne.text		= TableManager.Instance.GetstringtableRow(1).GetLocalString(); break;
			case E_Button.RETRY:		textOne.text		= TableManager.Instance.GetstringtableRow(3).GetLocalString(); break;
			case E_Button.CANCEL_OK:	textCancel.text	= TableManager.Instance.GetstringtableRow(2).GetLocalString();
				textApply.text	= TableManager.Instance.GetstringtableRow(1).GetLocalString();
				break;

			case E_Button.CANCEL_RETRY:	textCancel.text	= TableManager.Instance.GetstringtableRow(2).GetLocalString();
				textApply.text	= TableManager.Instance.GetstringtableRow(3).GetLocalString();
				break;
			}
		}

        public void SetType(string strText_)
        {
			Set(E_Size.SMALL, E_Button.OK, null, null);
			SetText(strText_);
		}

		public void SetType(string strText_, Action onOkButton_, Action onCloseButton_)
		{
			Set(E_Size.SMALL, E_Button.OK, onOkButton_, onCloseButton_);
			SetText(strText_);
		}

        public void SetType(string strText_, Action onOneButton_)
        {
			// The same action serves as both the OK and the close callback, so either the OK
			// button or X runs it.
			Set(E_Size.SMALL, E_Button.OK, onOneButton_, onOneButton_);
			SetText(strText_);
		}
	}
}

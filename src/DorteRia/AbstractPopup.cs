/*
 * Base behaviour for a popup that is shown and hidden through one-shot callbacks. Show marks the
 * popup as shown, activates it and fires delegateOnShow once. Hide runs HideImmediately, which
 * clears the shown flag, fires delegateOnHide once, shows nextPopup and deactivates the object.
 * Deactivation reaches DorteRiaOnDisable, which, while destroyAfterUse is true, unregisters the
 * popup from PopupManager by eResource and destroys it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DorteRia
{
	public class AbstractPopup
		: MonoBehaviour
	{
		public delegate void DelegateOnShowComplete();
		public DelegateOnShowComplete delegateOnShow;
		public delegate void DelegateOnHideComplete();
		public DelegateOnHideComplete delegateOnHide;

		public bool destroyAfterUse { get; set; }
		public AbstractPopup nextPopup { get; set; }
		public string assetBundleName { get; set; }
		public E_Resource eResource { get; set; }

		protected bool bNowShow;
		protected Transform _trans;
		protected bool _bApplyAndroidBackButton;
		private Vector3 _vecPosition;

		public bool isApplyAndroidBackButton { get { return _bApplyAndroidBackButton; } }

		private void Awake()
		{
			// Popups are destroyed on disable by default; a subclass can clear this in
			// DorteRiaAwake, which is called at the end of Awake.
			destroyAfterUse				= true;
			_bApplyAndroidBackButton	= false;

			_trans						= transform;
			_vecPosition = _trans.localPosition;

			DorteRiaAwake();
		}

		protected virtual void DorteRiaAwake()
		{
            
		}

		public virtual void Show()
		{
			ShowState();
			OnShow();
		}

		protected void ShowState()
		{
			bNowShow = true;
			gameObject.SetActive(true);
		}

		protected virtual void OnShow()
		{
			if (delegateOnShow != null)
			{
				delegateOnShow();
				delegateOnShow = null;
			}
		}

		public virtual void Hide()
		{
			HideImmediately();
		}

		public virtual void HideImmediately()
		{
			// An already hidden popup (flag cleared or object inactive) returns here, so its
			// callback and nextPopup do not run a second time.
			if (IsHide())
			{
				return;
			}

			HideState();
			OnHide();
		}

		public bool IsHide()
		{
			if (bNowShow == false
			||  gameObject.activeInHierarchy == false)
			{
				return true;
			}

			return false;
		}

		protected void HideState()
		{
			bNowShow = false;
		}

		protected virtual void OnHide()
		{
			if (delegateOnHide != null)
			{
				delegateOnHide();
				delegateOnHide = null;
			}

			if (nextPopup != null)
			{
				nextPopup.Show();
			}

			// Deactivation comes last, so the callback and nextPopup run while this popup is still
			// active; it also triggers OnDisable and any destroy-after-use handling.
			gameObject.SetActive(false);
		}

		public void SetAsLastSibling()
		{
			_trans.SetAsLastSibling();
		}

		public void SetAsFirstSibling()
		{
			_trans.SetAsFirstSibling();
		}

		public virtual void AndroidBackButton()
		{
			Hide();
		}

		private void OnDisable()
		{
			DorteRiaOnDisable();
		}

		protected virtual void DorteRiaOnDisable()
		{
			if (destroyAfterUse)
			{
				PopupManager.Instance.Remove(eResource);
				Destroy(gameObject);
			}
		}

		private void OnDestroy()
		{
			DorteRiaOnDestroy();
		}

		protected virtual void DorteRiaOnDestroy()
		{
			nextPopup = null;
			delegateOnHide = null;
			delegateOnShow = null;
		}
	}
}

/*
 * Drives the loading cover's canvas groups and its touch blocker. The curtain, blocker and
 * decoration groups all go through one Fade helper. Fade activates the group, tweens its alpha
 * with DOTween or sets it at once, deactivates it when hidden, then raises the matching In or Out
 * event. Separately, each E_Type can hold the touch blocker up: _dicShown records the types now
 * shown and _dicDelayed their pending delayed shows. RefreshBlocker derives both the blocker and
 * the indicator from _dicShown, so the blocker stays up until every type is hidden.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace DorteRia
{
	// The cover on Container.loadingUI: the scene-transition curtain, blocker and decorations, and the touch blockers.
	public class CoverManager : SingletonForGameObject<CoverManager>
	{
		/// <summary>
		/// Keys of the blocker requests; each type is tracked on its own, so hiding one type leaves
		/// the others in force.
		/// </summary>
		public enum E_Type
		{
			POPUP_ANIMATION,
			PURCHASE_INITIALIZE,
			WAIT_PACKET,
		}

		public CanvasGroup curtain;
		public CanvasGroup blocker;
		public CanvasGroup toolTip;
		public CanvasGroup afterIngameToolTip;
		public CanvasGroup episodeTitle;
		public GameObject touchBlocker;
		public GameObject indicator;

		public event Action OnTransitionIn;
		public event Action OnTransitionOut;
		public event Action OnDecoInComplete;
		public event Action OnDecoOutComplete;

		private const float CURTAIN_TIME = 0.5f;
		private const float BLOCKER_TIME = 0.3f;
		private const float DECO_TIME = 0.5f;

		// shown blocker types, with whether each wants the indicator
		private readonly Dictionary<E_Type, bool> _dicShown = new Dictionary<E_Type, bool>();
		/// <summary>
		/// Pending ShowDelay tweens per type; an entry lives only until its delay fires or
		/// KillDelayed cancels it.
		/// </summary>
		private readonly Dictionary<E_Type, Tween> _dicDelayed = new Dictionary<E_Type, Tween>();

		protected override void DorteRiaAwake()
		{
			curtain.gameObject.SetActive(false);
			blocker.gameObject.SetActive(false);
			toolTip.gameObject.SetActive(false);
			afterIngameToolTip.gameObject.SetActive(false);
			episodeTitle.gameObject.SetActive(false);
			touchBlocker.SetActive(false);
			indicator.SetActive(false);
		}

		#region transition
		/// <summary>
		/// Raises the same OnTransitionIn and OnTransitionOut events as ShowBlockerForTransition,
		/// so listeners cannot tell which of the two finished.
		/// </summary>
		public void ShowCurtainTransition(bool isShow_, bool isImmediately_)
		{
			Fade(curtain, isShow_, isImmediately_ ? 0f : CURTAIN_TIME, () => OnTransitionDone(isShow_));
		}

		public void ShowBlockerForTransition(bool isShow_, bool isFade_)
		{
			Fade(blocker, isShow_, isFade_ ? BLOCKER_TIME : 0f, () => OnTransitionDone(isShow_));
		}

		/// <summary>
		/// Leaves the curtain opaque and active with no tween and no event, so a later hide can
		/// fade it out from a closed state.
		/// </summary>
		public void SetClosedCurtainReady()
		{
			curtain.alpha = 1f;
			curtain.gameObject.SetActive(true);
		}

		public void ShowToolTip(bool isShow_)
		{
			Fade(toolTip, isShow_, DECO_TIME, () => OnDecoDone(isShow_));
		}

		public void ShowAfterIngameToolTip(bool isShow_)
		{
			Fade(afterIngameToolTip, isShow_, DECO_TIME, () => OnDecoDone(isShow_));
		}

		// when the title of a new episode has been shown, its start script plays (Lobby.OnPlayScript)
		public void ShowEpisodeTitleIntroduction(bool isShow_)
		{
			Fade(episodeTitle, isShow_, DECO_TIME, () =>
			{
				OnDecoDone(isShow_);
				if (!isShow_) SingletonForGameObject<Lobby>.Instance.OnPlayScript();
			});
		}

		/// <summary>
		/// With time_ zero or less, the alpha and active state are set and onComplete_ runs
		/// synchronously, before Fade returns.
		/// </summary>
		private void Fade(CanvasGroup group_, bool isShow_, float time_, Action onComplete_)
		{
			group_.gameObject.SetActive(true);

			if (time_ <= 0f)
			{
				group_.alpha = isShow_ ? 1f : 0f;
				group_.gameObject.SetActive(isShow_);
				onComplete_();
				return;
			}

			// Alpha starts from the opposite end, so a fade-in restarts from transparent even if
			// the group was already visible; on hide, the group is deactivated only after the
			// tween ends.
			group_.alpha = isShow_ ? 0f : 1f;
			group_.DOFade(isShow_ ? 1f : 0f, time_).OnComplete(() =>
			{
				group_.gameObject.SetActive(isShow_);
				onComplete_();
			});
		}

		private void OnTransitionDone(bool isShow_)
		{
			Action handler = isShow_ ? OnTransitionIn : OnTransitionOut;
			if (handler != null)
			{
				handler();
			}
		}

		private void OnDecoDone(bool isShow_)
		{
			Action handler = isShow_ ? OnDecoInComplete : OnDecoOutComplete;
			if (handler != null)
			{
				handler();
			}
		}
		#endregion

		#region blocker
		/// <summary>
		/// Cancels any pending delayed show of the same type so it cannot fire later; calling again
		/// for a shown type only updates whether it wants the indicator.
		/// </summary>
		public void ShowImmediately(E_Type type_, bool isIndicator_ = false)
		{
			KillDelayed(type_);
			_dicShown[type_] = isIndicator_;
			gameObject.SetActive(true);
			RefreshBlocker();
		}

		/// <summary>
		/// A second call restarts the delay, and a Hide before it fires kills the tween:
		/// ShowDelay(WAIT_PACKET, true, 1f) followed by Hide after 0.4 s never shows the blocker.
		/// </summary>
		public void ShowDelay(E_Type type_, bool isIndicator_, float delay_)
		{
			KillDelayed(type_);
			_dicDelayed[type_] = DOVirtual.DelayedCall(delay_, () =>
			{
				// The entry is removed before ShowImmediately runs, so the KillDelayed call inside
				// it finds nothing to cancel.
				_dicDelayed.Remove(type_);
				ShowImmediately(type_, isIndicator_);
			});
		}

		public void Hide(E_Type type_)
		{
			KillDelayed(type_);
			_dicShown.Remove(type_);
			RefreshBlocker();
		}

		private void KillDelayed(E_Type type_)
		{
			Tween delayed;
			if (_dicDelayed.TryGetValue(type_, out delayed))
			{
				_dicDelayed.Remove(type_);
				delayed.Kill();
			}
		}

		private void RefreshBlocker()
		{
			// Example: POPUP_ANIMATION (false) and WAIT_PACKET (true) both shown turn on the
			// blocker and the indicator; hiding WAIT_PACKET keeps the blocker but turns the
			// indicator off.
			touchBlocker.SetActive(_dicShown.Count > 0);
			indicator.SetActive(_dicShown.ContainsValue(true));
		}
		#endregion
	}
}

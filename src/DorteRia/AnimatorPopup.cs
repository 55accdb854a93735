/*
 * Plays a Mecanim show or hide state on animatorRoot and holds the POPUP_ANIMATION cover from the
 * start of the transition until its completion callback. With no animator, it waits one frame
 * instead. The inherited HideImmediately is not overridden, so it skips the animation.
 */
using System;
using System.Collections;
using UnityEngine;

namespace DorteRia
{
	public class AnimatorPopup
		: AbstractPopup
	{
		public Animator animatorRoot;

		private const string POPUP_SHOW_ANIMATION_NAME = "popup_animator_show";
		private const string POPUP_HIDE_ANIMATION_NAME = "popup_animator_hide";

		public override void Show()
        {
            ShowState();
			CoverManager.Instance.ShowDelay(CoverManager.E_Type.POPUP_ANIMATION, false, 0.5f);

			if (animatorRoot == null)
			{
				StartCoroutine(DelayCoroutine(OnShow));
			}
			else
			{
				AnimationPlayer.PlayMecanim(animatorRoot, POPUP_SHOW_ANIMATION_NAME, OnShow);
			}
		}

		IEnumerator DelayCoroutine(Action action_)
		{
			yield return null;
			action_();
		}

		protected override void OnShow()
		{
			CoverManager.Instance.Hide(CoverManager.E_Type.POPUP_ANIMATION);
			base.OnShow();
		}

        public override void Hide()
        {
            if (IsHide())
            {
                return;
            }

            // Clearing the flag before the animation starts makes a second Hide during the
            // animation return at IsHide.
            HideState();
			CoverManager.Instance.ShowImmediately(CoverManager.E_Type.POPUP_ANIMATION, false);

			if (animatorRoot == null)
			{
				StartCoroutine(DelayCoroutine(OnHide));
			}
			else
			{
				AnimationPlayer.PlayMecanim(animatorRoot, POPUP_HIDE_ANIMATION_NAME, OnHide);
			}
		}

		protected override void OnHide()
		{
			CoverManager.Instance.Hide(CoverManager.E_Type.POPUP_ANIMATION);
			base.OnHide();
		}
	}
}

using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace DorteRia
{
	// Tells when an Animator state or a particle system played by AnimationPlayer ends. The engine stand-in keeps no
	// clip or particle lengths (the art is missing), so a one-shot state lasts MECANIM_LENGTH and a particle system PARTICLE_LENGTH,
	// one second like every Spine animation (the combination skills rely on their PLAY clip outlasting their 0.6 s of steps).
	public class AnimationCompletion : MonoBehaviour
	{
		public const float MECANIM_LENGTH = 1f;
		public const float PARTICLE_LENGTH = 1f;

		private UnityAction _onComplete;
		private UnityAction _onPersistentComplete;
		private Coroutine _coWait;

		public static AnimationCompletion Of(Component target_)
		{
			AnimationCompletion completion = target_.GetComponent<AnimationCompletion>();
			if (completion == null)
			{
				completion = target_.gameObject.AddComponent<AnimationCompletion>();
			}

			return completion;
		}

		public void Wait(float seconds_, UnityAction onComplete_)
		{
			Cancel();
			_onComplete = onComplete_;
			_coWait = StartCoroutine(WaitCoroutine(seconds_));
		}

		public void Cancel()
		{
			if (_coWait != null)
			{
				StopCoroutine(_coWait);
				_coWait = null;
			}
			_onComplete = null;
		}

		public void AddPersistent(UnityAction callback_)
		{
			_onPersistentComplete += callback_;
		}

		public void RemovePersistent(UnityAction callback_)
		{
			_onPersistentComplete -= callback_;
		}

		IEnumerator WaitCoroutine(float seconds_)
		{
			yield return YieldInstructionCache.WaitForSeconds(seconds_);

			_coWait = null;
			UnityAction onComplete = _onComplete;
			_onComplete = null;

			if (onComplete != null)
			{
				onComplete();
			}
			if (_onPersistentComplete != null)
			{
				_onPersistentComplete();
			}
		}
	}
}

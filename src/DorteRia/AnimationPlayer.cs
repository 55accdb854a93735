using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;

namespace DorteRia
{
	public static class AnimationPlayer
	{
		public static void PlayMecanim(Animator animator_, string stateName_, UnityAction onComplete_ = null)
		{
			animator_.Play(stateName_, 0, 0f);
			AnimationCompletion.Of(animator_).Wait(AnimationCompletion.MECANIM_LENGTH, onComplete_);
		}

		public static void StopMecanim(Animator animator_)
		{
			AnimationCompletion.Of(animator_).Cancel();
			animator_.enabled = false;
		}

		public static void PlaySpine(SkeletonAnimation skeletonAnimation_, string animationName_, bool loop_ = false)
		{
			skeletonAnimation_.enabled = true;
			skeletonAnimation_.AnimationState.SetAnimation(0, animationName_, loop_);
		}

		// calls back when the animation's time is up, even if another animation replaced it meanwhile (the callers
		// play their next animation at once, e.g. PopupGamePlay's slate ACTION then ACTION_OUT)
		public static void PlaySpine(SkeletonAnimation skeletonAnimation_, string animationName_, UnityAction onComplete_)
		{
			skeletonAnimation_.enabled = true;
			TrackEntry entry = skeletonAnimation_.AnimationState.SetAnimation(0, animationName_, false);
			AnimationCompletion.Of(skeletonAnimation_).Wait(entry.Animation.Duration, onComplete_);
		}

		// keeps the pose last applied: the skeleton is no longer updated until PlaySpine
		public static void StopSpine(SkeletonAnimation skeletonAnimation_)
		{
			skeletonAnimation_.enabled = false;
		}

		public static void PlayParticleSystem(ParticleSystem particleSystem_, UnityAction onComplete_)
		{
			particleSystem_.Play();
			AnimationCompletion.Of(particleSystem_).Wait(AnimationCompletion.PARTICLE_LENGTH, onComplete_);
		}
	}
}

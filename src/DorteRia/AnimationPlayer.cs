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

		public static void PlaySpine(SkeletonAnimation skeletonAnimation_, string animationName_, UnityAction onComplete_)
		{
			skeletonAnimation_.enabled = true;
			TrackEntry entry = skeletonAnimation_.AnimationState.SetAnimation(0, animationName_, false);

			Spine.AnimationState.TrackEntryDelegate onEntryComplete = null;
			onEntryComplete = delegate (TrackEntry trackEntry_)
			{
				if (trackEntry_ != entry)
				{
					return;
				}
				skeletonAnimation_.AnimationState.Complete -= onEntryComplete;
				onComplete_();
			};
			skeletonAnimation_.AnimationState.Complete += onEntryComplete;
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

// Stand-in for spine-unity's Spine.Unity.SkeletonAnimation: advances its AnimationState each frame.
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonAnimation : SkeletonRenderer
	{
		public Spine.AnimationState state;

		public Spine.AnimationState AnimationState {
			get { return state; }
		}

		/// <summary>
		/// The state is made at construction here, while spine-unity makes it when the component
		/// initializes.
		/// </summary>
		public SkeletonAnimation() {
			state = new Spine.AnimationState(skeleton.data);
		}

		public virtual void Update() {
			Update(Time.deltaTime);
		}

		public virtual void Update(float deltaTime) {
			state.Update(deltaTime);
			state.Apply(skeleton);
		}
	}
}

// Stand-in for spine-csharp's Spine.SkeletonData: the art is missing, so every name finds an animation of one fixed length.
using System.Collections.Generic;

namespace Spine
{
	public class SkeletonData
	{
		internal const float AnimationDuration = 1f;
		readonly Dictionary<string, Animation> _animations = new Dictionary<string, Animation>();

		public Animation FindAnimation(string animationName) {
			if (!_animations.TryGetValue(animationName, out Animation animation)) {
				animation = new Animation(animationName, AnimationDuration);
				_animations.Add(animationName, animation);
			}
			return animation;
		}
	}
}

// Stand-in for spine-csharp's Spine.Animation: a named animation of the one fixed length.
namespace Spine
{
	public class Animation
	{
		public string Name { get; }
		public float Duration { get; }

		internal Animation(string name, float duration) {
			Name = name;
			Duration = duration;
		}
	}
}

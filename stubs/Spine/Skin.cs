// Stand-in for spine-csharp's Spine.Skin: the name of the skin set on a skeleton.
namespace Spine
{
	public class Skin
	{
		public string Name { get; }

		internal Skin(string name) {
			Name = name;
		}
	}
}

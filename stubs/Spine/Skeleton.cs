// Stand-in for spine-csharp's Spine.Skeleton: its data and the skin set on it (no bones or slots: the art is missing).
namespace Spine
{
	public class Skeleton
	{
		public SkeletonData data;
		public Skin Skin { get; private set; }

		internal Skeleton(SkeletonData data) {
			this.data = data;
		}

		public void SetSkin(string skinName) {
			Skin = new Skin(skinName);
		}

		// No slots to reset without the art.
		public void SetSlotsToSetupPose() {
		}
	}
}

// Stand-in for spine-unity's Spine.Unity.SkeletonRenderer: holds the skeleton (nothing is drawn: the art is missing).
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonRenderer : MonoBehaviour
	{
		public Skeleton skeleton = new Skeleton(new SkeletonData());

		// Builds the mesh from the posed skeleton; without the art there is no mesh.
		public virtual void LateUpdate() {
		}
	}
}

// Stand-in for Unity's Physics2D.Raycast: the active, enabled BoxCollider2D whose world box holds the origin.
namespace UnityEngine
{
	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Transform transform => collider != null ? collider.transform : null;
	}

	public static class Physics2D
	{
		/// <summary>
		/// Direction is ignored: only the origin point is tested, and the first box in object order
		/// wins. Unity casts along the direction.
		/// </summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) {
			foreach (GameObject go in EngineLoop.gameObjects) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components) {
					if (c is BoxCollider2D box && box.enabled && Contains(box, origin)) {
						return new RaycastHit2D { collider = box };
					}
				}
			}
			return new RaycastHit2D();
		}

		static bool Contains(BoxCollider2D box, Vector2 p) {
			Transform t = box.transform;
			Vector3 center = t.TransformPoint(box.offset);
			Vector3 scale = t.lossyScale;
			float halfW = Mathf.Abs(box.size.x * scale.x) * 0.5f;
			float halfH = Mathf.Abs(box.size.y * scale.y) * 0.5f;
			return Mathf.Abs(p.x - center.x) <= halfW && Mathf.Abs(p.y - center.y) <= halfH;
		}
	}
}

/*
 * Extends BaseSceneParam with a single fromClear flag, false unless set.
 */
namespace DorteRia {
	public class RoadmapSceneParam : BaseSceneParam {
		public bool fromClear;
	}
}

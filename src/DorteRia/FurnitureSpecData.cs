/*
 * Builds the per-episode furniture groups from every furniture table row in one pass. It creates
 * an EpisodeFurniture the first time an episode appears and appends each row to it in table order.
 */
using System.Collections.Generic;

namespace DorteRia {
	// the furniture table grouped by episode
	public class FurnitureSpecData {
		private Dictionary<int, EpisodeFurniture> _episodeDic = new Dictionary<int, EpisodeFurniture>();

		public FurnitureSpecData() {}

		public void ParseData() {
			Table_furnitureRow[] rows = SingletonForGameObject<TableManager>.Instance.GetAllfurnitureRow();
			for (int i = 0; i < rows.Length; i++) {
				Table_furnitureRow row = rows[i];
				row.SetFurnitureID();

				EpisodeFurniture episode;
				if (!_episodeDic.TryGetValue(row.episode, out episode)) {
					episode = new EpisodeFurniture(row.episode);
					_episodeDic[row.episode] = episode;
				}
				episode.AddFurniture(row);
			}
		}

		/// <summary>
		/// Returns null for an episode with no rows, so CheckPaintType needs a known episode and a
		/// known furniture id.
		/// </summary>
		public EpisodeFurniture GetEpisodeFurniture(int episodeID_) {
			EpisodeFurniture episode;
			_episodeDic.TryGetValue(episodeID_, out episode);
			return episode;
		}

		public bool CheckPaintType(int episodeID_, int furnitureID_) {
			return GetEpisodeFurniture(episodeID_).GetFurnitureIconType(furnitureID_) == SelectIconType.PAINT;
		}
	}
}

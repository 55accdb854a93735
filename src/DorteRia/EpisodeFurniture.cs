/*
 * Holds one episode's furniture rows in a list, keeping totalFurnitureNum equal to the list's
 * count after every add; lookups are linear searches by furnitureID.
 */
using System.Collections.Generic;

namespace DorteRia {
	// the furniture table rows of one episode
	public class EpisodeFurniture {
		public int episodeID;
		public int totalFurnitureNum;

		private List<Table_furnitureRow> _furnitureList = new List<Table_furnitureRow>();

		public EpisodeFurniture(int episodeID_) {
			episodeID = episodeID_;
		}

		public void AddFurniture(Table_furnitureRow row_) {
			_furnitureList.Add(row_);
			totalFurnitureNum = _furnitureList.Count;
		}

		private Table_furnitureRow GetFurniture(int furnitureID_) {
			return _furnitureList.Find(row_ => row_.furnitureID == furnitureID_);
		}

		public int GetFurniturePrice(int furnitureID_) {
			// The id must belong to this episode: otherwise Find returns null and the field access
			// throws.
			return (int)GetFurniture(furnitureID_).price;
		}

		public SelectIconType GetFurnitureIconType(int furnitureID_) {
			return (SelectIconType)GetFurniture(furnitureID_).type;
		}

		// one icon per slot (order): the first locked furniture of each slot
		public List<Table_furnitureRow> GetIconDisplayList(List<int> lockedFurnitureList_) {
			List<Table_furnitureRow> displayList = new List<Table_furnitureRow>();
			for (int i = 0, count = lockedFurnitureList_.Count; i < count; i++) {
				Table_furnitureRow row = GetFurniture(lockedFurnitureList_[i]);
				// Keeps only the first row for each order, in input order: locked ids 5, 7 and 9
				// with orders 1, 1 and 2 yield rows 5 and 9; ids not in this episode are skipped.
				if (row != null && !displayList.Exists(shown_ => shown_.order == row.order)) {
					displayList.Add(row);
				}
			}
			return displayList;
		}
	}
}

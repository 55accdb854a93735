/*
 * Defines furniture rows (episode, name, type, order and price) and a table that indexes them by
 * id, rejecting duplicate ids with an exception during Reflection.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace DorteRia {
	[Serializable]
	public class Table_furnitureRow {

		public int id;

		public int episode;

		public string name;

		public int type;

		public int order;

		public float price;

		public int furnitureID;

		public void SetFurnitureID() 
		{
			// Keeps the last two decimal digits of id; for example, id 1203 gives a furnitureID of
			// 3.
			furnitureID = id%100;
		}
	}

	[Serializable]
	public class Table_furniture : Table_Base {

		public List<Table_furnitureRow> listfurnitureRow;

		/// <summary>
		/// Built by Reflection rather than read from JSON, since JsonUtility does not serialize
		/// dictionaries.
		/// </summary>
		public Dictionary<int, Table_furnitureRow> dicfurnitureRow;


		public void Reflection()
		{
			dicfurnitureRow = new Dictionary<int, Table_furnitureRow> ();
			for (int i = 0; i < this.listfurnitureRow.Count; i++) {
				Table_furnitureRow row = this.listfurnitureRow [i];
				if (dicfurnitureRow.ContainsKey (row.id)) {
					UnityEngine.Debug.LogError ("[furnitureRow] class have same id = "+row.id);
					throw new System.Exception ("[furnitureRow] class have same id = "+row.id);
				}
				dicfurnitureRow [row.id] = row;
			}
		}

		public void SetReference()
		{
		}
	}
}

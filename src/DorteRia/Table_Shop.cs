/*
 * Defines shop products whose Android and iOS cash prices are stored as string table ids;
 * SetReference resolves each id into its string row, which GetPriceCash then localizes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace DorteRia {
	[Serializable]
	public class Table_shopRow {

		public int id;

		public int price_cash_aos;
		public Table_stringtableRow price_cash_aos_ref;

		public int price_cash_ios;
		public Table_stringtableRow price_cash_ios_ref;

		public int jewel;

		public float sale;

		public float price;


		/// <summary>
		/// Product constants 1001 to 1006 are compile-time ints, not serialized fields.
		/// </summary>
		public const int PRODUCT_1 = 1001;

		public const int PRODUCT_2 = 1002;

		public const int PRODUCT_3 = 1003;

		public const int PRODUCT_4 = 1004;

		public const int PRODUCT_5 = 1005;

		public const int PRODUCT_6 = 1006;


		public string GetPriceCash()
		{
			// Uses the Android price reference regardless of platform.
			return price_cash_aos_ref.GetLocalString ();
		}

	}

	[Serializable]
	public class Table_shop : Table_Base {

		public List<Table_shopRow> listshopRow;

		public Dictionary<int, Table_shopRow> dicshopRow;


		public void Reflection()
		{
			dicshopRow = new Dictionary<int, Table_shopRow> ();
			for (int i = 0; i < this.listshopRow.Count; i++) {
				Table_shopRow row = this.listshopRow [i];
				if (dicshopRow.ContainsKey (row.id)) {
					UnityEngine.Debug.LogError ("[shopRow] class have same id = "+row.id);
					throw new System.Exception ("[shopRow] class have same id = "+row.id);
				}
				dicshopRow [row.id] = row;
			}
		}

		public void SetReference()
		{
			for (int i = 0; i < this.listshopRow.Count; i++) {
				Table_shopRow row = this.listshopRow [i];
				// Needs the string table's dictionary to be built already, which LoadAllData
				// ensures by running every Reflection first; a missing id makes GetstringtableRow
				// log an error and leaves the reference null.
				row.price_cash_aos_ref = SingletonForGameObject<TableManager>.Instance.GetstringtableRow (row.price_cash_aos);
				row.price_cash_ios_ref = SingletonForGameObject<TableManager>.Instance.GetstringtableRow (row.price_cash_ios);
			}
		}
	}
}

/*
 * Defines script rows, indexes them by id, and selects the rows of one episode from the list,
 * where a row's episode is its range divided by 100.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace DorteRia {
	[Serializable]
	public class Table_scriptRow {

		public int id;

		public int range;

		public string actor;

		public string action;

		public string name;

		public string script_en;

	}

	[Serializable]
	public class Table_script : Table_Base {

		public List<Table_scriptRow> listscriptRow;

		public Dictionary<int, Table_scriptRow> dicscriptRow;


		public void Reflection()
		{
			dicscriptRow = new Dictionary<int, Table_scriptRow> ();
			for (int i = 0; i < this.listscriptRow.Count; i++) {
				Table_scriptRow row = this.listscriptRow [i];
				if (dicscriptRow.ContainsKey (row.id)) {
					UnityEngine.Debug.LogError ("[scriptRow] class have same id = "+row.id);
					throw new System.Exception ("[scriptRow] class have same id = "+row.id);
				}
				dicscriptRow [row.id] = row;
			}
		}

		public void SetReference()
		{
		}


		public List<Table_scriptRow> GetAllScriptByEpisode(int episodeID_)
		{
			int i = 0;
			int nCount = listscriptRow.Count;
			int nEpisodeID;
			List<Table_scriptRow> listScriptRow = new List<Table_scriptRow> ();

			// The scan assumes the list is sorted by range: it skips earlier episodes and stops at
			// the first later one, so rows of the requested episode placed after that point are
			// not returned.
			for (i = 0; i < nCount; i++)
			{
				// Integer truncation: a range of 305 and a range of 399 both give episode 3.
				nEpisodeID = (int)( listscriptRow [i].range / 100f );

				if( nEpisodeID < episodeID_ )
				{
					continue;
				}

				if( nEpisodeID > episodeID_ )
				{
					break;
				}

				listScriptRow.Add( listscriptRow [i] );
			}

			return listScriptRow;
		}	
	}
}

/*
 * Loads one episode's dialogue rows from the script table and sorts them by the last two digits of
 * each row's range. A value of 0 goes to the start list, 99 to the end list, and any other value
 * to a per-type furniture list. ScriptSpecData creates and caches one instance per episode.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DorteRia {
	public class EpisodeScript {
		private int _episodeID;

		public List<ScriptInfo> startScriptList;
		public List<ScriptInfo> endScriptList;

		public string episodeTitle = string.Empty;

		private Dictionary<int, List<ScriptInfo>> _furnitureScriptDic = new Dictionary<int, List<ScriptInfo>>();

		public EpisodeScript() {}

		public void ParseData(int episodeID_){
		
			List<Table_scriptRow> scriptList_ = SingletonForGameObject<TableManager>.Instance.Getscript().GetAllScriptByEpisode(episodeID_);

			startScriptList = new List<ScriptInfo>();
			endScriptList = new List<ScriptInfo>();

			_episodeID = episodeID_;
            for (int i = 0, Count = scriptList_.Count; i < Count; i++)
            {
                ScriptInfo script = new ScriptInfo();
                script.ParseAllScript(scriptList_[i]);

                // e.g. range 1203 gives type 3, which is filed under furniture type 3. Type-0 rows
                // whose own id ends in 00 are added to no list.
                int typeID = scriptList_[i].range % 100;
                switch (typeID)
                {
                    case 0: // start, intro
                        if (script.id % 100 == 0)
                        {
                            
                        }
                        else {
                            startScriptList.Add(script);
                        }
                        break;
                    case 99:
                        endScriptList.Add(script);
                        break;
                    default:
                        if (!_furnitureScriptDic.ContainsKey(typeID))
                        {
                            _furnitureScriptDic[typeID] = new List<ScriptInfo>();
                        }
                        _furnitureScriptDic[typeID].Add(script);
                        break;
                }
            }
		}

		/// <summary>
		/// Throws KeyNotFoundException for a furniture type that had no rows in this episode.
		/// </summary>
		public List<ScriptInfo> GetFurnitureScript(int furnitureType_){
			return _furnitureScriptDic [furnitureType_];
		}
	}
}

/*
 * Lazily builds and caches one EpisodeScript per episode id. ParseData preloads the episode stored
 * in BasicUserData, so user data must be parsed first. GetEpisodeScript parses any other episode
 * on first request, and cached entries are never removed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorteRia {
    public class ScriptSpecData {
        private int _targetEpisode = 0;
        private Dictionary<int, EpisodeScript> _scriptDic = new Dictionary<int, EpisodeScript>();
        public ScriptSpecData() { }

        public void ParseData()
        {
			_targetEpisode = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.episodeID;
			ParseEpisode(_targetEpisode);
        }


        private EpisodeScript ParseEpisode(int episodeID_)
        {
            if (_scriptDic.ContainsKey(episodeID_))
            {
                return _scriptDic[episodeID_];
            }
            EpisodeScript script = new EpisodeScript();
            _scriptDic[episodeID_] = script;

            script.ParseData(episodeID_);

            return script;
        }

        public EpisodeScript GetEpisodeScript(int episodeID_) {
            return ParseEpisode(episodeID_);
        }
    }
}

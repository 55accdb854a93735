/*
 * Owns the parsed spec data and user data as a singleton, advances the user data every frame and
 * loads per-level game info from JSON.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine.Events;

namespace DorteRia {
	public class DataManager : SingletonForGameObject<DataManager> {
		public System.Action OnDataReady;

		private UserData _user;
		private SpecData _spec;

		public DataManager() {}

		/// <summary>
		/// Until Init runs, _user is null, so those frames are skipped.
		/// </summary>
		void Update() {
			if( _user != null ) {
				_user.Update( Time.deltaTime );
			}
		}

        public void Init() {
            _spec = new SpecData();
            _user = new UserData();
      
			// The option spec is parsed before the user data; user-side code such as
			// TrailerUserEpisodeSpec.Initialize reads optionSpecData.max_furniture. OnDataReady is
			// invoked without a null check, so a handler must be attached before Init.
			_spec.ParseOptionSpecData();
            _user.ParseData();
			_spec.ParseData();
            
			OnDataReady();
        }

        public UserData GetUserData() {
            return _user;
        }

        public SpecData GetSpecData() {
            return _spec;
        }

        public ResPacketLevelData LoadLevelData(int gid_, UnityAction<ResPacketLevelData> onLoad_ = null) {
            ResPacketLevelData _res = new ResPacketLevelData();

            // The gid becomes its decimal string as the JSON key, e.g. 12 becomes "12". On success
            // the result holds a one-item game list and onLoad_ runs before the return; on failure
            // onLoad_ receives null.
            PacketGameInfo _gameInfo = Singleton<JsonManager>.Instance.Load<PacketGameInfo>(Convert.ToString(gid_)); 
            if( _gameInfo != null ) {
                _res.game = new List<PacketGameInfo>();
                _res.game.Add(_gameInfo);
                
                if( onLoad_ != null ) {
                    onLoad_(_res);
                }

                return _res;
            }
    
            Debug.LogError("Cannot load game data!");
            if( onLoad_ != null ) {
                onLoad_(null);
            }

            return null;
        }

        public static void Optimize()
        {
            // Only checks that the table json folder under Application.dataPath exists, and logs
            // an error when it does not.
            string dir_path = Utility.UseStringBuilder(@"{0}/DorteRiaProject/WorkAssets/Table/v{1}/json", Application.dataPath, "1.3.15");
            if (!Directory.Exists(dir_path))
            {
                UnityEngine.Debug.LogError(
                    Utility.UseStringBuilder("{0}의 디렉토리가 존재하지 않습니다.", dir_path));
                return;
            }
        }
    }
} // namespace DorteRia

/*
 * Aggregates the basic profile, trailer progress and item data and drives their per-frame work.
 * ParseData must parse basic data first, because TrailerUserData reads lobbyEpisode from it, and
 * then trailer and item data. It finally sets FOCUSED_EPISODE, a static that BasicUserData also
 * writes. Update advances life charging through LifeManager once LifeManager is ready, then runs
 * the item and basic updates.
 */
using UnityEngine;

namespace DorteRia {
    [System.Serializable]
    public class UserData{        
		public static int FOCUSED_EPISODE = 1;
		
        private BasicUserData _basicUserData;
		private TrailerUserData _trailerUserData;
		private ItemUserData _itemUserData;

		public UserData(){}

		public void ParseData(){
			ParseBasicUserData();
			ParseTrailerUserData();
			ParseItemUserData();

			UserData.FOCUSED_EPISODE = _basicUserData.lobbyEpisode;
		}

		public void Update(float deltaTime_){
			if(SingletonForGameObject<LifeManager>.Instance.isReady){
				// At full free charge only unlimited-life state is checked and refreshed;
				// otherwise SetLifeAndRefreshSeconds runs once GetNextChargeSeconds reaches zero
				// or below.
				if(SingletonForGameObject<LifeManager>.Instance.IsFreeChargeMax()){
					SingletonForGameObject<LifeManager>.Instance.CheckUnlimitedLife();
					SingletonForGameObject<LifeManager>.Instance.SetUnlimitedLifeAndRefreshSeconds();
				}
				else if(SingletonForGameObject<LifeManager>.Instance.GetNextChargeSeconds() <= 0.0f ){
					SingletonForGameObject<LifeManager>.Instance.SetLifeAndRefreshSeconds();
				}
			}
			
			if(_itemUserData!=null){
				_itemUserData.Update();
			}
			
			if(_basicUserData!=null){
				_basicUserData.Update(deltaTime_);
			}
		}

		#region ItemUserData
		private void ParseItemUserData(){
			_itemUserData =new ItemUserData();
			_itemUserData.ParseData();
		}
		public ItemUserData itemUserData{
			get { return _itemUserData;}
		}
		#endregion
		
		#region trailerUser
		private void ParseTrailerUserData(){
			_trailerUserData =new TrailerUserData();
			_trailerUserData.ParseData();
		}
		public TrailerUserData trailerUserData{
			get { return _trailerUserData;}
		}
		#endregion
		
		#region Basic
		private void ParseBasicUserData(){
			string json_;
			// A saved profile is loaded and stamped with the current login time. A new profile
			// gets the initial coin and jewel from the option spec, with jewel passing through
			// SetCredit's factors, plus a registration time, before it is written.
			if(PlayerPrefsManager.HasKey("bud")){
				json_ =PlayerPrefsManager.GetString("bud");
				_basicUserData =JsonUtility.FromJson<BasicUserData>(json_);
				_basicUserData.UpdateDateData();
				
			}else{
				_basicUserData =new BasicUserData();
				
				_basicUserData.coin = SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.initial_coin;
				_basicUserData.EarnJewel(SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.initial_jewel, false);
				_basicUserData.reg_date = Utils.GetCurrentTimeSecondFromEpoch();
				_basicUserData.UpdateDateData();

				json_ =JsonUtility.ToJson(_basicUserData);
				PlayerPrefsManager.SetString("bud", json_);
				PlayerPrefs.Save();            }
		}

		public BasicUserData basicUserData{
			get { return _basicUserData;}
		}
		#endregion
    }
}

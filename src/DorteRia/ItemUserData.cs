/*
 * Keeps the player's item and booster counts as an array of ItemUserDataSpec records, saved as one
 * JSON array under "ItemUser". Each record carries a server baseline count, and IsCountChanged
 * compares against it. This lets the Get...SpecArray methods send only changed entries, and
 * SaveServerItemCount moves the baseline once the server holds those counts. The unlimited-life
 * record (type 3) stores an epoch-seconds end time in item_cnt and is left out of both outgoing
 * arrays.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

namespace DorteRia{
	public class ItemUserData {
		private const int BOOSTER_INDEX_FIREBOME =0;
		private const int BOOSTER_INDEX_TV =1;
		private const int BOOSTER_INDEX_PLANES =2;
		
		private const int INGAME_ITEM_INDEX_ERASE =0;
		private const int INGAME_ITEM_INDEX_SCISSORS =1;

		public const int ITEM_DEFAULT_AMOUNT=3;
	    
		/// <summary>
		/// _specList is the live data; _tempList is only a scratch list for building or merging and
		/// is replaced by each build.
		/// </summary>
		private ItemUserDataSpec[] _specList;
		private List<ItemUserDataSpec> _tempList;
		
		public ItemUserData(){

		}
		
		/// <summary>
		/// Without saved data, builds defaults and saves them: two hammers (type 1) and boosters 21
		/// to 23 (type 2) at ITEM_DEFAULT_AMOUNT each, plus unlimited life with end time 0. Either
		/// way, every baseline is then set to the current count, so nothing counts as changed right
		/// after loading.
		/// </summary>
		public void ParseData(){
			_tempList =new List<ItemUserDataSpec>();

			if(PlayerPrefsManager.HasKey("ItemUser")){
				string jsonSpec =PlayerPrefsManager.GetString("ItemUser");
				_specList =JsonHelper.getJsonArray<ItemUserDataSpec>(jsonSpec);
			}else{

				ParseSingleHammer();
				ParseCrossHammer();
				ParseBoosterPacks();
				ParseUnlimitedLife();

				_specList =_tempList.ToArray();
				SaveData();
			}
			
			for(int i=0;i<_specList.Length;i++){
				_specList[i].SetServerDataPoint(_specList[i].item_cnt);
			}
		}
	
		public void Update(){
	    }
	    
		
		#region Make Default List
		private void ParseSingleHammer(){
			ItemUserDataSpec spec_;
			spec_ =new ItemUserDataSpec();
			spec_.ParseData(ItemDefinition.ITEM_IDX_SINGLE_HAMMER, 1, ITEM_DEFAULT_AMOUNT);
			_tempList.Add(spec_);
		}
		
		private void ParseCrossHammer(){
			ItemUserDataSpec spec_;
			spec_ =new ItemUserDataSpec();
			spec_.ParseData(ItemDefinition.ITEM_IDX_CROSS_HAMMER, 1, ITEM_DEFAULT_AMOUNT);
			_tempList.Add(spec_);

		}
		
		private void ParseBoosterPacks(){
			for(int i =0;i<3;i++){
				ItemUserDataSpec spec_;
				spec_ =new ItemUserDataSpec();
				spec_.ParseData(21+i *1, 2, ITEM_DEFAULT_AMOUNT);
				_tempList.Add(spec_);
			}
		}

		private void ParseUnlimitedLife(int time_=0){
			ItemUserDataSpec spec_;
			spec_ =new ItemUserDataSpec();
			spec_.ParseData(ItemDefinition.ITEM_IDX_UNLIMITED_LIFE, 3, time_);
			_tempList.Add(spec_);
		}
		#endregion
		
		//booster
		public void OnBoosterConsume(int nFlag_){
			// Bits 0, 1 and 2 of nFlag_ select boosters 21, 22 and 23 through GetBoosterIdx; e.g.
			// nFlag_ 5 (binary 101) decrements 21 and 23, each only if its count is above zero.
			int[] flagArray_ =new int[]{nFlag_%2, (nFlag_>>1)%2,(nFlag_>>2)%2};
			for(int i =0;i<flagArray_.Length;i++){
				ItemUserDataSpec spec_ = GetItemUserDatatSpecByIDX( GetBoosterIdx(i) );
				
				if(flagArray_[i] ==1 && spec_.item_cnt >0){
					spec_.item_cnt--;
				}
				
			}
			SaveData();
		}
		
		//item booster
		public void OnIngameItemConsume(int idx_){
			ItemUserDataSpec spec_ =GetItemUserDatatSpecByIDX(idx_);
			spec_.item_cnt--;
			SaveData();
		}
		
		public void OnBuyItemSet(int itemIDX_){
			ItemUserDataSpec spec_ =GetItemUserDatatSpecByIDX(itemIDX_);
			spec_.item_cnt += ITEM_DEFAULT_AMOUNT;
			SaveData();
		}
		

		// the unlimited-life record, added (expired) where the saved data lacks it
		private ItemUserDataSpec GetUnlimitedLifeSpec(){
			ItemUserDataSpec unlimited = GetItemUserDatatSpecByIDX(ItemDefinition.ITEM_IDX_UNLIMITED_LIFE);
			if(unlimited == null) {
				// Copies the array into _tempList so ParseUnlimitedLife can append to it; nothing
				// is saved here, so the caller must save.
				_tempList = new List<ItemUserDataSpec>(_specList);
				ParseUnlimitedLife(0);
				_specList =_tempList.ToArray();
				unlimited = GetItemUserDatatSpecByIDX(ItemDefinition.ITEM_IDX_UNLIMITED_LIFE);
			}
			return unlimited;
		}

		public void AddUnlimitedLifeCount(int addedSeconds_){
			ItemUserDataSpec unlimited = GetUnlimitedLifeSpec();


			// An expired end time restarts the period and refills lives to maxLife by adding the
			// missing amount. An active one is extended, e.g. an end 100 s ahead plus 3600 becomes
			// 3700 s ahead. LifeManager is notified after the save in both cases.
			if(unlimited.item_cnt < Utils.GetCurrentTimeSecondFromEpoch()){
				unlimited.item_cnt = Utils.GetTargetTimeSecondFromEpoch(addedSeconds_);
				int amount = SingletonForGameObject<LifeManager>.Instance.maxLife - SingletonForGameObject<LifeManager>.Instance.currentLife;
				SingletonForGameObject<LifeManager>.Instance.Increase(amount);
			}
            else {
				unlimited.item_cnt = unlimited.item_cnt + addedSeconds_;
			}

			SaveData();
			
            SingletonForGameObject<LifeManager>.Instance.OnUnlimitedTimeChanged();
		}
		
		private void SaveData() {
			string json_ = JsonHelper.arrayToJson<ItemUserDataSpec>(_specList);
			PlayerPrefsManager.SetString("ItemUser", json_);
			PlayerPrefs.Save();
		}
		
		/// <summary>
		/// Linear search returning the first record with this idx, or null when there is none.
		/// </summary>
		public ItemUserDataSpec GetItemUserDatatSpecByIDX(int idx_){
			for(int i=0;i<_specList.Length;i++){
				if(_specList[i].item_idx == idx_){
					return _specList[i];
				}
			}
	
			return null;
		}
		
		public ItemUserDataSpec GetItemUserDataSpecFromTempByIDX(int idx_){
			for(int i =0;i<_tempList.Count;i++){
				if(_tempList[i].item_idx ==idx_){
					return _tempList[i];
				}
			}
			
			return null;
		}

		#region ServerSync
		/// <summary>
		/// Merges rather than replaces. Each server item (as type 1) or booster (as type 2) updates
		/// the matching record or adds a new one, with count and baseline both set to the server
		/// value. Records the server did not send, such as unlimited life, keep their local values.
		/// </summary>
		public void UpdateWithServerData(IngameItemUserParamSpec[] item_, BoosterUserParamSpec[] booster_){
			_tempList =new List<ItemUserDataSpec>(_specList);
			
			for(int i =0; i<item_.Length;i++){
				ItemUserDataSpec spec_ = GetItemUserDataSpecFromTempByIDX(item_[i].item_id);
				
				if(spec_==null){
					spec_ =new ItemUserDataSpec();
					_tempList.Add(spec_);
				}
				
				
				spec_.ParseData(item_[i].item_id, 1, item_[i].cnt);
				spec_.SetServerDataPoint(item_[i].cnt);

			}
			
			
			for(int i =0; i<booster_.Length;i++){
				ItemUserDataSpec spec_ = GetItemUserDataSpecFromTempByIDX(booster_[i].booster_id);
				
				if(spec_==null){
					spec_ =new ItemUserDataSpec();
					_tempList.Add(spec_);
				}
				spec_.ParseData(booster_[i].booster_id, 2, booster_[i].cnt);
				spec_.SetServerDataPoint(booster_[i].cnt);

			}
			_specList =_tempList.ToArray();
			
			SaveData();
		}
		
		public void UpdateUnlimitedLifeCountWithServerData(int server_time_ ){
			ItemUserDataSpec spec_ = GetUnlimitedLifeSpec();
			// Keeps the later of the local and server end times; e.g. local 1000 and server 1500
			// gives 1500, while server 800 leaves 1000.
			if( spec_.item_cnt < server_time_){
				spec_.item_cnt = server_time_ ;
			}
			
			SaveData();

            SingletonForGameObject<LifeManager>.Instance.OnUnlimitedTimeChanged();
        }
		
		/// <summary>
		/// Collects type 1 records; with onlychanged_ true, it keeps only those whose count differs
		/// from the baseline. GetBoosterSpecArray does the same for type 2.
		/// </summary>
		public IngameItemUserParamSpec[] GetIngameItemSpecArray(bool onlychanged_=false) {
			List<IngameItemUserParamSpec> list_ =new List<IngameItemUserParamSpec>();
			
			for(int i =0;i<_specList.Length; i++){
				ItemUserDataSpec spec_ =_specList[i];
				if(spec_.item_type ==1){
					
					if(onlychanged_ && !spec_.IsCountChanged() ){
						continue;
					}
					
					IngameItemUserParamSpec ingame_ =new IngameItemUserParamSpec();
					ingame_.item_id =spec_.item_idx;
					ingame_.cnt =spec_.item_cnt;
					list_.Add(ingame_);
				}
			}
		
			return list_.ToArray();
		}

		public BoosterUserParamSpec[] GetBoosterSpecArray(bool onlychanged_=false) {
			List<BoosterUserParamSpec> list_ =new List<BoosterUserParamSpec>();
			
			for(int i =0;i<_specList.Length; i++){
				ItemUserDataSpec spec_ =_specList[i];
				if(spec_.item_type ==2){
					
					if(onlychanged_ && !spec_.IsCountChanged() ){
						continue;
					}
					
					BoosterUserParamSpec booster_ =new BoosterUserParamSpec();
					booster_.booster_id =spec_.item_idx;
					booster_.cnt =spec_.item_cnt;
					list_.Add(booster_);
					
				}
			}
		
			return list_.ToArray();
		}
		
		
		/// <summary>
		/// Sets the baselines of matching records to the counts the server now holds, so they stop
		/// counting as changed. Unknown ids and null arrays are skipped, and nothing is written to
		/// storage.
		/// </summary>
		public void SaveServerItemCount(IngameItemUserParamSpec[] items_, BoosterUserParamSpec[] boosters_) {
			
			int max_ =_specList.Length;
			int i_,m_,l_;
			
			//save item count 
			if(items_!=null){
				
				l_ =items_.Length;
				for(i_=0;i_<l_;i_++){
					IngameItemUserParamSpec i_spec_ =items_[i_];
					
					for(m_=0;m_<max_;m_++){
						if(i_spec_.item_id == _specList[m_].item_idx){
							_specList[m_].SetServerDataPoint(i_spec_.cnt);
							break;
						}
					}
				}
			}
	
	
			if(boosters_!=null){
				l_ =boosters_.Length;
				for(i_=0;i_<l_;i_++){
					BoosterUserParamSpec b_spec_ =boosters_[i_];
					
					for(m_=0;m_<max_;m_++){
						if(b_spec_.booster_id == _specList[m_].item_idx ){
							_specList[m_].SetServerDataPoint(b_spec_.cnt);
							break;
						}
					}
				}
			}
		}

		#endregion
		
		
		/// <summary>
		/// Maps booster positions 0, 1 and 2 to item idx 21, 22 and 23, and any other position to
		/// 0.
		/// </summary>
		public int GetBoosterIdx(int _itemIndex){
			switch(_itemIndex){
				case BOOSTER_INDEX_FIREBOME : return 21;
				case BOOSTER_INDEX_TV : return 22;
				case BOOSTER_INDEX_PLANES : return 23;
				default: return 0;
			}
		}
		
		public int GetIngameItemIdx(int _itemIndex){
		switch(_itemIndex){
				case INGAME_ITEM_INDEX_ERASE : return 11;
				case INGAME_ITEM_INDEX_SCISSORS : return 12;
				default: return 0;
			}
		}
	}

	
	[Serializable]
	public class ItemUserDataSpec{
		public int item_idx;
		public int item_type;      // 1>ingame item, 2>booster
		public int item_cnt;
		
		/// <summary>
		/// The last count known to match the server; ParseData does not set it, so
		/// SetServerDataPoint must be called after building a record.
		/// </summary>
		private int _nServerCnt;
		
		public ItemUserDataSpec(){}
		
		public void ParseData(int idx_, int type_, int cnt_){
			this.item_idx = idx_;
			this.item_type = type_;
			this.item_cnt  = cnt_;
		}
		
		/// <summary>
		/// Hammers 11 and 12 and boosters 21 to 23 take their jewel price from the option spec; any
		/// other idx gets the fixed fallback value.
		/// </summary>
		public int GetJewelPrice(){
			OptionSpecData option_ =SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData;
		
			switch(item_idx){
				case 11 : return option_.price_item_single_hammer;
				case 12 : return option_.price_item_double_hammer;
				case 21 : return option_.price_booster_firebome;
				case 22 : return option_.price_booster_tv;
				case 23 : return option_.price_booster_plane;
				default: return 1000000;
            }
		}
		
		public void SetServerDataPoint(int cnt_){
			_nServerCnt =cnt_;
		}
		
		public bool IsCountChanged(){
            return item_cnt != _nServerCnt;
		}

	}
}

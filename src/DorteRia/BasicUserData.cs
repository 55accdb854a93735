/*
 * Holds the player's core profile: progress, currencies, timestamps and payment totals. It
 * persists the profile as one JSON string under the "bud" key through PlayerPrefsManager, flushing
 * PlayerPrefs after each write. Most mutators change a field and then re-save the whole object, so
 * callers need no separate save step. Update is driven by UserData.Update and refreshes
 * session_end_time after about ten minutes of accumulated time. Level and episode limits come from
 * the option spec data held by DataManager.
 */
using UnityEngine;

namespace DorteRia{
    public class BasicUserData {       
		public string name = "NOBODY#!@";
		public int gid = 1;
		public int episodeID = 1;
		/// <summary>
		/// Starts at the current time, so a fresh profile has no unlimited life left.
		/// </summary>
		public int life_time = Utils.GetCurrentTimeSecondFromEpoch();
		public int ca_uid;  // server key
		public int coin;
		public int reg_date;
		public int login_date;
		public float pay_total;
		public int pay_cnt;
		public int pay_date;
		public int session_end_time;
		public bool hasSetName;
		public int credit;

        /// <summary>
        /// Private fields without SerializeField are skipped by JsonUtility, so this interval and
        /// the elapsed counter are not saved and the timer restarts from zero after each load.
        /// </summary>
        private int SESSION_END_CHECK_TIME = 600; //10 minute
        private float _sessionCheckTimeElapsed = 0f; 
        public void Update(float deltaTime_) {
            // The check runs before deltaTime_ is added, so the save happens on the call after the
            // total first passes 600; e.g. at 0.5 s per call the counter reaches 600.5, and the
            // next call saves and resets it to zero.
            if(_sessionCheckTimeElapsed > SESSION_END_CHECK_TIME) {
                _sessionCheckTimeElapsed = 0f;
                UpdateSessionDate();
            }
            else {
                _sessionCheckTimeElapsed += deltaTime_; 
			}

		}

		public BasicUserData(){}

		private void SaveUserData() {
			string json_ = JsonUtility.ToJson (this);
			PlayerPrefsManager.SetString("bud", json_);
			PlayerPrefs.Save();
		}
		
		public void UpdateDateData() {
			login_date = Utils.GetCurrentTimeSecondFromEpoch();
			session_end_time = Utils.GetCurrentTimeSecondFromEpoch();
            
            SaveUserData();
		}
		
		public void UpdateSessionDate() {
			session_end_time = Utils.GetCurrentTimeSecondFromEpoch();

            SaveUserData();
		}
		
		
		/// <summary>
		/// The id is also written under its own "cauid" key straight through PlayerPrefs, as well
		/// as inside the "bud" JSON.
		/// </summary>
		public void UpdateCAID(int uid) {
			ca_uid = uid;
         
         	PlayerPrefs.SetInt("cauid", ca_uid);
			SaveUserData();
		}
		
		/// <summary>
		/// episodeID always advances, but FOCUSED_EPISODE follows it only while it stays within
		/// max_episode; e.g. with max_episode 5, clearing episode 5 makes episodeID 6 and leaves
		/// the focus at 5.
		/// </summary>
		public void UpdateForEpisodeClear() {
			episodeID++;

		 	if(episodeID <= SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.max_episode){
				UserData.FOCUSED_EPISODE = episodeID;
			}

			SaveUserData();
		}
		
		/// <summary>
		/// If the stored end time has passed, a new period starts from
		/// GetTargetTimeSecondFromEpoch; otherwise the seconds extend the remaining period, e.g. an
		/// end 300 s ahead plus 600 s becomes 900 s ahead.
		/// </summary>
		public void AddUnlimitedLife(int addedSeconds_){
			if(life_time < Utils.GetCurrentTimeSecondFromEpoch()){
				life_time =Utils.GetTargetTimeSecondFromEpoch(addedSeconds_);
			}else{
				life_time = life_time + addedSeconds_;
			}
			SaveUserData();

		}

		/// <summary>
		/// gid increments while it is at or below max_level, so it can reach max_level + 1; e.g.
		/// with max_level 50, gid 50 becomes 51, after which CheckPlayable returns false.
		/// </summary>
		public void UpdateForLevelClear() {
			this.coin += SingletonForGameObject<GameState>.Instance.CurrentRewardCoin;
			if(gid <= SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.max_level){
				gid++;
			}

			SaveUserData();
		}

		public void SetGIDForDebugger(int value_){
			gid = value_;
			SaveUserData();
		}

		public void UpdateForDebugger(int value_, bool isCoin=true){
			if(isCoin){
				this.coin += value_;
			}
			else{
				UpdateJewel(value_);
			}

			SaveUserData();
		}
		
		public void UpdateForBuyFurniture(int price){
			this.coin -= price;

			SaveUserData();
		}
		
		public void UpdateUserName(string name_) {
			name = name_;
			hasSetName = true;

			SaveUserData();
		}
		
		/// <summary>
		/// All three jewel methods route through SetCredit, so the add and multiply factors apply
		/// to the new total each time; with creditAddFactor 0 and creditMulFactor 1, credit simply
		/// moves by amount.
		/// </summary>
		public void ConsumeJewel(int amount){
			SetCredit(credit - amount);

			SaveUserData();
		}
		
		public void EarnJewel(int amount, bool isPurchase){
			SetCredit(credit + amount);

			SaveUserData();
		}
		
		public void UpdateJewel(int amount){
			SetCredit(amount);
			
			SaveUserData();
		}
		
		/// <summary>
		/// Unlike the other setters, this does not call SaveUserData, so these values reach storage
		/// only with the next call that saves.
		/// </summary>
		public void UpdatePayInfo(float payTotal_, int payCnt_, int payDate_){
			pay_total = payTotal_;
			pay_cnt = payCnt_;
			pay_date = payDate_;
		}
        
		private void SetCredit(int value) {
			// e.g. value 10 with an add factor of 2 and a multiply factor of 3 stores (10 + 2) * 3
			// = 36.
			credit = (value + GameConfig.creditAddFactor) * GameConfig.creditMulFactor;
		}
		
		/// <summary>
		/// Overwrites local progress with the server copy, and credit takes jewel directly without
		/// SetCredit's factors. An empty nickname yields a fixed default name. hasSetName is true
		/// when the server had a nickname or the player is past level 1. FOCUSED_EPISODE is clamped
		/// to max_episode, the same rule lobbyEpisode uses.
		/// </summary>
		public void UpdateWithServerData(UserGetRes userGet_){
			ca_uid = userGet_.user.uid;
			name = userGet_.user.nickname.Equals(string.Empty) ? "Jennifer" : userGet_.user.nickname;
			gid = userGet_.user.level;
			episodeID = userGet_.user.stage;
			coin = userGet_.user.coin;
			credit = userGet_.user.jewel;
			life_time = userGet_.user.life_time;
			
			reg_date = userGet_.user.reg_date;
			login_date = userGet_.user.login_date;
			pay_cnt = userGet_.user.pay_cnt;
			pay_total = userGet_.user.pay_total;
			pay_date = userGet_.user.pay_date;
			
			hasSetName = !userGet_.user.nickname.Equals(string.Empty) || gid > 1;
			
			if(episodeID <= SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.max_episode){
				UserData.FOCUSED_EPISODE = episodeID;
			}
			else{
				UserData.FOCUSED_EPISODE = SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.max_episode;
			}

			SaveUserData();
		}

		public bool CheckPlayable(){
			if(gid > SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.max_level){
				return false;
			}

			return true;
		}

		public bool CheckJewelBuyable(int amount_){
			return credit >= amount_;
		}

		public int lobbyEpisode{
			get {
				int episodeToShow = episodeID;
				if(episodeToShow > SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.max_episode){
					episodeToShow = SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.max_episode;
				}
				
				return episodeToShow;
			}
		}
    }
}

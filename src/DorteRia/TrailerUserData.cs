/*
 * Tracks per-episode furniture and story progress as TrailerUserEpisodeSpec records, each saved as
 * JSON under "Trailer_" plus the episode id. Records are loaded for episodes 1 through the lobby
 * episode. Any lookup of a missing episode creates, stores and saves a fresh record. Each record
 * keeps a server baseline, so the param arrays can carry only episodes changed since the server
 * last confirmed them. SaveServerDataPoint and UpdateAllWithServerData reset that baseline.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DorteRia{
	public class TrailerUserData{
		private List<TrailerUserEpisodeSpec> _episodeList = new List<TrailerUserEpisodeSpec>();
		
		public TrailerUserData(){
		}
		
		public void ParseData(){
			
			// e.g. lobbyEpisode 3 loads or creates episodes 1, 2 and 3. basicUserData is read
			// through DataManager, so it must already be parsed.
			for(int i =0,count = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.lobbyEpisode ; i<count; i++){
				ParseEpisodeSpecData(i+1);
			}
		}
		
		
		public void ParseEpisodeSpecData(int episodeID_){

            TrailerUserEpisodeSpec spec_;
			if(PlayerPrefsManager.HasKey("Trailer_"+episodeID_)){
				string json_ = PlayerPrefsManager.GetString("Trailer_"+episodeID_);
				spec_ =JsonUtility.FromJson<TrailerUserEpisodeSpec>(json_);
				
				_episodeList.Add(spec_);
				
			}else{
				spec_ =new TrailerUserEpisodeSpec();
				spec_.Initialize(episodeID_);
				
				
				_episodeList.Add(spec_);
				SaveEpisodeData(spec_, episodeID_);
			}

			
			// The baseline is set to the record's own current values, so a freshly loaded record
			// counts as unchanged.
			spec_.SetServerDataPoint(
				spec_.nPossessionFurFlag,
				spec_.GetConvertedCurrentTypeListToString(","),
				spec_.hasPassedStart? 1:0,
				spec_.hasPassedEnd? 1:0,
				false
				);
		}
		
		/// <summary>
		/// Each server entry updates the first record with that episode id; entries with no loaded
		/// record are ignored.
		/// </summary>
		public void SaveServerDataPoint( FurnitureParamSpec[] furnitures_){
			int i_,j_;

			int wCount_ = furnitures_.Length;
			int hCount_ = _episodeList.Count;
			
			for(i_=0;i_<wCount_;i_++){
				FurnitureParamSpec spec_ =furnitures_[i_];
				for(j_=0;j_<hCount_;j_++){
					if(spec_.stage == _episodeList[j_].episodeID){
						_episodeList[j_].SetServerDataPoint(
							spec_.flag,
							spec_.ptype,
							spec_.script_start,
							spec_.script_end,
							false
							);
						break;
					}
				}
			}
		}
		
		private void SaveEpisodeData(TrailerUserEpisodeSpec spec_, int episodeID_) {
			string json_ = JsonUtility.ToJson (spec_);
			PlayerPrefsManager.SetString("Trailer_"+episodeID_, json_);
			PlayerPrefs.Save();
		}


		public void SetNewEpisodeTrailerData(int currentEpisode_){
			TrailerUserEpisodeSpec spec_ =new TrailerUserEpisodeSpec();
			spec_.Initialize(currentEpisode_);
			_episodeList.Add(spec_);
			
			SaveEpisodeData(spec_, currentEpisode_);
			
			
			// Unlike the loading paths, this passes true as the last argument.
			spec_.SetServerDataPoint(
				spec_.nPossessionFurFlag,
				spec_.GetConvertedCurrentTypeListToString(","),
				spec_.hasPassedStart? 1:0,
				spec_.hasPassedEnd? 1:0,
				true
				);
			
		}
		
		
		/// <summary>
		/// If the episode is missing, a new record is initialized, appended and saved, so this
		/// never returns null. isOpenedFurniture and GetTrailerUserDataParam can therefore create
		/// records too.
		/// </summary>
		public TrailerUserEpisodeSpec GetEpisodeTrailer(int episodeID_){
			int i_,max_;
			
			for(max_ =_episodeList.Count, i_=0;i_<max_; i_++){
				TrailerUserEpisodeSpec spec_=_episodeList[i_];
				if(spec_.episodeID ==episodeID_){
					return spec_;
				}
			}
			
			TrailerUserEpisodeSpec newSpec_ =new TrailerUserEpisodeSpec();
			newSpec_.Initialize(episodeID_);
			
			_episodeList.Add(newSpec_);
			SaveEpisodeData(newSpec_, episodeID_);
			
			return newSpec_;
		}
		
		
		public void UpdateOnFurnitureOpen(int episodeID_, int furnitureID_, int furnitureType_){
			TrailerUserEpisodeSpec spec_ =GetEpisodeTrailer(episodeID_);
			
			spec_.UpdateOnFurnitureOpen(furnitureID_, furnitureType_);
			
			SaveEpisodeData(spec_, episodeID_);
		}
		
		
		public bool isOpenedFurniture(int episodeID_, int furnitureID_){
			
			TrailerUserEpisodeSpec spec_ =GetEpisodeTrailer(episodeID_);
			return spec_.isOpenedFurniture(furnitureID_);
		}
		
		
		/// <summary>
		/// Drops all in-memory records and rebuilds them only from the server list, saving each and
		/// setting its baseline to its own values. Saved keys for episodes absent from the list are
		/// not deleted.
		/// </summary>
		public void UpdateAllWithServerData(FurnitureGetResData[] furnitureList_){
			_episodeList.Clear();
			
			for(int i_=0,max_ = furnitureList_.Length;i_<max_;i_++){
				FurnitureGetResData fData_ =furnitureList_[i_];
			
				TrailerUserEpisodeSpec spec_ =new TrailerUserEpisodeSpec();
				spec_.Initialize(fData_.stage);
				
				spec_.UpdateWithServerData(fData_.stage, fData_.flag, fData_.ptype,fData_.script_start,fData_.script_end);
				
				_episodeList.Add(spec_);
				SaveEpisodeData(spec_, fData_.stage);
				
				
				spec_.SetServerDataPoint(
					spec_.nPossessionFurFlag,
					spec_.GetConvertedCurrentTypeListToString(","),
					spec_.hasPassedStart ? 1:0,
					spec_.hasPassedEnd? 1:0,
					false
					);
			}
		}
		
		
		/// <summary>
		/// Returns the lowest price in the display list built from the episode's locked furniture,
		/// or 0 when that list is empty; e.g. prices 300, 150 and 200 give 150.
		/// </summary>
		public float GetCheapestFurnitureForNow(int episodeID_){
			EpisodeFurniture espFC_ =SingletonForGameObject<DataManager>.Instance.GetSpecData().furnitureSpecData.GetEpisodeFurniture(episodeID_);
			TrailerUserEpisodeSpec trailerSpec_= SingletonForGameObject<DataManager>.Instance.GetUserData().trailerUserData.GetEpisodeTrailer(episodeID_);
			List<Table_furnitureRow> spec_ = espFC_.GetIconDisplayList(trailerSpec_.GetLockedFurnitureList());
			
			int max_, i_;
			
			max_ =spec_.Count;
			
			float price_ = int.MaxValue;
			bool existence_ =false;
			
			for(i_ =0; i_<max_; i_++){
				if(price_ > spec_[i_].price){
					price_ = spec_[i_].price ;
					existence_ = true;
				}
			}
			return (existence_) ? price_ : 0;
		}
		
		/// <summary>
		/// With onlychanged_ true, episodes matching their server baseline are skipped. Script
		/// passes are sent as 0 or 1, and types as a comma-separated string.
		/// </summary>
		public FurnitureParamSpec[] GetAllTrailerUserParamArray(bool onlychanged_=false) {
			List<FurnitureParamSpec> list_ =new List<FurnitureParamSpec>();
			for(int i =0, max_= _episodeList.Count; i<max_; i++){
				TrailerUserEpisodeSpec spec_ =_episodeList[i];
				
				if(onlychanged_ && !spec_.hasChangedFormServerDataPoint() ){
					continue;
				}
				
				FurnitureParamSpec param_ =new FurnitureParamSpec();
				param_.stage =spec_.episodeID;
				param_.flag =spec_.nPossessionFurFlag;
				param_.ptype =spec_.GetConvertedCurrentTypeListToString(",");
				param_.script_start =spec_.hasPassedStart ? 1:0;
				param_.script_end =spec_.hasPassedEnd ? 1:0;

				list_.Add(param_);
			}

			return list_.ToArray();
		}
		
		/// <summary>
		/// Returns a one-element array for the episode, or an empty array when onlychanged_ is set
		/// and nothing changed.
		/// </summary>
		public FurnitureParamSpec[] GetTrailerUserDataParam(int episode_, bool onlychanged_=false) {
			TrailerUserEpisodeSpec spec_ =GetEpisodeTrailer(episode_);
			FurnitureParamSpec[] list_ =new FurnitureParamSpec[1];
			
			if(onlychanged_ && !spec_.hasChangedFormServerDataPoint()){
				return new FurnitureParamSpec[0];
			}
			
			FurnitureParamSpec param_ =new FurnitureParamSpec();
			param_.stage =spec_.episodeID;
			param_.flag =spec_.nPossessionFurFlag;
			param_.ptype =spec_.GetConvertedCurrentTypeListToString(",");
			param_.script_start =spec_.hasPassedStart ? 1:0;
			param_.script_end =spec_.hasPassedEnd ? 1:0;
			list_[0] =param_;

			return list_;
		}
	}
}

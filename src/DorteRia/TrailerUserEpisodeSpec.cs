/*
 * Stores one episode's furniture progress and persists it as JSON in player prefs.
 * nPossessionFurFlag has bit (id-1) set for each opened furniture id. possessionTypeList holds,
 * per id, a bit (type-1) for each owned type, and currentTypeList holds the type shown per id. The
 * private snapshot fields keep the server's values so hasChangedFormServerDataPoint can tell
 * whether the local state differs. Ids and types start at 1, and Initialize must size the lists
 * before the indexed methods run.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DorteRia {

	/// <summary>
	/// JsonUtility writes the public fields; the private snapshot fields are not saved.
	/// </summary>
	[System.Serializable]
	public class TrailerUserEpisodeSpec {
		
		public int episodeID;
		
		public uint nPossessionFurFlag;
		public List<int>possessionTypeList;
		public List<int>currentTypeList;
		public bool hasPassedStart;
		public bool hasPassedEnd;
		
		uint _nServerFlag;
		string _strTypeList;
		bool _bStart;
		bool _bEnd;
		
		/// <summary>
		/// Makes the next change check report true once, whatever the snapshot holds.
		/// </summary>
		bool _bisNewEpi;
	
		public TrailerUserEpisodeSpec () {
			
		}
		
        // for trailer raw data
        public void Initialize(int episodeID_) {
			
            // set episode id
            episodeID = episodeID_;

            nPossessionFurFlag = 0;
            possessionTypeList = new List<int>();                 
            currentTypeList = new List<int>();                   
                  
            hasPassedStart = false;
			hasPassedEnd = false;
			
            // set data list
            int _maxNum = SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.max_furniture;
            // Both lists get one zero per possible furniture slot, at index id-1.
            for ( int i = 0; i < _maxNum; i++ ) {
                possessionTypeList.Add(0);
                currentTypeList.Add(0);   
			}
        }
        

		public void SetServerDataPoint(uint flag_, string strtype_, int bStart_, int bEnd_, bool isNewEpi = false)
		{
			_nServerFlag = flag_;
			_strTypeList = strtype_;
			// Only 1 counts as true; every other value is false.
			_bStart = bStart_ == 1;
			_bEnd = bEnd_ == 1;
			_bisNewEpi = isNewEpi;
		}
		
		public bool hasChangedFormServerDataPoint()
		{
			if( _bisNewEpi )
			{
				_bisNewEpi = false;
				return true;
			}
			
			// All four parts are compared, with the current types compared through their
			// comma-joined string.
			return !(_nServerFlag == nPossessionFurFlag && _strTypeList == GetConvertedCurrentTypeListToString()  &&
			       hasPassedStart == _bStart && hasPassedEnd == _bEnd);
		}
		
	    public void UpdateWithServerData(int episodeID_, uint possFlag_, string displayList_, int passStart_, int passEnd_)
	    {
	        episodeID           = episodeID_;

	        nPossessionFurFlag  = possFlag_;
			hasPassedStart      = passStart_ == 1;
			hasPassedEnd		= passEnd_ == 1;
	        
	        // Entries are written by position, and an entry that does not parse becomes 0. The
	        // split must not have more entries than currentTypeList. Possession types are
	        // untouched, and nothing is saved here.
	        string[] _splited = displayList_.Split(',');
	        for( int i = 0, n = _splited.Length; i < n; i++ )
	        {
                int _converted;
	            int.TryParse(_splited[i], out _converted);

	            currentTypeList[i] = _converted;
	        }
	    }
	    
	    public void FinishScript(bool isStartScript)
	    {
			if( isStartScript )
			{
				hasPassedStart = true;
			}
			else
			{
				hasPassedEnd = true;
			}
			
	        SaveUserData();
	    }

	    // 가구 오픈 버튼을 누른 경우
		public void UpdateOnFurnitureOpen(int furnitureID_, int furnitureType_) {
		    uint _openedForCalculation = nPossessionFurFlag;
            // Example of the bit test: flag 5 (101) with id 2 gives (5>>1)%2 = 0, so that
            // furniture is not opened yet.
            uint _openComparison = (_openedForCalculation >> (furnitureID_ - 1) ) % 2;

            if (_openComparison == 1) {
                UpdateOnFurnitureChange (furnitureID_, furnitureType_);
            }
            else {
                // Subtraction binds tighter than the shift, so this is 1U << (id-1). The bit is
                // known to be clear, so adding sets it: 5 + 2 = 7.
                uint _unlockFur = 1U << furnitureID_ - 1;
                nPossessionFurFlag += _unlockFur;
                
                GameConfig.FURNITURE_ACTION_STREAK++;
                UpdateOnFurniturePurchase (furnitureID_, furnitureType_);
                // The purchase step does not save by itself, so this save covers it; the change
                // branch saves inside UpdateOnFurnitureChange.
                SaveUserData ();
            }
		}
		

		void SaveUserData(){
			// The key is "Trailer_" plus the episode id, e.g. Trailer_3, and PlayerPrefs.Save
			// writes it out at once.
			string _convertedString = JsonUtility.ToJson(this);
            PlayerPrefsManager.SetString("Trailer_" + episodeID, _convertedString);
            PlayerPrefs.Save();
		}
       
		// Call when a user changes furniture instance
		void UpdateOnFurnitureChange(int furnitureID_, int furnitureType_) {
			currentTypeList[furnitureID_ - 1] = furnitureType_;
            SaveUserData();
            SingletonForGameObject<AppEventManager>.Instance.MetaChangeFurnitureAppEvent(episodeID, furnitureID_, furnitureType_);
		}
		
        // Call when a user buy furniture instance
		void UpdateOnFurniturePurchase(int furnitureID_, int furnitureType_) {
			// Example: type 3 adds 4 to that id's possession code.
			int _typeCal = 1 << (furnitureType_ - 1);
			possessionTypeList[furnitureID_ - 1] += _typeCal;
            currentTypeList[furnitureID_ - 1] = furnitureType_;

            SingletonForGameObject<AppEventManager>.Instance.MetaBuyFurnitureAppEvent(episodeID, furnitureID_, furnitureType_);

            // once user purchase all furnitures, record it
            if( SingletonForGameObject<DataManager>.Instance.GetSpecData().
                furnitureSpecData.GetEpisodeFurniture(episodeID).totalFurnitureNum == GetOpenedFurnitureNum() )
            {
                SingletonForGameObject<AppEventManager>.Instance.MetaStageCompletedAppEvent(episodeID, furnitureID_);
            }
		}
		
		public bool isOpenedFurniture(int furnitureID_) {
		    uint _openedForCalculation = nPossessionFurFlag;
            uint _openHighliteComparison = (_openedForCalculation >> (furnitureID_ - 1) ) % 2;
		    return _openHighliteComparison == 1;
		}
        
		/// <summary>
		/// Changes the shown type without saving.
		/// </summary>
		public void SetCurrentType(int furnitureID_, int furnitureType_) {
			currentTypeList[furnitureID_ - 1] = furnitureType_;
		}
		
		public int GetCurrentType(int furnitureID_) {
			return currentTypeList[furnitureID_ - 1];
		}
		
		// 가동되어진 가구리스트 반환 가동되지 않은 가구의 경우는 리스트에예 미포함함
		public List<int> GetOpenedFurnitureList() {
			List<int> _returnList = new List<int>();
           uint _openedForCalculation = nPossessionFurFlag;
            uint _shiftedArray = _openedForCalculation;
            uint _openHighliteComparison;

            int _furnitureShiftByNum = 0;

            // Example with flag 5: k=0 has shifted 5 and bit 1, so 1 is added; k=1 has shifted 2
            // and bit 0; k=2 has shifted 1, so 3 is added; k=3 has shifted 0, and the loop ends.
            // The result is [1,3], and flag 0 gives an empty list.
            while (_shiftedArray > 0) {
                _shiftedArray = (uint)((_openedForCalculation) >> _furnitureShiftByNum);
                _openHighliteComparison = (uint)(_shiftedArray % 2);
                
                if (_openHighliteComparison == 1) {
                    _returnList.Add (_furnitureShiftByNum + 1);
                }

                _furnitureShiftByNum++;

            }
            return (_returnList);
		}
		
		public int GetOpenedFurnitureNum() {
            uint _openedForCalculation = nPossessionFurFlag;
            uint _shiftedArray = _openedForCalculation;
            uint _openHighliteComparison;

            int _furnitureShiftByNum = 0;
			int _openedCount = 0;

            // Same walk as GetOpenedFurnitureList, but counting; e.g. flag 7 gives 3.
            while (_shiftedArray > 0) {
                _shiftedArray = (uint)((_openedForCalculation) >> _furnitureShiftByNum);
                _openHighliteComparison = (uint)(_shiftedArray % 2);

                if (_openHighliteComparison == 1) {
					_openedCount++;
                }

                _furnitureShiftByNum++;
            }
            return (_openedCount);
		}
		
		public List<int> GetLockedFurnitureList() {
			int _numberOfFurnitures = 
				SingletonForGameObject<DataManager>.Instance.GetSpecData().furnitureSpecData.GetEpisodeFurniture(episodeID).totalFurnitureNum;

            List<int> _returnList = new List<int>(_numberOfFurnitures);

            int _furnitureShiftByNum;
            uint _openedForCalculation = nPossessionFurFlag;
            uint _shiftedArray = _openedForCalculation;

            for (_furnitureShiftByNum = 0; _furnitureShiftByNum < _numberOfFurnitures; _furnitureShiftByNum++) {
                // Once the shifted value reaches 0, every remaining id counts as locked without a
                // test. Example with flag 5 and a total of 4: ids 2 and 4 are added, giving [2,4].
                if(_shiftedArray == 0) {
	                _returnList.Add (_furnitureShiftByNum + 1);
	            }
                else {
                    _shiftedArray = (uint)_openedForCalculation >> _furnitureShiftByNum;
                    uint _openHighliteComparison = (uint)(((_openedForCalculation) >> _furnitureShiftByNum ) % 2);
                    
                    if (_openHighliteComparison == 0) {
                        _returnList.Add (_furnitureShiftByNum + 1);
                    }
                    else {
                        continue;
                    }
                }
            }
            return (_returnList);
		}
		
		public List<int> GetPossessionList(int furnitureID_) {
			List<int> _returnList = new List<int>();
			
			int _parsedVersePossessionCode = possessionTypeList[furnitureID_ - 1];
            int _itemShiftCheck;
            int _itemShiftCode = 0;

            // Example: code 6 (110) returns types 2 and 3, and code 0 returns an empty list.
            while ((_parsedVersePossessionCode >> _itemShiftCode) > 0) {
                _itemShiftCheck = ((_parsedVersePossessionCode) >> _itemShiftCode ) % 2;
                
                if (_itemShiftCheck == 1) {
                    _returnList.Add (_itemShiftCode + 1);
                }

                _itemShiftCode++;

            }
            return (_returnList);
		}
		
		public string GetConvertedCurrentTypeListToString (string seperator_ = ","){
			string _returnString = string.Empty; 
			
			// Joins the entries with commas, e.g. [0,2,1] gives "0,2,1"; an empty list gives
			// string.Empty.
			for(int i = 0, n = currentTypeList.Count; i < n; i++) {
				if(i == 0) {
					_returnString = currentTypeList[i].ToString();
				}
				else {
					_returnString = Utility.UseStringBuilder("{0},{1}", _returnString, currentTypeList[i]);
				}
			}
				
			return _returnString;
		}
		
		public List<int> ConvertCurrentTypeStringToList(string listStr_){
			List<int> _returnList = new List<int>();
			
			string[] sepratedStringList = listStr_.Split(',');
			for( int i = 0, n = sepratedStringList.Length; i < n; i++ ){
				// int.Parse throws on a non-numeric entry, unlike UpdateWithServerData. The result
				// is a new list, and the instance is left unchanged.
				_returnList.Add(int.Parse(sepratedStringList[i]));
			}
			return _returnList;
		}
		
	} //	class TrailerUserEpisodeSpec
} //	namespace DorteRia

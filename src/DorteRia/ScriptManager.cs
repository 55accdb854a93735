/*
 * Plays an episode's dialogue scripts one line at a time on a UIBoardScript and records when a
 * script finishes. PlayScript picks the start, end or furniture list, puts the user's name into
 * each line and shows the first line. PlayNextStep advances, and FinishScript marks the episode
 * trailer, resets the lobby UI and tells Lobby. Initialize must supply the board before
 * PlayScript.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace DorteRia
{
    public class ScriptManager : SingletonForGameObject<ScriptManager> {
		private ScriptSpecData _stSpecData;
        
        // script type
        private E_ScriptType _currentType;

        // script data
        private List<ScriptInfo> _currentPlayingScript;
        private int _currentScriptStep;
        private int _totalScriptCount;
        private int _currentEpisodeID;

        private UIBoardScript _scriptBoard;

        public bool isOnPlaying;

        public void Initialize(UIBoardScript board_) {
            _scriptBoard = board_;
            isOnPlaying = false;
        }

        public void PlayScript(E_ScriptType stType_, int episodeID_, int furnitureID_ = 0) {
            _currentType = stType_;
            _currentEpisodeID = episodeID_;
            _currentScriptStep = 0;
            isOnPlaying = true;

            EpisodeScript script = SingletonForGameObject<DataManager>.Instance.GetSpecData().scriptSpecData.GetEpisodeScript(episodeID_);
            
            // Only the three listed types pick a list; any other type leaves _currentPlayingScript
            // as it was.
            switch(_currentType) {
                case E_ScriptType.EPI_START:
                    _currentPlayingScript = script.startScriptList;
                    break;
                case E_ScriptType.EPI_END:
                    _currentPlayingScript = script.endScriptList;
                    break;
                case E_ScriptType.BUY_FURNITURE:
                    _currentPlayingScript = script.GetFurnitureScript(furnitureID_);
                    break;
            }

			// Lobby scene START Script에서 이름을 불러 올 수 없어 직접 수정
			_totalScriptCount = _currentPlayingScript.Count;
			for(int i = 0; i < _totalScriptCount; i++)
			{
				// ScriptInfo must be a class for this indexer assignment to compile, so the
				// replacement changes the entries of the list the spec returned.
				_currentPlayingScript [i].script = _currentPlayingScript[i].script.Replace ("Jennifer", 
					SingletonForGameObject<DataManager>.Instance.GetUserData ().basicUserData.name);
			}

            // An empty list finishes at once, so the completion steps still run.
            if(_totalScriptCount > 0) {
                _scriptBoard.PrepareFirstScript(_currentPlayingScript[_currentScriptStep]);
                SingletonForGameObject<LobbyUIManager>.Instance.SetScriptMode(true);
                _scriptBoard.SetNameBanner();
            }
            else {
                FinishScript();
            }
        }

        public void PlayNextStep() {
            _currentScriptStep++;

            // Example with 3 lines: PlayScript shows index 0, the next two calls show 1 and 2, and
            // the third call reaches 3 and finishes.
            if(_currentScriptStep < _totalScriptCount) {
                _scriptBoard.SetScript(_currentPlayingScript[_currentScriptStep], false);
            }
            else {
                FinishScript();
            }
        }

        public void FinishScript() {
            isOnPlaying = false;
            // Start and end scripts set the trailer's passed flag, which also saves it. Furniture
            // scripts play the gauge fill effect instead.
            if(_currentType == E_ScriptType.EPI_START) {
                SingletonForGameObject<DataManager>.Instance.GetUserData().trailerUserData.GetEpisodeTrailer(_currentEpisodeID).FinishScript(true);
            }
            else if(_currentType == E_ScriptType.EPI_END) {
                SingletonForGameObject<DataManager>.Instance.GetUserData().trailerUserData.GetEpisodeTrailer(_currentEpisodeID).FinishScript(false);
            }
			else {
                //보상지급
                SingletonForGameObject<TrailerManager>.Instance.ShowTrailerGaugeFillEffect();
			}

            _scriptBoard.FinishScript();
            SingletonForGameObject<LobbyUIManager>.Instance.SetScriptMode(false);
			// Lobby receives the type before it is cleared to NONE.
			SingletonForGameObject<Lobby>.Instance.OnFinishScript(_currentType);

            _currentPlayingScript = null;
            _currentScriptStep = 0;
            _currentType = E_ScriptType.NONE;
            _currentEpisodeID = 0;
			
        }
    } // class ScriptManager
} // namespace DorteRia

/*
 * Runs every scene change as a state machine between a cover (curtain, blocker, tooltips, titles)
 * and additively loaded scenes. ChangeScene stores the target, parameter and unload choice, picks
 * a transition type from the current and target scene, and shows the cover. CoverManager's fade-in
 * event switches the scene and shows a decoration. Once both the cover and the new scene report
 * ready, in either order, the decoration and cover are hidden. The fade-out event then sends
 * OnSceneReady to the new scene's root and clears the held state. Init must run first, since it
 * fetches CoverManager and hooks its events.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

namespace DorteRia
{
    //
    //  Render/Scene Manager
    //
    //  조건기술 :
    //  		  
    //  		 전체 컨테이너관리
    //  		 기초 장면 Render
    //  		 Scene 간에 전환을 관리합니다.
    //  조건 :  container 씬에 적재적재 해야함.
    //
    public class SceneTransitionManager : SingletonForGameObject<SceneTransitionManager>
    {
        public Scene currentScene;
        public SceneType currentSceneType;

        private CoverManager _coverManager;
        private SceneTransitionType _currentTransitionType;

        /// <summary>
        /// _isCoverReady and _isSceneReady are the two halves of the reveal gate. _isForceReady
        /// marks that the extra curtain close of the script variant has already run.
        /// </summary>
        private bool _isCoverReady;
        private bool _isSceneReady;
        private bool _isForceReady;
        /// <summary>
        /// Set once Roadmap has gone through a reveal, so later trips to it skip loading it again.
        /// </summary>
        private bool _hasRoadmapReady;

        public bool isSceneReady{
            get {
                return _isSceneReady;
            }
            // Setting true opens the scene half of the gate and may reveal at once; setting false
            // only clears the flag.
            set {
                _isSceneReady = value;
                if( _isSceneReady ) {
                    CheckTransitionState();
                }
            }
        }
        
        /// <summary>
        /// Caches each scene's first root object, keyed by scene type. This class only ever adds
        /// entries.
        /// </summary>
        private Dictionary<int, GameObject> sceneComponentsDic = new Dictionary<int, GameObject>();

        /// <summary>
        /// These hold the pending transition from ChangeScene until OnFadeOutComplete clears them.
        /// </summary>
        private SceneType _typeHolder;
        private BaseSceneParam _paramHolder;

        private bool _afterRemoveHolder;
        /// <summary>
        /// Set for every Loader-to-Lobby transition, so the final fade-out first shows the lobby
        /// notice sequence.
        /// </summary>
        private bool _needCheckSequence;

        //INIT
        public void Init() {
            // The scene that is active at Init is taken to be the Loader scene.
            currentScene = SceneManager.GetActiveScene();
            currentSceneType = SceneType.E_LOADER;

            _coverManager = SingletonForGameObject<Container>.Instance.loadingUI.GetComponent<CoverManager>();
            _coverManager.OnTransitionIn += OnFadeInComplete;
            _coverManager.OnTransitionOut += OnFadeOutComplete;
            _coverManager.OnDecoInComplete += OnDecoInComplete;
            _coverManager.OnDecoOutComplete += OnDecoOutComplete;
            
            
        }

        public void ChangeScene(SceneType type_, BaseSceneParam param_ = null, bool afterRemove_ = false) {
            _typeHolder = type_;
            _paramHolder = param_;
            _afterRemoveHolder = afterRemove_;

            // currentSceneType is read before any switch, so it names the scene being left.
            SetTransitionType(currentSceneType, type_);

            ShowTransition(true);
        }

        private void ShowTransition(bool isShow_)
        {
            // Only the show pass activates the cover object; the hide pass leaves it active until
            // OnFadeOutComplete.
            if (isShow_) {
                _coverManager.gameObject.SetActive(isShow_);
            }
    
            switch (_currentTransitionType) {
                case SceneTransitionType.E_INGAME_TO_LOBBY:
					_coverManager.ShowCurtainTransition(isShow_, false);	
			
					// For this type _paramHolder must be a non-null SceneParamData, or the state
					// check throws. Clear rewards are recorded only on the show pass.
					SceneParamData _prm = _paramHolder as SceneParamData;
					if (_prm.state == SceneParamData.State.CLEAR && isShow_)
					{
						// update clear stage
						SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.UpdateForLevelClear();
						SingletonForGameObject<DataSyncManager>.Instance.OnLevelCleared();
					}
                    
                    break;
                case SceneTransitionType.E_PROLOGUE_TO_LOBBY:
                case SceneTransitionType.E_LOBBY_TO_LOBBY:
                case SceneTransitionType.E_LOBBY_TO_INGAME:
					_coverManager.ShowCurtainTransition(isShow_, false);
                    break;

                case SceneTransitionType.E_LOADER_TO_LOBBY_SCRIPT:
                    // The script variant does not animate in: it marks the curtain closed and
                    // calls OnFadeInComplete directly.
                    if(isShow_) {
                        _coverManager.SetClosedCurtainReady();
                        OnFadeInComplete();
                    }
                    else {
						_coverManager.ShowBlockerForTransition(isShow_, true);
                    }
                    break;
                case SceneTransitionType.E_LOADER_TO_LOBBY:
                case SceneTransitionType.E_LOADER_TO_PROLOGUE:
					// The blocker receives the inverse of isShow_, and SwitchActiveScene is tried
					// on both passes; it does nothing while the target scene is not loaded.
					_coverManager.ShowBlockerForTransition(!isShow_, true);
                    SwitchActiveScene();
                    break;
				case SceneTransitionType.E_LOBBY_TO_ROADMAP:
				    
                    if(isShow_) {
                        _coverManager.ShowBlockerForTransition(isShow_, true); 
                    }
					else {
					    _coverManager.ShowBlockerForTransition(isShow_, false);
					}
					
					break;
				case SceneTransitionType.E_ROADMAP_TO_LOBBY:
					_coverManager.ShowCurtainTransition(isShow_, false);
					break;
                // E_DEFAULT starts no cover work, so no CoverManager event follows from it here.
                case SceneTransitionType.E_DEFAULT: default :
                    break;
            }
        }

        public void OnFadeInComplete() {
            // Lobby to lobby keeps the same scene and only asks it to start a new episode.
            if( _currentTransitionType == SceneTransitionType.E_LOBBY_TO_LOBBY ) {
                SwitchEpisode();
            }
            else {
                SwitchActiveScene();
            }

            // Each type either shows a decoration while the scene gets ready or calls
            // OnDecoInComplete at once. The matching hide happens in OnSceneReadyToReveal.
            switch (_currentTransitionType) {
                case SceneTransitionType.E_INGAME_TO_LOBBY:
                    _coverManager.ShowAfterIngameToolTip(true);
                    break;
                case SceneTransitionType.E_LOBBY_TO_INGAME:
                    _coverManager.ShowToolTip(true);
                    break;
                case SceneTransitionType.E_PROLOGUE_TO_LOBBY:
                case SceneTransitionType.E_LOBBY_TO_LOBBY:
                    _coverManager.ShowEpisodeTitleIntroduction(true);
                    break;
				case SceneTransitionType.E_ROADMAP_TO_LOBBY:
					// Quitting the roadmap shows the episode title; otherwise the decoration step
					// is skipped.
					if( (_paramHolder as SceneParamData).isQuit ) {
						_coverManager.ShowEpisodeTitleIntroduction(true);
                    }
                    else {
                        OnDecoInComplete();
                    }
					break;
                case SceneTransitionType.E_LOBBY_TO_ROADMAP:
                    // On the first visit, SwitchActiveScene above returned early because Roadmap
                    // was not loaded, so the coroutine loads it and then switches. StartCoroutine
                    // by name needs the method to stay named LoadRoadmapScene. The cover is marked
                    // ready at once in both branches.
                    if( _hasRoadmapReady ) {
                        OnDecoInComplete();
                    }
                    else {
                        StartCoroutine("LoadRoadmapScene");
                        OnDecoInComplete();
                    }
					break;
                case SceneTransitionType.E_DEFAULT:
                case SceneTransitionType.E_LOADER_TO_LOBBY:
                case SceneTransitionType.E_LOADER_TO_LOBBY_SCRIPT:
                default:
                    OnDecoInComplete();
                    break;
            }
        }

        /// <summary>
        /// This is the cover half of the gate: reveal happens here if the scene already reported
        /// ready, otherwise in CheckTransitionState.
        /// </summary>
        public void OnDecoInComplete() {
            _isCoverReady = true;

            if (_isSceneReady) {
                OnSceneReadyToReveal();
            }
        }

        private void CheckTransitionState() {
            // Example: if the cover is ready first and the scene second, the reveal runs here; if
            // the scene is ready first, it runs in OnDecoInComplete.
            _isSceneReady = true;

            if (_isCoverReady) {
                OnSceneReadyToReveal();
            }
        }

        public void OnSceneReadyToReveal()
        {
            switch (_currentTransitionType) {
                case SceneTransitionType.E_INGAME_TO_LOBBY:
                    _coverManager.ShowAfterIngameToolTip(false);
                    break;                 
                case SceneTransitionType.E_LOBBY_TO_INGAME:
                    _coverManager.ShowToolTip(false);
                    break;
                case SceneTransitionType.E_PROLOGUE_TO_LOBBY:
                case SceneTransitionType.E_LOBBY_TO_LOBBY:
                    _coverManager.ShowEpisodeTitleIntroduction (false);
                    break;
				case SceneTransitionType.E_ROADMAP_TO_LOBBY:
					if( (_paramHolder as SceneParamData).isQuit ) {
						_coverManager.ShowEpisodeTitleIntroduction (false);
                    }
                    else {
					    OnDecoOutComplete();
                    }
					break;
                case SceneTransitionType.E_LOBBY_TO_ROADMAP:
                    // Both branches set the flag, so after the first reveal Roadmap counts as
                    // loaded.
                    if( !_hasRoadmapReady ) {
                        _hasRoadmapReady = true;
                    }
                    else {
                        _hasRoadmapReady = true;
                    }
					OnDecoOutComplete();
					break;
                case SceneTransitionType.E_DEFAULT:
                case SceneTransitionType.E_LOADER_TO_LOBBY:
                case SceneTransitionType.E_LOADER_TO_LOBBY_SCRIPT:
                default:
                    OnDecoOutComplete();
                    break;
            }
        }

        public void OnDecoOutComplete() {
            // Hiding runs the same per-type switch in ShowTransition, with isShow_ false.
            ShowTransition(false);
        }

        public void OnFadeOutComplete() {
            // For the script variant, the first fade-out closes the curtain once more and returns;
            // the next fade-out continues normally.
            if (!_isForceReady && _currentTransitionType == SceneTransitionType.E_LOADER_TO_LOBBY_SCRIPT)
            {
                _isForceReady = true;
                _coverManager.ShowCurtainTransition(false, false);
                return;
            }
            
            // After Loader to Lobby, the first finish goes to Container.OnInitLobby. Its notice
            // sequence calls back here once more, and that call takes the else branch.
            if( _needCheckSequence ) {
                _needCheckSequence = false;
                SingletonForGameObject<Container>.Instance.OnInitLobby();
            }
            else {
                _coverManager.gameObject.SetActive(false);
                // The new root receives OnSceneReady with the parameter before the holders are
                // reset. _currentTransitionType is kept.
                GetCurrentSceneComponent().GetComponent(GetName(currentSceneType)).SendMessage("OnSceneReady", _paramHolder);               
                
                _isSceneReady = false;
                _isCoverReady = false;
                _isForceReady = false;
                
                _typeHolder = SceneType.E_NONE;
                _paramHolder = null;
                _afterRemoveHolder = false;
            }
        }

        private void SwitchActiveScene() {
            string _holderName = GetName(_typeHolder);
            // Returns quietly when the target scene is not loaded, so callers may call it early.
            if (!SceneManager.GetSceneByName(_holderName).isLoaded) {
                return;
            }

            GameObject _before = GetCurrentSceneComponent();
            // The old root receives EndScene and is deactivated before the old scene is optionally
            // unloaded and the target made active.
            _before.GetComponent(GetName(currentSceneType)).SendMessage("EndScene");
            _before.SetActive(false);

            if (_afterRemoveHolder) {
                SceneManager.UnloadSceneAsync(currentScene);
            }

            SceneManager.SetActiveScene(SceneManager.GetSceneByName(_holderName));
            currentScene = SceneManager.GetSceneByName(_holderName);
            currentSceneType = _typeHolder;

            GameObject _after = GetCurrentSceneComponent();
            _after.SetActive(true);
            // StartScene goes through the component named after the target scene, e.g. the Lobby
            // component for E_LOBBY.
            _after.GetComponent(_holderName).SendMessage("StartScene", _paramHolder);
		}

        private void SwitchEpisode() {
            // for change episode, for lobby to lobby transition
            GameObject _sceneObject = GetCurrentSceneComponent();
            // The message goes to the component named after the target type on the current root.
            _sceneObject.GetComponent(GetName(_typeHolder)).SendMessage("StartNewEpisode");
        }
		
		System.Collections.IEnumerator LoadRoadmapScene () {
			AsyncOperation asyncScene = SceneManager.LoadSceneAsync("Roadmap", LoadSceneMode.Additive);
			yield return asyncScene;
            // Waits one more frame after the load completes, then switches, which sends StartScene
            // to the Roadmap root.
            yield return null;
			SwitchActiveScene();
		}

		private void SetTransitionType(SceneType fromType_, SceneType toType_) {
            // Lobby targets are told apart by their source. Every other target has one fixed
            // source, and any other pair gets E_DEFAULT.
            if (toType_ == SceneType.E_LOBBY) {
                switch (fromType_) {
                case SceneType.E_LOADER:
                    BasicUserData _stUserInfo = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData;
                    // Coming from the Loader, the trailer of the lobby episode decides the
                    // variant: if its start script has passed, the type is E_LOADER_TO_LOBBY; if
                    // not, it is E_LOADER_TO_LOBBY_SCRIPT.
                    TrailerUserEpisodeSpec stTrailer = SingletonForGameObject<DataManager>.Instance.GetUserData().trailerUserData.GetEpisodeTrailer(_stUserInfo.lobbyEpisode);
                    
                    if(stTrailer.hasPassedStart) {
                        _currentTransitionType = SceneTransitionType.E_LOADER_TO_LOBBY;
                    }
                    else {
                        _currentTransitionType = SceneTransitionType.E_LOADER_TO_LOBBY_SCRIPT;
                    }
                    
                    _needCheckSequence = true;
                    break;

                case SceneType.E_LOBBY:
                    _currentTransitionType = SceneTransitionType.E_LOBBY_TO_LOBBY;
                    break;
                case SceneType.E_PROLOGUE:
                    _currentTransitionType = SceneTransitionType.E_PROLOGUE_TO_LOBBY;
                    break;
                case SceneType.E_INGAME:
                    _currentTransitionType = SceneTransitionType.E_INGAME_TO_LOBBY;
                    break;
					
				case SceneType.E_ROADMAP:
					_currentTransitionType = SceneTransitionType.E_ROADMAP_TO_LOBBY;
					break;

				default:
                    _currentTransitionType = SceneTransitionType.E_DEFAULT;
                    break;
                }
            }
            else if (fromType_ == SceneType.E_LOADER && toType_ == SceneType.E_PROLOGUE) {
                _currentTransitionType = SceneTransitionType.E_LOADER_TO_PROLOGUE;
            }
            else if (fromType_ == SceneType.E_LOBBY && toType_ == SceneType.E_INGAME) {
                _currentTransitionType = SceneTransitionType.E_LOBBY_TO_INGAME;
            }
			else if (fromType_ == SceneType.E_LOBBY && toType_ == SceneType.E_ROADMAP) {
				_currentTransitionType = SceneTransitionType.E_LOBBY_TO_ROADMAP;
			}
			else {
                _currentTransitionType = SceneTransitionType.E_DEFAULT;
            }
        }

        private GameObject GetCurrentSceneComponent() {
            // Each scene's first root object must carry the component named by GetName. The object
            // found first for a type is kept for later calls.
            if(sceneComponentsDic.ContainsKey((int)currentSceneType)) {
                return sceneComponentsDic[(int)currentSceneType];
            }

            GameObject _cur = currentScene.GetRootGameObjects()[0];
            sceneComponentsDic[(int)currentSceneType] = _cur;
            return _cur;
        }

		private string GetName(SceneType type_) {
			// These names serve both as scene names and as component type names for SendMessage
			// targets. E_INGAME maps to IngameScene, and unknown types give "??".
			switch( type_ ) {
			case SceneType.E_LOADER:
				return "Loader";
			case SceneType.E_PROLOGUE:
				return "Prologue";
			case SceneType.E_LOBBY:
				return "Lobby";
			case SceneType.E_INGAME:
				return "IngameScene";
			case SceneType.E_ROADMAP:
				return "Roadmap";
			default:
				return "??";
			}
		}

        public string GetCurrentSceneName() {
            return GetName(currentSceneType);
        }
    } // class SceneTransitionManager
} // namespace DorteRia

/*
 * Drives the lobby scene through the transition flow: StartScene, then OnSceneReady, then
 * EndScene. It picks the trailer state, background and UI slide-in from where the player came from
 * and how far the focused episode has progressed. Trailer buttons call back into it to buy, change
 * or cancel furniture, and ScriptManager reports finished scripts through OnFinishScript.
 * OnFinishScript can close an episode and switch to the roadmap. Starting a level loads level data
 * and passes it to the in-game scene through OnLoadLevelData. Most decisions read DataManager user
 * data and the static UserData.FOCUSED_EPISODE.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace DorteRia
{
    public class Lobby : SingletonForGameObject<Lobby>
    {
        #region private var
        /// <summary>
        /// Set by StartScene. The other handlers read it without a null check, so they rely on
        /// StartScene having run first.
        /// </summary>
        private BasicUserData _bsUser;
        private SceneParamData _sceneParam;

        private CoverManager _coverManager;
        /// <summary>
        /// Episode the lobby is currently showing; it starts at 1. When returning from the roadmap
        /// it is compared with FOCUSED_EPISODE to decide whether the trailer must be rebuilt.
        /// </summary>
        private int _currentEpi = 1;
        /// <summary>
        /// Set once the loader-path slide-in has been triggered, so that finishing the EPI_START
        /// script does not trigger it a second time.
        /// </summary>
        private bool _hasInit;
        /// <summary>
        /// Base scale of the background image. SetLobbyBG restores it, and SetLobbyScale zooms to
        /// 1.03 times it, giving (2.575, 1.4523, 1.03).
        /// </summary>
        private Vector3 vecBGScale = new Vector3(2.5f, 1.41f, 1f);
        #endregion -----------------

        #region public var
        public static bool InputActive = true;
        /// <summary>
        /// Cleared while the all-furniture completion sequence runs. Set again by StartScene and
        /// when the episode-end script finishes.
        /// </summary>
        public bool isTouchabled = true;
        public TrailerManager trailerHandler;
        #endregion -----------------

        #region basic methods
        /// <summary>
        /// Resets _hasInit and caches the CoverManager from the Container's loading UI, so the
        /// Container singleton must exist by this point.
        /// </summary>
        protected override void DorteRiaAwake()
        {
            base.DorteRiaAwake();

            _hasInit = false;
            _coverManager = SingletonForGameObject<Container>.Instance.loadingUI.GetComponent<CoverManager>();
        }
        #endregion -----------------

        #region from Loader
        /// <summary>
        /// Branches on where the player came from. From the roadmap it reapplies the background and
        /// reuses or rebuilds the trailer for the focused episode. A VISIT starts the UI and
        /// trailer from the user's current episode. Any other arrival, such as returning from a
        /// level, only shows the trailer icon again and animates the coin bar to the new total.
        /// isSceneReady is set last, so the transition continues only after this setup.
        /// </summary>
        public void StartScene(SceneParamData param_)
        {
            isTouchabled = true;
            _sceneParam = param_;
            _bsUser = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData;

            SetLobbyCameraActive(true);
            SingletonForGameObject<LobbyUIManager>.Instance.UpdateUIIcons();

            if (param_.fromScene == SceneType.E_ROADMAP)
            {    
                SetLobbyBG();

                // The trailer is rebuilt only when the focused episode changed. Example:
                // _currentEpi 3, FOCUSED_EPISODE 2 and lobbyEpisode 3 load the past trailer for
                // episode 2 and slide in the roadmap button.
                if (_currentEpi != UserData.FOCUSED_EPISODE)
                {
                    _currentEpi = UserData.FOCUSED_EPISODE;
                    if (UserData.FOCUSED_EPISODE < _bsUser.lobbyEpisode)
                    {
                        trailerHandler.BringPastTrailer(UserData.FOCUSED_EPISODE);
                        SingletonForGameObject<LobbyUIManager>.Instance.PastEpisodeUI(true);
                    }
                    else
                    {
                        trailerHandler.Initialize();
                    }
                }
                else
                {
                    // Same episode as before: the trailer is kept. Only its scale is set for a
                    // past episode, or its icons are shown again for the current one.
                    if (UserData.FOCUSED_EPISODE < _bsUser.lobbyEpisode)
                    {
                        trailerHandler.SetTrailerPastScale();
                        SingletonForGameObject<LobbyUIManager>.Instance.PastEpisodeUI(true);
                    }
                    else
                    {
                        trailerHandler.SetIconActive(true);
                    }
                }
            }
            else if (_sceneParam.state == SceneParamData.State.VISIT)
            {
                // A visit takes the user's episodeID as the shown episode, while the background
                // below still uses FOCUSED_EPISODE.
                _currentEpi = _bsUser.episodeID;
                // LobbyUIManager.Initialize builds the slide list, and every later ShowSlideShow
                // call depends on it.
                SingletonForGameObject<LobbyUIManager>.Instance.Initialize();
                trailerHandler.Initialize();
                SetLobbyBG();
            }
            else
            {
                trailerHandler.SetIconActive(true);
                SingletonForGameObject<LobbyUIManager>.Instance.uiTopCoinBar.SetValue(_bsUser.coin, true);
            }
            SingletonForGameObject<SceneTransitionManager>.Instance.isSceneReady = true;
        }

        /// <summary>
        /// Moves the trailer to the next episode, empties the select board and reloads the
        /// background for FOCUSED_EPISODE before marking the scene ready.
        /// </summary>
        public void StartNewEpisode()
        {
            trailerHandler.UpgradeToNextEpisode();
            SingletonForGameObject<LobbyUIManager>.Instance.ClearSelectBoard();
            SetLobbyBG();
            SingletonForGameObject<SceneTransitionManager>.Instance.isSceneReady = true;
        }

        /// <summary>
        /// The lobby camera and the lobby UI root are always switched together.
        /// </summary>
        private void SetLobbyCameraActive(bool isActive_)
        {
            SingletonForGameObject<Container>.Instance.lobbyCamera.gameObject.SetActive(isActive_);
            SingletonForGameObject<Container>.Instance.lobbyUI.SetActive(isActive_);

        }

        private void SetLobbyBGM()
        {
            SingletonForGameObject<SoundManager>.Instance.bgm.Play(E_BGM.st_bgm_lobby_default);
        }

        /// <summary>
        /// Picks the background sprite by FOCUSED_EPISODE and resets the scale to vecBGScale, which
        /// undoes any earlier SetLobbyScale zoom.
        /// </summary>
        private void SetLobbyBG()
        {

            Image backGroundImage = SingletonForGameObject<Container>.Instance.lobbyBGImg.gameObject.GetComponent<Image>();
            SingletonForGameObject<Container>.Instance.lobbyBGImg.gameObject.transform.localScale = vecBGScale;
            backGroundImage.sprite = SingletonForGameObject<CommonResource>.Instance.GetLobbyBackground(UserData.FOCUSED_EPISODE);
        }
        private void SetLobbyScale()
        {
            // After a 1 s delay, zooms the background by 3% over 2 s. It is run only when the
            // episode-start script finishes.
            SingletonForGameObject<Container>.Instance.lobbyBGImg.gameObject.transform.DOScale(1.03f * vecBGScale, 2f).SetDelay(1.0f);
        }

        public void EndScene()
        {
            SetLobbyCameraActive(false);
        }

        /// <summary>
        /// VISIT and EPI_UPGRADE count as arrivals from the loader. Every other state is a return
        /// from gameplay. The lobby music starts in both cases.
        /// </summary>
        public void OnSceneReady(SceneParamData param_)
        {
            if (param_.state == SceneParamData.State.VISIT || param_.state == SceneParamData.State.EPI_UPGRADE)
            {
                OnSceneReadyFromLoader();
            }
            else
            {
                OnSceneReadyFromOtherThanLoader();
            }

            SetLobbyBGM();
        }

        /// <summary>
        /// Hides the loading UI and then decides what to show. If the episode start hasn't been
        /// passed, it plays the start script. If every furniture item is opened but the end hasn't
        /// been passed, it plays the end script. Otherwise it slides in the lobby UI and sets
        /// _hasInit. Example: 5 of 5 items opened plays EPI_END, while 4 of 5 slides in the UI.
        /// While a script plays, the trailer icons are hidden.
        /// </summary>
        public void OnSceneReadyFromLoader()
        {
            SingletonForGameObject<Container>.Instance.loadingUI.SetActive(false);
            TrailerUserEpisodeSpec tueSpec = SingletonForGameObject<DataManager>.Instance.GetUserData().trailerUserData.GetEpisodeTrailer(UserData.FOCUSED_EPISODE);

            if (!tueSpec.hasPassedStart)
            {
                SingletonForGameObject<ScriptManager>.Instance.PlayScript(E_ScriptType.EPI_START, UserData.FOCUSED_EPISODE);
                trailerHandler.SetIconVisible(false);
            }
            else
            {
                if (!tueSpec.hasPassedEnd)
                {
                    int totalNum = SingletonForGameObject<DataManager>.Instance.GetSpecData().furnitureSpecData.GetEpisodeFurniture(UserData.FOCUSED_EPISODE).totalFurnitureNum;
                    int openedNum = tueSpec.GetOpenedFurnitureNum();

                    if (totalNum == openedNum)
                    {
                        SingletonForGameObject<ScriptManager>.Instance.PlayScript(E_ScriptType.EPI_END, UserData.FOCUSED_EPISODE);
                        trailerHandler.SetIconVisible(false);
                    }
                    else
                    {
                        SingletonForGameObject<LobbyUIManager>.Instance.PlayEffectVisitFromLoader(true);
                        _hasInit = true;
                    }
                }
                else
                {
                    SingletonForGameObject<LobbyUIManager>.Instance.PlayEffectVisitFromLoader(true);
                    _hasInit = true;
                }
            }

            // Runs whatever branch was taken above: when the user's episode is ahead of the lobby
            // episode, the maximum-trailer completion effect plays.
            if (_bsUser.episodeID > _bsUser.lobbyEpisode)
            {
                trailerHandler.MaxTrailerCompleteEffect();
            }
        }

        /// <summary>
        /// First applies the level result, then decides whether to slide in the lobby UI. The UI
        /// appears if the episode start hasn't been passed, if some furniture is still unopened, or
        /// if the ended episode equals max_episode. Otherwise it stays hidden.
        /// </summary>
        public void OnSceneReadyFromOtherThanLoader()
        {
            switch (_sceneParam.state)
            {
                case SceneParamData.State.CLEAR:
                    {
                        
                        
                        // A clear grants one life unless the free-charge lives are full. The
                        // full-life local push is set in either case.
                        if (!SingletonForGameObject<LifeManager>.Instance.IsFreeChargeMax())
                        {
                            SingletonForGameObject<LifeManager>.Instance.Increase(1);
                        }
                        Singleton<LocalPushManager>.Instance.SetLifeFullLocalPush();
                        GameClear();
                        break;
                    }
                case SceneParamData.State.FAIL:
                    {
                        GameFail();
                        break;
                    }
                case SceneParamData.State.OUT:
                    {
                        GameOut();
                        break;
                    }
            }


            TrailerUserEpisodeSpec tueSpec = SingletonForGameObject<DataManager>.Instance.GetUserData().trailerUserData.GetEpisodeTrailer(UserData.FOCUSED_EPISODE);

            if (!tueSpec.hasPassedStart)
            {
                SingletonForGameObject<LobbyUIManager>.Instance.ShowSlideShow(true);
            }
            else
            {
                if (!tueSpec.hasPassedEnd)
                {
                    int totalNum = SingletonForGameObject<DataManager>.Instance.GetSpecData().furnitureSpecData.GetEpisodeFurniture(UserData.FOCUSED_EPISODE).totalFurnitureNum;
                    int openedNum = tueSpec.GetOpenedFurnitureNum();

                    // Unlike the loader path, equal counts show nothing here. With 4 of 5 opened
                    // the UI slides in; with 5 of 5 it does not.
                    if (totalNum > openedNum)
                    {
                        SingletonForGameObject<LobbyUIManager>.Instance.ShowSlideShow(true);
                    }
                }
                else
                {
                    if (UserData.FOCUSED_EPISODE == SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.max_episode)
                    {
                        SingletonForGameObject<LobbyUIManager>.Instance.ShowSlideShow(true);
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the lobby UI for a cleared level and reports the clear events. It may then
        /// show an unlock popup before resetting game state for the next level.
        /// </summary>
        public void GameClear()
        {

            SingletonForGameObject<LobbyUIManager>.Instance.OnGameClear();
            SingletonForGameObject<AppEventManager>.Instance.LevelCompleted();
            SingletonForGameObject<AppEventManager>.Instance.LevelClearRatePercentage(true);

            //레벨 클리어시 아이템 언록 팝업 
            if (ItemDefinition.GetUnlockItemIDX(_bsUser.gid) > 0)
            {
                // The unlock lookup runs twice, once for the check and once for the popup, and
                // both use the current gid.
                PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.Show<PopupItemUnlocked>(E_Resource.PopupItemUnlocked).Set(ItemDefinition.GetUnlockItemIDX(_bsUser.gid), null);
            }
            
            GameConfig.InitGameStateOnLevelClear();
            

        }

        /// <summary>
        /// Only a player with zero lives is sent to the life shop after a failure.
        /// </summary>
        public void GameFail()
        {
            if (SingletonForGameObject<LifeManager>.Instance.currentLife == 0)
            {
                PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.Show<PopupLifeShop>(E_Resource.PopupLifeShop);
            }
        }

        /// <summary>
        /// Leaving a level is treated like a failure: the shop opens only at zero lives.
        /// </summary>
        public void GameOut()
        {
            if (SingletonForGameObject<LifeManager>.Instance.currentLife == 0)
            {
                PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.Show<PopupLifeShop>(E_Resource.PopupLifeShop);
            }
        }

        /// <summary>
        /// Stores the booster flag in GameState, where OnLoadLevelData copies it into the scene
        /// parameters. The trailer icon is released before the load starts.
        /// </summary>
        public void GameStart(int boosterFlag_)
        {
            SingletonForGameObject<GameState>.Instance.boosterFlag = boosterFlag_;
            trailerHandler.currentTrailer.OnBtnReleaseIcon();

            int gid = 0;
            // If the user's next level is not playable, the spec's max_level is loaded instead of
            // gid.
            if (_bsUser.CheckPlayable())
            {
                gid = _bsUser.gid;
            }
            else
            {
                gid = SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.max_level;
            }
            SingletonForGameObject<DataManager>.Instance.LoadLevelData(gid, OnLoadLevelData);
        }



        /// <summary>
        /// Loads the given level with boosters cleared. It skips the trailer and playability
        /// handling that GameStart does.
        /// </summary>
        public void GameStart2(int value)
        {
            SingletonForGameObject<GameState>.Instance.boosterFlag = 0;
            SingletonForGameObject<DataManager>.Instance.LoadLevelData(value, OnLoadLevelData );
        }


        /// <summary>
        /// A null result leaves the lobby unchanged. Otherwise it builds a START parameter,
        /// switches to the in-game scene and only then stops the lobby music.
        /// </summary>
        private void OnLoadLevelData(ResPacketLevelData levelData)
        {
            if (levelData != null)
            {
                SingletonForGameObject<GameState>.Instance.isConsoleTestGame = false;

                SceneParamData sceneParam = new SceneParamData();
                sceneParam.state = SceneParamData.State.START;
                sceneParam.levelData = levelData;
                sceneParam.boosterFlag = SingletonForGameObject<GameState>.Instance.boosterFlag;
                SingletonForGameObject<SceneTransitionManager>.Instance.ChangeScene(SceneType.E_INGAME, sceneParam);

                SingletonForGameObject<SoundManager>.Instance.bgm.Stop();
            }

        }
        #endregion

        #region from Lobby UI
        /// <summary>
        /// Opens the board for a new furniture index. If the board was hidden, it is now mid-tween,
        /// so SetTweenVisible ignores the hide request for it and only the lobby bars slide out.
        /// </summary>
        public void OnBuyFurniture(int idx)
        {
            SingletonForGameObject<LobbyUIManager>.Instance.ShowFurnitureSelectBoard(idx);
            SingletonForGameObject<LobbyUIManager>.Instance.SetFurnitureSelectMode(false);

        }

        /// <summary>
        /// Same as OnBuyFurniture, but opens an already built furniture item at the given type in
        /// change mode.
        /// </summary>
        public void OnChangeFurniture(int idx_, int type_)
        {
            SingletonForGameObject<LobbyUIManager>.Instance.ShowFurnitureSelectBoard(idx_, type_, false);
            SingletonForGameObject<LobbyUIManager>.Instance.SetFurnitureSelectMode(false);

        }
        #endregion

        #region from Lobby Trailer
        public void OnSelectFurniture(int furId, int typeId)
        {
            trailerHandler.OnSelectFurniture(furId,typeId);
        }

        /// <summary>
        /// Cancelling a purchase slides the lobby bars back in and cancels the trailer icon.
        /// </summary>
        public void OnCancleFurniture()
        {
            SingletonForGameObject<LobbyUIManager>.Instance.PlayEffectVisitFromLoader(true);
            trailerHandler.OnCancleIcon();
        }


        /// <summary>
        /// The price comes from the furniture spec of the user's episodeID and is charged before
        /// the purchase script plays. The icons stay hidden until OnFinishScript handles
        /// BUY_FURNITURE.
        /// </summary>
        public void OnConfirmFurniture(int currentID_)
        {
            int price = SingletonForGameObject<DataManager>.Instance.GetSpecData().furnitureSpecData.GetEpisodeFurniture(_bsUser.episodeID).GetFurniturePrice(currentID_);
            _bsUser.UpdateForBuyFurniture(price);
            trailerHandler.OnConfirmIcon();

            SingletonForGameObject<ScriptManager>.Instance.PlayScript(E_ScriptType.BUY_FURNITURE, _bsUser.episodeID, currentID_);


            trailerHandler.SetIconVisible(false);
        }
        /// <summary>
        /// For the current lobby episode, all bars slide back in. For a past episode, only the
        /// roadmap button returns.
        /// </summary>
        public void OnChangeFurniture(int currentID_)
        {
            trailerHandler.OnConfirmIcon();
            trailerHandler.SetIconVisible(true);
            if (_currentEpi == _bsUser.lobbyEpisode)
            {
                SingletonForGameObject<LobbyUIManager>.Instance.ShowSlideShow(true);
            }
            else
            {
                SingletonForGameObject<LobbyUIManager>.Instance.SetTweenVisible(true, SingletonForGameObject<LobbyUIManager>.Instance.uiBottomRoadmapBtn);
            }
        }

        /// <summary>
        /// Reverts the change on the trailer, then restores the UI in the same way as a confirmed
        /// change.
        /// </summary>
        public void OnChangeCancleFurniture()
        {
            trailerHandler.OnChangeCancelIcon();
            trailerHandler.SetIconVisible(true);
            if (_currentEpi == _bsUser.lobbyEpisode)
            {
                SingletonForGameObject<LobbyUIManager>.Instance.ShowSlideShow(true);
            }
            else
            {
                SingletonForGameObject<LobbyUIManager>.Instance.SetTweenVisible(true, SingletonForGameObject<LobbyUIManager>.Instance.uiBottomRoadmapBtn);
            }
        }

        /// <summary>
        /// Replays the start script of the user's current episode and hides the trailer icons while
        /// it runs.
        /// </summary>
        public void OnPlayScript()
        {
            SingletonForGameObject<ScriptManager>.Instance.PlayScript(E_ScriptType.EPI_START, _bsUser.episodeID);
            trailerHandler.SetIconVisible(false);
        }

        #endregion

        #region from Script Manager
        /// <summary>
        /// Continues the lobby flow after each script type; NONE and unknown types do nothing.
        /// </summary>
        public void OnFinishScript(E_ScriptType scriptType_)
        {

            switch (scriptType_)
            {
                case E_ScriptType.EPI_START:
                    {
                        // Skips the slide-in when the loader path already triggered it.
                        if (!_hasInit)
                        {
                            SingletonForGameObject<LobbyUIManager>.Instance.PlayEffectVisitFromLoader(true);
                        }
                        trailerHandler.currentTrailer.ShowStartTrailer();
                        SetLobbyScale();
                        SingletonForGameObject<LobbyUIManager>.Instance.ShowSlideShow(true,0.5f);
                        break;
                    }
                case E_ScriptType.EPI_END:
                    {
                        SingletonForGameObject<AppEventManager>.Instance.EpisodeCompleted();

                        // The new trailer data is created for _bsUser.episodeID as it stands after
                        // UpdateForEpisodeClear, so these two calls must keep this order. After
                        // that, data is synced and the roadmap opens with fromClear set.
                        _bsUser.UpdateForEpisodeClear();
                        SingletonForGameObject<DataManager>.Instance.GetUserData().trailerUserData.SetNewEpisodeTrailerData(_bsUser.episodeID);
                        SingletonForGameObject<DataSyncManager>.Instance.OnEpisodeCleared();
                        SingletonForGameObject<LobbyUIManager>.Instance.ShowSlideShow(false);
                        RoadmapSceneParam param_ = new RoadmapSceneParam();
                        param_.fromClear = true;

                        SingletonForGameObject<SceneTransitionManager>.Instance.ChangeScene(SceneType.E_ROADMAP, param_);
                        SingletonForGameObject<SoundManager>.Instance.bgm.Stop();
                        isTouchabled = true;
                        break;
                    }
                case E_ScriptType.BUY_FURNITURE:
                    {
                        trailerHandler.SetIconVisible(true);
                        int currentID_ = _bsUser.episodeID;


                        int totalNum = SingletonForGameObject<DataManager>.Instance.GetSpecData().furnitureSpecData.GetEpisodeFurniture(currentID_).totalFurnitureNum;
                        int openedNum = SingletonForGameObject<DataManager>.Instance.GetUserData().trailerUserData.GetEpisodeTrailer(currentID_).GetOpenedFurnitureNum();


                        // When this purchase opened the last item (for example 6 of 6), touches
                        // are blocked and the progress bar slides in after 0.5 s. Its completion
                        // callback then runs OnFurnitureFull.
                        if (totalNum == openedNum)
                        {
                            isTouchabled = false;
                            SingletonForGameObject<LobbyUIManager>.Instance.SetTweenVisible(true, SingletonForGameObject<LobbyUIManager>.Instance.uiBottomTrailerProgress, 0.5f, 0.5f);
                            SingletonForGameObject<LobbyUIManager>.Instance.uiBottomTrailerProgress.SetComplete(OnFurnitureFull);
                        }
                    }
                    break;
                case E_ScriptType.NONE:
                default:
                    {
                        break;
                    }

            }
        }

        /// <summary>
        /// Called back by the trailer progress bar once it completes. Plays the trailer completion
        /// effect and refreshes the coin bar.
        /// </summary>
        private void OnFurnitureFull()
        {
            trailerHandler.ShowCompleteEffect();
            SingletonForGameObject<LobbyUIManager>.Instance.OnBuyAllFurniture();
        }

        /// <summary>
        /// Shows the episode-complete popup. Its callback plays the end script, whose finish moves
        /// the player to the roadmap.
        /// </summary>
        public void OnEpisodeClear()
        {
            PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.Show<PopupEpisodeComplete>(E_Resource.PopupEpisodeComplete).Set(OnEpisodeUpgrade);
        }

        public void OnEpisodeUpgrade()
        {
            SingletonForGameObject<ScriptManager>.Instance.PlayScript(E_ScriptType.EPI_END, _bsUser.episodeID);
        }
        #endregion
    }

}

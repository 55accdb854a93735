/*
 * Runs one play session of a level, sharing its state through the GameState singleton. StartScene
 * sets the background, shows the in-game UI and camera, and parses the first game entry of the
 * received data. It then calls StandbyME, which fills GameState, applies the booster bits and
 * initializes UIIngame and GameEngine. Play begins only in StartME, which is reached from
 * OnSceneReady, RestartScene or the console loader. EndScene and ClearME tear down the engine, the
 * UI and the music. After a failed game, CustomShowStartPopupCompleted chooses between restarting,
 * reloading through DataManager and returning to the lobby.
 */
using UnityEngine;
using DorteRia;

public class IngameScene : SingletonForGameObject<IngameScene>
{
    public GameEngine GameEngine;
    public UIIngame UIIngame;

    /// <summary>
    /// Makes InitUI run the canvas lookup and camera binding once per object, even though StandbyME
    /// calls it on every start and restart.
    /// </summary>
    bool bInitUI = false;
    Vector3 vecBGScale = new Vector3(2.5f, 1.41f, 1f);

    void InitUI()
    {
        if (bInitUI) return;

        bInitUI = true;

        GameObject objCanvas = transform.Find("UICanvas").gameObject;
        objCanvas.transform.position = Vector3.zero;
        objCanvas.GetComponent<Canvas>().worldCamera = SingletonForGameObject<Container>.Instance.uiCamera.GetComponent<Camera>();
    }

    /// <summary>
    /// Must run before StartME. It writes the level, its collect targets and its gid into
    /// GameState, then initializes UIIngame before GameEngine, which receives this scene.
    /// </summary>
    void StandbyME(GameLevelData leveldata_, int boosterflag = 0)
    {
        InitUI();

        SingletonForGameObject<GameState>.Instance.leveldata = leveldata_;
        SingletonForGameObject<GameState>.Instance.collectTargets = leveldata_.GetCollectData();
        SingletonForGameObject<GameState>.Instance.CurrentLevel = leveldata_.gid;

        // Each booster is one bit of boosterflag. For example, 5 (binary 101) turns on booster_1
        // and booster_3 and leaves booster_2 off. Bits above the third are not read here.
        SingletonForGameObject<GameState>.Instance.booster_1 = (boosterflag >> 0) % 2 == 1;
        SingletonForGameObject<GameState>.Instance.booster_2 = (boosterflag >> 1) % 2 == 1;
        SingletonForGameObject<GameState>.Instance.booster_3 = (boosterflag >> 2) % 2 == 1;
        SingletonForGameObject<GameState>.Instance.boosterApplied = false;
        // The whole flag is handed to the user item data on every StandbyME call, restarts
        // included.
        SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.OnBoosterConsume(boosterflag);


        UIIngame.Init();
        GameEngine.Init(this);
    }

    void StartME()
    {
        // A life is taken on every StartME, so each restart also costs one unless
        // GameConfig.UNLIMITED_LIFE_MODE is set.
        if (!GameConfig.UNLIMITED_LIFE_MODE)
        {
            SingletonForGameObject<LifeManager>.Instance.Decrease(1);
        }
        Singleton<LocalPushManager>.Instance.SetLifeFullLocalPush();
        SingletonForGameObject<AppEventManager>.Instance.LevelStarted();
        GameConfig.InitGameStateOnLevelStart();

        GameEngine.StartLevel();
    }

    void ClearME()
    {
        GameEngine.Clear();
        UIIngame.Clear();

        SingletonForGameObject<SoundManager>.Instance.bgm.Stop();
    }

    public void EnableUI(bool enable)
    {
        UIIngame.SetEnable(enable);
    }
    public void EnableItemMode(bool enable)
    {
        UIIngame.SetEnableItemMode(enable);
    }

    public void StartScene(SceneParamData param_)
    {
        SetIngameBG();

        UIIngame.gameObject.SetActive(true);
        SingletonForGameObject<Container>.Instance.gameCamera.gameObject.SetActive(true);

        ResPacketLevelData levelData = param_.levelData;

        GameLevelData leveldata = new GameLevelData();
        // Only game[0] is parsed, and any further entries are ignored.
        leveldata.ParseTempData(levelData.game[0]);

        // The scene is marked ready here, but StartME is called later from OnSceneReady, whose
        // parameter is not read.
        SingletonForGameObject<SceneTransitionManager>.Instance.isSceneReady = true;

        StandbyME(leveldata, param_.boosterFlag);
    }

    public void EndScene()
    {
        UIIngame.gameObject.SetActive(false);
        SingletonForGameObject<Container>.Instance.gameCamera.gameObject.SetActive(false);

        ClearME();
    }

    public void OnSceneReady(SceneParamData param_)
    {
        StartME();
    }

    public void ForceToQuitGame()
    {
        if (GameEngine != null)
        {
            GameEngine.RequestOpenQuitPopup();
        }
    }

    public void ShopItemShopPopup(int idx_)
    {
        if (GameEngine != null)
        {
            GameEngine.RequestOpenItemPopup(idx_);
        }
    }

    /// <summary>
    /// With param_, the level is rebuilt from the new data through StartScene, which also resets
    /// background, UI and camera. Without it, the level stored in GameState is reused with its
    /// saved boosterFlag. StartME runs after either branch.
    /// </summary>
    public void RestartScene(SceneParamData param_ = null)
    {
        ClearME();
        if (param_ != null)
        {
            StartScene(param_);
        }
        else if (SingletonForGameObject<GameState>.Instance.leveldata != null)
        {
            StandbyME(SingletonForGameObject<GameState>.Instance.leveldata, SingletonForGameObject<GameState>.Instance.boosterFlag);
        }

        StartME();
    }

    public void CustomHandleQuitFaileGame()
    {
        PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.Show<PopupGameFail>(E_Resource.PopupGameFail).Set(CustomShowStartPopupCompleted);
    }

    public void CustomHandleQuitFaileGameBoard()
    {
        CustomShowStartPopupCompleted();
    }

    /// <summary>
    /// Handles the close of a failed game. In console test games, a requested retry restarts the
    /// stored level directly. Otherwise a retry needs a life left or unlimited mode and reloads the
    /// level data through DataManager. Every other path sends a FAIL state to the lobby.
    /// </summary>
    void CustomShowStartPopupCompleted()
    {
        if (SingletonForGameObject<GameState>.Instance.isConsoleTestGame)
        {
            if (SingletonForGameObject<GameState>.Instance.isRetryRequested == true)
            {
                // The flag is cleared before restarting, so a later call without a new request
                // goes to the lobby.
                SingletonForGameObject<GameState>.Instance.isRetryRequested = false;
                RestartScene();
            }
            else
            {
                SceneParamData param = new SceneParamData();
                param.state = SceneParamData.State.FAIL;
                SingletonForGameObject<SceneTransitionManager>.Instance.ChangeScene(SceneType.E_LOBBY, param);
            }
            return;
        }

        if (SingletonForGameObject<GameState>.Instance.isRetryRequested == true)
        {
            SingletonForGameObject<GameState>.Instance.isRetryRequested = false;

            if (SingletonForGameObject<LifeManager>.Instance.currentLife > 0 || SingletonForGameObject<LifeManager>.Instance.isUnlimitedMode == true)
            {
                // Retries the user's current gid when CheckPlayable passes, and otherwise falls
                // back to the spec max_level.
                int futureGid = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.CheckPlayable() == true
                              ? SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.gid
                              : SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.max_level;

                SingletonForGameObject<DataManager>.Instance.LoadLevelData(futureGid, OnLoadLevelData);
            }
            else
            {
                SceneParamData param = new SceneParamData();
                param.state = SceneParamData.State.FAIL;
                SingletonForGameObject<SceneTransitionManager>.Instance.ChangeScene(SceneType.E_LOBBY, param);
            }
        }
        else
        {
            SceneParamData param = new SceneParamData();
            param.state = SceneParamData.State.FAIL;
            SingletonForGameObject<SceneTransitionManager>.Instance.ChangeScene(SceneType.E_LOBBY, param);
        }
    }

    void OnLoadLevelData(ResPacketLevelData levelData)
    {
        // A null response ends the retry with neither a restart nor a scene change.
        if (levelData != null)
        {
            SceneParamData param = new SceneParamData();
            param.state = SceneParamData.State.START;
            param.levelData = levelData;
            param.boosterFlag = SingletonForGameObject<GameState>.Instance.boosterFlag;
            RestartScene(param);
        }
    }

    /// <summary>
    /// Scales the shared background image to vecBGScale and shows the lobby background of the
    /// focused episode.
    /// </summary>
    void SetIngameBG()
    {
        UnityEngine.UI.Image bgImage = SingletonForGameObject<Container>.Instance.ingameBGImg.gameObject.GetComponent<UnityEngine.UI.Image>();
        SingletonForGameObject<Container>.Instance.ingameBGImg.gameObject.transform.localScale = vecBGScale;
        bgImage.sprite = SingletonForGameObject<CommonResource>.Instance.GetLobbyBackground(UserData.FOCUSED_EPISODE);
    }

    public void ConsoleClear()
    {
        ClearME();
    }

    public void ConsoleLoadLevelFromRealDataBase(int level_)
    {
        ConsoleClear();

        Debug.Log("LOAD LEVEL = " + level_);
        NetRequestLevelData.Request(level_, ConsoleLoadLevelCallBack);
    }

    public void ConsoleLoadLevelCallBack(ResPacketLevelData res)
    {
        // Responses with no game entries are dropped before parsing.
        if (res == null || res.game == null || res.game.Count == 0) return;

        Debug.Log("LOAD COMPLETE");

        GameLevelData leveldata = new GameLevelData();
        leveldata.ParseTempData(res.game[0]);

        // Console loads use the default flag 0, so no booster is set and 0 is passed on to
        // OnBoosterConsume.
        StandbyME(leveldata);
        StartME();
    }
}

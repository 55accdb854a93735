/*
 * Runs the episode-select stage as a singleton. StartScene resets the curtains, background, list
 * and lights to their starting layout, OnSceneReady animates them in, and OnArrangeComplete hands
 * over to either the list's clear effect or normal input. PrepareEndScene reverses the staging,
 * and after 0.5 s OnBlockOut switches to the lobby scene. fromClear, which the episode cards read,
 * comes from the parameter given to StartScene, so it is only available after that call.
 */
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;

namespace DorteRia
{
  public class Roadmap : SingletonForGameObject<Roadmap>
  {
    public Camera roadMainCamera;
    public Camera roadUICamera;
    public GameObject goBottomLight;
    public GameObject goSpotLight;
    public GameObject goDarkBlocker;
    public GameObject goCurtainTop;
    public GameObject goCurtainLeft;
    public GameObject goCurtainRight;
    public GameObject goBackgroundStage;
    public GameObject goListContainer;
    public GameObject goSwipehandler;

    private RoadmapSceneParam _sceneParam;
    private SwipeHandler _swipeHandler;
    private ScrollList _scrollList;
    private SpriteRenderer _blockerRenderer;
    /// <summary>
    /// Resting depth of the dark blocker; StartScene restores it after PrepareEndScene moves the
    /// blocker to zero.
    /// </summary>
    private float blockerDepth;
    private bool _isQuit = false;
    private bool _isHome;

    /// <summary>
    /// The blocker's original colour, restored in each StartScene because PrepareEndScene fades the
    /// blocker to opaque.
    /// </summary>
    Color blockerColor = Color.black;

    public bool fromClear
    {
      get { return _sceneParam.fromClear; }
    }

    protected override void DorteRiaAwake()
    {
      base.DorteRiaAwake();
      _swipeHandler = goSwipehandler.GetComponent<SwipeHandler>();
      _scrollList = goSwipehandler.GetComponent<ScrollList>();
      _blockerRenderer = goDarkBlocker.GetComponent<SpriteRenderer>();
      Vector3 pos = goDarkBlocker.transform.localPosition;
      blockerDepth = pos.z;
      blockerColor = _blockerRenderer.color;
    }

    public void StartScene(BaseSceneParam param_)
    {
      _sceneParam = param_ as RoadmapSceneParam;
      SwitchLight(false);
      goDarkBlocker.transform.localPosition = blockerDepth * Utils.v3Depth;
      goCurtainTop.transform.localPosition = 140f * Utils.v3Up + Utils.v3Depth;
      goCurtainLeft.transform.localPosition = -300f * Utils.v3Right;
      goCurtainRight.transform.localPosition = 300f * Utils.v3Right;
      goBackgroundStage.transform.localPosition = -500f * Utils.v3Up + 9f * Utils.v3Depth;
      goListContainer.transform.localPosition = 1560 * Utils.v3Right + 50 * Utils.v3Depth;
      goListContainer.transform.localScale = Utils.v3One;
      _blockerRenderer.color = blockerColor;
      SingletonForGameObject<RoadmapUIManager>.Instance.SetReady();

      // Zero-based index of the card to centre. After a clear it is the card before the focused
      // episode, so FOCUSED_EPISODE 5 gives index 3 (episode 4); otherwise it is the focused
      // episode itself. Once episodeID passes max_episode, the focused episode is used in both
      // cases.
      int focus = SingletonForGameObject<Roadmap>.Instance.fromClear ? UserData.FOCUSED_EPISODE - 2 : UserData.FOCUSED_EPISODE - 1;
      if (SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.episodeID > SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.max_episode)
      {
        focus = UserData.FOCUSED_EPISODE - 1;
      }
      _scrollList.SetReady(focus);
      SingletonForGameObject<SceneTransitionManager>.Instance.isSceneReady = true;
    }

    public void EndScene()
    {
      _scrollList.HideCenterThreeItem();
    }


    /// <summary>
    /// Staggered entrance: the side curtains close by 1.5 s, the top curtain drops by 2.5 s and the
    /// list lands by 3 s, so OnArrangeComplete at 3.5 s runs after every tween.
    /// </summary>
    public void OnSceneReady()
    {
      goCurtainLeft.transform.DOLocalMoveX(0f, 1f).SetDelay(0.5f);
      goCurtainRight.transform.DOLocalMoveX(0f, 1f).SetDelay(0.5f);
      goBackgroundStage.transform.DOLocalMoveY(0f, 0.7f);
      goListContainer.transform.DOLocalMoveX(0f, 1f).SetDelay(2f).SetEase(Ease.OutBack);
      goCurtainTop.transform.DOLocalMoveY(0f, 1f).SetDelay(1.5f).SetEase(Ease.OutBack);
      SingletonForGameObject<RoadmapUIManager>.Instance.ShowUIButton(true);
      SingletonForGameObject<SoundManager>.Instance.bgm.Play(E_BGM.st_bgm_prologue);
      Invoke("OnArrangeComplete", 3.5f);
    }

    private void OnArrangeComplete()
    {
      SwitchLight(true);
      if (_sceneParam.fromClear)
      {
        OnShowClearEffect();
      }
      else
      {
        OnInputReady();
      }
    }

    private void OnShowClearEffect()
    {
      _scrollList.ShowClearEffect();
    }

    public void OnInputReady()
    {
      SingletonForGameObject<RoadmapUIManager>.Instance.SetInputBlocker(false);
      _swipeHandler.isAvailable = true;
      _scrollList.ShowCurrentButton();
    }

    /// <summary>
    /// Blocks input and swiping first so nothing new starts during the exit; isQuit also hides the
    /// current button. OnBlockOut fires after 0.5 s, while the curtain, fade and scale tweens are
    /// still running.
    /// </summary>
    public void PrepareEndScene(bool isQuit_, bool isHome_ = false)
    {
      SingletonForGameObject<RoadmapUIManager>.Instance.SetInputBlocker(true);
      _swipeHandler.isAvailable = false;
      _isQuit = isQuit_;
      _isHome = isHome_;
      goDarkBlocker.transform.localPosition = Utils.v3Zero;
      SwitchLight(false);
      if (_isQuit)
      {
        _scrollList.HideCurrentButton();
      }
      goCurtainLeft.transform.DOLocalMoveX(-1000f, 1f).SetDelay(0.4f);
      goCurtainRight.transform.DOLocalMoveX(1000f, 1f).SetDelay(0.4f);
      goCurtainTop.transform.DOLocalMoveY(140f, 0.5f).SetEase(Ease.OutCubic);
      _blockerRenderer.DOFade(1f, 1.2f).SetDelay(0.5f);
      goListContainer.transform.DOScale(0.9f, 1.5f).SetDelay(0.5f);
      goListContainer.transform.DOLocalMoveY(20f, 1.5f).SetDelay(0.5f);
      SingletonForGameObject<RoadmapUIManager>.Instance.ShowUIButton(false);
      _scrollList.OnEndScene();
      Invoke("OnBlockOut", 0.5f);
    }

    private void OnBlockOut()
    {
      SceneParamData param = new SceneParamData();
      param.fromScene = SceneType.E_ROADMAP;
      // The lobby opens in the trailer state until the focused episode's trailer has passed its
      // start, and in the main state after that.
      param.isQuit = !DataManager.Instance.GetUserData().trailerUserData.GetEpisodeTrailer(UserData.FOCUSED_EPISODE).hasPassedStart;
      TrailerUserEpisodeSpec trailerUserEpisodeSpec = DataManager.Instance.GetUserData().trailerUserData.GetEpisodeTrailer(UserData.FOCUSED_EPISODE);
      param.state = (trailerUserEpisodeSpec.hasPassedStart == false ? SceneParamData.State.E_LOBBY_TRAILER : SceneParamData.State.E_LOBBY_MAIN);
      SingletonForGameObject<SceneTransitionManager>.Instance.ChangeScene(SceneType.E_LOBBY, param);
      SingletonForGameObject<SoundManager>.Instance.bgm.Stop();
    }

    /// <summary>
    /// The dark blocker is always in the opposite state to the two lights.
    /// </summary>
    private void SwitchLight(bool isOn_)
    {
      goDarkBlocker.SetActive(!isOn_);
      goSpotLight.SetActive(isOn_);
      goBottomLight.SetActive(isOn_);
    }
  }
}

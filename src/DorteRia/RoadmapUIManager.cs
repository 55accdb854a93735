/*
 * Moves the roadmap's Quit, Filmography and Challenge buttons between their home positions and
 * off-screen, and toggles a full-screen input blocker. SetReady must run before ShowUIButton or
 * SetReadyPosition, because it caches the transforms and home positions. Quit and Home both end
 * the scene through Roadmap.PrepareEndScene.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace DorteRia
{
  public class RoadmapUIManager : SingletonForGameObject<RoadmapUIManager>
  {
    public GameObject btnQuit;
    public GameObject btnHome;
    public GameObject btnFilmography;
    public GameObject btnChallenge;
    public GameObject inputBlocker;

    Transform quitTrans;
    Transform filmoTrans;
    Transform challengeTrans;

    bool _hasInit = false;
    Vector3 quitPos = Utils.v3Zero;
    Vector3 filmoPos = Utils.v3Zero;
    Vector3 challengePos = Utils.v3Zero;

    public void SetReady()
    {
      // Home positions are cached only on the first call, so later calls still measure offsets
      // from the true home and not from a shifted position. The guard also keeps the listeners
      // from being added twice.
      if (!_hasInit)
      {
        _hasInit = true;
        btnQuit.GetComponent<Button>().onClick.AddListener(OnBtnQuit);
        btnHome.GetComponent<Button>().onClick.AddListener(OnBtnHome);
        quitTrans = btnQuit.transform;
        filmoTrans = btnFilmography.transform;
        challengeTrans = btnChallenge.transform;
        quitPos = quitTrans.localPosition;
        filmoPos = filmoTrans.localPosition;
        challengePos = challengeTrans.localPosition;
      }
      SetReadyPosition();
      SetInputBlocker(true);
    }

    public void SetInputBlocker(bool isblocking_)
    {
      inputBlocker.SetActive(isblocking_);
    }

    /// <summary>
    /// Uses the same offsets as ShowUIButton's hidden state: Quit 360 to the left, and the other
    /// two 140 up.
    /// </summary>
    public void SetReadyPosition()
    {
      quitTrans.localPosition = quitPos + -360f * Utils.v3Right;
      filmoTrans.localPosition = filmoPos + 140f * Utils.v3Up;
      challengeTrans.localPosition = challengePos + 140f * Utils.v3Up;
    }

    /// <summary>
    /// Showing returns the buttons home, with a bounce for the top two after 1.5 s. Hiding moves
    /// them back out, the top two at once and faster.
    /// </summary>
    public void ShowUIButton(bool isShow_)
    {
      float movePosX = isShow_ ? 0 : -360;
      float movePosY = isShow_ ? 0 : 140;
      float delaySec1 = isShow_ ? 0.5f : 0.5f;
      float delaySec2 = isShow_ ? 1.5f : 0f;

      quitTrans.DOLocalMoveX(quitPos.x + movePosX, 1f).SetDelay(delaySec1);
      filmoTrans.DOLocalMoveY(filmoPos.y + movePosY, isShow_ ? 1f : 0.5f).SetDelay(delaySec2).SetEase(isShow_ ? Ease.OutBack : Ease.OutCubic);
      challengeTrans.DOLocalMoveY(challengePos.y + movePosY, isShow_ ? 1f : 0.5f).SetDelay(delaySec2).SetEase(isShow_ ? Ease.OutBack : Ease.OutCubic);
    }

    void OnBtnQuit()
    {
      SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
      // Focuses the lobby episode and passes isQuit false, so the current card's button stays as
      // it is.
      UserData.FOCUSED_EPISODE = DataManager.Instance.GetUserData().basicUserData.lobbyEpisode;
      Roadmap.Instance.PrepareEndScene(false, false);
    }

    void OnBtnHome()
    {
      SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
      // Passes isQuit and isHome as true and leaves the focused episode unchanged.
      Roadmap.Instance.PrepareEndScene(true, true);
    }

    void OnBtnFilmography()
    {

    }

    void OnBtnChallenge()
    {

    }
  }
}

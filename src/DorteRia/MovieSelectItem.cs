/*
 * Drives one episode card in a scrolling list. It loads the card's portraits and poster and sets
 * the card's look from the user's progress. It also scales and spreads the card's two figures as
 * the card nears the centre, and plays the clear and unlock animations. The base SetData fixes
 * idx, SetCharacter then loads the art once, and SetDisplay picks myStatus; SetButtonDisplay,
 * SetScale and OnBtnWatch all read myStatus afterwards. Episode numbers are one-based and always
 * computed as idx + 1. The Watch button records the episode in UserData.FOCUSED_EPISODE and then
 * hands control to Roadmap.PrepareEndScene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DorteRia
{
  public class MovieSelectItem : ScrollListItem
  {
    public GameObject actressContainer;
    public GameObject partnerContainer;
    public GameObject bgContainer;
    public GameObject goAward;
    public Button btnWatch;
    public GameObject goBtnEnter;
    public GameObject goBtnLock;
    public GameObject tfComingSoon;
    public SpriteRenderer awardBlocker;
    public GameObject goLock;
    public GameObject cursorContainer;
    /// <summary>
    /// Invoked with no arguments after an accepted Watch tap, once PrepareEndScene has started the
    /// exit.
    /// </summary>
    public Action OnSelected = null;

    private readonly Color _greyColor = new Color(160f, 160f, 160f);
    private readonly Vector3 _scaleReverseX = new Vector3(-1f, 1f, 1f);

    /// <summary>
    /// Card states held in myStatus; only CLEARED and CURRENT let the Watch button proceed.
    /// </summary>
    private const int STATUS_CURRENT_EPI = 0;
    private const int STATUS_LOCKED_EPI = 1;
    private const int STATUS_CLEARED_EPI = 2;
    private const int STATUS_COMINGSOON_EPI = 3;

    private int myStatus = 0;
    private bool _hasInit = false;
    private Transform _actressTrans;
    private Vector3 _actressPos;
    private SpriteRenderer _actressRenderer;
    private Transform _partnerTrans;
    private Vector3 _partnerPos;
    private SpriteRenderer _partnerRenderer;
    /// <summary>
    /// Partner tints: half-transparent black while locked and opaque white otherwise; the unlock
    /// tint is also used for the actress.
    /// </summary>
    private Color _partnerLockColor;
    private Color _partnerUnlockColor;
    private CanvasGroup _buttonGroup;
    /// <summary>
    /// Once the clear animation has run, SetScale lays the card out as cleared (mirrored spread).
    /// </summary>
    private bool _onClearEffect = false;
    /// <summary>
    /// Set when this card was unlocked by OnOpenEpisode; passed to PrepareEndScene as its first
    /// argument on Watch.
    /// </summary>
    private bool _isNewEpisode = false;
    /// <summary>
    /// Card's resting x, captured in SetDisplay; OnOtherItemSelected slides the card relative to
    /// it.
    /// </summary>
    private float homePosX = 0f;
    /// <summary>
    /// Firework effect, created on first use and reused by both the clear and unlock animations.
    /// </summary>
    private GameObject _eff = null;


    /// <summary>
    /// Caches transforms, renderers and the figures' resting positions. SetScale always offsets
    /// from these saved positions, so they must be read before any scaling moves the figures.
    /// </summary>
    private void Awake()
    {
      _actressTrans = actressContainer.transform;
      _partnerTrans = partnerContainer.transform;

      _actressPos = _actressTrans.localPosition;
      _partnerPos = _partnerTrans.localPosition;

      _actressRenderer = actressContainer.GetComponent<SpriteRenderer>();
      _partnerRenderer = partnerContainer.GetComponent<SpriteRenderer>();

      _partnerLockColor = Color.black; _partnerLockColor.a = 0.5f;
      _partnerUnlockColor = Color.white; _partnerUnlockColor.a = 1f;

      _buttonGroup = btnWatch.gameObject.GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// Waits one frame, then fills both figure sprites for episode idx + 1 and instantiates that
    /// episode's poster under bgContainer.
    /// </summary>
    IEnumerator Snapshot()
    {
      yield return null;
      Sprite actress = CaptureTextureManager.Instance.GetActressTextureByEpi(base.idx + 1);
      _actressRenderer.sprite = actress;
      Sprite partner = CaptureTextureManager.Instance.GetActorTextureByEpi(base.idx + 1);
      _partnerRenderer.sprite = partner;

      // Builds the poster resource name from the three-digit episode number, then converts it to
      // an E_Resource value by name.
      string name = Utility.UseStringBuilder("poster_ep{0}", Utils.GetIntFormatToThreeDigitString(base.idx + 1));

      E_Resource resource_enum;
      Utility.TryConvertEnumToEnum<E_Resource>(name, out resource_enum);

      GameObject bgObject = GameObject.Instantiate(ResourceManager.Instance.Get(resource_enum), Utils.v3Zero, Utils.defaultRotation);
      // Reparented first, then scale and position are reset so the poster sits at the container's
      // origin at unit scale.
      bgObject.transform.SetParent(bgContainer.transform);
      bgObject.transform.localScale = Utils.v3One;
      bgObject.transform.localPosition = Utils.v3Zero;
    }

    public override void SetData(int idx_)
    {
      base.SetData(idx_);
    }

    /// <summary>
    /// Does its work only once and only after SetData. Episodes beyond max_episode get the shared
    /// coming-soon poster instead of portraits. The Watch listener is added here, so the _hasInit
    /// guard also prevents duplicate listeners.
    /// </summary>
    public void SetCharacter()
    {
      if (!_hasInit && hasSetData)
      {
        if (base.idx + 1 <= DataManager.Instance.GetSpecData().optionSpecData.max_episode)
        {
          StartCoroutine("Snapshot");
        }
        else
        {
          GameObject bgObject = GameObject.Instantiate(ResourceManager.Instance.Get(E_Resource.poster_coming), Utils.v3Zero, Utils.defaultRotation);
          bgObject.transform.SetParent(bgContainer.transform);
          bgObject.transform.localScale = Utils.v3One;
          bgObject.transform.localPosition = Utils.v3Zero;
        }

        btnWatch.onClick.AddListener(OnBtnWatch);

        _hasInit = true;
      }
    }

    /// <summary>
    /// Chooses myStatus by comparing this episode with the saved episodeID and max_episode, then
    /// applies the matching layout.
    /// </summary>
    public void SetDisplay()
    {
      homePosX = this.gameObject.transform.localPosition.x;

      int currentEpisode = DataManager.Instance.GetUserData().basicUserData.episodeID;
      int maxEpisode = DataManager.Instance.GetSpecData().optionSpecData.max_episode;
      bool specialFlag = false;
      // After a clear, the card just before episodeID is shown as current, and the card at
      // episodeID is shown as locked or coming soon. For example, episodeID 5 makes episode 4
      // current and episode 5 locked. The clear and open animations then move these two cards on
      // from these starting states.
      if (Roadmap.Instance.fromClear)
      {
        if (base.idx + 1 == currentEpisode - 1)
        {
          specialFlag = true;
          myStatus = STATUS_CURRENT_EPI;
          SetCurrentEpisode();
        }
        else if (base.idx + 1 == currentEpisode)
        {
          myStatus = STATUS_LOCKED_EPI;
          specialFlag = true;
          if (base.idx + 1 > maxEpisode)
          {
            myStatus = STATUS_COMINGSOON_EPI;
            SetComingSoonEpisode();
          }
          else
          {
            SetLockedEpisode();
          }
        }
      }
      // Checked in order: below episodeID is cleared, above max_episode is coming soon, equal to
      // episodeID is current, and anything else is locked. For example, with episodeID 3 and max
      // 10, episodes 1–2 are cleared, 3 is current, 4–10 are locked and 11 onwards are coming
      // soon.
      if (!specialFlag)
      {
        if (base.idx + 1 < currentEpisode)
        {
          myStatus = STATUS_CLEARED_EPI; SetClearedEpisode();
        }
        else if (base.idx + 1 > maxEpisode)
        {
          myStatus = STATUS_COMINGSOON_EPI;
          SetComingSoonEpisode();
        }
        else if (base.idx + 1 == currentEpisode)
        {
          myStatus = STATUS_CURRENT_EPI;
          SetCurrentEpisode();
        }
        else
        {
          myStatus = STATUS_LOCKED_EPI;
          SetLockedEpisode();
        }
      }

      SetButtonDisplay();
      SetButtonVisible(false);
    }

    /// <summary>
    /// Cleared layout: the partner is mirrored instead of the actress, both figures are fully lit,
    /// and the award and its blocker are shown.
    /// </summary>
    void SetClearedEpisode()
    {
      actressContainer.transform.localScale = Utils.v3One;
      partnerContainer.transform.localScale = _scaleReverseX;
      _actressRenderer.color = _partnerUnlockColor;
      _partnerRenderer.color = _partnerUnlockColor;
      tfComingSoon.SetActive(false);
      awardBlocker.gameObject.SetActive(true);
      goAward.SetActive(true);
      goAward.GetComponent<CanvasGroup>().alpha = 1f;
      goBtnEnter.SetActive(true);
      goBtnLock.SetActive(false);
      goLock.SetActive(false);
    }

    void SetCurrentEpisode()
    {
      actressContainer.transform.localScale = _scaleReverseX;
      partnerContainer.transform.localScale = Utils.v3One;
      _actressRenderer.color = _partnerUnlockColor;
      _partnerRenderer.color = _partnerUnlockColor;
      tfComingSoon.SetActive(false);
      awardBlocker.gameObject.SetActive(false);
      goAward.SetActive(false);
      goBtnEnter.SetActive(true);
      goBtnLock.SetActive(false);
      goLock.SetActive(false);
    }

    /// <summary>
    /// Hides both figures and leaves the button icons as they were; SetButtonVisible refuses to
    /// show the button for these episodes.
    /// </summary>
    void SetComingSoonEpisode()
    {
      actressContainer.SetActive(false);
      partnerContainer.SetActive(false);
      tfComingSoon.SetActive(true);
      awardBlocker.gameObject.SetActive(false);
      goAward.SetActive(false);
      goLock.SetActive(false);
    }

    /// <summary>
    /// The actress is drawn solid black and the partner half-dark, with the lock icons in place of
    /// the enter icon.
    /// </summary>
    void SetLockedEpisode()
    {
      actressContainer.transform.localScale = _scaleReverseX;
      partnerContainer.transform.localScale = Utils.v3One;
      _actressRenderer.color = Color.black;
      _partnerRenderer.color = _partnerLockColor;
      tfComingSoon.SetActive(false);
      awardBlocker.gameObject.SetActive(false);
      goAward.SetActive(false);
      goBtnEnter.SetActive(false);
      goBtnLock.SetActive(true);
      goLock.SetActive(true);
    }


    protected override void OnItemSelected()
    {
      SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
    }

    /// <summary>
    /// Slides this card 500 units away from the centre card over 0.5 s: to the right if its index
    /// is higher, otherwise to the left.
    /// </summary>
    protected override void OnOtherItemSelected(int centerItemIdx_)
    {
      int dir = base.idx > centerItemIdx_ ? 1 : -1;
      DG.Tweening.ShortcutExtensions.DOLocalMoveX(this.gameObject.transform, homePosX + 500 * dir, 0.5f);
    }

    /// <summary>
    /// Takes a focus amount, clamped below at 0, and grows the card to 1 + 0.2·scale_, taking the
    /// extra back off along Utils.v3Depth. The figures spread 30·(1 − scale_) from rest, in
    /// opposite directions for cleared cards to match their mirrored layout. Non-cleared cards also
    /// shift the actress by −10 along v3Right. For example, scale_ 0.5 gives scale 1.1 and a
    /// 15-unit spread, so a non-cleared actress ends at +15 − 10 = +5.
    /// </summary>
    public void SetScale(float scale_)
    {
      if (scale_ < 0f)
      {
        scale_ = 0f;
      }
      float scale = scale_ * 0.2f + 1f;
      this.gameObject.transform.localScale = scale * Utils.v3One - (scale - 1f) * Utils.v3Depth;
      int scaleFactor = (myStatus == STATUS_CLEARED_EPI || _onClearEffect) ? 0 : -10;
      if (myStatus == STATUS_CLEARED_EPI || _onClearEffect)
      {
        _actressTrans.localPosition = _actressPos - (1f - scale_) * 30f * Utils.v3Right + scaleFactor * Utils.v3Right;
        _partnerTrans.localPosition = _partnerPos + (1f - scale_) * 30f * Utils.v3Right;
      }
      else
      {
        _actressTrans.localPosition = _actressPos + (1f - scale_) * 30f * Utils.v3Right + scaleFactor * Utils.v3Right;
        _partnerTrans.localPosition = _partnerPos - (1f - scale_) * 30f * Utils.v3Right;
      }

    }

    /// <summary>
    /// Never shows the button for episodes beyond max_episode, but always allows hiding it.
    /// </summary>
    public void SetButtonVisible(bool isShow_)
    {
      if (base.idx + 1 > DataManager.Instance.GetSpecData().optionSpecData.max_episode && isShow_)
        return;

      btnWatch.gameObject.SetActive(isShow_);
    }

    public Vector3 GetBtnPosition()
    {
      return btnWatch.gameObject.transform.position;
    }

    /// <summary>
    /// Ignores taps on locked and coming-soon cards. FOCUSED_EPISODE is set before PrepareEndScene
    /// because OnBlockOut reads it 0.5 s later.
    /// </summary>
    void OnBtnWatch()
    {
      if (myStatus != STATUS_CLEARED_EPI && myStatus != STATUS_CURRENT_EPI)
        return;

      UserData.FOCUSED_EPISODE = base.idx + 1;
      Roadmap.Instance.PrepareEndScene(_isNewEpisode);
      SetButtonVisible(false);
      OnSelected();
    }

    public void OnClearEpisode()
    {
      StartCoroutine("EpisodeClearStep");
    }

    private void OnParticleComplete()
    {
      _eff.SetActive(false);
    }

    /// <summary>
    /// Fades both figures out over 0.3 s and swaps them into the cleared layout at rest while
    /// invisible. It then fades them back, plays the firework and sound, and after 1 s fades in the
    /// award and its blocker. myStatus becomes cleared only at the end, so a Watch tap during the
    /// sequence still sees the earlier status.
    /// </summary>
    IEnumerator EpisodeClearStep()
    {
      _onClearEffect = true;
      _actressRenderer.DOFade(0f, 0.3f);
      _partnerRenderer.DOFade(0f, 0.3f);
      yield return YieldInstructionCache.WaitForSeconds(0.3f);
      _actressTrans.localPosition = _actressPos;
      _partnerTrans.localPosition = _partnerPos;
      actressContainer.transform.localScale = Utils.v3One;
      partnerContainer.transform.localScale = _scaleReverseX;
      _actressRenderer.DOFade(1f, 0.3f);
      _partnerRenderer.DOFade(1f, 0.3f);

      if (_eff == null)
      {
        _eff = GameObject.Instantiate(ResourceManager.Instance.Get(E_Resource.eff_firework_style), Utils.v3Zero, Utils.defaultRotation);
      }
      _eff.transform.SetParent(this.gameObject.transform);
      _eff.transform.localPosition = Utils.v3Zero;
      _eff.SetActive(true);
      AnimationPlayer.PlayParticleSystem(_eff.GetComponent<ParticleSystem>(), OnParticleComplete);
      SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_level_mission_clear);

      yield return YieldInstructionCache.WaitForSeconds(1f);

      // Alpha is zeroed before activation so the blocker does not appear at its previous opacity
      // before fading to 0.5.
      Color blockerColor = awardBlocker.color; blockerColor.a = 0f;
      awardBlocker.color = blockerColor;
      awardBlocker.gameObject.SetActive(true);
      awardBlocker.DOFade(0.5f, 1f);

      goAward.GetComponent<CanvasGroup>().alpha = 0f;
      goAward.SetActive(true);
      goAward.GetComponent<CanvasGroup>().DOFade(1f, 1f);
      myStatus = STATUS_CLEARED_EPI;
      _onClearEffect = true;
    }

    /// <summary>
    /// Unlocks the card: fades out the lock, tints both figures white over 1 s, and when the
    /// partner tween finishes promotes the card to current. Episodes beyond max_episode only hide
    /// the button.
    /// </summary>
    public void OnOpenEpisode()
    {
      int maxEpisode = DataManager.Instance.GetSpecData().optionSpecData.max_episode;
      if (base.idx + 1 > maxEpisode)
      {
        SetButtonVisible(false);
        return;
      }

      _isNewEpisode = true;
      goLock.GetComponent<Image>().DOFade(0f, 0.5f);
      _actressRenderer.DOColor(Color.white, 1f);
      _partnerRenderer.DOColor(Color.white, 1f).OnComplete(OnOpenEpisodeComplete);

      if (_eff == null)
      {
        _eff = GameObject.Instantiate(ResourceManager.Instance.Get(E_Resource.eff_firework_style), Utils.v3Zero, Utils.defaultRotation);
      }
      _eff.transform.SetParent(this.gameObject.transform);
      _eff.transform.localPosition = Utils.v3Zero;
      _eff.SetActive(true);
      AnimationPlayer.PlayParticleSystem(_eff.GetComponent<ParticleSystem>(), OnParticleComplete);
      SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_level_mission_clear);
    }

    void OnOpenEpisodeComplete()
    {
      myStatus = STATUS_CURRENT_EPI;
      SetButtonDisplay();
    }

    /// <summary>
    /// Cleared and current share the same enabled look. Every other status only disables the
    /// button, leaving alpha and icons as the Set…Episode methods set them.
    /// </summary>
    void SetButtonDisplay()
    {
      switch (myStatus)
      {
        case STATUS_CLEARED_EPI:
          _buttonGroup.alpha = 1f;
          btnWatch.interactable = true;
          goBtnEnter.SetActive(true);
          goBtnLock.SetActive(false);
          goLock.SetActive(false);
          break;
        case STATUS_CURRENT_EPI:
          _buttonGroup.alpha = 1f;
          btnWatch.interactable = true;
          goBtnEnter.SetActive(true);
          goBtnLock.SetActive(false);
          goLock.SetActive(false);
          break;
        default:
          btnWatch.interactable = false;
          break;
      }
    }
  }

}

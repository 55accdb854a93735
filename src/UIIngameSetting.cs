/*
 * Controls the in-game settings popup. The main button opens or closes a panel above a dimming
 * blocker, the BGM and SFX toggles flip the matching SoundManager flags and swap their icons, and
 * quit asks IngameScene to end the game. Init attaches the listeners, reads the current sound
 * state and leaves the buttons disabled; Clear detaches those same listeners, so the two should
 * run as a pair. Open and Close show or hide the panel, start or stop its DOTween tweens and tell
 * GameState.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIIngameSetting : MonoBehaviour
{
    Color blockerColor = new Color(0f, 0f, 0f, 0.4f);
    public GameObject mainPanel;

    public Image blocker;
    public Button btnBlocker;
    public Button btnMain;

    public Button btnBgm;
    public GameObject imageBGMOn;
    public GameObject imageBGMOff;
    bool _bBGMEnalbed = true;

    public Button btnSFX;
    public GameObject imageSFXOn;
    public GameObject imageSFXOff;
    bool _bSFXEnalbed = true;

    public Button btnHelp;
    public Button btnQuit;

    bool _bOpened = false;

    Tweener _panelTweener = null;
    Tweener _blockerTweener = null;

    public float overshoot = 1.1f;

    public UIIngameSetting()
    {
    }

    // //////////////// Start : API

    public void SetEnable(bool enable)
    {
        // Turns the Button components on or off; btnBlocker is not touched, so a click on the
        // blocker can still close an open panel. SetEnableItemMode does exactly the same thing.
        btnMain.enabled = enable;
        btnBgm.enabled = enable;
        btnSFX.enabled = enable;
        btnQuit.enabled = enable;
    }

    public void SetEnableItemMode(bool enable)
    {
        btnMain.enabled = enable;
        btnBgm.enabled = enable;
        btnSFX.enabled = enable;
        btnQuit.enabled = enable;
    }

    public void Init()
    {
        // The panel and blocker start hidden, and the buttons stay disabled until something calls
        // SetEnable(true).
        _bOpened = false;

        mainPanel.SetActive(_bOpened);
        blocker.gameObject.SetActive(_bOpened);

        blockerColor = new Color(0f, 0f, 0f, 130f);

        btnBlocker.onClick.AddListener(OnBlockerButton);
        btnMain.onClick.AddListener(OnMainButton);
        btnBgm.onClick.AddListener(OnBGMButton);
        btnSFX.onClick.AddListener(OnSFXButton);
        btnQuit.onClick.AddListener(OnQuitButton);

        SetCurrentData();

        SetEnable(false);
    }

    void SetCurrentData()
    {
        _bBGMEnalbed = DorteRia.SingletonForGameObject<DorteRia.SoundManager>.Instance.isBGMOn;
        _bSFXEnalbed = DorteRia.SingletonForGameObject<DorteRia.SoundManager>.Instance.isSFXOn;

        imageBGMOn.SetActive(_bBGMEnalbed);
        imageBGMOff.SetActive(!_bBGMEnalbed);

        imageSFXOn.SetActive(_bSFXEnalbed);
        imageSFXOff.SetActive(!_bSFXEnalbed);
    }

    public void Clear()
    {
        btnBlocker.onClick.RemoveListener(OnBlockerButton);
        btnMain.onClick.RemoveListener(OnMainButton);
        btnBgm.onClick.RemoveListener(OnBGMButton);
        btnSFX.onClick.RemoveListener(OnSFXButton);
        btnQuit.onClick.RemoveListener(OnQuitButton);
    }
    // //////////////// End : API

    void OnBlockerButton()
    {
        // A blocker click does nothing unless the panel is open.
        if (!_bOpened) return;
        _bOpened = false;

        Close();
    }

    void OnMainButton()
    {
        // Flips the open state and then opens or closes; Open and Close also set _bOpened
        // themselves.
        _bOpened = !_bOpened;

        if (_bOpened) Open();
        else Close();

        DorteRia.SingletonForGameObject<DorteRia.SoundManager>.Instance.sfx.Play(DorteRia.E_SFX.st_sfx_common_button_tap);
    }

    void OnQuitButton()
    {
        DorteRia.SingletonForGameObject<IngameScene>.Instance.ForceToQuitGame();

        DorteRia.SingletonForGameObject<DorteRia.SoundManager>.Instance.sfx.Play(DorteRia.E_SFX.st_sfx_common_button_tap);

        Close();
    }

    void OnSFXButton()
    {
        // The local flag and the SoundManager flag are each flipped on their own, so they agree
        // only if SetCurrentData synced them at Init.
        _bSFXEnalbed = !_bSFXEnalbed;

        imageSFXOn.SetActive(_bSFXEnalbed);
        imageSFXOff.SetActive(!_bSFXEnalbed);

        DorteRia.SingletonForGameObject<DorteRia.SoundManager>.Instance.isSFXOn = !DorteRia.SingletonForGameObject<DorteRia.SoundManager>.Instance.isSFXOn;
        DorteRia.SingletonForGameObject<DorteRia.SoundManager>.Instance.sfx.Play(DorteRia.E_SFX.st_sfx_common_button_tap);
    }

    void OnBGMButton()
    {
        _bBGMEnalbed = !_bBGMEnalbed;

        imageBGMOn.SetActive(_bBGMEnalbed);
        imageBGMOff.SetActive(!_bBGMEnalbed);

        // Only switching on starts a track. It picks the track from the current level's gid: even
        // plays normal_1 and odd plays normal_2, so gid 7 plays normal_2.
        DorteRia.SingletonForGameObject<DorteRia.SoundManager>.Instance.isBGMOn = !DorteRia.SingletonForGameObject<DorteRia.SoundManager>.Instance.isBGMOn;
        if (DorteRia.SingletonForGameObject<DorteRia.SoundManager>.Instance.isBGMOn)
        {
            DorteRia.SingletonForGameObject<DorteRia.SoundManager>.Instance.bgm.Play(DorteRia.SingletonForGameObject<GameState>.Instance.leveldata.gid % 2 == 0 ? DorteRia.E_BGM.st_bgm_normal_1 : DorteRia.E_BGM.st_bgm_normal_2);
        }

        DorteRia.SingletonForGameObject<DorteRia.SoundManager>.Instance.sfx.Play(DorteRia.E_SFX.st_sfx_common_button_tap);
    }

    void OnHelpButton()
    {
        Close();
    }


    // //////////////// Start : Core
    public void Open()
    {
        // Both objects are made active before the tweens start, because the tweens animate them
        // from scale 0 and alpha 0.
        _bOpened = true;
        blocker.gameObject.SetActive(true);

        mainPanel.SetActive(true);

        SetFadeInBlocker();
        SetShowPanel();

        DorteRia.SingletonForGameObject<GameState>.Instance.OpenOptionPanel();
    }

    public void Close()
    {
        _bOpened = false;
        blocker.gameObject.SetActive(false);

        mainPanel.SetActive(false);

        // Tweens are stopped without completing, so reopening runs SetShowPanel from scale 0
        // again.
        if (_panelTweener != null)
        {
            _panelTweener.Kill(false);
            _panelTweener = null;
        }

        if (_blockerTweener != null)
        {
            _blockerTweener.Kill(false);
            _blockerTweener = null;
        }

        DorteRia.SingletonForGameObject<GameState>.Instance.CloseOptionPanel();
    }

    void SetShowPanel()
    {
        mainPanel.transform.localScale = new Vector3(0f, 0f, 1f);
        // Grows from zero to 1.3 times size over 0.6 s, with overshoot passed as the ease's extra
        // parameter.
        _panelTweener = mainPanel.transform.DOScale(new Vector3(1.3f, 1.3f, 1f), 0.6f).SetEase(Ease.OutElastic, overshoot);
    }

    void SetFadeInBlocker()
    {
        var baseColor = blocker.color;
        // Alpha is set to 0 first so that each open fades the blocker in to 0.4 over 0.6 s.
        baseColor.a = 0f;
        blocker.color = baseColor;
        _blockerTweener = blocker.DOFade(0.4f, 0.6f);
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    // //////////////// End : Core
}

/*
 * Collapsible sound-settings menu on the loader screen, which Loader activates and then sets up
 * through Init. Awake finds its parts by child index, so the hierarchy order matters: child 1 is
 * the closed-menu button, and child 0 is the extended menu holding a background, a BGM button and
 * an SFX button. Each of those buttons holds its on image first, then its off image. The setting
 * button toggles the menu with tweens, and the BGM and SFX buttons flip the SoundManager flags and
 * swap their icons.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace DorteRia
{
    public class UILoaderSetting : MonoBehaviour
    {
        public Button btnSetting;
        public Button btnBGM;
        public Button btnSFX;
        public Button btnHelp;

        Transform   _transClosedMenu;
        Transform   _transExtendedMenu;
        GameObject  _goBGM;
        GameObject  _goSFX;

        public GameObject   goBackground;
        GameObject  _goBackground;

        bool        _isOpen     = false;

        GameObject  _imgBGMOn;
        GameObject  _imgBGMOff;

        GameObject  _imgSFXOn;
        GameObject  _imgSFXOff;

        private void Awake()
        {
            _transClosedMenu        = gameObject.transform.GetChild(1);
            _transExtendedMenu      = gameObject.transform.GetChild(0);

            _goBackground           = _transExtendedMenu.GetChild(0).gameObject;
            _goBGM                  = _transExtendedMenu.GetChild(1).gameObject;
            _goSFX                  = _transExtendedMenu.GetChild(2).gameObject;

            _imgBGMOn               = _goBGM.transform.GetChild(0).gameObject;
            _imgBGMOff              = _goBGM.transform.GetChild(1).gameObject;
            _imgSFXOn               = _goSFX.transform.GetChild(0).gameObject;
            _imgSFXOff              = _goSFX.transform.GetChild(1).gameObject;


            // These assignments replace whatever was set on the public button fields, so the
            // hierarchy, not the inspector, decides which buttons get wired.
            btnSetting              = _transClosedMenu.GetComponent<Button>();
            btnBGM                  = _goBGM.GetComponent<Button>();
            btnSFX                  = _goSFX.GetComponent<Button>();

            btnSetting.onClick.AddListener(OnBtnSetting);

            btnBGM.onClick.AddListener(OnBtnBGM);
            btnSFX.onClick.AddListener(OnBtnSFX);
        }

        /// <summary>
        /// Syncs the icons with SoundManager and shows or hides the extended menu to match _isOpen,
        /// which starts closed.
        /// </summary>
        public void Init()
        {
            SetCurrentStatus();

            _transExtendedMenu.gameObject.SetActive(_isOpen);
        }

        private void Destroy()
        {
            btnSetting.onClick.RemoveAllListeners();
            btnBGM.onClick.RemoveAllListeners();
            btnSFX.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Exactly one image of each on/off pair is active.
        /// </summary>
        void SetCurrentStatus()
        {
            _imgBGMOn.SetActive( SingletonForGameObject<SoundManager>.Instance.isBGMOn );
            _imgBGMOff.SetActive( !SingletonForGameObject<SoundManager>.Instance.isBGMOn );

            _imgSFXOn.SetActive( SingletonForGameObject<SoundManager>.Instance.isSFXOn );
            _imgSFXOff.SetActive( !SingletonForGameObject<SoundManager>.Instance.isSFXOn );
        }

        void OnBtnSetting()
        {
            // The background's alpha is reset to the start of the new direction before fading, so
            // a toggle in mid-fade restarts from fully hidden or fully shown.
            _isOpen = !_isOpen;

            var color = goBackground.GetComponent<Image>().color;
            color.a = _isOpen ? 0 : 1;
            goBackground.GetComponent<Image>().color = color;
            goBackground.GetComponent<Image>().DOFade( _isOpen ? 1 : 0, 0.2f );

            // Opening shows the menu first, widens the background from 1 to 1.3 with a bounce, and
            // pops the buttons from 0.6 to 0.78 scale while fading them in, with SFX starting 0.05
            // s after BGM.
            if (_isOpen)
            {
                _transExtendedMenu.gameObject.SetActive( _isOpen );

                goBackground.transform.localScale= new Vector3( _isOpen ? 1 : 1.3f, 1.3f, 0);
                goBackground.transform.DOScaleX( _isOpen ? 1.3f : 1, 0.2f ).SetEase(Ease.OutBounce);

                btnBGM.gameObject.transform.localScale = 0.6f * Utils.v3One;
                btnSFX.gameObject.transform.localScale = 0.6f * Utils.v3One;

                btnBGM.gameObject.GetComponent<CanvasGroup>().alpha = 0;
                btnSFX.gameObject.GetComponent<CanvasGroup>().alpha = 0;

                btnBGM.gameObject.transform.DOScale( 0.78f, 0.3f ).SetDelay(0.1f).SetEase(Ease.OutBounce);
                btnSFX.gameObject.transform.DOScale( 0.78f, 0.3f ).SetDelay(0.15f).SetEase(Ease.OutBounce);

                btnBGM.gameObject.GetComponent<CanvasGroup>().DOFade(1, 0.3f).SetDelay( 0.1f );
                btnSFX.gameObject.GetComponent<CanvasGroup>().DOFade(1, 0.3f).SetDelay( 0.15f );
            }
            else
            {
                // Closing narrows the background and fades the buttons out; the menu is
                // deactivated only in OnOutComplete, 0.1 s in, after the BGM fade ends.
                goBackground.transform.DOScaleX( 1f, 0.15f );

                btnBGM.gameObject.GetComponent<CanvasGroup>().DOFade(0, 0.05f).SetDelay(0.05f).OnComplete(OnOutComplete);
                btnSFX.gameObject.GetComponent<CanvasGroup>().DOFade(0, 0.05f);
            }

            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
        }

        void OnOutComplete()
        {
            _transExtendedMenu.gameObject.SetActive(false);
        }


        /// <summary>
        /// Turning music on restarts the in-game track; turning it off only clears the flag here.
        /// </summary>
        void OnBtnBGM()
        {
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);

            SingletonForGameObject<SoundManager>.Instance.isBGMOn = !SingletonForGameObject<SoundManager>.Instance.isBGMOn;

            _imgBGMOn.SetActive( SingletonForGameObject<SoundManager>.Instance.isBGMOn );
            _imgBGMOff.SetActive( !SingletonForGameObject<SoundManager>.Instance.isBGMOn );

            if(SingletonForGameObject<SoundManager>.Instance.isBGMOn)
            {
                SingletonForGameObject<SoundManager>.Instance.bgm.Play( E_BGM.st_bgm_ingame_playing_1 );
            }
        }

        void OnBtnSFX()
        {
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);
            SingletonForGameObject<SoundManager>.Instance.isSFXOn = !SingletonForGameObject<SoundManager>.Instance.isSFXOn;

            _imgSFXOn.SetActive( SingletonForGameObject<SoundManager>.Instance.isSFXOn );
            _imgSFXOff.SetActive( !SingletonForGameObject<SoundManager>.Instance.isSFXOn );
        }

        void OnBtnHelp()
        {

        }

    }

}

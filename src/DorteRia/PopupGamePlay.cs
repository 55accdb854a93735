/*
 * Shows the pre-level popup for the user's next stage: a title, the clear-condition icons, booster
 * slots, the main character and a slate. The target stage is the user's gid while it does not
 * exceed the spec max_level, and max_level otherwise. Start fills the content on first use and
 * RefreshPopup recomputes it on later shows. Pressing Play disables the button, plays the slate's
 * ACTION animation and the exit tweens; when the animation ends, Lobby.GameStart receives the
 * summed booster flags and the popup hides. Cancel and a booster purchase both run the cancel
 * tween, which ends in Hide.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DorteRia
{
    public class PopupGamePlay : AbstractPopup
    {
        public GameObject slidePanel;
        public Button buttonPlay;
        public Button buttonCancel;
        public Text txtTitle;
        public Transform trfmLayoutGroup;
        public GameObject goCharContainer;
        public GameObject goSlateContainer;
        public GameObject[] goBoosterIcon;
        
        public List<GameObject> _listClearConditionContainer;
        public List<Image> _listClearConditionImages;
        public List<Text> _listClearConditionCounts;
        
        BasicUserData _user = null;
        bool _isRecycle = false;
        private List<ClearCondition> _iconUseList;
        private List<ClearCondition> _iconPoolList;
        
        GameObject _charAni = null;
        GameObject _slateAni = null;
        Spine.Unity.SkeletonAnimation _slateSk;
        Vector3 _actressHomePos;
        Image _bgBlack;

        int _currentTargetGID = 1;

        ///////////////////////////////////////////////////////////////////////
        //
        // Lifecycle Function
        //
        ///////////////////////////////////////////////////////////////////////

        public void Awake()
        {
            _user = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData;
            _iconUseList = new List<ClearCondition>();
            _iconPoolList = new List<ClearCondition>();
            // Home is recorded once, here, so every show slides the character back to the same
            // place.
            _actressHomePos = goCharContainer.transform.localPosition;
            // The first child's Image is the dim background. Its alpha starts at 0 so OnShow can
            // fade it in to 0.6.
            _bgBlack = gameObject.transform.GetChild(0).GetComponent<Image>();

            Color c = _bgBlack.color;
            c.a = 0f;
            _bgBlack.color = c;
        }

        public void Start()
        {
            // Example: with max_level 100, a gid of 100 targets stage 100 with the title "Scene
            // #100". A gid of 101 targets stage 100 with the title "Max Level".
            _currentTargetGID = CheckPlayable() ? _user.gid : SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.max_level;

            txtTitle.text = CheckPlayable() ? Utility.UseStringBuilder("{0}{1}", "Scene #", _user.gid.ToString()) : "Max Level";

            // Listeners are added only here. RefreshPopup rebuilds the content without re-adding
            // them, which would fire each handler twice.
            buttonPlay.onClick.AddListener(OnClickPlay);
            buttonCancel.onClick.AddListener(OnClickCancel);

            SetClearConditions();
            SetBoosters();
        }

        protected override void OnShow()
        {
            base.OnShow();

            // On the first show the content comes from Start. On later shows RefreshPopup
            // recomputes the target stage, title, conditions and boosters.
            if (_isRecycle == true)
            {
                RefreshPopup();
            }
            else
            {
                _isRecycle = true;
            }

            slidePanel.SetActive(false);
            slidePanel.transform.localScale = 0.6f * Utils.v3One;
            slidePanel.GetComponent<CanvasGroup>().alpha = 0f;

            _bgBlack.DOFade(0.6f, 0.5f);

            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_pop_in);

            // OnClickPlay disables Play to block repeated taps, so it is re-enabled on each show.
            buttonPlay.interactable = true;

            SetCharacters();
            StartCoroutine(ProcessPopupOpen());
        }

        void SetCharacters()
        {
            _charAni = SingletonForGameObject<CharacterFactory>.Instance.GetCharacter(CharacterFactory.MAIN_CHARACTER_NAME);
            _charAni.transform.SetParent(goCharContainer.transform);
            _charAni.transform.localPosition = Utils.v3Zero;
            _charAni.transform.localScale = Utils.v3One;
            _charAni.GetComponent<MeshRenderer>().sortingOrder = CharacterFactory.POPUP_LAYER;
            
            // The character container is parked 600 units left of home. ProcessPopupOpen slides it
            // back to the home x.
            goCharContainer.transform.localPosition = _actressHomePos - 600f * Utils.v3Right;
            Spine.Unity.SkeletonAnimation sk = _charAni.GetComponent<Spine.Unity.SkeletonAnimation>();
            string skinName = Utility.UseStringBuilder("char_jennifer_{0}", Utils.GetIntFormatToThreeDigitString(UserData.FOCUSED_EPISODE));
            sk.skeleton.SetSkin(skinName);
            sk.skeleton.SetSlotsToSetupPose();
            sk.AnimationState.Apply(sk.skeleton);
            AnimationPlayer.PlaySpine(sk, "IDLE", true);
            
            _charAni.SetActive(true);

            _slateAni = SingletonForGameObject<CharacterFactory>.Instance.GetCharacter("POPUP_SLATE");
            _slateAni.SetActive(true);
            _slateAni.transform.SetParent(goSlateContainer.transform);
            _slateAni.transform.localPosition = Utils.v3Zero;
            _slateAni.transform.localScale = Utils.v3One;

            goSlateContainer.transform.localPosition = Utils.v3Zero;
            // The slate is sorted one layer above the character so it draws in front of it.
            _slateAni.GetComponent<MeshRenderer>().sortingOrder = CharacterFactory.POPUP_LAYER + 1;

            _slateSk = _slateAni.GetComponent<Spine.Unity.SkeletonAnimation>();
            _slateSk.skeleton.SetSlotsToSetupPose();
            // ACTION_IN is set on track 0, applied so the slate shows its first frame, and then
            // stopped. The slate holds that pose until ProcessPopupOpen starts it.
            _slateSk.state.SetAnimation(0, "ACTION_IN", false);
            _slateSk.AnimationState.Apply(_slateSk.skeleton);
            AnimationPlayer.StopSpine(_slateSk);
        }

        void OnInComplete()
        {
            AnimationPlayer.PlaySpine(_slateSk, "ACTION_IDLE", true);
        }
        
        IEnumerator ProcessPopupOpen()
        {
            AnimationPlayer.PlaySpine(_slateSk, "ACTION_IN", OnInComplete);

            yield return null;

            // Unlike the fail popup, the character returns to its recorded home x. The panel
            // appears in the same frame, with no delay.
            goCharContainer.transform.DOLocalMoveX(_actressHomePos.x, 0.7f).SetEase(Ease.OutSine);

            slidePanel.SetActive(true);
            slidePanel.transform.localScale = 0.6f * Utils.v3One;
            slidePanel.GetComponent<CanvasGroup>().alpha = 0f;

            slidePanel.GetComponent<CanvasGroup>().DOFade(1f, 0.4f);
            slidePanel.transform.DOScaleX(1f, 0.5f).SetEase(Ease.OutBack);
            slidePanel.transform.DOScaleY(1f, 0.5f).SetEase(Ease.OutBack);
            
            yield return YieldInstructionCache.WaitForSeconds(0.5f);
        }

        IEnumerator ProcessPopupPlay()
        {
            slidePanel.transform.DOScaleX(0.6f, 0.5f).SetEase(Ease.InBack);
            slidePanel.transform.DOScaleY(0.6f, 0.5f).SetEase(Ease.InBack);
            goCharContainer.transform.DOLocalMoveX(-1000f, 0.5f).SetEase(Ease.InBack);

            // This coroutine never hides the popup. Hiding and starting the game happen in
            // OnSlateComplete, when the ACTION animation started by OnClickPlay ends.
            AnimationPlayer.PlaySpine(_slateSk, "ACTION_OUT", false);

            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_slate_crak);

            yield return YieldInstructionCache.WaitForSeconds(0.1f);

            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_pop_out);

            yield return YieldInstructionCache.WaitForSeconds(0.2f);

            // The panel and dim background fade out 0.3 s after the exit tweens begin.
            slidePanel.GetComponent<CanvasGroup>().DOFade(0f, 0.4f);
            _bgBlack.DOFade(0f, 0.4f);
        }

        IEnumerator ProcessPopupCancel()
        {
            slidePanel.transform.DOScaleX(0.6f, 0.5f).SetEase(Ease.InBack);
            slidePanel.transform.DOScaleY(0.6f, 0.5f).SetEase(Ease.InBack);
            goCharContainer.transform.DOLocalMoveX(-1000f, 0.5f).SetEase(Ease.InBack);
            // The slate slides off to the right instead of playing its out animation. The wait
            // totals 0.5 s, matching the 0.5 s shrink, before Hide.
            goSlateContainer.transform.DOLocalMoveX(300f, 0.5f).SetEase(Ease.InBack);

            yield return YieldInstructionCache.WaitForSeconds(0.1f);

            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_pop_out);

            slidePanel.GetComponent<CanvasGroup>().DOFade(0f, 0.4f);
            _bgBlack.DOFade(0f, 0.4f);

            yield return YieldInstructionCache.WaitForSeconds(0.4f);

            Hide();
        }

        public override void Hide()
        {
            int iCnt = _iconUseList.Count;
            // The loop runs backwards so RemoveAt never shifts an entry that has not been visited
            // yet. Each used icon is deactivated and moved to the pool.
            for (int index = iCnt - 1; index >= 0; --index)
            {
                _iconUseList[index].gameObject.SetActive(false);
                _iconPoolList.Add(_iconUseList[index]);
                _iconUseList.RemoveAt(index);
            }
            _iconUseList.Clear();

            base.Hide();
        }

        // 기록된 내용을 새로고침하는 함수
        void RefreshPopup()
        {
            // This repeats Start's target and title logic, because the user's gid may have changed
            // since the popup was last shown.
            _currentTargetGID = CheckPlayable() ? _user.gid : SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.max_level;
            txtTitle.text = CheckPlayable() ? Utility.UseStringBuilder("{0}{1}", "Scene #", _user.gid.ToString()) : "Max Level";

            SetClearConditions();
            SetBoosters();
        }

        void SetClearConditions()
        {
            
            ResPacketLevelData levelData = SingletonForGameObject<DataManager>.Instance.LoadLevelData(_currentTargetGID);
            // Only the first game entry's clear conditions are shown. If the level data is missing
            // or empty, the icons from the previous show stay as they are.
            if (levelData != null && levelData.game != null && levelData.game.Count > 0)
            {
                ShowClearCondition(levelData.game[0].clear_condition);
            }
        }
        void SetBoosters()
        {

            // The level data is loaded again here, separately from SetClearConditions. If it is
            // missing, every slot keeps its previous state.
            ResPacketLevelData levelData = SingletonForGameObject<DataManager>.Instance.LoadLevelData(_currentTargetGID);
            for(int i = 0; i < goBoosterIcon.Length; i++)
            {
                if (levelData != null && levelData.game != null && levelData.game.Count > 0)
                {
                    // Slot i receives bit i of the boosters mask. Example: boosters 5, binary 101,
                    // gives slot 0 a 1, slot 1 a 0 and slot 2 a 1.
                    goBoosterIcon[i].GetComponent<BoosterItemSlot>().SetIndex(i,(levelData.game[0].boosters >> i) % 2);
                    // Removing the handler before adding it keeps exactly one subscription,
                    // however many times the boosters are refreshed.
                    goBoosterIcon[i].GetComponent<BoosterItemSlot>().OnItemBuy -= OnItemBuy;
                    goBoosterIcon[i].GetComponent<BoosterItemSlot>().OnItemBuy += OnItemBuy;
                }
            }

            
        }

        void OnItemBuy(int itemID_)
        {
            // The popup closes with the cancel animation, and the item shop opens for the tapped
            // item id.
            OnClickCancel();
            PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.Show<PopupItemShop>(E_Resource.PopupItemShop).Set(itemID_, null);
        }

        void ShowClearCondition(string clearCondition)
        {
            // All four containers are hidden first, so a condition string with fewer pieces leaves
            // the extra slots hidden.
            for (int i = 0; i < 4; ++i)
            {
                _listClearConditionContainer[i].SetActive(false);
            }

            // Each dash-separated piece fills the container, count text and icon at the same
            // index. The piece count must not exceed the number of entries in the three lists.
            string[] arrayCondition = clearCondition.Split('-');
            
            CollectData data;
            for (int i = 0; i < arrayCondition.Length; ++i)
            {
                data = new CollectData();
                data.ParseData(arrayCondition[i]);
                _listClearConditionContainer[i].SetActive(true);
                _listClearConditionCounts[i].text = data.targetcount.ToString();
                _listClearConditionImages[i].sprite = data.GetTargetIcon();
            }
        }

        ///////////////////////////////////////////////////////////////////////
        //
        // Custom Function
        //
        ///////////////////////////////////////////////////////////////////////

        void OnClickPlay()
        {
            // The lobby's unlimited-life state is copied into the game config before the game
            // starts.
            GameConfig.UNLIMITED_LIFE_MODE = SingletonForGameObject<LifeManager>.Instance.isUnlimitedMode;

            buttonPlay.interactable = false;

            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);

            Spine.Unity.SkeletonAnimation sk = _slateAni.gameObject.GetComponent<Spine.Unity.SkeletonAnimation>();
            sk.skeleton.SetSlotsToSetupPose();
            sk.AnimationState.Apply(sk.skeleton);
            // The game starts only when this ACTION animation finishes, through OnSlateComplete.
            // The exit tweens run alongside it.
            AnimationPlayer.PlaySpine(sk, "ACTION", OnSlateComplete);
            
            StartCoroutine(ProcessPopupPlay());
        }

        int GetBoosterFlag()
        {
            int iBoosterFlag = 0;
            // The result is the sum of every slot's flagNum, and it is passed to Lobby.GameStart.
            for (int index = goBoosterIcon.Length - 1; index >= 0; --index)
            {
                iBoosterFlag += goBoosterIcon[index].GetComponent<BoosterItemSlot>().flagNum;
            }
            return iBoosterFlag;
        }

        void OnSlateComplete()
        {
            SingletonForGameObject<Lobby>.Instance.GameStart(GetBoosterFlag());
            Hide();
        }

        void OnClickCancel()
        {
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_common_button_tap);

            StartCoroutine(ProcessPopupCancel());
        }

        public bool CheckPlayable()
        {
            // The user data is read fresh from DataManager rather than taken from the cached
            // _user. A gid equal to max_level still counts as playable.
            BasicUserData userData = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData;

            if(userData.gid > SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.max_level)
            {
                return false;
            }
            return true;
        }

    }
}

/*
 * Runs the in-level out-of-moves popup. Start fills up to four clear-condition slots from
 * GameState's collect targets, shows the jewel balance and the five-move price, takes three Spine
 * characters from CharacterFactory, and starts an intro coroutine. Buying moves spends jewels,
 * adds five moves and calls Close, which runs ProcessPopupClose with _showRetryBoard false, ending
 * in _onClose and base.Hide. Cancelling sets _showRetryBoard true, so the same coroutine instead
 * builds a GameRetryBoard; from then on Hide closes through ProcessRetryPopupClose. When jewels
 * run short, the jewel shop opens after a delay and most popup visuals stay hidden until
 * OnBuyJewel restores them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System;
using System.Collections;

namespace DorteRia
{
    public class PopupIngameOutOfMoves : AbstractPopup
    {
        public GameObject slidePanel;
        public Button btnAddMoves;
        public Button btnClose;
        public Transform conditionsContainer;
        public Text textTopCoin;
		public GameObject actressContainer;
		public GameObject actorContainer;
        public GameObject slateContainer;
        public UITopJewelBar uiTopJewelBar;
        public Text tfPrice;

        /// <summary>
        /// These four lists are parallel and indexed by collect-target position. Start indexes the
        /// container list at 0 to 3 and the other three up to collectTargets.Count, so each list
        /// must be at least that long.
        /// </summary>
        public List<GameObject> _listClearConditionContainer;
        public List<Image> _listClearConditionImages;
        public List<Text> _listClearConditionCounts;
        public List<GameObject> _listClearConditionChecks;

        private System.Action _onClose;
        private bool _bAlreadyAddMoves;
		private GameObject _actressAni;
		private GameObject _actorAni;
        private GameObject _slateAni;
		/// <summary>
		/// The home positions are the layout positions captured in Start; code that moves a
		/// container away returns it here by assigning one of these.
		/// </summary>
		private Vector3 _actressHomePos;
		private Vector3 _actorHomePos;
        private Vector3 _jewelHomePos;
        private GameObject _retryPanel;
        private GameRetryBoard _retryBoard;
        /// <summary>
        /// This flag picks the ending of ProcessPopupClose. Close sets it false for a purchase, and
        /// FailPopup sets it true for a cancel that leads to the retry board.
        /// </summary>
        private bool _showRetryBoard;
        private Spine.Unity.SkeletonAnimation _skSlate;

        /// <summary>
        /// This offset is 30 units along the right axis and is shared by both shakes played when
        /// the balance is below the price.
        /// </summary>
        private Vector3 _shakePos = 30f * Utils.v3Right;

        public void Start()
        {
            // These are read before SetCharacters drops the containers by 600 and before the jewel
            // bar is raised by 100, so they keep the original layout.
            _actressHomePos = actressContainer.transform.localPosition;
            _actorHomePos   = actorContainer.transform.localPosition;
            _jewelHomePos   = uiTopJewelBar.panel.transform.localPosition;

            btnAddMoves.onClick.AddListener(OnClickAddMoves);
            btnClose.onClick.AddListener(OnClickCancel);
            
            // The panel starts hidden, at 60% scale and fully transparent; ProcessPopup repeats
            // this reset before tweening to full size and opacity.
            slidePanel.SetActive(false);
            slidePanel.transform.localScale = 0.6f * Utils.v3One;
            slidePanel.GetComponent<CanvasGroup>().alpha = 0f;
            
            // Slots past the number of targets are hidden; for example, with 2 targets, slots 0
            // and 1 are active and slots 2 and 3 are inactive.
            for( int i = 0; i < 4; i++ )
            {
                if( i < GameState.Instance.collectTargets.Count )
                {
                    _listClearConditionContainer[i].SetActive(true);
                }
                else
                {
                    _listClearConditionContainer[i].SetActive(false);
                }
            }

            for( int i = 0; i < GameState.Instance.collectTargets.Count; i++ )
            {
                CollectData collectData = GameState.Instance.collectTargets[i];
                _listClearConditionImages[i].sprite = collectData.GetTargetIcon();
                // A target whose remaining count is zero or below shows the check mark instead of
                // a number, so 3 shows "3" and 0 shows the check.
                if(collectData.currentcount <= 0)
                {
                    _listClearConditionChecks[i].SetActive(true);
                    _listClearConditionCounts[i].gameObject.SetActive(false);
                }
                else
                {
                    _listClearConditionChecks[i].SetActive(false);
                    _listClearConditionCounts[i].gameObject.SetActive(true);
                    _listClearConditionCounts[i].text = collectData.currentcount.ToString();
                }
            }

            uiTopJewelBar.SetValue(DataManager.Instance.GetUserData().basicUserData.credit, ani: false);
            // The bar starts 100 units above home so ProcessPopup can slide it down, and
            // ProcessPopupClose sends it back up by the same 100.
            uiTopJewelBar.panel.transform.localPosition = _jewelHomePos + 100f * Utils.v3Up;

            // The shown price comes from the same spec field that OnClickAddMoves compares against
            // the balance.
            tfPrice.text = DataManager.Instance.GetSpecData().optionSpecData.price_five_move.ToString();

			SetCharacters();

			StartCoroutine(ProcessPopup());
        }

		protected override void OnShow()
        {
            base.OnShow();

            SoundManager.Instance.bgm.Stop();
            SoundManager.Instance.sfx.Play(E_SFX.st_sfx_level_out_of_moves);
            btnAddMoves.interactable = true;
        }

        /// <summary>
        /// The three characters taken in SetCharacters are handed back to CharacterFactory when the
        /// popup is destroyed.
        /// </summary>
        protected override void DorteRiaOnDestroy()
        {
            // share
            base.DorteRiaOnDestroy();
            btnAddMoves.onClick.RemoveAllListeners();
            btnClose.onClick.RemoveAllListeners();

            CharacterFactory.Instance.ReleaseItem(_actressAni);
            CharacterFactory.Instance.ReleaseItem(_actorAni);
            CharacterFactory.Instance.ReleaseItem(_slateAni);
        }

		/// <summary>
		/// Places the main character in actressContainer at zero offset and unit scale, draws it on
		/// the popup sorting layer, and leaves the container 600 units below home. It then sets the
		/// skin for the focused episode as a three-digit number, resets the slots to setup pose,
		/// applies the state, and loops "NEGATIVE". Callers other than SetCharacters put the
		/// container back at _actressHomePos afterwards.
		/// </summary>
		void SetAtress()
		{
			_actressAni = CharacterFactory.Instance.GetCharacter(CharacterFactory.MAIN_CHARACTER_NAME);
			_actressAni.gameObject.SetActive(true);
			_actressAni.transform.SetParent(actressContainer.transform);
			_actressAni.transform.localPosition = Utils.v3Zero;
			_actressAni.gameObject.transform.localScale = Utils.v3One;
			_actressAni.gameObject.GetComponent<MeshRenderer>().sortingOrder = CharacterFactory.POPUP_LAYER;

			actressContainer.transform.localPosition = _actressHomePos - 600f*Utils.v3Up;
			Spine.Unity.SkeletonAnimation sk = _actressAni.gameObject.GetComponent<Spine.Unity.SkeletonAnimation>();
            string strSkinName = Utility.UseStringBuilder("char_jennifer_{0}", Utils.GetIntFormatToThreeDigitString(UserData.FOCUSED_EPISODE));
			sk.skeleton.SetSkin(strSkinName);
            sk.skeleton.SetSlotsToSetupPose();
			sk.AnimationState.Apply(sk.skeleton);
			AnimationPlayer.PlaySpine(sk, "NEGATIVE", true);
		}

		/// <summary>
		/// SetAtress runs first; the partner is then chosen by "Partner_" plus the three-digit
		/// episode and placed the same way.
		/// </summary>
		void SetCharacters()
		{
			SetAtress();

			// actor set
			_actorAni = CharacterFactory.Instance.GetCharacter("Partner_" + Utils.GetIntFormatToThreeDigitString(UserData.FOCUSED_EPISODE));
			_actorAni.gameObject.SetActive(true);
			_actorAni.transform.SetParent(actorContainer.transform);
			_actorAni.transform.localPosition = Utils.v3Zero;
			_actorAni.gameObject.transform.localScale = Utils.v3One;
			_actorAni.gameObject.GetComponent<MeshRenderer>().sortingOrder = CharacterFactory.POPUP_LAYER;

			actorContainer.transform.localPosition = _actorHomePos - 600f*Utils.v3Up;
			Spine.Unity.SkeletonAnimation sk1 = _actorAni.gameObject.GetComponent<Spine.Unity.SkeletonAnimation>();
            sk1.skeleton.SetSlotsToSetupPose();
			sk1.AnimationState.Apply(sk1.skeleton);
			AnimationPlayer.PlaySpine(sk1, "NEGATIVE", true);


            _slateAni = CharacterFactory.Instance.GetCharacter("POPUP_SLATE");
            _slateAni.gameObject.SetActive(true);
            _slateAni.transform.SetParent(slateContainer.transform);
            _slateAni.transform.localPosition = Utils.v3Zero;
            _slateAni.gameObject.transform.localScale = Utils.v3One;
            // The slate is drawn one layer above the characters so it appears in front of them.
            _slateAni.gameObject.GetComponent<MeshRenderer>().sortingOrder = CharacterFactory.POPUP_LAYER + 1;

            _skSlate = _slateAni.gameObject.GetComponent<Spine.Unity.SkeletonAnimation>();
            _skSlate.skeleton.SetSlotsToSetupPose();
            // Setting "ACTION", applying it and then stopping leaves the slate posed at the start
            // of that animation until ProcessPopup plays it after the panel opens.
            _skSlate.state.SetAnimation(0, "ACTION", false);
            _skSlate.AnimationState.Apply(_skSlate.skeleton);
            AnimationPlayer.StopSpine(_skSlate);
		}

        /// <summary>
        /// Both characters rise to local Y -360 while the jewel bar drops to home, all over 0.5 s;
        /// at the same time the panel fades in over 0.4 s and scales from 0.6 to 1. At 0.5 s the
        /// slate plays "ACTION" once, and the crack sound follows 0.6 s later.
        /// </summary>
        IEnumerator ProcessPopup()
        {
            actressContainer.transform.DOLocalMoveY(-360, 0.5f).SetEase(Ease.OutSine);
            actorContainer.transform.DOLocalMoveY(-360, 0.5f).SetEase(Ease.OutSine);
            uiTopJewelBar.panel.transform.DOLocalMoveY(_jewelHomePos.y, 0.5f).SetEase(Ease.OutSine);

            slidePanel.SetActive(true);
            slidePanel.transform.localScale = 0.6f * Utils.v3One;
            slidePanel.GetComponent<CanvasGroup>().alpha = 0f;
            slidePanel.GetComponent<CanvasGroup>().DOFade(1f, 0.4f);
            slidePanel.transform.DOScaleX( 1f, 0.5f);
            slidePanel.transform.DOScaleY( 1f, 0.5f);
            yield return YieldInstructionCache.WaitForSeconds(0.5f);

            AnimationPlayer.PlaySpine(_slateAni.GetComponent<Spine.Unity.SkeletonAnimation>(), "ACTION", false);

            yield return YieldInstructionCache.WaitForSeconds(0.6f);
            SoundManager.Instance.sfx.Play(E_SFX.st_sfx_common_slate_crak);
        }

		/// <summary>
		/// The timeline runs as follows: at 0 s the panel shrinks to 0.6, the bar rises 100 and the
		/// characters leave sideways; the pop-out sound plays at 0.1 s; the fade starts at 0.3 s;
		/// the ending runs at 0.7 s. The actress stays on screen when the retry board will appear,
		/// and ProcessRetryPopupClose moves her out later.
		/// </summary>
		IEnumerator ProcessPopupClose()
		{
			slidePanel.transform.DOScaleX( 0.6f, 0.5f).SetEase(Ease.InBack);
			slidePanel.transform.DOScaleY( 0.6f, 0.5f).SetEase(Ease.InBack);
            uiTopJewelBar.panel.transform.DOLocalMoveY(_jewelHomePos.y + 100f, 0.5f).SetEase(Ease.InBack);

            if( false == _showRetryBoard )
            {
                actressContainer.transform.DOLocalMoveX(-1000, 0.5f).SetEase(Ease.InBack);
            }
			actorContainer.transform.DOLocalMoveX(1000, 0.5f).SetEase(Ease.InBack);

            yield return YieldInstructionCache.WaitForSeconds(0.1f);
            SoundManager.Instance.sfx.Play(E_SFX.st_sfx_common_pop_out);

            yield return YieldInstructionCache.WaitForSeconds(0.2f);

            slidePanel.GetComponent<CanvasGroup>().DOFade(0f, 0.4f);

			yield return YieldInstructionCache.WaitForSeconds(0.4f);

            // The board prefab is instantiated at the prefab's own position, parented under this
            // popup, and shown with the same fade and scale-in as the panel. Hide is handed to the
            // board, and because _retryPanel is now set, Hide closes through
            // ProcessRetryPopupClose.
            if( true == _showRetryBoard )
            {
                // 리트라이 보드 보여주기
                _retryPanel = GameObject.Instantiate(SingletonForGameObject<ResourceManager>.Instance.Get(E_Resource.GameRetryBoard), 
                                                     SingletonForGameObject<ResourceManager>.Instance.Get(E_Resource.GameRetryBoard).transform.position,
                                                     Utils.defaultRotation) as GameObject;
                _retryPanel.transform.SetParent(this.gameObject.transform);
                _retryBoard = _retryPanel.GetComponent<GameRetryBoard>();
                _retryBoard.OnShow();

                _retryPanel.SetActive(true);
                _retryPanel.transform.localScale = 0.6f * Utils.v3One;
                _retryPanel.GetComponent<CanvasGroup>().alpha = 0f;
                _retryPanel.GetComponent<CanvasGroup>().DOFade(1f, 0.4f);
                _retryPanel.transform.DOScaleX( 1f, 0.5f).SetEase(Ease.OutBack);
                _retryPanel.transform.DOScaleY( 1f, 0.5f).SetEase(Ease.OutBack);

                _retryBoard.SetHide(Hide, _onClose);
                _retryBoard.OnItemPopupIn = OnItemPopupIn;
                _retryBoard.OnItemPopupOut = OnItemPopupOut;
                SoundManager.Instance.sfx.Play(E_SFX.st_sfx_common_pop_in);

                yield return YieldInstructionCache.WaitForSeconds(0.4f);

                // Once the board has faded in, the slate plays "ACTION_IN" once, and OnInComplete
                // then loops "ACTION_IDLE".
                _skSlate = _slateAni.GetComponent<Spine.Unity.SkeletonAnimation>();
                _skSlate.skeleton.SetSlotsToSetupPose();
                _skSlate.state.SetAnimation(0, "ACTION_IN", false);
                _skSlate.AnimationState.Apply(_skSlate.skeleton);
                AnimationPlayer.PlaySpine(_skSlate, "ACTION_IN", OnInComplete);
            }
            else
            {
                _onClose();
                base.Hide();
            }
		}

        /// <summary>
        /// The retry board shrinks and fades while the actress leaves to the left. If the board
        /// reports isRetry, the slate plays "ACTION_OUT" with the crack sound; otherwise the slate
        /// container slides 300 units right. Either way OnComplete runs when that finishes, and the
        /// waits here only time the sound.
        /// </summary>
        IEnumerator ProcessRetryPopupClose()
        {
            _retryPanel.GetComponent<CanvasGroup>().DOFade(0f, 0.4f);
            _retryPanel.transform.DOScaleX( 0.6f, 0.5f).SetEase(Ease.OutBack);
            _retryPanel.transform.DOScaleY( 0.6f, 0.5f).SetEase(Ease.OutBack);

            actressContainer.transform.DOLocalMoveX(-1000, 0.5f).SetEase(Ease.InBack);
            if( true == _retryBoard.isRetry )
            {
                AnimationPlayer.PlaySpine(_skSlate, "ACTION_OUT", OnComplete);
                SoundManager.Instance.sfx.Play(E_SFX.st_sfx_common_slate_crak);
            }
            else
            {
                slateContainer.transform.DOLocalMoveX(300f, 0.5f).SetEase(Ease.InBack).OnComplete(OnComplete);
            }
            yield return YieldInstructionCache.WaitForSeconds(0.1f);
            _retryPanel.GetComponent<CanvasGroup>().DOFade(0f, 0.4f);
            SoundManager.Instance.sfx.Play(E_SFX.st_sfx_common_pop_out);
            yield return YieldInstructionCache.WaitForSeconds(0.4f);
        }

        /// <summary>
        /// This calls base.Hide rather than the override, which would start ProcessRetryPopupClose
        /// again while _retryPanel is still set.
        /// </summary>
        private void OnComplete()
        {
            _onClose();
            base.Hide();
        }

        private void OnInComplete()
        {
            AnimationPlayer.PlaySpine(_skSlate, "ACTION_IDLE", true);
        }

        public override void Hide()
        {
            if( null != _retryPanel )
            {
                StartCoroutine(ProcessRetryPopupClose());
            }
            else
            {
                _onClose();
                base.Hide();
            }
        }

        /// <summary>
        /// Both values are read fresh on each tap. For example, with price 10 and credit 12, ten
        /// jewels are spent, CurrentMove goes up by 5 and RemainMove is set to match it; with
        /// credit 8, the button and bar shake and the shop opens.
        /// </summary>
        private void OnClickAddMoves()
        {
            int price = SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.price_five_move;
            int jewel = DataManager.Instance.GetUserData().basicUserData.credit;
            
            if( jewel >= price )
            {
                // The button is disabled first so further taps cannot buy again while the close
                // animation runs.
                btnAddMoves.interactable = false;
                AppEventUtil.OUTOFMOVE_CNT ++;
                GameState.Instance.CurrentMove += 5;
                GameState.Instance.RemainMove = GameState.Instance.CurrentMove;
                ++GameConfig.NUMBER_OF_MOVE_PURCHASED;
                SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.ConsumeJewel(price);					
                SoundManager.Instance.sfx.Play(E_SFX.st_sfx_common_feedback_positive);
                uiTopJewelBar.SetValue(DataManager.Instance.GetUserData().basicUserData.credit, ani: true);

                // The music restarts by gid: an even gid plays track 1 and an odd gid plays track
                // 2.
                SoundManager.Instance.bgm.Play((E_BGM)(DataManager.Instance.GetUserData().basicUserData.gid%2 == 0 ? 1 : 2));

                Singleton<NetworkManager>.Instance.ShopHardCurrencyItem(ItemDefinition.ITEM_IDX_FIVE_MOVE);
                // The jewel count passed here is the balance read before ConsumeJewel.
                SingletonForGameObject<AppEventManager>.Instance.JewelSpent(ItemDefinition.ITEM_IDX_FIVE_MOVE, price, jewel);
                SingletonForGameObject<AppEventManager>.Instance.IngameItemUsed(ItemDefinition.ITEM_IDX_FIVE_MOVE);
                Close();
            }
            else
            {
                // The button is disabled so repeated taps cannot queue more shop openings during
                // the 0.5 s delay; OpenJewelShop or the shop callbacks turn it back on.
                btnAddMoves.transform.DOShakePosition(0.5f, _shakePos, 30, 0f, true, true);
                uiTopJewelBar.panel.transform.DOShakePosition(0.5f, _shakePos, 30, 0f, true, true);

                SoundManager.Instance.sfx.Play(E_SFX.st_sfx_common_feedback_negative);

                btnAddMoves.interactable = false;

                Invoke("OpenJewelShop", 0.5f);
            }
        }

        /// <summary>
        /// This runs only on a verified network connection; otherwise it just re-enables the
        /// button. If the shop spec data is already initialized it goes straight to
        /// OnShopInfoComplete; if not, it shows a blocking cover and requests shop info, and both
        /// result callbacks hide that cover.
        /// </summary>
        void OpenJewelShop()
        {
            if (SingletonForGameObject<IRVManager>.Instance.currentNetStatus == InternetReachabilityVerifier.Status.NetVerified)
            {
                btnAddMoves.interactable = false;
                if (SingletonForGameObject<DataManager>.Instance.GetSpecData().jewelShopSpecData.hasInitialized)
                {
                    OnShopInfoComplete();
                }
                else
                {

                    SingletonForGameObject<CoverManager>.Instance.ShowImmediately(CoverManager.E_Type.PURCHASE_INITIALIZE, true);
                    Singleton<NetworkManager>.Instance.ShopInfo(OnShopInfoComplete, OnShopInfoFail);
                }
            }
            else
            {
                btnAddMoves.interactable = true;
            }
        }

        /// <summary>
        /// Opens the jewel shop with OnBuyJewel as its callback and hides the panel, partner, slate
        /// and jewel bar; the actress is not hidden here.
        /// </summary>
        void OnShopInfoComplete()
        {
            SingletonForGameObject<CoverManager>.Instance.Hide(CoverManager.E_Type.PURCHASE_INITIALIZE);

			PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.Show<PopupJewelShop>(E_Resource.PopupJewelShop).Set(E_JEWEL_FOR_WHAT.MOVE, OnBuyJewel);
            slidePanel.SetActive(false);
            _actorAni.SetActive(false);
            _slateAni.SetActive(false);
            uiTopJewelBar.gameObject.SetActive(false);
            btnAddMoves.interactable = true;
        }

        void OnShopInfoFail()
        {
            SingletonForGameObject<CoverManager>.Instance.Hide(CoverManager.E_Type.PURCHASE_INITIALIZE);
            btnAddMoves.interactable = true;
        }

        /// <summary>
        /// Restores what OnShopInfoComplete hid. SetAtress leaves the container 600 units below
        /// home, so the next line puts it back, and the balance is redrawn without animation so
        /// another purchase can be tried.
        /// </summary>
        void OnBuyJewel()
        {
			SetAtress();
			actressContainer.transform.localPosition = _actressHomePos;
            slidePanel.SetActive(true);
            _actorAni.SetActive(true);
            _slateAni.SetActive(true);
            uiTopJewelBar.gameObject.SetActive(true);
            uiTopJewelBar.SetValue(DataManager.Instance.GetUserData().basicUserData.credit, ani: false);
        }

        void OnClickCancel()
        {
            btnClose.interactable = false;
            SoundManager.Instance.sfx.Play(E_SFX.st_sfx_level_heart_brake);
            FailPopup();
        }

        private void Close()
        {
            _showRetryBoard = false;
            StartCoroutine(ProcessPopupClose());
        }

        /// <summary>
        /// The close coroutine runs up to its first yield before the life events below are logged.
        /// The no-more-lives event is logged only when LifeManager reports exactly zero lives.
        /// </summary>
        private void FailPopup()
        {
            _showRetryBoard = true;
            StartCoroutine(ProcessPopupClose());

            SingletonForGameObject<AppEventManager>.Instance.LifeSpent("Game Over");
			if (SingletonForGameObject<LifeManager>.Instance.currentLife == 0)
			{
                SingletonForGameObject<AppEventManager>.Instance.LifeNoMoreLives();
            }
        }

        /// <summary>
        /// This must be called before the player can close the popup, because the close paths here
        /// invoke _onClose directly.
        /// </summary>
        public void Set(System.Action onClose_)
        {
            _onClose = onClose_;
		}

		/// <summary>
		/// While an item popup is over the retry board, the board is made transparent and the
		/// actress and slate are hidden; OnItemPopupOut reverses this.
		/// </summary>
		public void OnItemPopupIn()
		{
            _retryBoard.GetComponent<CanvasGroup>().alpha = 0;

			// 캐릭터를 사라지게 만든다.
			_actressAni.gameObject.SetActive(false);
            _slateAni.gameObject.SetActive(false);
		}

		public void OnItemPopupOut()
        {
            _retryBoard.GetComponent<CanvasGroup>().alpha = 1;

            // 캐릭터를 보여준다
            _actressAni.gameObject.SetActive(true);
            _slateAni.gameObject.SetActive(true);
            // SetAtress leaves the container 600 units below home, so the next line returns it to
            // its home position.
            SetAtress();
            actressContainer.transform.localPosition = _actressHomePos;
        }
    }
}

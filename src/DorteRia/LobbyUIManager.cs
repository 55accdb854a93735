/*
 * Owns the lobby's sliding UI widgets and animates them in and out. Initialize starts every widget
 * and builds the list that ShowSlideShow walks, so it must run before any slide-show call. Other
 * methods combine SetTweenVisible on single widgets with ShowSlideShow for the whole bar set.
 * SetTweenVisible keeps each widget's isVisible and isMoving flags, so repeated or overlapping
 * requests are dropped rather than queued.
 */
using System.Collections.Generic;
using DG.Tweening;
using DorteRia;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DorteRia
{
    public class LobbyUIManager : SingletonForGameObject<LobbyUIManager>
    {
        #region private var
        /// <summary>
        /// Widgets moved together by ShowSlideShow; null until Initialize runs.
        /// </summary>
        private List<SlidableUIBase> _list;
        private BasicUserData _bsUser;
        #endregion -----------------

        #region public var
        public UITopCoinBar uiTopCoinBar;
        public UITopLifeBar uiTopLifeBar;
        public UITopJewelBar uiTopJewelBar;
        public UITopSettingBtn uiTopSettingBar;

        public UIBottomPlayBtn uiBottomPlayBtn;
        public UIBottomRoadmapBtn uiBottomRoadmapBtn;
        public UIBottomTrailerProgress uiBottomTrailerProgress;

        public UIBoardSelect uiBoardSelect;
        public UIBoardScript uiBoardScript;
        public LobbyCheat inputBox;
        #endregion -----------------

        #region basic methods
        #endregion -----------------


        /// <summary>
        /// Caches the user data, starts each widget and writes the starting coin and jewel values
        /// without the animation flag that OnGameClear passes.
        /// </summary>
        public void Initialize()
        {
            _bsUser = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData;

            uiBottomPlayBtn.StartScene();
            uiBottomRoadmapBtn.StartScene();
            uiBoardSelect.StartScene();
            uiBoardScript.StartScene();

            uiTopLifeBar.StartScene();
            uiTopJewelBar.StartScene();
            uiTopJewelBar.SetValue(_bsUser.credit);
            uiTopSettingBar.StartScene();
            uiTopCoinBar.StartScene();
            uiTopCoinBar.SetValue(_bsUser.coin);
            uiBottomTrailerProgress.StartScene();
            uiBottomTrailerProgress.SetValue();
            inputBox.StartScene();



            _list = new List<SlidableUIBase>();
            _list.Add(uiTopJewelBar);
            _list.Add(uiTopCoinBar);
            _list.Add(uiTopLifeBar);
            _list.Add(uiTopSettingBar);
            _list.Add(uiBottomPlayBtn);
            _list.Add(uiBottomRoadmapBtn);
            _list.Add(uiBottomTrailerProgress);
            _list.Add(uiTopSettingBar);
        }

        #region from Lobby
        public void ClearSelectBoard()
        {
            uiBoardSelect.ClearSelectButton();
        }

        /// <summary>
        /// Animates the coin and jewel bars to the new totals and points the play button at the
        /// user's next gid.
        /// </summary>
        public void OnGameClear()
        {
            uiTopCoinBar.SetValue(_bsUser.coin, true);
            uiTopJewelBar.SetValue(_bsUser.credit, true);
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_lobby_sfx_coin_add);
            uiBottomPlayBtn.SetValue(_bsUser.gid);
            uiBottomPlayBtn.Show(true);
            uiBottomPlayBtn.ShowPlayGuide(false, true);
        }

        public void PlayEffectVisitFromLoader(bool isShow_ = true)
        {
            ShowSlideShow(isShow_);
        }

        public void PastEpisodeUI(bool isShow_ = true)
        {
            SetTweenVisible(isShow_, uiBottomRoadmapBtn);
        }

        public void UpdateUIIcons()
        {

        }

        public void ShowReachMaxEpisodeUI()
        {
            ShowSlideShow(true);
        }

        public void ShowGuidePlayTutorial(string msg, bool isAutoHide = false)
        {
            uiBottomPlayBtn.SetGuideScript(msg, isAutoHide);
            uiBottomPlayBtn.ShowPlayGuide(true, true);
        }
        #endregion


        #region from Lobby trailer
        // 퍼니쳐 세트에서 이미 만들면
        // 새로운 퍼니쳐 추가시는 퍼니쳐 인덱스를 idx로
        // 만든거 확인할때는 셋에 들어있는 번호를 idx로
        public void ShowFurnitureSelectBoard(int furnitureID_, int currentType_ = 1, bool isNewFurniture_ = true)
        {
            uiBoardSelect.SetSelectMode(furnitureID_,currentType_, isNewFurniture_);
            SetTweenVisible(true, uiBoardSelect);
        }

        /// <summary>
        /// The board's Show runs before the tween, even when the tween hides it.
        /// </summary>
        public void ShowScriptBoard(bool isShow_)
        {
            uiBoardScript.Show();
            SetTweenVisible(isShow_, uiBoardScript);
        }

        public void OnBuyAllFurniture()
        {
            uiTopCoinBar.SetValue(_bsUser.coin);
        }

        public void OnConsumeJewel()
        {
            uiTopJewelBar.SetValue(_bsUser.credit, true);
        }

        public void SetFurnitureSelectMode(bool isShow_)
        {
            SetTweenVisible(isShow_, uiBoardSelect);
            ShowSlideShow(isShow_);
        }
        #endregion

        #region from Script Manager
        /// <summary>
        /// When every furniture item of the user's episode is opened, only the letterbox and script
        /// board change, with no delay and the lobby bars left alone. Otherwise the bars move
        /// against the board. Showing hides the bars after 0.3 s and slides the board in after 0.5
        /// s. Hiding slides the board out after 0.2 s and brings the bars back after 0.5 s.
        /// </summary>
        public void SetScriptMode(bool isShow_)
        {
            int currentID_ = _bsUser.episodeID;
            int totalNum = SingletonForGameObject<DataManager>.Instance.GetSpecData().furnitureSpecData.GetEpisodeFurniture(currentID_).totalFurnitureNum;
            int openedNum = SingletonForGameObject<DataManager>.Instance.GetUserData().trailerUserData.GetEpisodeTrailer(currentID_).GetOpenedFurnitureNum();

            if (totalNum == openedNum)
            {
                uiBoardScript.SetLetterBox(isShow_, 0f);
                uiBoardScript.Show();
                uiBoardScript.SetCharacterDelay(isShow_);
                SetTweenVisible(isShow_, uiBoardScript);
                return;
            }

            float uiDelay = 0f;
            float startDelay = 0f;
            float selectDelay = 0f;

            if (isShow_)
            {
                uiDelay = 0.5f;
                startDelay = 0.3f;
                selectDelay = 0f;
                ShowSlideShow(!isShow_, startDelay);
            }
            else
            {
                startDelay = 0f;
                uiDelay = 0.2f;
                selectDelay = 0.5f;
                ShowSlideShow(!isShow_, startDelay + 0.5f);
            }

            if (isShow_)
            {
                // The select board is closed only when the script appears, with no delay and a 0.4
                // s tween.
                SetTweenVisible(!isShow_, uiBoardSelect, selectDelay, 0.4f);
            }

            uiBoardScript.SetLetterBox(isShow_, startDelay);
            uiBoardScript.Show();
            uiBoardScript.SetCharacterDelay(isShow_, uiDelay);
            SetTweenVisible(isShow_, uiBoardScript, uiDelay);
        }

        #endregion

        #region tween manager
        /// <summary>
        /// Moves a widget between homePosition and homePosition plus its offset. Showing snaps it
        /// to the offset spot and eases it home with easingOutType. Hiding starts at home and eases
        /// out with easingInType. The request is dropped when the widget is already in that state
        /// or still moving. Example: home (0,0,0) and gapVector (0,-200,0) make a show jump to y
        /// -200 and glide to 0.
        /// </summary>
        public void SetTweenVisible(bool isShow_, SlidableUIBase targetObj_, float delay_ = 0f, float duration_ = 0.5f)
        {
            GameObject obj = targetObj_.panel;

            if (targetObj_ == null)
                return;

            if (targetObj_.isVisible == isShow_ || targetObj_.isMoving == true)
                return;

            targetObj_.Show();
            targetObj_.isVisible = isShow_;
            // Set before the tween starts, so a second request arriving during the slide is
            // ignored.
            targetObj_.isMoving = true;

            int symbol = isShow_ ? 1 : -1;
            Vector3 vecGap = Utils.v3Zero;
            bool hasPlus = false;
            switch (targetObj_.slideType)
            {
                case SlideType.NONE:
                    {
                        break;
                    }
                case SlideType.UP:
                    {
                        vecGap.y += targetObj_.gap;
                        hasPlus = true;
                        break;
                    }
                case SlideType.DOWN:
                    {
                        vecGap.y -= targetObj_.gap;
                        hasPlus = true;
                        break;
                    }
                case SlideType.RIGHT:
                    {
                        vecGap.x += targetObj_.gap;
                        hasPlus = false;
                        break;
                    }
                case SlideType.LEFT:
                    {
                        vecGap.x -= targetObj_.gap;
                        hasPlus = false;
                        break;
                    }

            }

            vecGap = targetObj_.gapVector;
            float time = duration_;
            Vector3 movePos = Utils.v3Zero;
            Ease type = Ease.OutQuart;

            if (isShow_)

            {
                // The offset applied is the widget's own gapVector.
                targetObj_.targetTransform.localPosition = targetObj_.homePosition + vecGap;
                movePos = targetObj_.homePosition;
                type = targetObj_.easingOutType;
            }
            else
            {
                targetObj_.targetTransform.localPosition = targetObj_.homePosition;
                movePos = targetObj_.homePosition + vecGap;
                type = targetObj_.easingInType;
            }

            targetObj_.OnSlideStart();

            targetObj_.targetTransform.DOLocalMove(movePos, time)
                .SetEase(type)
                .SetDelay(delay_)
                .OnComplete(targetObj_.OnSlideComplete);
        }

        public void SetInputActive(bool hasEnalbed_)
        {
            // The lobby UI root must carry a CanvasGroup, or GetComponent returns null here.
            SingletonForGameObject<Container>.Instance.lobbyUI.GetComponent<CanvasGroup>().interactable = hasEnalbed_;
        }

        /// <summary>
        /// Every listed widget gets the same delay and direction, and each one follows the skip
        /// rules in SetTweenVisible.
        /// </summary>
        public void ShowSlideShow(bool isShow_, float delay_ = 0f)
        {
            int max = _list.Count;
            for (int i = 0; i < max; i++)
            {
                SetTweenVisible(isShow_, _list[i],delay_);
            }
        }
        #endregion
    }
}

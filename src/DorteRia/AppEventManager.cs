/*
 * Sends analytics app events: each public method builds or reuses an AppEvent object, fills its
 * fields and calls makeAndFlushEvent. Some event objects are cached in fields and overwritten per
 * call, others are created fresh each time. init has to run first; it keeps this object across
 * scene loads and records the session start. For a new member it also starts a repeating
 * five-second session-time tick that ends after the first pause. One-time and daily events are
 * gated by values stored in PlayerPrefs.
 */
using UnityEngine;
using DG.Tweening;
using System;

namespace DorteRia
{
    public class AppEventManager : SingletonForGameObject<AppEventManager>
    {
        #region AppEventOnOff
        /// <summary>
        /// Set by CheckNewMember; OnApplicationPause stops the session tick only when this is true.
        /// </summary>
        [HideInInspector]
        public bool isNewMember = false;
        /// <summary>
        /// Set by UserFirstInput after the first-input event is sent.
        /// </summary>
        public bool hasFirstClick = false;
        DateTime playerStatusSentTime;
        public bool hasInit = false;
        /// <summary>
        /// Once true, OnTick stops rescheduling; nothing in this class clears it again.
        /// </summary>
        public bool hasPaused = false;

        /// <summary>
        /// Created only by CheckNewMember for new members; SessioniTimeAppEventEveryFiveS relies on
        /// it being set.
        /// </summary>
        private FirstSessionTimeAppEvent _fsAppevent = null;
        private LevelStartedAppEvent _lsAppevent = null;
        private LevelFailedAppEvent _lfAppevent = null;
        private LevelClearedAppEvent _lcAppevent = null;
        private LevelClearRatePercentageAppEvent _lcpAppEvent = null;
        private NotificationFeedbackAppEvent _nfAppevent = null;
        private MetaBuyFurnitureAppEvent _mbfAppevent = null;
        private MetaChangeFurnitureAppEvent _mcfAppevent = null;
        private MetaStageCompletedAppEvent _mscAppevent = null;

        #endregion

        public void init()
        {
            // The guard makes repeated calls no-ops, so session recording and the tick start once.
            if (hasInit != true)
            {
                DontDestroyOnLoad(this);
                CheckNewMember();
                AppEventUtil.recordSessionTime();
                hasInit = true;
            }
        }

        public void SendLaunchAppevent()
        {
            DailyPlayerStatus();
            // A new member is logged as receiving three of each of the two boosters.
            if (GameConfig.IS_NEWMEMBER == true)
            {
                IngameItemEarned((int)(IngameBoosterType.MoreColor), 3, "Initial Items When Unlocked");
                IngameItemEarned((int)(IngameBoosterType.Relocation), 3, "Initial Items When Unlocked");
            }
        }

        void CheckNewMember()
        {
            if (GameConfig.IS_NEWMEMBER == true)
            {
                isNewMember = true;
                PlayerPrefs.SetString("WDate", DateTime.Now.ToString());
                // Aligns the first tick to the next multiple of five seconds since startup: at
                // 12.3 s, multiplyer is ceil(2.46) = 3 and delay is (int)(15 - 12.3) = 2,
                // truncated toward zero.
                int multiplyer = Mathf.CeilToInt(Time.realtimeSinceStartup / 5);
                int delay = (int)((multiplyer * 5) - Time.realtimeSinceStartup);
                _fsAppevent = new FirstSessionTimeAppEvent();
                _fsAppevent.multiplyer = multiplyer;
                DOVirtual.DelayedCall((delay), OnTick);
            }
        }

        /// <summary>
        /// Reschedules itself every five seconds until hasPaused is set; after that the chain ends
        /// and this class does not restart it.
        /// </summary>
        public void OnTick()
        {
            if (hasPaused != true)
            {
                SingletonForGameObject<AppEventManager>.Instance.SessioniTimeAppEventEveryFiveS();
                DOVirtual.DelayedCall(5, OnTick);
            }
        }

        void OnApplicationPause(bool pauseStatus)
        {
            // Only a new member's pause ends the tick; resume callbacks, with pauseStatus false,
            // leave hasPaused unchanged.
            if (SingletonForGameObject<AppEventManager>.Instance.isNewMember
                && pauseStatus == true)
            {
                hasPaused = true;
            }

            // Runs on both pause and resume callbacks while the app is marked as launched from a
            // push, sending feedback with that push id each time.
            if(Singleton<LocalPushManager>.Instance.hasLaunchedFromPush == true)
            {
                SingletonForGameObject<AppEventManager>.Instance.NotificationFeedback(Singleton<LocalPushManager>.Instance.pushID);
            }
        }

        public void SessioniTimeAppEventEveryFiveS()
        {
            _fsAppevent.makeAndFlushEvent();
        }

        public void InitialLoadingTime()
        {
            InitialLoadingTimeAppEvent initLoadingtime = new InitialLoadingTimeAppEvent();
            initLoadingtime.makeAndFlushEvent();
        }

        public void NotificationFeedback(int notiID_)
        {
            // Created on first use and reused afterwards; the level and meta events below follow
            // the same lazy pattern.
            if (_nfAppevent == null)
            {
                _nfAppevent = new NotificationFeedbackAppEvent();
            }

            _nfAppevent.makeAndFlushEvent(notiID_);
        }

        public void LevelStarted()
        {
            if (_lsAppevent == null)
            {
                _lsAppevent = new LevelStartedAppEvent();
            }

            _lsAppevent.makeAndFlushEvent();
        }

        public void LevelCompleted()
        {
            if (_lcAppevent == null)
            {
                _lcAppevent = new LevelClearedAppEvent();
            }

            _lcAppevent.makeAndFlushEvent();
        }

        public void LevelFailed()
        {
            if (_lfAppevent == null)
            {
                _lfAppevent = new LevelFailedAppEvent();
            }

            _lfAppevent.makeAndFlushEvent();
        }

        public void LevelClearRatePercentage(bool isClear_)
        {
            if (_lcpAppEvent == null)
            {
                _lcpAppEvent = new LevelClearRatePercentageAppEvent();
            }

            _lcpAppEvent.makeAndFlushEvent(isClear_);
        }

        public void EpisodeCompleted()
        {
            EpisodeCompletedAppEvent episodeCompleted = new EpisodeCompletedAppEvent();
            episodeCompleted.makeAndFlushEvent();
        }

        /// <summary>
        /// This method itself does not check hasFirstClick, so callers decide whether the event has
        /// already been sent.
        /// </summary>
        public void UserFirstInput(string objectname_)
        {
            InitUserInputAppEvent firstinput = new InitUserInputAppEvent();
            firstinput.makeAndFlushEvent(objectname_);
            hasFirstClick = true;

        }

        public void UserNameAsked()
        {
            UserNameAskedAppEvent userNameAsked = new UserNameAskedAppEvent();
            userNameAsked.makeAndFlushEvent();
        }

        public void UserNameInput(string name_)
        {
            UserNameInputAppEvent useNameInput = new UserNameInputAppEvent();
            useNameInput.makeAndFlushEvent(name_);
        }

        public void DailyPlayerStatus()
        {
            // Skips the install day and new members; otherwise sends only when at least one day
            // has passed since the stored send time, which is 0 before any send.
            if (AppEventUtil.GetDaysSinceInstall() == 0
                || GameConfig.IS_NEWMEMBER)
                return;

            int lastPlayerStatusSentT = PlayerPrefs.GetInt("dpst", 0);
            if (AppEventUtil.GetDaysSinceCertainTimeUTC(lastPlayerStatusSentT) <= 0)
                return;

            DailyPlayerStatusAppEvent dailyplayerstatus = new DailyPlayerStatusAppEvent();
            dailyplayerstatus.makeAndFlushEvent();
            // Stores the send time in epoch seconds so the next check counts days from this send.
            PlayerPrefs.SetInt("dpst", Utils.GetCurrentTimeSecondFromEpoch());

        }

        public void IngameItemUsed(int itemIdx_)
        {
            IngameItemUsedAppEvent ingameitmeused = new IngameItemUsedAppEvent();
            ingameitmeused.makeAndFlushEvent(itemIdx_);
        }

        public void IngameItemEarned(int itemIdx_, int earnCnt_, string earnedBy_)
        {
            IngameItemEarnedAppEvent ingameitemearned = new IngameItemEarnedAppEvent();
            ingameitemearned.HOW_MANY_ITEMS = earnCnt_;
            ingameitemearned.EARNED_BY = earnedBy_;
            ingameitemearned.makeAndFlushEvent(itemIdx_);

        }

        public void JewelEarned(int addAmount_, int prevAmount_, string earnedBy_)
        {
            JewelEarnedAppEvent jewelEarned = new JewelEarnedAppEvent();
            jewelEarned.HOW_MANY_JEWELS = addAmount_;
            jewelEarned.PLAYER_JEWEL_BALANCE_BEFORE_EVENT = prevAmount_;
            jewelEarned.EARNED_BY = earnedBy_;
            jewelEarned.makeAndFlushEvent();
        }


        public void JewelSpent(int itemIdx_, int spentAmount_, int prevAmount_)
        {
            JewelSpentAppEvent jewelSpent = new JewelSpentAppEvent();
            jewelSpent.HOW_MANY_JEWELS = spentAmount_;
            jewelSpent.PLAYER_JEWEL_BALANCE_BEFORE_EVENT = prevAmount_;
            jewelSpent.makeAndFlushEvent(itemIdx_);

        }

        public void LifeSpent(string action_)
        {
            // Lives spent in unlimited mode are not reported.
            if (SingletonForGameObject<LifeManager>.Instance.isUnlimitedMode == true)
                return;

            LifeSpentAppEvent lifeSpent = new LifeSpentAppEvent();
            lifeSpent.PLAYER_ACTION = action_;
            lifeSpent.makeAndFlushEvent();
        }

        public void LifePurchased(int prevAmount_)
        {
            LifePurchasedAppEvent lifepurchased = new LifePurchasedAppEvent();
            lifepurchased.PLAYER_JEWEL_BALANCE_BEFORE_EVENT = prevAmount_;
            lifepurchased.makeAndFlushEvent();
        }

        public void LifeNoMoreLives()
        {
            LifeNoMoreLivesAppEvent lifenomorelives = new LifeNoMoreLivesAppEvent();
            lifenomorelives.makeAndFlushEvent();
        }

        public void FirstTimeLevelFailed()
        {
            // The flag is set to 1 after sending, making this a once-only event for as long as
            // PlayerPrefs keep it.
            int value = PlayerPrefs.GetInt("lfa", 0);
            if (1 == value)
                return;        // 이미 한번 보냈음.


            FirstTimeLevelFailedAppEvent lifenomorelives = new FirstTimeLevelFailedAppEvent();
            lifenomorelives.makeAndFlushEvent();

            PlayerPrefs.SetInt("lfa", 1);
        }

        public void FirstTimeNoMoreLives()
        {
            int value = PlayerPrefs.GetInt("nla", 0);
            // The flag is written only after sending, so calls made while lives remain do not use
            // up the one-time event.
            int currentlife = SingletonForGameObject<LifeManager>.Instance.currentLife;

            if (1 == value)
                return;        // 이미 한번 보냈음.
            else if (currentlife > 0)
                return;     // 라이프 > 0

            FirstTimeNoMoreLivesAppEvent lifenomorelives = new FirstTimeNoMoreLivesAppEvent();
            lifenomorelives.makeAndFlushEvent();

            PlayerPrefs.SetInt("nla", 1);
        }

        public void MetaBuyFurnitureAppEvent(int episodeID_, int furnitureID_ , int furnitureType_)
        {
            // Reused instance: the three fields below are overwritten on each call before the
            // flush.
            if (_mbfAppevent == null)
            {
                _mbfAppevent = new MetaBuyFurnitureAppEvent();
            }
            _mbfAppevent.TRAILER_STAGE_NUMBER = episodeID_;
            _mbfAppevent.TRAILER_FURNITURE_ID = furnitureID_;
            _mbfAppevent.TRAILER_FRUNITURE_ORDER = furnitureType_;
            _mbfAppevent.makeAndFlushEvent();
        }

        public void MetaChangeFurnitureAppEvent(int episodeID_, int furnitureID_, int furnitureType_)
        {
            if (_mcfAppevent == null)
            {
                _mcfAppevent = new MetaChangeFurnitureAppEvent();
            }
            _mcfAppevent.TRAILER_STAGE_NUMBER = episodeID_;
            _mcfAppevent.TRAILER_FURNITURE_ID = furnitureID_;
            _mcfAppevent.TRAILER_FRUNITURE_ORDER = furnitureType_;
            _mcfAppevent.makeAndFlushEvent();
        }

        public void MetaStageCompletedAppEvent(int episodeID_, int furnitureID_)
        {
            if (_mscAppevent == null)
            {
                _mscAppevent = new MetaStageCompletedAppEvent();
            }
            _mscAppevent.LAST_BOUGHT_FURNITURE_ID = furnitureID_;
            _mscAppevent.TRAILER_STAGE_NUMBER = episodeID_;
            _mscAppevent.makeAndFlushEvent();
        }
    }
}

/*
 * Tracks a regenerating life count and a separate unlimited-life period, both driven by countdowns
 * kept in TimerManager under fixed IDs. StartTimer must be called first: it stores the cap and
 * charge interval, waits until TimerManager is ready, then loads the saved count and registers the
 * charge countdown if lives are below the cap. Increase and Decrease persist the count under
 * "life_count" and keep the countdown registered only while lives are below the cap.
 * SetLifeAndRefreshSeconds turns an expired or overdrawn countdown into whole lives and carries
 * the leftover time into the next charge.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DorteRia
{
    public class LifeManager : SingletonForGameObject<LifeManager>
    {
        private float _nChargeTotalSeconds;
        private float _nNextChargeSeconds;

        /// <summary>
        /// Upper bound for regeneration; Increase itself does not clamp to it, so the count can
        /// exceed it.
        /// </summary>
        private int _nMaxLife;
        private int _nCurrentLife;

        public int currentLife
        {
            get
            {
                return _nCurrentLife;
            }
        }

        public int maxLife
        {
            get
            {
                return _nMaxLife;
            }
        }

        /// <summary>
        /// Fixed TimerManager ID for the next-life countdown; TimerManager rejects any ID already
        /// in use.
        /// </summary>
        private const int TIMER_ID = 1999999997;
        private bool _bInitialize = false;

        public bool isReady
        {
            get
            {
                return _bInitialize;
            }
        }

        /// <summary>
        /// Both values must be set before any other method here is used, because the coroutine and
        /// every charge calculation read them.
        /// </summary>
        public void StartTimer(int nMaxLife_, float nChargeSeconds_)
        {
            _nMaxLife = nMaxLife_;
            _nChargeTotalSeconds = nChargeSeconds_;

            StartCoroutine(StartTimerCoroutine());
        }

        private IEnumerator StartTimerCoroutine()
        {
            while (true)
            {
                // TimerManager sets isReady only after restoring its saved countdowns, so waiting
                // here keeps the IsUse check below from seeing an empty table.
                if (SingletonForGameObject<TimerManager>.Instance.isReady == true)
                {
                    break;
                }

                yield return null;
            }

            _bInitialize = true;

            // With no saved count, the player starts at the cap, and no countdown is registered.
            _nCurrentLife = PlayerPrefsManager.GetInt("life_count", _nMaxLife);
            if (_nCurrentLife < _nMaxLife)
            {
                var remainSeconds = GetNextChargeSeconds();
                // A countdown restored by TimerManager is kept as is; one is registered only if
                // none exists. The result of GetNextChargeSeconds is 0 when none exists.
                if (SingletonForGameObject<TimerManager>.Instance.IsUse(TIMER_ID) == false)
                    SingletonForGameObject<TimerManager>.Instance.Regist(TIMER_ID, Convert.ToSingle(remainSeconds));
            }
        }

        /// <summary>
        /// Adds without clamping and saves the count. It then either drops the countdown at or
        /// above the cap, or restarts a full interval if the current countdown has run out.
        /// </summary>
        public void Increase(int nCount_)
        {
            _nCurrentLife += nCount_;
            PlayerPrefsManager.SetInt("life_count", _nCurrentLife);

            if (IsFreeChargeMax() == true)
            {
                SingletonForGameObject<TimerManager>.Instance.Unregist(TIMER_ID);
            }
            else
            {
                var nRemainSeconds = SingletonForGameObject<TimerManager>.Instance.GetRemainSeconds(TIMER_ID);
                // An unregistered ID also reports 0, so this branch also starts a countdown when
                // none existed.
                if (nRemainSeconds <= 0)
                {
                    SingletonForGameObject<TimerManager>.Instance.Unregist(TIMER_ID);
                    SingletonForGameObject<TimerManager>.Instance.Regist(TIMER_ID, _nChargeTotalSeconds);
                }
            }
        }

        public void Decrease(int nCount_)
        {
            int prevLife = _nCurrentLife;
            // At zero nothing is subtracted, so the count never goes negative.
            if (_nCurrentLife > 0)
            {
                _nCurrentLife -= nCount_;
                if (_nCurrentLife < 0) { _nCurrentLife = 0; }
            }

            // The countdown starts only when this call takes the count from the cap or above to
            // below it. Below the cap, one is assumed to be running already.
            if (prevLife >= _nMaxLife && _nCurrentLife < _nMaxLife)
            {
                SingletonForGameObject<TimerManager>.Instance.Regist(TIMER_ID, _nChargeTotalSeconds);
            }

            PlayerPrefsManager.SetInt("life_count", _nCurrentLife);
        }

        /// <summary>
        /// Converts elapsed charge time into lives. Example with a 100 s interval: remaining -250
        /// gives floor(-2.5) = -3, so 3 lives. The leftover is -250 % 100 = -50, so the next
        /// countdown is reset to 100 - 50 = 50 s.
        /// </summary>
        public void SetLifeAndRefreshSeconds()
        {
            if (_nCurrentLife >= _nMaxLife)
                return;

            float remainSeconds = GetNextChargeSeconds();
            int increaseCount = 0;
            float overSeconds = 0f;
            if (remainSeconds <= 0f)
            {
                // Remaining exactly 0 (which is also the value when no countdown is registered)
                // grants one life with no carried time.
                increaseCount = 1;
                overSeconds = 0f;

                if (remainSeconds < 0f)
                {
                    increaseCount = Mathf.Abs(Mathf.FloorToInt(remainSeconds / _nChargeTotalSeconds));
                    if(increaseCount <= 0)
                    {
                        increaseCount = 1;
                    }
                }

                // The grant is capped so the count lands exactly on the cap; the leftover is then
                // irrelevant and stays 0.
                if (_nCurrentLife + increaseCount >= _nMaxLife)
                {
                    increaseCount = _nMaxLife - _nCurrentLife;
                }
                else
                {
                    // The C# float remainder keeps the sign of the dividend, so for negative
                    // remaining time this is zero or negative.
                    overSeconds = Convert.ToSingle(remainSeconds) % _nChargeTotalSeconds;
                }

                 if (increaseCount > 0)
                {
                    Increase(increaseCount);

                    // Called only when at least one life was actually granted.
                    DorteRia.Singleton<DorteRia.LocalPushManager>.Instance.SetLifeFullLocalPush();
                }

                if (IsFreeChargeMax() == false)
                {
                    // After Increase, a countdown at or below zero has already been restarted at a
                    // full interval. This only shortens it by the carried overrun.
                    if (overSeconds < 0)
                    {
                        RefreshChargeSeconds(overSeconds);
                    }
                }
            }
        }

        public bool IsFreeChargeMax()
        {
            return _nCurrentLife >= _nMaxLife;
        }

        /// <summary>
        /// Returns 0 when the countdown is not registered, the same value as an expired one, so
        /// callers cannot tell the two apart.
        /// </summary>
        public float GetNextChargeSeconds()
        {
            return SingletonForGameObject<TimerManager>.Instance.GetRemainSeconds(TIMER_ID);
        }

        private void RefreshChargeSeconds(float nOverSeconds_)
        {
            // nOverSeconds_ is zero or negative here, so the result is at most one full interval.
            var nRemainSeconds = Convert.ToSingle(_nChargeTotalSeconds + nOverSeconds_);
            SingletonForGameObject<TimerManager>.Instance.Modify(TIMER_ID, nRemainSeconds);
        }

        public int chargeSecondsPerLife
        {
            get
            {
                return (int)_nChargeTotalSeconds;
            }
        }

        // 생명 무제한 관리
        private const int TIMER_ID_UNLIMITED = 1999999998;
        /// <summary>
        /// Changed only by CheckUnlimitedLife, which leaves it untouched when no unlimited
        /// countdown is registered.
        /// </summary>
        private bool _isUnlimitedMode = false;
        public bool isUnlimitedMode
        {
            get
            {
                return _isUnlimitedMode;
            }
        }

        public void OnUnlimitedTimeChanged()
        {
            // The item's item_cnt is passed to Utils.GetTimeSecondGapFromNow, and the result is
            // used as seconds remaining.
            int remainTimeForUnlimitedLife = DataManager.Instance.GetUserData().itemUserData.GetItemUserDatatSpecByIDX((int)CommonDefineData.ITEM_INDEX.ITEM_INDEX_INFINITELIFE).item_cnt;
            int gap = Utils.GetTimeSecondGapFromNow(remainTimeForUnlimitedLife);
            if (gap > 0)
            {
                // Regist refuses an ID already in use, so any existing countdown is removed before
                // the new one is registered.
                if (SingletonForGameObject<TimerManager>.Instance.IsUse(TIMER_ID_UNLIMITED))
                {
                    SingletonForGameObject<TimerManager>.Instance.Unregist(TIMER_ID_UNLIMITED);
                }

                SingletonForGameObject<TimerManager>.Instance.Regist(TIMER_ID_UNLIMITED, gap);
            }
            else
            {
                if (SingletonForGameObject<TimerManager>.Instance.IsUse(TIMER_ID_UNLIMITED))
                {
                    SingletonForGameObject<TimerManager>.Instance.Unregist(TIMER_ID_UNLIMITED);
                }
            }
        }

        public float GetUnlimitedRemainTime()
        {
            float remainTime = SingletonForGameObject<TimerManager>.Instance.GetRemainSeconds(TIMER_ID_UNLIMITED);
            return remainTime;
        }

        /// <summary>
        /// Refreshes the flag from the countdown, and unregisters the countdown once it reaches
        /// zero or less.
        /// </summary>
        public void CheckUnlimitedLife()
        {
            if (SingletonForGameObject<TimerManager>.Instance.IsUse(TIMER_ID_UNLIMITED))
            {
                float remainTime = SingletonForGameObject<TimerManager>.Instance.GetRemainSeconds(TIMER_ID_UNLIMITED);
                if (remainTime <= 0)
                {
                    SingletonForGameObject<TimerManager>.Instance.Unregist(TIMER_ID_UNLIMITED);
                    _isUnlimitedMode = false;
                }
                else
                {
                    _isUnlimitedMode = true;
                }
            }
        }

        /// <summary>
        /// Only acts in unlimited mode. It overwrites the running countdown with a freshly computed
        /// gap, and Modify ignores the call if the countdown is not registered.
        /// </summary>
        public void SetUnlimitedLifeAndRefreshSeconds()
        {
            if (!_isUnlimitedMode)
                return;

            int remainTimeForUnlimitedLife = DataManager.Instance.GetUserData().itemUserData.GetItemUserDatatSpecByIDX((int)CommonDefineData.ITEM_INDEX.ITEM_INDEX_INFINITELIFE).item_cnt;
            int gap = Utils.GetTimeSecondGapFromNow(remainTimeForUnlimitedLife);

            RefreshUnlimitedSeconds(gap);
        }

        private void RefreshUnlimitedSeconds(int time_)
        {
            SingletonForGameObject<TimerManager>.Instance.Modify(TIMER_ID_UNLIMITED, time_);
        }
    }
}
